using System.Collections;
using AudienceNetwork;
using BSKCore;
using UnityEngine;

public sealed class FacebookAds : AdBase
{
    public const string Name = "FACEBOOK";

#if FB_ADS
    private RewardedVideoAd rewardedVideoAd;
#endif
    private HandleResult mResult;
    private int retrytime = 0;
    private int maxRetryTime = 3;
    bool isLoaded = false;
    OnAdStarted onAdStarted;
    bool isLoading;

    public override AdId GetId()
    {
        return AdId.FACEBOOK_ADS;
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
#if FB_ADS
        SetupFacebookVideo();
        rewardedVideoAd.LoadAd();
#endif
    }

#if FB_ADS
    private void SetupFacebookVideo()
    {
        rewardedVideoAd = new RewardedVideoAd(PlacementId);
        rewardedVideoAd.Register(GameController.Instance.gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        rewardedVideoAd.RewardedVideoAdDidLoad = () =>
        {
            Logger.I("RewardedVideoAdDidLoad");
            isLoaded = true;
            retrytime = 0;
            if (PlayCount > 0)
            {
                Singleton<RewardAdsManager>.Instance.AddReadyAd(this);
            }
        };
        rewardedVideoAd.RewardedVideoAdDidFailWithError = (string error) =>
        {
            Logger.I("FacebookAds RewardedVideoAdDidFailWithError: " + error);
            GameController.Instance.StartCoroutine(ReloadAd());
            Singleton<EventLogger>.Instance.LogEvent("ad_failed", "action", "fb-"+error);
        };
        rewardedVideoAd.RewardedVideoAdDidFail = () =>
        {
            Logger.I("FacebookAds RewardedVideoAdDidFail.");
        };
        rewardedVideoAd.RewardedVideoAdWillLogImpression = () =>
        {
            if (onAdStarted != null) {
                onAdStarted();
            }
        };
        rewardedVideoAd.RewardedVideoAdDidClose = () =>
        {
            HandleShowResult(AdResult.AD_VIDEO_CANCEL);
        };
        rewardedVideoAd.RewardedVideoAdComplete = () =>
        {
            HandleShowResult(AdResult.AD_VIDEO_SUCCESS);
        };
    }
#endif
    IEnumerator ReloadAd()
    {
        if (!isLoading)
        {
            isLoading = true;
            Logger.I("FacebookAds Reload Ad");
            ++retrytime;
            if (retrytime < maxRetryTime)
            {
                yield return new WaitForSeconds(ReloadInterval);
#if FB_ADS
                try {
                    rewardedVideoAd.Dispose();
                    SetupFacebookVideo();
                    rewardedVideoAd.LoadAd();
                } catch(System.Exception e) {
                    Logger.E("RewardedVideoAd", e);
                }
#endif
            }
            isLoading = false;
        }
        else
        {
            Logger.I("FacebookAds is Loading");
        }
    }

    public override AdResultReason CanShow()
    {
        if (this.PlayCount <= 0)
        {
            return AdResultReason.eNocap_incap;
        }
#if FB_ADS
        if (isLoaded)
        {
            return AdResultReason.eReady;
        }
        else
#endif
        {
            return AdResultReason.eIsloading;
        }
    }


    public override void ShowAds(HandleResult result, OnAdStarted onAdStarted = null)
    {
        mResult = result;
        this.onAdStarted = onAdStarted;
#if FB_ADS
        rewardedVideoAd.Show();
#endif
        isLoaded = false;
        Singleton<RewardAdsManager>.Instance.RemoveReadyAd();
        ReducePlayCount();
    }

    private void HandleShowResult(AdResult result)
    {
        if (mResult != null)
        {
            mResult(result, GetName(),PlacementId);
            mResult = null;
        }
        Logger.I("reload ad count: " + PlayCount);
        if (PlayCount > 0)
        {
            GameController.Instance.StartCoroutine(ReloadAd());
        }
    }
}
