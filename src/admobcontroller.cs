using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Kept across scene loads: loads and shows an interstitial ad when a match is left, unless ads are
/// bought off (PlayerPrefs "ads" is 1).
/// </summary>
public class admobcontroller : MonoBehaviour
{
	public static admobcontroller instance = null;
	public string adUnitId = "interstitial";
	InterstitialAd interstitial;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void RequestInterstitial()
	{
		if (PlayerPrefs.GetInt ("ads") != 0)
			return;
		interstitial = new InterstitialAd (adUnitId);
		interstitial.LoadAd (new AdRequest.Builder ().Build ());
		if (interstitial.IsLoaded ())
			interstitial.Show ();
	}
}
