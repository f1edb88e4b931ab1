/*
 * Chooses and shows interstitial ads from the priority-ordered list of AdBase providers built by
 * InterstitialAdConfig. Providers report loads and shows through AddReadyAd and RemoveReadyAd,
 * which keep a ready count and notify registered listeners of the READY or LOADING state. ShowAd
 * walks the list in order and shows the first provider that has plays left and reports itself
 * ready. Its result comes back through HandleAdResult to the caller's SendResult. Messages that
 * native SDKs send to the game controller are passed to every provider through SendMsg.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using BSKCore;
using RenveVel;

public class InterstitialAdsManager : Singleton<InterstitialAdsManager>
{
    /// <summary>
    /// Receives the ad result and the provider name, once per shown ad.
    /// </summary>
    public delegate void SendResult(AdResult result, string name);
    public delegate void StateUpdate(ADState state);
    public delegate void WillStart();

    private event StateUpdate StateUpdateEvent;

    /// <summary>
    /// Distinct placement ids that have been shown at least once.
    /// </summary>
    private List<string> mShowPlacements = null;
    private List<AdBase> interstitialAdList = new List<AdBase>();

    /// <summary>
    /// Net count of ready notifications from providers, kept at zero or above; it is not checked
    /// against the providers themselves.
    /// </summary>
    private int ReadyAdCount = 0;

    /// <summary>
    /// Caller's result callback for the ad on screen, cleared once called.
    /// </summary>
    private SendResult mSender = null;

    private string mCurPlacementId = string.Empty;
    private float queryTime = 0;
    private float QUERY_TIME_INTNERVAL = 1f;

    public AdId CurrentId { get { return mCurrentId;} }
    private AdId mCurrentId;

    private InterstitialAdConfig adConfig = null;
    /// <summary>
    /// Last reason, per placement id, that queryAdStatus found a provider not ready;
    /// reportAdFailReason reads it.
    /// </summary>
    private Dictionary<string, AdResultReason> mFailedreason;

    private bool hasInited = false;
    private bool isInitizing = false;


    public void Init()
    {
        // Repeat calls return early, so providers are not initialised and subscribed twice.
        if (hasInited || isInitizing)
        {
            return;
        }

        isInitizing = true;

        adConfig = new InterstitialAdConfig();

        interstitialAdList = adConfig.GetList();
        mShowPlacements = new List<string>();
        mFailedreason = new Dictionary<string, AdResultReason>();

        for (int i = 0; i < interstitialAdList.Count; i++)
        {
            interstitialAdList[i].Init();

            // Lets providers whose SDKs send messages to a named GameObject receive them through
            // the game controller's object.
            interstitialAdList[i].RegisterGameobject(GameController.Instance.gameObject);

            hasInited = true;
            isInitizing = false;
        }

        Logger.I("InterstitialAdsManager 初始化完成");
    }



    public void AddReadyAd()
    {
        ReadyAdCount = ReadyAdCount + 1;

        if(StateUpdateEvent != null)
        {
            StateUpdateEvent(ADState.Interstitial_READY);
        }

        Logger.I("InterstitialAdsManager AddReadyAd");
    }


    public void RemoveReadyAd()
    {
        // Clamped so extra removals cannot push the count negative; listeners hear LOADING only
        // when no ready ad is left.
        ReadyAdCount = Math.Max(0, ReadyAdCount - 1);

        if(ReadyAdCount <= 0)
        {
            if(StateUpdateEvent != null)
            {
                StateUpdateEvent(ADState.Interstitial_LOADING);
            }
        }
        Logger.I("InterstitialAdsManager RemoveReadyAd");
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
    /// Answers from the ready count alone, so it can differ from what TryShow finds when it asks
    /// each provider.
    /// </summary>
    public bool IsCanShow()
    {
        Logger.I("Check ad state");
        if (!hasInited)
        {
            return false;
        }

        return ReadyAdCount > 0;
    }


    /// <summary>
    /// Returns true for the first provider in list order that has plays left (any provider when
    /// force is set) and is ready, storing its id and placement; every provider checked before it
    /// has its failure reason recorded.
    /// </summary>
    private bool queryAdStatus(bool force)
    {
        foreach (AdBase ad in interstitialAdList)
        {
            AdResultReason hasShow = HasShowChange(ad);

            if(force || hasShow == AdResultReason.eReady)
            {
                AdResultReason canShow = ad.CanShow();

                if (canShow == AdResultReason.eReady)
                {
                    mCurrentId = ad.GetId();
                    mCurPlacementId = ad.PlacementId;

                    Logger.I("RewardAdsManager ad ready  : " + ad.PlacementId);
                    return true;
                }
                else
                {
                    mFailedreason[ad.PlacementId] = canShow;
                    Logger.I("RewardAdsManager ad not ready  : " + ad.PlacementId);
                }
            }
            else
            {
                mFailedreason[ad.PlacementId] = hasShow;
            }
        }
        return false;

    }

    private bool isInQueueResetTime()
    {
        // Time.time counts seconds since startup; with an interval of 60, this is true at 45
        // seconds and the trace shows "y".
        return (Time.time - adConfig.QueueResetInterval) < 0;
    }

    /// <summary>
    /// Plays left map to eReady and none to eNocap_incap.
    /// </summary>
    private AdResultReason HasShowChange(AdBase ad)
    {
        
        if (ad.PlayCount > 0)
        {
            return AdResultReason.eReady;
        }

        return AdResultReason.eNocap_incap;
    }
    
    /// <summary>
    /// Builds a trace of the shown index and each higher-priority provider before it. For index 2
    /// it reads "2/n/k/c2-1/eIsloading/c1-0/error/c0", where each cN is GetPlaceMentCount for that
    /// placement and "error" marks a placement with no recorded reason.
    /// </summary>
    private void reportAdFailReason(int _index, string eventName, bool force = false)
    {
        if (_index >= interstitialAdList.Count)
            return;

        StringBuilder builder = new StringBuilder();
        string placeid = interstitialAdList[_index].PlacementId;
        string isInqueue = isInQueueResetTime() ? "y" : "n";

        builder.Append(string.Format("{0}/{1}/k/{2}", _index.ToString(), isInqueue, adConfig.GetPlaceMentCount(placeid)));

        int i = _index;
        i--;
        for (; i >= 0; i--)
        {
            placeid = interstitialAdList[i].PlacementId;

            if (mFailedreason.ContainsKey(placeid))
            {
                builder.Append(string.Format("-{0}/{1}/{2}", i.ToString(), mFailedreason[placeid], adConfig.GetPlaceMentCount(placeid)));
            }
            else
            {
                builder.Append(string.Format("-{0}/{1}/{2}", i.ToString(), "error", adConfig.GetPlaceMentCount(placeid)));
            }
        }
        
        EventLogger.Instance.LogEvent(eventName, _index.ToString(), builder.ToString());
    }


    public void ShowAd(string places, SendResult sender, WillStart willStartCallback = null)
    {
        TryShow(places, sender, willStartCallback, false);
    }

    /// <summary>
    /// Only the first eligible provider in list order is shown; if none qualifies, nothing is
    /// shown, false is returned and sender is never called.
    /// </summary>
    private bool TryShow(string places, SendResult sender, WillStart willStartCallback, bool force = false)
    {
        for(int i = 0; i < interstitialAdList.Count; i ++)
        {
            AdBase ad = interstitialAdList[i];

            Logger.I("IsPlayed check " + ad.GetName());

            AdResultReason hasShow = HasShowChange(ad);

            Logger.I("IsPlayed reason1 " + hasShow.ToString() + ad.GetName());

            if (force || hasShow == AdResultReason.eReady)
            {
                AdResultReason canShow = ad.CanShow();

                Logger.I("IsPlayed reason2 " + canShow.ToString() + ad.GetName());

                if (canShow == AdResultReason.eReady)
                {
                    // Stored before showing, so the result can be routed back even if the provider
                    // reports it straight away.
                    mSender = sender;

                    if (!mShowPlacements.Contains(ad.PlacementId))
                    {
                        mShowPlacements.Add(ad.PlacementId);
                    }

                    reportAdFailReason(i, "interstitial_ad_trace");

                    Logger.I("ymym ad show  : " + interstitialAdList[i].GetName() + "    " + interstitialAdList[i].PlacementId);

                    // willStartCallback is wrapped, so the provider can call onAdStarted even when
                    // the caller passed no callback.
                    ad.ShowAds(new AdBase.HandleResult(HandleAdResult), () =>
                    {
                        if (willStartCallback != null)
                        {
                            willStartCallback();
                        }
                    });

                    EventLogger.Instance.LogEvent("play_ins_platform", "platform", string.Format("{0}_{1}_{2}", places, ad.GetName(), ad.PlacementId));
                    EventLogger.Instance.LogEvent("watch_video_" + CommonDataManager.Instance.MediaSource, "platform", ad.GetName());

                    AppsFlyerLogger.trackEvent("play_ins_platform", "platform", string.Format("{0}_{1}_{2}", places, ad.GetName(), ad.PlacementId));

                    AdReportUtil.ReportInterstitalGift(ad, places);
                    return true;
                }
            }
        }
        
        return false;
    }


    /// <summary>
    /// Forwards each result to the caller once, then clears the current id.
    /// </summary>
    void HandleAdResult(AdResult pResult, string name, string placementId)
    {
        if (mSender != null)
        {
            mSender(pResult, name);
            mSender = null;
        }
        mCurrentId = AdId.INVAILD_ID;
    }


    public void SendMsg(string msg)
    {
        // Every provider receives every message and filters by its content in its own HandleMsg.
        for (int i = 0; i < interstitialAdList.Count; i++)
        {
            interstitialAdList[i].HandleMsg(msg);
        }
    }
}
