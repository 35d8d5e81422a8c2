// Stand-in for the Audience Network ad service (AudienceNetwork): LoadAd fails for an empty placement id and succeeds otherwise; Show logs, then reports the impression and the close.
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();

    public delegate void FBAdViewBridgeErrorCallback(string error);

    public delegate void FBInterstitialAdBridgeCallback();

    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    public enum AdSize
    {
        BANNER_HEIGHT_50
    }

    public class AdView
    {
        readonly string placementId;

        public AdView(string placementId, AdSize size) { this.placementId = placementId; }

        public FBAdViewBridgeCallback AdViewDidLoad;
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError;
        public FBAdViewBridgeCallback AdViewWillLogImpression;
        public FBAdViewBridgeCallback AdViewDidClick;

        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            // Success or failure is reported before LoadAd returns, whereas the Audience Network
            // SDK loads over the network and calls back later.
            if (string.IsNullOrEmpty(placementId))
            {
                Debug.Log("[AudienceNetwork] banner load failed: no placement id");
                if (AdViewDidFailWithError != null) AdViewDidFailWithError("No placement id");
                return;
            }
            if (AdViewDidLoad != null) AdViewDidLoad();
        }

        public bool Show(double y)
        {
            Debug.Log("[AudienceNetwork] banner shown at y " + y + " (" + placementId + ")");
            if (AdViewWillLogImpression != null) AdViewWillLogImpression();
            return true;
        }

        public void Dispose() { }
    }

    public class InterstitialAd
    {
        readonly string placementId;

        public InterstitialAd(string placementId) { this.placementId = placementId; }

        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad;
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError;
        public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression;
        public FBInterstitialAdBridgeCallback InterstitialAdDidClick;
        public FBInterstitialAdBridgeCallback InterstitialAdDidClose;

        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            if (string.IsNullOrEmpty(placementId))
            {
                if (InterstitialAdDidFailWithError != null) InterstitialAdDidFailWithError("No placement id");
                return;
            }
            if (InterstitialAdDidLoad != null) InterstitialAdDidLoad();
        }

        public bool Show()
        {
            Debug.Log("[AudienceNetwork] interstitial shown (" + placementId + ")");
            if (InterstitialAdWillLogImpression != null) InterstitialAdWillLogImpression();
            // The close follows the impression at once, whereas the SDK's interstitial stays on
            // screen until the user dismisses it.
            if (InterstitialAdDidClose != null) InterstitialAdDidClose();
            return true;
        }

        public void Dispose() { }
    }
}

namespace AudienceNetwork.Utility
{
    public static class AdUtility
    {
        public static double height() { return Screen.height; }
    }
}
