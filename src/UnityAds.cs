/*
 * Adapts the Unity Ads SDK to the AdBase provider interface. Init starts the SDK with PlacementId
 * as the game ID. It launches a coroutine that polls the fixed "rewardedVideo" placement and
 * reports it to RewardAdsManager once it is ready. ShowAds plays that placement, lowers the ready
 * count and play cap, and fires the start callback right after requesting the show.
 * HandleShowResult maps the SDK outcome to AdResult and, while plays remain, restarts polling
 * after ReloadInterval.
 */
using UnityEngine.Advertisements;
using BSKCore;
using System.Collections;
using UnityEngine;

public sealed class UnityAds : AdBase
{
    public const string Name = "UNITY_VIDEO";
    const string RewardQueryKey = "rewardedVideo";

    public bool isDebug = false;
    public bool showInfoLogs = false;
    public bool showWarningLogs = true;
    public bool showErrorLogs = true;
    public bool showDebugLogs = false;

    OnAdStarted onAdStarted;

    HandleResult mResult;
    public override AdId GetId()
    {
        return AdId.UNITY_VIDEO;
    }

    public override string GetName()
    {
        return Name;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {
        PlacementId = mPlacementConfig.PlacementId;
        PlayCount = mPlacementConfig.Count;
        // On an unsupported platform, no SDK setup or polling starts.
        if (!Advertisement.isSupported)
        {
            return;
        }

        // An already initialized SDK or an empty PlacementId skips both initialization and the
        // polling coroutine.
        if (!Advertisement.isInitialized && !string.IsNullOrEmpty(PlacementId))
        {
            Logger.I(System.String.Format("Precheck done. Initializing Unity Ads for game ID {0} with test mode {1}...",
                PlacementId, (isDebug ? "enabled" : "disabled")));
            Advertisement.Initialize(PlacementId, isDebug);
            GameController.Instance.StartCoroutine(WhenUnityAdsLoaded());
        }
    }

    IEnumerator WhenUnityAdsLoaded(float delaytime = 0)
    {
        yield return new WaitForSeconds(delaytime);
        // Checks every 10 seconds with no limit, so the coroutine keeps running until the
        // placement is ready, then reports exactly one ready ad.
        while (!Advertisement.IsReady(RewardQueryKey))
        {
            Logger.I("Unity Ads was not Loaded PlacementId: " + PlacementId);
            yield return new WaitForSeconds(10f);
        }
        if (Advertisement.IsReady(RewardQueryKey))
        {
            Logger.I("Unity Ads was Loaded ");
            Singleton<RewardAdsManager>.Instance.AddReadyAd(this);
        }
    }

    public override AdResultReason CanShow()
    {
        if (Advertisement.IsReady(RewardQueryKey))
        {
            return AdResultReason.eReady;
        }
        return AdResultReason.eIsloading;
    }


    public override void ShowAds(HandleResult result, OnAdStarted onAdStarted = null)
    {
        mResult = result;
        this.onAdStarted = onAdStarted;
        // The SDK calls HandleShowResult with the outcome of this show.
        var options = new ShowOptions { resultCallback = HandleShowResult }; // HandleShowResult 表示对广告展出后的状态做对应的处理。
        Advertisement.Show(RewardQueryKey, options);
        Singleton<RewardAdsManager>.Instance.RemoveReadyAd();
        ReducePlayCount();
        if(onAdStarted != null)
        {
            onAdStarted();
        }
    }

    /// <summary>
    /// mResult is not cleared after forwarding; it keeps pointing to the last delegate until the
    /// next ShowAds replaces it. Any other ShowResult value forwards nothing but still reaches the
    /// reload check.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        //result 为广告结果：完成 Finished 、 跳过Skipped 、 失败Failed
        switch (result)
        {
            case ShowResult.Finished:
                if (mResult != null)
                {
                    mResult(AdResult.AD_VIDEO_SUCCESS, GetName(),PlacementId);
                }
                break;
            case ShowResult.Skipped:
                if (mResult != null)
                {
                    mResult(AdResult.AD_VIDEO_CANCEL, GetName(),PlacementId);
                }
                //玩家跳过了视频，不做奖励。
                break;
            case ShowResult.Failed:
                if (mResult != null)
                {
                    mResult(AdResult.AD_VIDEO_FAILED, GetName(), PlacementId);
                }
                //由于某些原因，广告未显示成功。
                break;
        }
        Logger.I("reload ad count: " + PlayCount);
        if (PlayCount > 0)
        {
            GameController.Instance.StartCoroutine(WhenUnityAdsLoaded(ReloadInterval));
        }
    }
}
