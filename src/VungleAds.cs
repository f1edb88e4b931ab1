/*
 * Adapts the Vungle SDK to the AdBase provider interface. Init splits the configured string into
 * placement and app ID, starts the SDK for that single placement, and subscribes lambdas to its
 * static events. The initialize and playable events set adInited and adPlayable, which CanShow and
 * ShowAds both require. A playable change to true also reports a ready ad to RewardAdsManager. A
 * finished event maps completed views to success and all others to cancel.
 */
using System.Collections.Generic;
using System.Collections;
using BSKCore;
using UnityEngine;
public sealed class VungleAds : AdBase
{
    public const string Name = "VUNGLE";

    private bool adInited = false;
    private bool adPlayable = false;
    private bool isDebug;
    public bool enableTestMode = true;
    private HandleResult mResult;
    private OnAdStarted onAdStarted;
    private bool isLoaded = false;
    string appid = string.Empty;

    public override AdId GetId()
    {
        return AdId.VUNGLE;
    }

    public override string GetName()
    {
        return Name;
    }

    public override void Init()
    {
        
        // "p1:app9" gives PlacementId "p1" and appid "app9"; without a ':', reading args[1]
        // throws.
        string[] args = mPlacementConfig.PlacementId.Split(new char[] { ':' });
        PlayCount = mPlacementConfig.Count;
        PlacementId = args[0];
        appid = args[1];
        Vungle.init(appid, new string[] { PlacementId }); // Need to turn on Mediation Network in Unity Plugin Settings
        // Events interested in subscribing to.
        initializeEventHandlers();
    }

    /// <summary>
    /// Empty override, so nothing is registered on the GameObject passed by RewardAdsManager.Init.
    /// </summary>
    public override void RegisterGameobject(GameObject go)
    {
    }

    private void initializeEventHandlers()
    {
        Vungle.onAdStartedEvent += (placementID) =>
        {
            DebugLog("Ad " + placementID + " is starting!  Pause your game  animation or sound here.");
        };

        Vungle.onAdFinishedEvent += (placementID, args) =>
        {
            DebugLog("Ad finished - placementID " + placementID + ", was call to action clicked:" + args.WasCallToActionClicked + ", is completed view:" + args.IsCompletedView);
            handleResult(placementID, args.IsCompletedView ? AdResult.AD_VIDEO_SUCCESS : AdResult.AD_VIDEO_CANCEL);
        };

        // adPlayable follows every change, but only a change to true adds to the manager's ready
        // count.
        Vungle.adPlayableEvent += (placementID, canPlay) =>
        {
            adPlayable = canPlay;
            if (canPlay)
            {
                DebugLog("Ad's playable state has been changed! placementID " + placementID + ". Now: " + canPlay );
                Singleton<RewardAdsManager>.Instance.AddReadyAd(this);
            }
        };

        // A second onAdStartedEvent subscriber. Both run on each start, and this one calls the
        // callback saved by ShowAds.
        Vungle.onAdStartedEvent += (placementID) =>
        {
            if(onAdStarted != null)
            {
                onAdStarted();
            }
        };

        Vungle.onLogEvent += (log) =>
        {
            DebugLog("Log: " + log);
        };

        Vungle.onInitializeEvent += () =>
        {
            adInited = true;
            DebugLog("SDK initialized");
        };
    }

    private void DebugLog(string message) {
    }

    /// <summary>
    /// Waits 10 seconds. If isLoaded is false, it waits 10 more and requests a load while plays
    /// remain. isLoaded is cleared at the end either way.
    /// </summary>
    IEnumerator LoadPlacements() {
        yield return new WaitForSeconds(10);
        if (!isLoaded)
        {
            isLoaded = true;
            yield return new WaitForSeconds(10);
            if (PlayCount > 0)
            {
                Vungle.loadAd(PlacementId); // Preloads a regular ad
            }

        }

        isLoaded = false;
    }

    public override AdResultReason CanShow()
    {
        if (adInited && adPlayable)
        {
            return AdResultReason.eReady;
        }
        else
        {
            return AdResultReason.eIsloading;
        }
    }

    public override void ShowAds(HandleResult result, OnAdStarted onAdStarted = null)
    {
        mResult = result;
        this.onAdStarted = onAdStarted;
        // The play cap and ready count are reduced only when the SDK is ready and the ad plays.
        if (adInited && adPlayable)
        {
            Vungle.playAd(PlacementId);
            Singleton<RewardAdsManager>.Instance.RemoveReadyAd();
            ReducePlayCount();
        }
    }

    /// <summary>
    /// Reports the placement ID from the SDK event, not PlacementId. Clearing mResult means only
    /// the first finish reaches the caller.
    /// </summary>
    private void handleResult(string placesmentId, AdResult result)
    {
        if (mResult != null)
        {
            mResult(result, GetName(), placesmentId);
            mResult = null;
        }

        Logger.I("reload ad count: " + PlayCount);
    }
}
