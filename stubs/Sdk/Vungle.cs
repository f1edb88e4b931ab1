// Stand-in for the Vungle Unity SDK: placements cached automatically after init and after each play, played
// without showing anything.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }

    public bool IsCompletedView { get; set; }
}

/// <summary>
/// init reports onInitializeEvent 0.5 s later and caches each placement (adPlayableEvent true another 0.5 s
/// later); playAd reports adPlayableEvent false and onAdStartedEvent next frame, then onAdFinishedEvent (a
/// completed view) 1 s later, and caches the placement again. Events arrive on the main thread.
/// </summary>
public static class Vungle
{
    private const float LoadDelay = 0.5f;
    private const float PlayTime = 1f;

    private static readonly HashSet<string> loading = new HashSet<string>();
    private static readonly HashSet<string> playable = new HashSet<string>();
    private static bool started;
    private static bool initialized;

    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onLogEvent;
    public static event Action onInitializeEvent;

    public static void init(string appId, string[] placements)
    {
        if (started)
        {
            return;
        }

        started = true;
        SdkClock.After(LoadDelay, () =>
        {
            initialized = true;
            onInitializeEvent?.Invoke();
            onLogEvent?.Invoke("SDK initialized with app id " + appId);
            foreach (string placementId in placements)
            {
                loadAd(placementId);
            }
        });
    }

    public static void loadAd(string placementId)
    {
        if (!initialized || loading.Contains(placementId) || playable.Contains(placementId))
        {
            return;
        }

        loading.Add(placementId);
        SdkClock.After(LoadDelay, () =>
        {
            loading.Remove(placementId);
            playable.Add(placementId);
            adPlayableEvent?.Invoke(placementId, true);
        });
    }

    public static void playAd(string placementId)
    {
        if (!playable.Remove(placementId))
        {
            Engine.Post(() => onLogEvent?.Invoke("Placement " + placementId + " is not playable"));
            return;
        }

        Engine.Post(() =>
        {
            adPlayableEvent?.Invoke(placementId, false);
            onAdStartedEvent?.Invoke(placementId);
        });
        SdkClock.After(PlayTime, () =>
        {
            AdFinishedEventArgs args = new AdFinishedEventArgs { WasCallToActionClicked = false, IsCompletedView = true };
            onAdFinishedEvent?.Invoke(placementId, args);
            loadAd(placementId);
        });
    }
}
