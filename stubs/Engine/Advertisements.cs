// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): always supported; an ad is ready 1 s after
// Initialize, "plays" for 1 s on Show, answers Finished on the main thread, and the next one is ready 1 s
// later. Times are real (unscaled) time, as an SDK is not slowed by Time.timeScale.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private const float LoadSeconds = 1f;
        private const float PlaySeconds = 1f;

        private static bool s_Initialized;
        // Real time at which the next ad is loaded.
        private static float s_ReadyAt;
        private static float s_LastSeen;

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized
        {
            get
            {
                Sync();
                return s_Initialized;
            }
        }

        public static void Initialize(string gameId, bool testMode = false)
        {
            Sync();
            if (s_Initialized)
            {
                return;
            }
            s_Initialized = true;
            s_ReadyAt = Time.unscaledTime + LoadSeconds;
        }

        public static bool IsReady(string placementId = null)
        {
            Sync();
            return s_Initialized && Time.unscaledTime >= s_ReadyAt;
        }

        // Plays the ad; the callback gets Finished once it has played (Failed at once when no ad is ready).
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions == null ? null : showOptions.resultCallback;
            if (!IsReady(placementId))
            {
                if (callback != null)
                {
                    Engine.Post(() => callback(ShowResult.Failed));
                }
                return;
            }
            float now = Time.unscaledTime;
            s_ReadyAt = now + PlaySeconds + LoadSeconds;
            if (callback != null)
            {
                UnscaledTimer.Schedule(PlaySeconds, () => callback(ShowResult.Finished));
            }
        }

        // Time running backwards means the engine was reset (tests): the SDK starts over too.
        private static void Sync()
        {
            float now = Time.unscaledTime;
            if (now < s_LastSeen)
            {
                s_Initialized = false;
                s_ReadyAt = 0f;
            }
            s_LastSeen = now;
        }
    }
}
