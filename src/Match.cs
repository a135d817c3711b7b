/*
 * Moves an object by hand: MyRigidBody keeps its own velocity, pulls it down by gravity and adds
 * it to the position each frame, and PlayerOfLeague only holds a name, star count and country.
 * Offline, a type 0 object moves in LateUpdate when it is not the CPU's turn and in FixedUpdate
 * when it is. In training, a downward velocity inside a fixed box is flipped upward, a sound plays
 * by side, and the camera returns to its origin 0.8 seconds later.
 */
using UnityEngine;
using System.Collections;

public struct PlayerOfLeague {
		
		public string username;
        public int star;
		public int country;

        public PlayerOfLeague(string _username, int _star ,int _country) {
            username = _username;
		
            country = _country;
			
			star = _star;
		}
	}//eof struct





public class MyRigidBody : MonoBehaviour {
	
	
	public bool stop;
	public Vector3 v3Average;
	public Vector3 vAdded;
	public int type;
	public bool spin;
	public bool right;

	void Start () {
		// The object holds still until other code clears stop.
		stop = true;
	}

	public  float g = 9.81f;

	private IEnumerator CameraMoveToOriginalCo()
	{
		yield return new WaitForSeconds(0.8f);

		// Needs an object named "MainCamera" that has a SmoothCamera.
		GameObject mainCamera = GameObject.Find ("MainCamera");
		
		mainCamera.GetComponent<SmoothCamera> ().lookAt = mainCamera.GetComponent<SmoothCamera> ().origin;
	}
		
	void LateUpdate () {
		
		if(GameManager.instance.online)
			return;

		if (SceneControllerOffline.instance.cpuTurn) {
			
			return;//no		
		}

		if (type == 1 && !GameManager.instance.online)
			return;

		
		if (stop)
			return;
		
		if (isGonnaBounce () && GameManager.instance.training) {

			SceneControllerOffline.instance.bounced = true;
			StartCoroutine (CameraMoveToOriginalCo ());

			if (v3Average.y < 0)
				v3Average.y *= -1;
			//put it up
			if (transform.position.z < 0 )//down
				AudioManager.instance.PlayCollide1 ();

			else
				AudioManager.instance.PlayCollide2 ();
		}//isGonnaBounce
		
		// With g 9.81 and a 0.02 second frame, vertical speed drops by 0.1962.
		v3Average.y -= g * Time.deltaTime;
		
		if (spin) {
			
			// vAdded acts as a steady acceleration opposite its own direction.
			v3Average -= vAdded * Time.deltaTime;
			
		}
		
		transform.position = transform.position + v3Average * Time.deltaTime;
		
	}//LateUpdate

	void FixedUpdate () {
		

		if (type == 0 && !GameManager.instance.online && !SceneControllerOffline.instance.cpuTurn)
			return;
		

		if (stop)
			return;
		
		if (isGonnaBounce () && GameManager.instance.training) {

			SceneControllerOffline.instance.bounced = true;
			StartCoroutine (CameraMoveToOriginalCo ());

			if (v3Average.y < 0)
				v3Average.y *= -1;
			//put it up
			if (transform.position.z < 0 )//down
				AudioManager.instance.PlayCollide1 ();

			else
				AudioManager.instance.PlayCollide2 ();
		}//isGonnaBounce
		
		v3Average.y -= g * Time.fixedDeltaTime;
		
		if (spin) {
			
			v3Average -= vAdded * Time.fixedDeltaTime;
			
		}
		
		transform.position = transform.position + v3Average * Time.fixedDeltaTime;


	}//FixedUpdate


	private bool isGonnaBounce(){
		
		// A rising object never bounces, so the upward flip cannot retrigger.
		if (v3Average.y > 0)
			return false;
		
		if (transform.position.y <= 0.767f) {//y
			
			if (transform.position.x >= -0.817f) {//x
				
				if (transform.position.x <= 0.817f) {//x
					
					if (transform.position.z >= -1.395f) {//z
						
						if (transform.position.z <= 1.395f) {//z
							

							return true;
							
						}
					}
				}
			}
		}

		return false;
	}//bounce
}//eof c
