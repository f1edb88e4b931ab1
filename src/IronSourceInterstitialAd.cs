/*
 * Provides IronSource interstitial ads to InterstitialAdsManager through the AdBase interface.
 * Init splits the configured id into two parts, initialises the SDK for interstitials, subscribes
 * its events and schedules the first load after 30 seconds. Ready events raise the manager's ready
 * count while plays remain, and ShowAds lowers it. The closed event reports success to the caller
 * and schedules the next load through RequestAd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BSKCore;








public class IronSourceInterstitialAd : AdBase
{
    public const string Name = "IRONSOURCE_INTERSTITAL";
    private int maxRetryTime = 3;
    private AdBase.HandleResult mResult;
    private AdBase.OnAdStarted onAdStarted;
    /// <summary>
    /// Delay in seconds before the first load after Init.
    /// </summary>
    private float firstInterval = 30;
    private int retrytime = 0;
    private bool isLoaded;

    private bool isDebug = false;

    public override AdId GetId()
    {
        return AdId.IRONSOURCE_INTERSTITIAL;
    }

    public override string GetName()
    {
        return Name;
    }

    public override void Init()
    {
        // Two colon-separated parts: the placement name used when showing and the id passed to
        // IronSource.Agent.init; an id without a colon has no ids[1], so the indexing throws.
        string[] ids = mPlacementConfig.PlacementId.Split(':');
        PlayCount = mPlacementConfig.Count;
        PlacementId = ids[0];
        AdsId = ids[1];

        if (isDebug)
        {
            PlacementId = "DefaultInterstitial";
            AdsId = "YOUR_IRONSOURCE_APP_KEY";
        }

        IronSource.Agent.init(AdsId, IronSourceAdUnits.INTERSTITIAL);

        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

        GameController.Instance.StartCoroutine(RequestAd(firstInterval));

        Logger.I("IronSourceInterstitialAd init  PlacementId " + PlacementId + " appid " + AdsId);
    }

    IEnumerator RequestAd(float waitInSecond)
    {
        yield return new WaitForSeconds(waitInSecond);
        // A load is requested only if no ad is ready and retrytime is below the limit; a ready
        // event resets retrytime to 0.
        if (!IronSource.Agent.isInterstitialReady() && retrytime < maxRetryTime)
        {
            Logger.E("ironsource Interstitial ad reload");
            IronSource.Agent.loadInterstitial();
        }
    }

    public override AdResultReason CanShow()
    {
        // A provider with no plays left is reported as capped before the SDK is asked.
        if (PlayCount <= 0)
        {
            return AdResultReason.eNocap_incap;
        }

        if (IronSource.Agent.isInterstitialReady())
        {
            return AdResultReason.eReady;
        }

        return AdResultReason.eIsloading;
    }


    public override void ShowAds(AdBase.HandleResult mResult, AdBase.OnAdStarted onAdStarted = null)
    {
        Logger.I("ironsource Interstitial show ad ");

        this.mResult = mResult;
        this.onAdStarted = onAdStarted;
        
        IronSource.Agent.showInterstitial(PlacementId);
        ReducePlayCount();

        InterstitialAdsManager.Instance.RemoveReadyAd();
    }


    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        Logger.E("ironsource Interstitial ad " + error.ToString());

        // Each load failure schedules another attempt after ReloadInterval.
        GameController.Instance.StartCoroutine(RequestAd(ReloadInterval));
    }

    void InterstitialAdShowSucceededEvent()
    {
        Logger.I("ironsource Interstitial show success");
    }

    /// <summary>
    /// A failed show only logs; the caller's callback stays set and no reload is scheduled here.
    /// </summary>
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        Logger.E("ironsource Interstitial ad " + error.ToString());
    }

    void InterstitialAdClickedEvent()
    {
        Logger.I("ironsource Interstitial ad click");
    }

    void InterstitialAdClosedEvent()
    {
        HandleAdResult(AdResult.AD_Interstitial_SUCCESS);

        Logger.I("ironsource Interstitial ad closed");
    }

    void InterstitialAdReadyEvent()
    {

        // Ready events after the plays run out are not passed on to the manager.
        if (PlayCount > 0)
        {
            if (IronSource.Agent.isInterstitialReady())
            {
                Logger.I("ironsource Interstitial ad ready");
                InterstitialAdsManager.Instance.AddReadyAd();
                retrytime = 0;
            }
        }
        Logger.I("ironsource Interstitial ad readyevent");
    }

    void InterstitialAdOpenedEvent()
    {
        Logger.I("ironsource Interstitial ad open");
    }

    private void HandleAdResult(AdResult result)
    {
        // The next load is scheduled only when a pending result was reported, so one reload
        // follows each show.
        if (mResult != null)
        {
            mResult(result, GetName(), PlacementId);
            mResult = null;

            GameController.Instance.StartCoroutine(RequestAd(ReloadInterval));
        }
    }
}
