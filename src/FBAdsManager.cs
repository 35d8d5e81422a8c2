using UnityEngine;
using AudienceNetwork;

public class FBAdsManager : MonoBehaviour
{
    [HeaderAttribute("BANNER")]
    [SerializeField]
    private string android_bannerId = string.Empty;

    [SerializeField]
    private string ios_bannerId = string.Empty;

    [SpaceAttribute(20)]
    [HeaderAttribute("INTERSTITIAL")]
    [SerializeField]
    private string android_InterstitialId = string.Empty;

    [SerializeField]
    private string ios_InterstitialId = string.Empty;

    [SpaceAttribute(20)]
    [HeaderAttribute("NATIVE")]
    [SerializeField]
    private string android_NativeId = string.Empty;

    [SerializeField]
    private string ios_NativeId = string.Empty;

    private InterstitialAd interstitialAd;

    [HideInInspector]
    public bool isInterstitialLoaded = false;

    [HideInInspector]
    public int bannerLoadTimes = 0;

    private AdView adView;

    public bool fbAdsCalled = false;

    public void FBInit()
    {
        LoadInterstitial();
    }

    /// <summary>
    /// Any previous banner view is disposed before a new one is created, so at most one banner
    /// exists at a time.
    /// </summary>
    public void RequestBanner()
    {
        if (this.adView != null)
        {
            this.adView.Dispose();
        }

        // Create a banner's ad view with a unique placement ID (generate your own on the Facebook app settings).
        // Use different ID for each ad placement in your game.
        var adView = new AdView(android_bannerId, AdSize.BANNER_HEIGHT_50);
		// Use the AdView instance as needed.

		this.adView = adView;
        adView.Register(this.gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        adView.AdViewDidLoad = delegate ()
        {
            Debug.Log("Ad view loaded.");
            // -1 marks a successful load. No later failure count can then reach 0 and trigger the
            // fallback network.
            bannerLoadTimes = -1;
            // The banner is placed 50 units above the screen bottom, which matches the
            // BANNER_HEIGHT_50 size.
            this.adView.Show(AudienceNetwork.Utility.AdUtility.height() - 50);
        };

        adView.AdViewDidFailWithError = delegate (string error)
        {
            // Each failure uses up one attempt. Starting from 3, a reload is requested while
            // attempts remain, unless fbAdsCalled is set.
            bannerLoadTimes--;
            if (bannerLoadTimes > 0)
            {
                if (!fbAdsCalled)
                {
                    RequestBanner();
                }
            }

            // When the last attempt fails, the banner falls back to the AdMob manager. Its
            // admobCalled flag makes sure it is asked only once.
            if (bannerLoadTimes == 0)
            {
                if (!GameManager.instance.admobManager.admobCalled)
                {
                    GameManager.instance.admobManager.admobCalled = true;
                    GameManager.instance.admobManager.ShowBanner();
                }
            }

            Debug.Log("Ad view failed to load with error: " + error);
        };
        adView.AdViewWillLogImpression = delegate ()
        {
            Debug.Log("Ad view logged impression.");
        };
        adView.AdViewDidClick = delegate ()
        {
			// A click marks the screen as covered by an ad, and GameManager can react to that
			// state.
			GameManager.instance.screenState = GameManager.ScreenStates.AdOpening;
			Debug.Log("Ad view clicked.");
        };

        adView.LoadAd();
    }

    /// <summary>
    /// Each call resets the budget to three load attempts before starting a fresh request.
    /// </summary>
    public void ShowBanner()
    {
        bannerLoadTimes = 3;
        RequestBanner();
    }

    /// <summary>
    /// Load Interstitial. You should load a new ad after display / error.
    /// </summary>
    public void LoadInterstitial()
    {
        Debug.Log("Loading interstitial ad...");
        // Each call disposes the stored interstitial and replaces it with a new one. The flag is set
        // only when the ad reports it has loaded.
        if (this.interstitialAd != null)
        {
            this.interstitialAd.Dispose();
        }
        var interstitialAd = new InterstitialAd(android_InterstitialId);
        // Use the InterstitialAd instance as needed.
        this.interstitialAd = interstitialAd;
        interstitialAd.Register(gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        interstitialAd.InterstitialAdDidLoad = () =>
        {
            Debug.Log("Interstitial ad loaded.");
            isInterstitialLoaded = true;
            Debug.Log("Ad loaded. Click show to present!");
        };

        interstitialAd.InterstitialAdDidFailWithError = (string error) =>
        {

            Debug.Log("Interstitial ad failed to load with error: " + error);

            Debug.Log("Interstitial ad failed to load. Check console for details.");

        };
        interstitialAd.InterstitialAdWillLogImpression = () =>
        {
            Debug.Log("Interstitial ad logged impression.");
        };
        interstitialAd.InterstitialAdDidClick = () =>
        {
            Debug.Log("Interstitial ad clicked.");
        };
        interstitialAd.InterstitialAdDidClose = () =>
        {
			// Closing the ad restores the normal screen state set when it was shown.
			GameManager.instance.screenState = GameManager.ScreenStates.Normal;
			Debug.Log("Interstitial ad clicked.");
        };
        // Initiate the request to load the ad.
        interstitialAd.LoadAd();
    }

    public void ShowInterstitial()
    {
        if (isInterstitialLoaded)
        {
			GameManager.instance.screenState = GameManager.ScreenStates.AdOpening;
			interstitialAd.Show();
            // The loaded flag is cleared on show, so a shown ad is never shown again. Another
            // LoadInterstitial call is needed before the next show.
            isInterstitialLoaded = false;
        }
        else
        {
            Debug.Log("Ad not loaded. Click load to request an ad.");
        }
    }

    void OnDestroy()
    {
        // Dispose of interstitial and banner ads when the scene is destroyed
        if (interstitialAd != null)
        {
            interstitialAd.Dispose();
        }
        if (adView != null)
        {
            adView.Dispose();
        }
        Debug.Log("InterstitialAdTest was destroyed!");
    }
}
