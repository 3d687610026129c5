// Stand-in for the AdMob plugins (GoogleMobileAds.Api, admob): no ad network; a load succeeds at once, a show opens and closes at once.
using System;
#pragma warning disable 67 // OnAdFailedToLoad: a load never fails here

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>
    /// What both ad kinds share: a load succeeds at once; a show of a loaded ad opens it, pays what it pays, and closes it.
    /// </summary>
    public abstract class FullScreenAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected void Load()
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Pay();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Pay() { }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { Load(); }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        static RewardBasedVideoAd instance;

        static RewardBasedVideoAd() { UnityEngine.Engine.OnReset += () => instance = null; }

        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { Load(); }

        protected override void Pay() { OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 }); }
    }
}

namespace admob
{
    public class Admob
    {
        static Admob instance;

        public static Admob Instance() { return instance ?? (instance = new Admob()); }

        public void initAdmob(string bannerID, string fullID) { }
    }
}
