/*
 * Counts down duration seconds from scene start, then loads the scene whose build index is
 * whichScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class autoloadscene : MonoBehaviour 
{
	public float duration;
	public int whichScene;
	private float timer;
	void Start(){
		timer = duration;
	}
	void Update () 
	{
		timer -= Time.deltaTime;
		if(timer <= 0.0f)
		{
			Application.LoadLevel (whichScene);
		}
	}

}
