/*
 * Shows a five-second countdown panel when a challenge run times out. Giving up requests the score
 * screen and closes the panel. Watching an ad closes the panel on success and broadcasts the
 * time-rewind notification. Awake logs the display event and resets the timer, Start wires the
 * three buttons, and FixedUpdate drains the slider image until it is empty. The
 * isWatchingLifeVideo flag is set when an ad is requested and cleared when it fails or is
 * cancelled; while it is set, an empty slider does not auto-continue. Game state changes go
 * through GameController.
 */
using BSKUtil;
using BSKCore;
using UnityEngine;
using System;
using UnityEngine.UI;
using RenveVel;
/// <summary>
/// 挑战模式超时界面:点击继续显示积分界面,看广告后时光倒流,倒计时结束自动继续
/// </summary>
public class AdvTimeoutView : MonoBehaviour
{
    //倒流界面关闭时间
    const float TOTAL_TIME = 5f;
    /// <summary>
    /// Seconds remaining. This can drop below zero, but Unity clamps the slider fill computed from
    /// it to the 0 to 1 range.
    /// </summary>
    float leftTime;
    /// <summary>
    /// Time.time at the previous tick, so each tick subtracts only the time elapsed since the last
    /// one.
    /// </summary>
    float updateTime;
    [SerializeField] Image _ImgSlider;
    [SerializeField] GameObject _ContinueBtn;
    [SerializeField] GameObject _WatchAdBtn;
    [SerializeField] GameObject _CountDownBtn;
  

    private bool isScoreViewShow;

    private bool isWatchingLifeVideo;

    void Awake()
    {
        InitData();
        Singleton<EventLogger>.Instance.LogEvent("save_me", "challenge", "display");
    }

    void Start()
    {
        InitView();
    }
    void InitData()
    {
        updateTime = Time.time;
        isScoreViewShow = false;
        leftTime = TOTAL_TIME;
    }


    void InitView()
    {
        UIEventListener.Get(_ContinueBtn).onClick = ClickContinue;
        UIEventListener.Get(_WatchAdBtn).onClick = ClickWatchAds;
        // Tapping the countdown bar itself counts as a request to watch an ad, the same as the ad
        // button.
        UIEventListener.Get(_CountDownBtn).onClick = ClickWatchAds;
    }


    void ClickContinue(GameObject go)
    {
        // Giving up, whether by tap or by timeout, is reported as a cancelled video impression.
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
        if (!isScoreViewShow) // 没有显示积分界面的情况下 需要把积分界面显示出来
        {
            // The flag is raised before notifying, so this panel requests the score screen at most
            // once.
            isScoreViewShow = !isScoreViewShow;
            Singleton<NotificationController>.Instance.SendNotification((uint)NotificationMsg.ShowScore);
        }
        WindowUtil.CloseWindow(gameObject);
    }

    void ClickWatchAds(GameObject go)
    {
        Singleton<EventLogger>.Instance.LogEvent("save_me", "challenge", "ClickWatch");

        // A reward video is preferred and an interstitial is the fallback. If neither is ready,
        // the failure is only reported and the countdown keeps running.
        if (Singleton<RewardAdsManager>.Instance.IsCanShow())
        {
            // Only the reward-video path pauses the game before showing the ad.
            MonoSingleton<GameController>.Instance.ChangeStateToPause();
            Singleton<RewardAdsManager>.Instance.ShowAd("SoloTimeoutView", AdCallBack);
            isWatchingLifeVideo = true;
        }
        else if (Singleton<InterstitialAdsManager>.Instance.IsCanShow())
        {
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
            Singleton<InterstitialAdsManager>.Instance.ShowAd("SoloTimeoutView", AdCallBack);
            isWatchingLifeVideo = true;
        }
        else
        {
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
        }
    }

    private void AdCallBack(AdResult adResult,string name)
    {
        try
        {
            
            // Both success results close the panel and start the rewind. Every other result clears
            // the watching flag. If the countdown reached zero during the ad, the next FixedUpdate
            // then gives up.
            switch (adResult)
            {
                case AdResult.AD_VIDEO_SUCCESS:

                    Singleton<EventLogger>.Instance.LogEvent("watch_video", "action", "time_out-"+ name);
                    WindowUtil.CloseWindow(gameObject);
                    Singleton<NotificationController>.Instance.SendNotification((uint)NotificationMsg.BeginTimeTurning);

                    ResumeState(true);



                    break;
                case AdResult.AD_VIDEO_FAILED:


                    isWatchingLifeVideo = false;

                    ResumeState(false);
                    break;

                case AdResult.AD_VIDEO_CANCEL:

                    isWatchingLifeVideo = false;

                    ResumeState(false);


                    break;

                case AdResult.AD_Interstitial_SUCCESS:

                    Singleton<EventLogger>.Instance.LogEvent("interstitial_ad_show", "action", "time_out-"+ name);

                    WindowUtil.CloseWindow(gameObject);
                    Singleton<NotificationController>.Instance.SendNotification((uint)NotificationMsg.BeginTimeTurning);

                    ResumeState(true);

                    break;

                default:

                    isWatchingLifeVideo = false;

                    ResumeState(false);

                    break;
            }
        }
        catch (Exception e)
        {
            Logger.E("AdvTImeoutAd Error", e);
        }
    }

    /// <summary>
    /// Always returns the game to play first. For a failed or skipped ad, it then moves on to the
    /// wait-for-ad state.
    /// </summary>
    private void ResumeState(bool isAdSuccess)
    {
        //广告展示完成
        MonoSingleton<GameController>.Instance.ChangeStateToPlay();

        //广告加载失败
        if (!isAdSuccess)
        {
            MonoSingleton<GameController>.Instance.ChangeStateToWaitForAd();
        }
    }

    void FixedUpdate()
    {
        UpdateTimeSlider();
    }

    void UpdateTimeSlider()
    {
        // Example: after 2 s, leftTime is 3 and the fill is 3/5 = 0.6. Once leftTime passes zero,
        // the fill reads 0 and the next tick gives up through ClickContinue, unless an ad is
        // showing.
        if (_ImgSlider.fillAmount == 0 && !isWatchingLifeVideo)
        {
            ClickContinue(null);
            return;
        }

        leftTime -= (Time.time - updateTime);
        updateTime = Time.time;
        _ImgSlider.fillAmount = leftTime / TOTAL_TIME;


    }



}
