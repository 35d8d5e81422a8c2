// Stand-in for the Google Mobile Ads service (GoogleMobileAds.Api): LoadAd fails for an empty ad id and succeeds otherwise; Show logs, then reports opened and closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public abstract class AdBase
    {
        protected readonly string adUnitId;

        protected AdBase(string adUnitId) { this.adUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable CS0067 // raised when the user taps through an ad, which the stand-in never does
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        protected bool loaded;

        public void LoadAd(AdRequest request)
        {
            // OnAdLoaded or OnAdFailedToLoad is raised before LoadAd returns, whereas the Google
            // Mobile Ads SDK loads over the network and raises them later.
            loaded = !string.IsNullOrEmpty(adUnitId);
            if (!loaded)
            {
                Debug.Log("[AdMob] " + Kind + " load failed: no ad unit id");
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
                return;
            }
            Debug.Log("[AdMob] " + Kind + " loaded (" + adUnitId + ")");
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        protected void Present()
        {
            // Opening and closed are raised back to back, whereas an ad shown by the SDK closes
            // only when the user dismisses it.
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        protected abstract string Kind { get; }
    }

    public class BannerView : AdBase
    {
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId) { this.position = position; }

        protected override string Kind { get { return "banner at " + position; } }

        public void Destroy() { Debug.Log("[AdMob] banner destroyed"); }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) : base(adUnitId) { }

        protected override string Kind { get { return "interstitial"; } }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            Debug.Log("[AdMob] interstitial shown (" + adUnitId + ")");
            loaded = false;
            Present();
        }
    }
}
