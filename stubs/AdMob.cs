// Stand-in for AdMob (GoogleMobileAds.Api): no ad network. LoadAd makes the ad loaded at once and
// raises OnAdLoaded; Show raises OnAdRewarded then OnAdClosed for the rewarded video, and
// OnAdClosed for the interstitial, counting it in InterstitialAd.shown_count.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    /// <summary>What both ads share: they load at once and close when shown.</summary>
    public abstract class Ad
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public bool IsLoaded()
        {
            return loaded;
        }

        protected void Load()
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected void Close()
        {
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd : Ad
    {
        /// <summary>How many interstitials were shown, for the host to see.</summary>
        public static int shown_count;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            shown_count++;
            Close();
        }

        /// <summary>Nothing to free: there is no ad network.</summary>
        public void Destroy()
        {
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        public void Show()
        {
            OnAdRewarded?.Invoke(this, new Reward());
            Close();
        }
    }
}
