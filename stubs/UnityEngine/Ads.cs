// Plain stand-ins for the ad SDKs (Unity Ads and Google Mobile Ads): they only print what a person
// would see and keep the state scripts read back. They decide nothing; the game's own classes decide when to show.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool testMode { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Advertisement.testMode = testMode;
        }

        /// <summary>
        /// Ready as soon as Initialize has run, whereas the Unity Ads SDK reports ready only once
        /// an ad has been fetched.
        /// </summary>
        public static bool IsReady() { return isInitialized; }
        public static bool IsReady(string placementId) { return isInitialized; }

        /// <summary>
        /// Only logs a line; no video is played.
        /// </summary>
        public static void Show() { Debug.Log("[ad] video ad shown"); }
        public static void Show(string placementId) { Debug.Log("[ad] video ad shown (" + placementId + ")"); }
    }
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public AdSize(int width, int height) { Width = width; Height = height; }

        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(-1, 50); // full screen width
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public static class MobileAds
    {
        public static string appId { get; private set; }
        public static void Initialize(string appId) { MobileAds.appId = appId; }
    }

    public class BannerView
    {
        public string AdUnitId { get; private set; }
        public AdSize Size { get; private set; }
        public AdPosition Position { get; private set; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            AdUnitId = adUnitId;
            Size = size;
            Position = position;
        }

        public void LoadAd(AdRequest request) { IsLoaded = true; }

        public void Show()
        {
            IsShown = true;
            UnityEngine.Debug.Log("[ad] banner shown");
        }

        public void Hide()
        {
            IsShown = false;
            UnityEngine.Debug.Log("[ad] banner hidden");
        }

        public void Destroy()
        {
            IsShown = false;
            IsLoaded = false;
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public string AdUnitId { get; private set; }

        public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

        /// <summary>
        /// Loads at once, so IsLoaded is true right after LoadAd, whereas the Google Mobile Ads SDK
        /// loads asynchronously.
        /// </summary>
        public void LoadAd(AdRequest request) { loaded = true; }

        public bool IsLoaded() { return loaded; }

        // An interstitial is used up once shown; it must be loaded again for the next one.
        public void Show()
        {
            loaded = false;
            UnityEngine.Debug.Log("[ad] interstitial shown");
        }

        public void Destroy() { loaded = false; }
    }
}
