using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Kept across scene loads: the banner ad at the bottom of the screen, shown while ads are not
/// bought off (PlayerPrefs "ads" is 0).
/// </summary>
public class banner : MonoBehaviour
{
	public static banner instance = null;
	public string adUnitId = "banner";
	public BannerView bannerView;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
		bannerView = new BannerView (adUnitId, AdSize.Banner, AdPosition.Bottom);
		bannerView.LoadAd (new AdRequest.Builder ().Build ());
		if (PlayerPrefs.GetInt ("ads") == 0) {
			bannerView.Show ();
		} else {
			bannerView.Hide ();
		}
	}
}
