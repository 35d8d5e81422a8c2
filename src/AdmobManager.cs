using UnityEngine;

using GoogleMobileAds.Api;

/// <summary>
/// Loads banner and interstitial ads; only the Android ids are used.
/// </summary>
public class AdmobManager : MonoBehaviour
{

	[Header("BANNER")]
	[SerializeField]
	private string android_bannerId = string.Empty;
	[SerializeField]
	private string ios_bannerId = string.Empty;

	private BannerView bannerView;

	[HideInInspector]
	public int bannerLoadedTime;

	[Space(20)]
	[Header("INTERSTITIAL")]
	[SerializeField]
	private string android_InterstitialId = string.Empty;
	[SerializeField]
	private string ios_InterstitialId = string.Empty;

	[HideInInspector]
	public InterstitialAd interstitial;

	[Space(20)]
	[Header("REWARDED_VIDEO")]
	[SerializeField]
	private string android_rewardedVideoId = string.Empty;
	[SerializeField]
	private string ios_rewardedVideoId = string.Empty;

	public bool admobCalled;
	public void Init()
	{
		RequestInterstitial();
	}

	private void RequestBanner()
	{

		string bannerId = android_bannerId;

		// Clean up banner ad before creating a new one.
		if (this.bannerView != null)
		{
			this.bannerView.Destroy();
		}

		// Create a 320x50 banner at the bottom of the screen.
		this.bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);

		// Called when an ad request has successfully loaded.
		this.bannerView.OnAdLoaded += this.HandleOnBannerAdLoaded;
		// Called when an ad request failed to load.
		this.bannerView.OnAdFailedToLoad += this.HandleOnBannerAdFailedToLoad;
		// Called when an ad is clicked.
		this.bannerView.OnAdOpening += this.HandleOnBannerAdOpened;
		// Called when the user returned from the app after an ad click.
		this.bannerView.OnAdClosed += this.HandleOnBannerAdClosed;
		// Called when the ad click caused the user to leave the application.
		this.bannerView.OnAdLeavingApplication += this.HandleOnBannerAdLeftApplication;

		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();
		// Load the banner with the request.
		this.bannerView.LoadAd(request);
	}

	public void HandleOnBannerAdLoaded(object sender, System.EventArgs args)
	{
		print("HandleAdLoaded event received");
		// -1 marks success, so the failure handler's count stays at or below zero after a later
		// failure.
		bannerLoadedTime = -1;
	}

	public void HandleOnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		// ShowBanner sets 3, so a failing banner is requested at most twice more after the first
		// try.
		bannerLoadedTime--;
		if (bannerLoadedTime > 0 && !admobCalled)
		{
			RequestBanner();
		}
		print("HandleFailedToReceiveAd event received with message: " + args.Message);
	}

	public void HandleOnBannerAdOpened(object sender, System.EventArgs args)
	{
		print("HandleAdOpened event received");
	}

	public void HandleOnBannerAdClosed(object sender, System.EventArgs args)
	{
		print("HandleAdClosed event received");
	}

	public void HandleOnBannerAdLeftApplication(object sender, System.EventArgs args)
	{
		print("HandleAdLeftApplication event received");
		// Leaving the app from a banner sets AdOpening; only the interstitial close handler sets
		// Normal again.
		GameManager.instance.screenState = GameManager.ScreenStates.AdOpening;
	}

	public void ShowBanner()
	{
			bannerLoadedTime = 3;
			RequestBanner();
	}

	private void RequestInterstitial()
	{
		string interstitialId = android_InterstitialId;

		// Initialize an InterstitialAd.
		this.interstitial = new InterstitialAd(interstitialId);
		// Called when an ad request has successfully loaded.
		this.interstitial.OnAdLoaded += this.HandleOnInterstitialAdLoaded;
		// Called when an ad request failed to load.
		this.interstitial.OnAdFailedToLoad += this.HandleOnInterstitialAdFailedToLoad;
		// Called when an ad is shown.
		this.interstitial.OnAdOpening += this.HandleOnInterstitialAdOpened;
		// Called when the ad is closed.
		this.interstitial.OnAdClosed += this.HandleOnInterstitialAdClosed;
		// Called when the ad click caused the user to leave the application.
		this.interstitial.OnAdLeavingApplication += this.HandleOnInterstitialAdLeftApplication;

		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();
		// Load the interstitial with the request.
		this.interstitial.LoadAd(request);
	}

	public void HandleOnInterstitialAdLoaded(object sender, System.EventArgs args)
	{
		print("HandleAdLoaded event received");
	}

	public void HandleOnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleFailedToReceiveAd event received with message: " + args.Message);
	}

	public void HandleOnInterstitialAdOpened(object sender, System.EventArgs args)
	{
		print("HandleAdOpened event received");
	}

	public void HandleOnInterstitialAdClosed(object sender, System.EventArgs args)
	{
		print("HandleAdClosed event received");
		GameManager.instance.screenState = GameManager.ScreenStates.Normal;

		// Preloads the next interstitial as soon as one closes so the next show finds it loaded.
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
	}

	public void HandleOnInterstitialAdLeftApplication(object sender, System.EventArgs args)
	{
		print("HandleAdLeftApplication event received");
	}

	public void ShowInterstitial()
	{
			// An unloaded ad is skipped silently, with screen state left unchanged.
			if (this.interstitial != null && interstitial.IsLoaded())
			{
				GameManager.instance.screenState = GameManager.ScreenStates.AdOpening;
				interstitial.Show();

			}

	}
}
