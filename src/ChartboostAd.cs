/*
 * Adapts Chartboost rewarded video, cached at the GameOver location, to the AdBase provider
 * interface. Init either starts the SDK, whose didInitialize callback then caches the first video,
 * or caches directly if the SDK is already running; it then subscribes the static Chartboost
 * events. A cached video marks the provider ready with RewardAdsManager. Dismiss, close and
 * complete events all go to HandleShowResult, which reports to the caller once and schedules the
 * next cache. Load failures and reloads after a show share ReloadAd and its retrytime counter.
 */
using System;
using System.Collections;
using UnityEngine;
using BSKCore;
using ChartboostSDK;

public sealed class ChartboostAd : AdBase
{
    public const string Name = "CHARTBOOST_VIDEO";
    private int retrytime = 0;
    private int maxRetryTime = 3;

    private AdBase.HandleResult mResult;
    private AdBase.OnAdStarted onAdStarted;

    public override AdId GetId()
    {
        return AdId.CHARTBOOST_VIDEO;
    }

    public override string GetName()
    {
        return Name;
    }

    public override void Init()
    {
        PlacementId = mPlacementConfig.PlacementId;
        PlayCount = mPlacementConfig.Count;

        if (!Chartboost.isInitialized())
        {
            // The placement id holds two colon-separated parts, passed in order to initWithAppId;
            // an id without a colon has no ids[1], so the indexing throws.
            string[] ids = PlacementId.Split(':');
            CBExternal.initWithAppId(ids[0], ids[1]);
            CBExternal.setGameObjectName(Chartboost.instance.name);
        }
        else
        {
            Chartboost.cacheRewardedVideo(CBLocation.GameOver);
        }

        Chartboost.didInitialize += didInitialize;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
    }

    public override AdResultReason CanShow()
    {
        if (Chartboost.hasRewardedVideo(CBLocation.GameOver))
        {
            return AdResultReason.eReady;
        }

        return AdResultReason.eIsloading;
    }

    public override void ShowAds(AdBase.HandleResult mResult, AdBase.OnAdStarted onAdStarted = null)
    {
        this.mResult = mResult;
        this.onAdStarted = onAdStarted;

        Chartboost.showRewardedVideo(CBLocation.GameOver);
        RewardAdsManager.Instance.RemoveReadyAd();

        ReducePlayCount();
    }



    /// <summary>
    /// Because mResult is cleared on first use, whichever of dismiss, close or complete fires first
    /// decides the reported result; later ones only schedule a reload.
    /// </summary>
    void HandleShowResult(AdResult result)
    {
        if (mResult != null)
        {
            mResult(result, GetName(), PlacementId);
            mResult = null;
        }

        Logger.I("reload ad count: " + PlayCount);

        if (PlayCount > 0)
        {
            GameController.Instance.StartCoroutine(ReloadAd());
        }

        // By now StartCoroutine has already run ReloadAd up to its wait, taking retrytime from 0
        // to 1; resetting it here leaves the full retry budget for later load failures.
        retrytime = 0;
    }

    #region Callback

    void didInitialize(bool status)
    {
        Logger.I(string.Format("didInitialize: {0}", status));

        if (status)
        {
            Chartboost.cacheRewardedVideo(CBLocation.GameOver);
        }
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        Logger.I(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location), Name);

        // Failures are retried only while plays remain; each retry adds to retrytime, which only
        // HandleShowResult resets.
        if (PlayCount > 0)
        {
            GameController.Instance.StartCoroutine(ReloadAd());
        }

    }

    void didDismissRewardedVideo(CBLocation location)
    {
        Logger.I("didDismissRewardedVideo: " + location, Name);

        // A dismissal counts as a cancel, while close and complete both report success.
        HandleShowResult(AdResult.AD_VIDEO_CANCEL);
    }

    void didCloseRewardedVideo(CBLocation location)
    {
        Logger.I("didCloseRewardedVideo: " + location, Name);

        HandleShowResult(AdResult.AD_VIDEO_SUCCESS);
    }

    void didClickRewardedVideo(CBLocation location)
    {
        Logger.I("didClickRewardedVideo: " + location, Name);
    }

    void didCacheRewardedVideo(CBLocation location)
    {
        Logger.I("didCacheRewardedVideo: " + location, Name);
        RewardAdsManager.Instance.AddReadyAd(this);
    }

    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        Logger.I(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location), Name);
        HandleShowResult(AdResult.AD_VIDEO_SUCCESS);
    }

    void didDisplayRewardedVideo(CBLocation location)
    {
        Logger.I("didDisplayRewardedVideo: " + location, Name);
    }

    #endregion

    IEnumerator ReloadAd()
    {
        Logger.I("ChartboostAd Reload Ad");
        // Counted before the check: starting from 0, the first two calls cache again and the third
        // stops, until HandleShowResult resets the counter.
        retrytime++;

        if (retrytime < maxRetryTime)
        {
            yield return new WaitForSeconds(ReloadInterval);
            Chartboost.cacheRewardedVideo(CBLocation.GameOver);
        }
    }
}
