/*
 * Coordinates the rewarded-video providers built by AdsConfig. It initializes each one, keeps a
 * count of ready reports, and plays the first provider in list order that is ready. Providers call
 * AddReadyAd and RemoveReadyAd to move the count, and StateUpdate subscribers hear VIDEO_READY or
 * VIDEO_LOADING as it changes. ShowAd sets isShowing and tries providers first within their play
 * caps, then ignoring caps. It passes HandleAdResult to the chosen provider, which relays the
 * outcome to the caller's SendResult and clears isShowing. Init must run before IsCanShow can
 * return true.
 */
using BSKCore;
using RenveVel;
using System.Collections.Generic;
using UnityEngine;

public class RewardAdsManager : Singleton<RewardAdsManager>
{
    public delegate void SendResult(AdResult result, string name);
    public delegate void StateUpdate(ADState state);
    public delegate void WillStart();
    /// <summary>
    /// Counts ready reports, not distinct ready providers. A provider that reports twice adds two,
    /// and each show removes one.
    /// </summary>
    int ReadyAdCount = 0;//可显示的激励视频数量

    int IgoneCapReadyAdCount = 0;

    event StateUpdate StateUpdateEvent;
    bool isShowing = false;

    /// <summary>
    /// Callback of the show in progress. TryShow sets it, and HandleAdResult clears it after
    /// forwarding one result.
    /// </summary>
    SendResult mSender = null;

    bool isBGMChanged = false;

    AdId mCurrentId = AdId.INVAILD_ID;

    /// <summary>
    /// List order is priority order: TryShow and queryAdStatus pick the lowest index that is ready.
    /// </summary>
    List<AdBase> rewardAdList = new List<AdBase>(1);
    AdsConfig mConfig;

    List<string> mShowPlacements;

    string mCurPlacementId = string.Empty;

    bool hasInited = false;
    bool isInitizing = false;

    float queryTime = 0;
    float QUERY_TIME_INTNERVAL = 1;
    float queryTime1 = 0;
    float QUERY_TIME_INTNERVAL1 = 2;

    /// <summary>
    /// Last skip reason per PlacementId. queryAdStatus writes it and reportAdFailReason reads it;
    /// entries are overwritten, never removed.
    /// </summary>
    Dictionary<string, AdResultReason> mFailedreason;
    // Use this for initialization
    public void Init(GameObject go)
    {
        // Returns early once setup has finished or while it is in progress.
        if (hasInited || isInitizing)
        {
            return;
        }
        isInitizing = true;
        mConfig = new AdsConfig();
        rewardAdList = mConfig.GetList();
        mShowPlacements = new List<string>();
        mFailedreason = new Dictionary<string, AdResultReason>();
        // hasInited is set only after this loop. If a provider throws here, IsCanShow stays false,
        // and isInitizing stays true, so later Init calls return early.
        for (int i = 0; i < rewardAdList.Count; ++i)
        {
            rewardAdList[i].Init();
            rewardAdList[i].RegisterGameobject(GameController.Instance.gameObject);
        }
        hasInited = true;
        isInitizing = false;
        Logger.I("RewardManager 初始化完成");
    }

    /// <summary>
    /// Both branches increment, so the play cap does not affect the count. Listeners get
    /// VIDEO_READY on every report, even when the count was already positive.
    /// </summary>
    public void AddReadyAd(AdBase ad)
    {
        if (ad.PlayCount > 0)
        {
            ReadyAdCount++;
        }
        else
        {
            ReadyAdCount++;
        }
        if (StateUpdateEvent != null)
        {
            StateUpdateEvent(ADState.VIDEO_READY);
        }
        Logger.I("AddReadyAd");
    }

    public void RemoveReadyAd()
    {
        // Clamped at zero: with the count at 1, one removal gives 0 and sends VIDEO_LOADING; a
        // further removal keeps it at 0 and sends VIDEO_LOADING again.
        ReadyAdCount = Mathf.Max(0, ReadyAdCount - 1);

        if (ReadyAdCount <= 0 && StateUpdateEvent != null)
        {
            StateUpdateEvent(ADState.VIDEO_LOADING);
        }
        Logger.I("RemoveReadyAd");
    }

    public bool IsCanShow()
    {
        if (!hasInited)
        {
            Logger.I("RewardAdsManager not inited");
            // Index -1 is logged under the name "NoAds", followed by "AdsNotInited" from
            // AdImpresstionState.
            reportAdImpresstionState(-1);
            return false;
        }
        // This needs at least one ready report and no show in progress. isShowing is cleared by
        // HandleAdResult, or by ShowAd when nothing could play.
        return ReadyAdCount>0 && hasInited && !isShowing;
    }

    public void RegisterAdStateUpCallback(StateUpdate callback)
    {
        StateUpdateEvent += callback;
    }

    public void UnregisterAdStateUpCallback(StateUpdate callback)
    {
        StateUpdateEvent -= callback;
    }

    /// <summary>
    /// True while Time.time, in seconds since startup, is still below QueueResetInterval.
    /// </summary>
    bool isInQueueResetTime()
    {
        return (Time.time - mConfig.QueueResetInterval) < 0;
    }

    /// <summary>
    /// A PlayCount of 2 gives eReady; a PlayCount of 0 or below gives eNocap_incap.
    /// </summary>
    AdResultReason HasShowChange(AdBase ad)
    {
        AdResultReason reason = AdResultReason.eReady;
        if (ad.PlayCount > 0)
        {
            reason = AdResultReason.eReady;
        }
        else
        {
            reason = AdResultReason.eNocap_incap;
        }
        return reason;
    }

    /// <summary>
    /// Returns the index of the first provider that is within its cap and reported ready by
    /// CanShow, and records its id and placement. Each provider checked before it gets its skip
    /// reason stored. Returns -1 when none qualifies.
    /// </summary>
    int queryAdStatus()
    {
        int readyIndex = -1;
        AdBase ad;
        for (int i = 0; i < rewardAdList.Count; ++i)
        {
            ad = rewardAdList[i];
            AdResultReason has = HasShowChange(ad);
            if (has == AdResultReason.eReady)
            {
                AdResultReason reason = ad.CanShow();
                if (reason == AdResultReason.eReady)
                {
                    readyIndex = i;
                    mCurrentId = ad.GetId();
                    mCurPlacementId = ad.PlacementId;
                    Logger.I("RewardAdsManager ad ready  : " + ad.PlacementId);
                    break;
                }
                else
                {
                    Logger.I("RewardAdsManager ad not ready  : " + ad.PlacementId);
                    mFailedreason[ad.PlacementId] = reason;
                }
            }
            else
            {
                mFailedreason[ad.PlacementId] = has;
            }
        }
        return readyIndex;
    }

    /// <summary>
    /// An index past the end of the list logs nothing, and neither does an EveryPlayCount above 10.
    /// </summary>
    void reportAdImpresstionState(int index)
    {
        if(index >= rewardAdList.Count)
        {
            return;
        }
        System.Text.StringBuilder mBuilder = new System.Text.StringBuilder();
        string nameofAd = string.Empty;
        if (index < 0)
        {
            nameofAd = "NoAds";
        } else
        {
            var ad = rewardAdList[index];
            nameofAd = ad.GetName();
        }
        int playcount = Singleton<CommonDataManager>.Instance.EveryPlayCount;
        if(playcount>10)
        {
            return;
        }
        mBuilder.Append(nameofAd);
        mBuilder.Append(AdImpresstionState);
        Singleton<EventLogger>.Instance.LogEvent("new_video_config", playcount.ToString(), mBuilder.ToString());
    }

    /// <summary>
    /// Calls CanShow on every provider and appends "_NAME_State" for each, for example
    /// "_FACEBOOK_Ready_VUNGLE_Loading".
    /// </summary>
    public string AdImpresstionState
    {
        get {
            if (!hasInited)
            {
                return "AdsNotInited";
            }
            System.Text.StringBuilder mBuilder = new System.Text.StringBuilder();
            AdBase ad;
            for (int i = 0; i < rewardAdList.Count; ++i)
            {
                ad = rewardAdList[i];
                var reason = ad.CanShow();
                mBuilder.Append("_"+ad.GetName() +"_" + ParseReason(reason));
            }
            return mBuilder.ToString();
        }
    }
    string ParseReason(AdResultReason reason)
    {
        switch (reason)
        {
            case AdResultReason.eIsloading: return "Loading";
                case AdResultReason.eNocap_incap: return "NoCap";
                case AdResultReason.eReady: return "Ready";
                // Any reason other than the three listed is reported as "Fail".
                default: return "Fail";

        }
    }

    /// <summary>
    /// Logs the chosen index, queue flag, force flag and configured count, then each earlier
    /// provider with the reason queryAdStatus stored. For example, "1/n/k/False/3-0/eIsloading/2".
    /// An earlier placement with no stored reason shows "error".
    /// </summary>
    void reportAdFailReason(int _index, string eventName,bool force = false)
    {
        if (_index >= rewardAdList.Count)
        {
            return;
        }
        System.Text.StringBuilder mBuilder = new System.Text.StringBuilder();
        string placeId = rewardAdList[_index].PlacementId;
        string isInQueue = isInQueueResetTime() ? "y" : "n";
        mBuilder.Append(string.Format("{0}/{1}/k/{2}/{3}", _index.ToString(), isInQueue, force, mConfig.GetPlacementCount(placeId))); 
        for (int i = (_index - 1); i >= 0; --i)
        {
            placeId = rewardAdList[i].PlacementId;
            if (mFailedreason.ContainsKey(placeId))
            {
                mBuilder.Append(string.Format("-{0}/{1}/{2}", i.ToString(), mFailedreason[placeId], mConfig.GetPlacementCount(placeId)));
            }
            else {
                mBuilder.Append(string.Format("-{0}/{1}/{2}", i.ToString(),"error", mConfig.GetPlacementCount(placeId)));
            }
        }
        Logger.I("AdFailReason:" + mBuilder.ToString());
        Singleton<EventLogger>.Instance.LogEvent(eventName, _index.ToString(), mBuilder.ToString());
    }

    public void ShowAd(string places, SendResult sender, WillStart willStartCallback = null)
    {
        // isShowing is set before the attempt. It is reset by the ad result callback, or below when
        // nothing could play.
        isShowing = true;

        // The first pass honors play caps. The second, with force true, also accepts providers
        // whose cap is used up, as long as CanShow reports ready.
        bool result = TryShow(sender, willStartCallback, places);
        if (!result)
        {
            result = TryShow(sender, willStartCallback, places, true);
        }
        // When both passes fail, the sender is never called; only the impression failure is
        // reported.
        if (!result)
        {
            isShowing = false;
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
        }
        // While FirstAdRemote is set, logs whether a remote SDK config string exists, then clears
        // the flag so later calls skip this.
        if (Singleton<CommonDataManager>.Instance.FirstAdRemote)
        {
            var remote = "true";
            if (string.IsNullOrEmpty(Singleton<CommonDataManager>.Instance.VideoSDKConfig))
            {
                remote = "false";
            }
            Singleton<EventLogger>.Instance.LogEvent("config_request", "action", remote);
            Logger.I("config_request"+ remote);
            Singleton<CommonDataManager>.Instance.FirstAdRemote = false;
        }
    }

    /// <summary>
    /// Returns false without setting mSender when no provider both passes the cap check and reports
    /// eReady. The cap check is skipped when force is true.
    /// </summary>
    bool TryShow(SendResult sender, WillStart willStartCallback, string places, bool force = false)
    {
        Logger.I("show reward video forced : " + force);
        for (int i = 0; i < rewardAdList.Count; ++i)
        {
            var ad = rewardAdList[i];
            AdResultReason has = HasShowChange(ad);
            if (force || has == AdResultReason.eReady) {
                AdResultReason status = ad.CanShow();
                if (status == AdResultReason.eReady)
                {
                    // Must be set before ShowAds, because HandleAdResult forwards only to a
                    // non-null mSender.
                    mSender = sender;
                    if(!mShowPlacements.Contains(ad.PlacementId))
                    {
                        mShowPlacements.Add(ad.PlacementId);
                    }
                    Singleton<CommonDataManager>.Instance.EveryAdPlay++;
                    reportAdFailReason(i, "ad_trace");
                    VideoAdReportHelper.ReportVideoAdImpresstionSuccess(ad.GetName());
                    // The start callback is wrapped so a null willStartCallback is never invoked.
                    ad.ShowAds(HandleAdResult, delegate () {
                        if(willStartCallback != null)
                        {
                            willStartCallback();
                        }
                    });
                    Singleton<EventLogger>.Instance.LogEvent("ad_fill_rate", "action", string.Format("{0}_{1}_{2}", places, ad.GetName(), ad.PlacementId));//激励视频展示
                    Singleton<EventLogger>.Instance.LogEvent("play_video_platform", "platform", string.Format("{0}_{1}_{2}", places, ad.GetName(),ad.PlacementId));//dashboard av_platform
                    AppsFlyerLogger.trackEvent("play_video_platform", "platform", string.Format("{0}_{1}_{2}", places, ad.GetName(), ad.PlacementId));
                    Singleton<EventLogger>.Instance.LogEvent("watch_video_"+ Singleton<CommonDataManager>.Instance.MediaSource, "platform", string.Format("{0}_{1}_{2}", places, ad.GetName(), ad.PlacementId));
                    AdReportUtil.ReportRewardGift(ad,places);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only the first result per show reaches the caller, because mSender is cleared after it; a
    /// success also notifies FreeChestManager. isShowing and mCurrentId reset on every call.
    /// </summary>
    void HandleAdResult(AdResult pResult, string name,string placementId)
    {
        if (mSender != null)
        {
            Singleton<EventLogger>.Instance.LogEvent("play_video_platform_result", "PLATFORM", string.Format("Show_{0}_{1}", name, placementId));//dashboard av_platform_result
            if (pResult == AdResult.AD_VIDEO_SUCCESS)
            {
                Singleton<FreeChestManager>.Instance.didFinishWatchingVideo();
            }
            mSender(pResult, name);
            mSender = null;
        }
        mCurrentId = AdId.INVAILD_ID;

        isShowing = false;
    }

    /// <summary>
    /// Passes the message to each provider's HandleMsg in list order.
    /// </summary>
    public void SendMsg(string msg)
    {
        for(int i=0; i<rewardAdList.Count; ++i)
        {
            rewardAdList[i].HandleMsg(msg);
        }
    }
}
