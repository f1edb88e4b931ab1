/*
 * Wraps the IronSource rewarded-video SDK as one AdBase provider for RewardAdsManager. Init splits
 * the configured placement string into placement and app key, starts the SDK and subscribes
 * handlers to its static events. Those handlers report availability to the manager and send
 * outcomes through HandleAdResult. ShowAds stores the caller's result delegate, plays the video,
 * and lowers both the play cap and the manager's ready count. CanShow asks the SDK directly
 * whether a video is available.
 */
using System.Collections;
using BSKCore;
using UnityEngine;
public class IronSourceAds : AdBase
{
    public const string Name = "IRONSOURCE";

    private HandleResult mResult;
    private OnAdStarted onAdStarted;
    private int retrytime = 0;
    private int maxRetryTime = 3;
    bool isLoaded = false;
    string appid = string.Empty;
    bool isDebug;

    public override AdId GetId()
    {
        return AdId.IRONSOURCE;
    }

    public override string GetName()
    {
        return Name;
    }

    public override void Init() {
        // The config string needs a ':' in it. For "abc:123", PlacementId becomes "abc" and appid
        // "123"; with no colon, reading args[1] throws.
        string[] args = mPlacementConfig.PlacementId.Split(new char[] { ':' });
        PlayCount = mPlacementConfig.Count;
        PlacementId = args[0];
        appid = args[1];
        if (isDebug)
        {
            PlacementId = "DefaultRewardedVideo";
        }
        IronSource.Agent.init(appid, IronSourceAdUnits.REWARDED_VIDEO);

        // Handlers are added with +=, so each further Init call would subscribe every handler
        // again, and each event would then run it more than once.
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += onRewardedVideoAvailabilityChangedEvent; //以上为必选接口
        // Add SDK interfaces module 可选择的接口
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdCloseEvent;

        Logger.I("IronSourceAds init  PlacementId " + PlacementId + " appid " + appid);
    }

    public override AdResultReason CanShow()
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            return AdResultReason.eReady;
        }
        return AdResultReason.eIsloading;
    }

    public override void ShowAds(HandleResult mResult, OnAdStarted onAdStarted = null)
    {
        this.mResult = mResult;
        this.onAdStarted = onAdStarted;
        IronSource.Agent.showRewardedVideo(PlacementId);
        ReducePlayCount();
        Singleton<RewardAdsManager>.Instance.RemoveReadyAd();
    }

    /// <summary>
    /// After the delay, checks availability once a second for up to 20 checks. It then reports a
    /// ready ad to the manager whether or not the video became available.
    /// </summary>
    IEnumerator WhenAdsLoaded(float delaytime = 0)
    {
        yield return new WaitForSeconds(delaytime);
        int maxTime = 20;
        int tryTIme = 0;
        while (!IronSource.Agent.isRewardedVideoAvailable() && tryTIme < maxTime)
        {
            yield return new WaitForSeconds(1f);
            tryTIme++;
        }
        Logger.I("IronSource Ads was Loaded ");
        Singleton<RewardAdsManager>.Instance.AddReadyAd(this);
    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {
        Logger.I("unity-script: I got RewardedVideoAdRewardedEvent, amount = " + ssp.getRewardAmount() + " name = " + ssp.getRewardName());
        HandleAdResult(AdResult.AD_VIDEO_SUCCESS);
    }

    /// <summary>
    /// Only a change to available is reported. A change to unavailable leaves the manager's ready
    /// count unchanged.
    /// </summary>
    void onRewardedVideoAvailabilityChangedEvent(bool available)
    {
        Logger.I("onRewardedVideoAvailabilityChangedEvent" + available);
        if (available)
        {
            Singleton<RewardAdsManager>.Instance.AddReadyAd(this);
        }
    }
    /// <summary>
    /// Closing also maps to success. Because HandleAdResult clears mResult, whichever of the
    /// rewarded, ended or closed events arrives first decides the result.
    /// </summary>
    void RewardedVideoAdCloseEvent()
    {
        HandleAdResult(AdResult.AD_VIDEO_SUCCESS);
        Logger.I("unity-script: I got RewardedVideoAdCloseEvent");
    }


    // Add SDK interfaces method  可选择的接口
    void RewardedVideoAdStartedEvent()
    {
        Logger.I("unity-script: I got RewardedVideoAdStartedEvent");
    }
    void RewardedVideoAdEndedEvent()
    {
        Logger.I("unity-script: I got RewardedVideoAdEndedEvent");
        HandleAdResult(AdResult.AD_VIDEO_SUCCESS);
    }
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        Logger.I("unity-script: I got RewardedVideoAdShowFailedEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
        HandleAdResult(AdResult.AD_VIDEO_FAILED);
    }
    void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
    {
        Logger.I("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
    }

    /// <summary>
    /// Delivers at most one result per ShowAds: mResult is cleared after the first call, so later
    /// events only log.
    /// </summary>
    void HandleAdResult(AdResult result)
    {
        if (mResult != null)
        {
            mResult(result, GetName(),PlacementId);
            mResult = null;
        }
        Logger.I("reload ad count: " + PlayCount);
    }
}
