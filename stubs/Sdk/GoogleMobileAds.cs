// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: a rewarded video that loads and plays without showing anything.
using System;
using SdkStandIns;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            /// <summary>
            /// Keywords are dropped in this stub, unlike the real plugin, whose builder adds them
            /// to the ad request.
            /// </summary>
            public Builder AddKeyword(string keyword)
            {
                return this;
            }

            /// <summary>
            /// Test device ids are ignored here; the real builder keeps them on the request it
            /// builds.
            /// </summary>
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    /// <summary>
    /// Empty in this stub, while the real Reward carries the reward's Type and Amount.
    /// </summary>
    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// LoadAd makes the ad loaded 0.5 s later (OnAdLoaded); Show runs OnAdOpening and OnAdStarted next frame,
    /// then OnAdRewarded and OnAdClosed 1 s later. Showing consumes the ad. All events arrive on the main thread.
    /// </summary>
    public class RewardBasedVideoAd
    {
        private const float LoadDelay = 0.5f;
        private const float PlayTime = 1f;

        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        private bool loading;
        private bool loaded;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable CS0067 // Never raised: no ad here is clicked through to another application.
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (loading || loaded)
            {
                return;
            }

            loading = true;
            SdkClock.After(LoadDelay, () =>
            {
                loading = false;
                if (string.IsNullOrEmpty(adUnitId))
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" });
                    return;
                }

                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }

            loaded = false;
            Engine.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
            });
            SdkClock.After(PlayTime, () =>
            {
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
