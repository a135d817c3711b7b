using UnityEngine;

/// <summary>
/// Only the first instance is kept and carried across scene loads; it shows its loading panel while
/// a scene loads and hides it once the new scene is up.
/// </summary>
public class loadingmanager : MonoBehaviour
{
	public static loadingmanager instance = null;
	public GameObject loadingPanel;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else {
			Destroy (gameObject);
		}
		DontDestroyOnLoad (gameObject);
		Deactive ();
	}

	public void Active()
	{
		loadingPanel.SetActive (true);
	}

	public void Deactive()
	{
		loadingPanel.SetActive (false);
	}
}
