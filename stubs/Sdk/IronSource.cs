// Stand-in for the ironSource Unity SDK: rewarded videos (loaded automatically after init) and interstitials
// (loaded on request) that play without showing anything.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO
    {
        get { return "rewardedvideo"; }
    }

    public static string INTERSTITIAL
    {
        get { return "interstitial"; }
    }
}

public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}

public class IronSourcePlacement
{
    private readonly string rewardName;
    private readonly int rewardAmount;

    /// <summary>
    /// placementName is dropped in this stub; ironSource's IronSourcePlacement keeps it and returns
    /// it from getPlacementName.
    /// </summary>
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getRewardName()
    {
        return rewardName;
    }

    public int getRewardAmount()
    {
        return rewardAmount;
    }
}

public static class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
#pragma warning disable CS0067 // Never raised: nothing here clicks an ad.
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
    public static event Action onInterstitialAdClickedEvent;
#pragma warning restore CS0067
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal static void RewardedAvailability(bool available)
    {
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void RewardedShowFailed(IronSourceError error)
    {
        onRewardedVideoAdShowFailedEvent?.Invoke(error);
    }

    internal static void RewardedStarted()
    {
        onRewardedVideoAdStartedEvent?.Invoke();
    }

    internal static void RewardedFinished(IronSourcePlacement placement)
    {
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void InterstitialReady()
    {
        onInterstitialAdReadyEvent?.Invoke();
    }

    internal static void InterstitialLoadFailed(IronSourceError error)
    {
        onInterstitialAdLoadFailedEvent?.Invoke(error);
    }

    internal static void InterstitialShowFailed(IronSourceError error)
    {
        onInterstitialAdShowFailedEvent?.Invoke(error);
    }

    internal static void InterstitialOpened()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
    }

    internal static void InterstitialClosed()
    {
        onInterstitialAdClosedEvent?.Invoke();
    }
}

/// <summary>
/// init with REWARDED_VIDEO loads a rewarded video (availability true 0.5 s later) and loads the next one
/// after each close; loadInterstitial reports ready 0.5 s later. A show runs the opening/started events next
/// frame and the ended/rewarded/closed events 1 s later, consuming the ad. Events arrive on the main thread.
/// </summary>
public class IronSource
{
    private const float LoadDelay = 0.5f;
    private const float PlayTime = 1f;

    private static readonly IronSource agent = new IronSource();

    private readonly HashSet<string> adUnits = new HashSet<string>();
    private bool rewardedLoading;
    private bool rewardedAvailable;
    private bool interstitialLoading;
    private bool interstitialReady;

    private IronSource()
    {
    }

    public static IronSource Agent
    {
        get { return agent; }
    }

    /// <summary>
    /// appKey is ignored here and no network is contacted; ironSource's init registers the app
    /// under that key before loading ads.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        foreach (string unit in adUnits)
        {
            if (this.adUnits.Add(unit) && unit == IronSourceAdUnits.REWARDED_VIDEO)
            {
                LoadRewardedVideo();
            }
        }
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedAvailable;
    }

    public void showRewardedVideo(string placementName)
    {
        if (!rewardedAvailable)
        {
            Engine.Post(() => IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "Show Fail - No ads to show")));
            return;
        }

        rewardedAvailable = false;
        Engine.Post(() =>
        {
            IronSourceEvents.RewardedAvailability(false);
            IronSourceEvents.RewardedStarted();
        });
        SdkClock.After(PlayTime, () =>
        {
            // The reward is always one "Virtual Item" here; ironSource reports the reward name and
            // amount set for the placement.
            IronSourceEvents.RewardedFinished(new IronSourcePlacement(placementName, "Virtual Item", 1));
            LoadRewardedVideo();
        });
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public void loadInterstitial()
    {
        if (interstitialLoading || interstitialReady)
        {
            return;
        }

        if (!adUnits.Contains(IronSourceAdUnits.INTERSTITIAL))
        {
            Engine.Post(() => IronSourceEvents.InterstitialLoadFailed(new IronSourceError(510, "Interstitial not initialized")));
            return;
        }

        interstitialLoading = true;
        SdkClock.After(LoadDelay, () =>
        {
            interstitialLoading = false;
            interstitialReady = true;
            IronSourceEvents.InterstitialReady();
        });
    }

    public void showInterstitial(string placementName)
    {
        if (!interstitialReady)
        {
            Engine.Post(() => IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "Show Fail - No ads to show")));
            return;
        }

        interstitialReady = false;
        Engine.Post(IronSourceEvents.InterstitialOpened);
        SdkClock.After(PlayTime, IronSourceEvents.InterstitialClosed);
    }

    private void LoadRewardedVideo()
    {
        if (rewardedLoading || rewardedAvailable)
        {
            return;
        }

        rewardedLoading = true;
        SdkClock.After(LoadDelay, () =>
        {
            rewardedLoading = false;
            rewardedAvailable = true;
            IronSourceEvents.RewardedAvailability(true);
        });
    }
}
