/*
 * Drives the AppLovin rewarded interstitial as an AdBase provider. Init configures and initialises
 * the SDK and starts a load. The SDK then sends string messages to the GameObject registered in
 * RegisterGameobject, which arrive in HandleMsg and are matched by substring. Loads mark the
 * provider ready in RewardAdsManager, an approved reward reports success to the caller, and failed
 * or hidden ads trigger reloads through ReloadAd.
 */
using UnityEngine;
using System.Collections;
using BSKCore;

public sealed class AppLovinAds : AdBase
{
    public const string Name = "APPLOVIN";
    public bool showInfoLogs;
    public bool showDebugLogs;
    public bool showWarningLogs = true;
    public bool showErrorLogs = true;
    private bool isDebug = false;
    private int retrytime = 0;
    private int maxRetryTime = 3;
    private AdBase.HandleResult mResult;
    public override AdId GetId()
    {
        return AdId.APPLOVING;
    }


    public override string GetName()
    {
        return Name;
    }

    public override void Init()
    {
        PlacementId = mPlacementConfig.PlacementId;
        PlayCount = mPlacementConfig.Count;
        // The configured placement id is used as the SDK key.
        AppLovin.SetSdkKey(PlacementId);
        AppLovin.InitializeSdk();
        AppLovin.LoadRewardedInterstitial();
    }

    public override AdResultReason CanShow()
    {
        if (AppLovin.IsIncentInterstitialReady())
        {
            return AdResultReason.eReady;
        }

        return AdResultReason.eIsloading;
    }

    public override void ShowAds(AdBase.HandleResult result, AdBase.OnAdStarted onAdStarted = null)
    {
        mResult = result;

        AppLovin.ShowRewardedInterstitial();
        RewardAdsManager.Instance.RemoveReadyAd();

        ReducePlayCount();

        // onAdStarted runs right after the show request, not on an SDK event.
        if (onAdStarted != null)
        {
            onAdStarted();
        }
    }

    public override void RegisterGameobject(GameObject go)
    {
        AppLovin.SetUnityAdListener(go.name);
    }

    public override void HandleMsg(string ev)
    {
        Logger.I("Apploving " + ev);
        // Only an approved reward reports a result to the caller; no message handled here reports
        // a cancel.
        if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            handleSuccess();
        }
        else if (ev.Contains("LOADEDREWARDED"))
        {
            Logger.I(ev);
            retrytime = 0;
            RewardAdsManager.Instance.AddReadyAd(this);
        }
        else if (ev.Contains("LOADREWARDEDFAILED"))
        {
            // Failed loads take the counted, delayed retry path.
            GameController.Instance.StartCoroutine(ReloadAd(true));
        }
        else if (ev.Contains("HIDDENREWARDED"))
        {
            // A hidden ad reloads at once, without a delay and without counting toward retrytime.
            GameController.Instance.StartCoroutine(ReloadAd(false));
        }
    }



    IEnumerator ReloadAd(bool isRetry = true)
    {

        if (!isRetry)
        {
            PreloadAd();
            Logger.I("AppLovinAds Reload Ad");
        }
        else
        {
            // retrytime is reset when an ad loads, so after two failed retries in a row, failed
            // loads stop being retried.
            retrytime++;

            if (retrytime < maxRetryTime)
            {
                yield return new WaitForSeconds(ReloadInterval);

                PreloadAd();

                Logger.I("AppLovinAds Reload Ad");
            }
        }
        
    }

    private void PreloadAd()
    {
        AppLovin.LoadRewardedInterstitial();
    }

    void handleSuccess()
    {
        if (mResult != null)
        {
            mResult(AdResult.AD_VIDEO_SUCCESS, GetName(), PlacementId);
            mResult = null;
        }

        Logger.I("reload ad count: " + PlayCount);


        if (PlayCount > 0)
        {
            // Uses the default isRetry, so this reload waits ReloadInterval and counts against
            // retrytime like a failed load.
            GameController.Instance.StartCoroutine(ReloadAd());
        }
    }
}
