// Stand-in for the Chartboost Unity SDK: rewarded videos cached per location and played without showing anything.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation GameOver = new CBLocation("Game Over");

        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum CBImpressionError
    {
        NoAdFound = 3,
        SessionNotStarted = 4
    }

    public static class CBExternal
    {
        /// <summary>
        /// appId and appSignature are ignored here, and initialising always succeeds; the
        /// Chartboost SDK starts its session with these credentials.
        /// </summary>
        public static void initWithAppId(string appId, string appSignature)
        {
            Chartboost.Initialize();
        }

        /// <summary>
        /// The name is ignored in this stub because the events below are raised directly; the
        /// Chartboost SDK uses it to choose the GameObject that receives its native callbacks.
        /// </summary>
        public static void setGameObjectName(string name)
        {
        }
    }

    /// <summary>
    /// Initialising reports didInitialize(true) 0.5 s later; cacheRewardedVideo reports didCacheRewardedVideo
    /// 0.5 s later; showRewardedVideo reports didDisplayRewardedVideo next frame, then 1 s later
    /// didCompleteRewardedVideo, didDismissRewardedVideo and didCloseRewardedVideo. Showing consumes the cached video.
    /// </summary>
    public class Chartboost : MonoBehaviour
    {
        private const float LoadDelay = 0.5f;
        private const float PlayTime = 1f;

        private static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> caching = new HashSet<CBLocation>();
        private static bool initialized;
        private static bool initializing;
        private static Chartboost current;

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
#pragma warning disable CS0067 // Never raised: nothing here clicks an ad.
        public static event Action<CBLocation> didClickRewardedVideo;
#pragma warning restore CS0067
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;

        public static Chartboost instance
        {
            get
            {
                if (current == null)
                {
                    GameObject go = new GameObject("Chartboost");
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<Chartboost>();
                }

                return current;
            }
        }

        public static bool isInitialized()
        {
            return initialized;
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            if (!initialized)
            {
                Engine.Post(() => didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.SessionNotStarted));
                return;
            }

            if (cached.Contains(location) || caching.Contains(location))
            {
                return;
            }

            caching.Add(location);
            SdkClock.After(LoadDelay, () =>
            {
                caching.Remove(location);
                cached.Add(location);
                didCacheRewardedVideo?.Invoke(location);
            });
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return cached.Contains(location);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!cached.Remove(location))
            {
                Engine.Post(() => didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound));
                return;
            }

            Engine.Post(() => didDisplayRewardedVideo?.Invoke(location));
            SdkClock.After(PlayTime, () =>
            {
                // The reward is fixed at 1 here; the Chartboost SDK passes the amount set for the
                // rewarded video.
                didCompleteRewardedVideo?.Invoke(location, 1);
                didDismissRewardedVideo?.Invoke(location);
                didCloseRewardedVideo?.Invoke(location);
            });
        }

        internal static void Initialize()
        {
            if (initialized || initializing)
            {
                return;
            }

            initializing = true;
            SdkClock.After(LoadDelay, () =>
            {
                initializing = false;
                initialized = true;
                didInitialize?.Invoke(true);
            });
        }
    }
}
