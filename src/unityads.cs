using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Kept across scene loads: shows a video ad, unless ads are bought off (PlayerPrefs "ads" is 1).
/// </summary>
public class unityads : MonoBehaviour
{
	public static unityads instance = null;
	public string gameId = "video";

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
		Advertisement.Initialize (gameId, false);
	}

	public void Show()
	{
		if (PlayerPrefs.GetInt ("ads") == 0 && Advertisement.IsReady ())
			Advertisement.Show ();
	}
}
