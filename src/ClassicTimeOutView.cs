/*
 * Shows the solo-mode timeout panel: the current score, a five-second draining bar, and buttons to
 * give up or watch a reward video. Awake collects the panel's children by name and starts the
 * timer, and Start binds the buttons and fills in the score. Giving up, or letting the bar empty,
 * requests the score screen and closes the panel. A successful ad broadcasts the time-rewind
 * notification, resumes play and then closes the panel. While an ad is pending,
 * isWatchingLifeVideo keeps the empty bar from auto-continuing; it is cleared again on any
 * non-success result.
 */
using BSKUtil;
using BSKCore;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using RenveVel;
/// <summary>
/// 游戏超时面板:点击跳过倒计时继续游戏,点击看广告继续,倒计时超时展示积分界面
/// </summary>
public class ClassicTimeOutView : MonoBehaviour
{
    //可倒流时间
    const float TOTAL_TIME = 5f;
    float leftTime;
    /// <summary>
    /// Child objects of this panel keyed by name. InitView reads five fixed keys and throws if any
    /// of them is absent.
    /// </summary>
    Dictionary<string, GameObject> allObjects;

    /// <summary>
    /// Assigned in InitView from the "ImgSilder" child. Unity runs Start before the first
    /// FixedUpdate, so UpdateTimeSlider always sees it set.
    /// </summary>
    Image _ImgSlider;
    float updateTime;

    bool isScoreViewShow;  // 是否显示积分界面

    bool isWatchingLifeVideo;

    void Awake()
    {
        allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        InitData();

        Singleton<EventLogger>.Instance.LogEvent("save_me", "solo", "display");
    }


    void Start()
    {
        Logger.I("ClassicTimeOutView show");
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
        GameObject goButton = allObjects["BtnContinue"];
         UIEventListener.Get(goButton).onClick = ClickContinue;
        GameObject goWatchAds = allObjects["BtnWatchAds"];
        UIEventListener.Get(goWatchAds).onClick = ClickWatchAds;

        // Tapping the timer bar also asks for an ad.
        UIEventListener.Get(allObjects["TimeSlider"]).onClick = ClickWatchAds;

        _ImgSlider = allObjects["ImgSilder"].GetComponent<Image>();
        Text txtScore = allObjects["TxtScore"].GetComponent<Text>();
        // The score is written once when the panel starts and is not refreshed afterwards.
        txtScore.text = Singleton<ScoreController>.Instance.CurrentScore.ToString();
    }

    void ClickContinue(GameObject go)
    {
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
        // Logs the goal setting's current score divided by 10 as the give-up value.
        Singleton<EventLogger>.Instance.LogEvent("score_when_giveup", "solo", (MonoSingleton<GameController>.Instance.playerGoalSetting.currentScore / 10).ToString());

        if (!isScoreViewShow) // 没有显示积分界面的情况下 需要把积分界面显示出来
        {
            isScoreViewShow = !isScoreViewShow;
            Singleton<NotificationController>.Instance.SendNotification((uint)NotificationMsg.ShowScore);
        }

        WindowUtil.CloseWindow(gameObject);

    }

    private void ClickWatchAds(GameObject go)
    {
        Singleton<EventLogger>.Instance.LogEvent("save_me", "solo", "ClickWatch");
        // Only reward videos are tried here, with no interstitial fallback and no pause. If no
        // video is ready, the bar keeps draining.
        bool hasVideo = Singleton<RewardAdsManager>.Instance.IsCanShow();
        if (hasVideo)
        {
            Singleton<RewardAdsManager>.Instance.ShowAd("SoloTimeoutView", AdCallBack);
            isWatchingLifeVideo = true;
        }
        else 
        {
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
        }

    }

    void AdCallBack(AdResult adResult,string name)
    {
        try
        {
            // Successful results notify first and close the panel last. Failure, cancel and any
            // unlisted result clear the flag so the countdown can take over again.
            switch (adResult)
            {

                case AdResult.AD_VIDEO_SUCCESS:
                    Singleton<EventLogger>.Instance.LogEvent("watch_video", "action", string.Format("time_out-{0}" , name));
                    Singleton<NotificationController>.Instance.SendNotification((uint)NotificationMsg.BeginTimeTurning);
                    ResumeState(true);
                    WindowUtil.CloseWindow(gameObject);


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

                    Singleton<EventLogger>.Instance.LogEvent("interstitial_ad_show", "action", string.Format("time_out-{0}" , name));

                    Singleton<NotificationController>.Instance.SendNotification((uint)NotificationMsg.BeginTimeTurning);

                    ResumeState(true);

                    WindowUtil.CloseWindow(gameObject);

                    break;

                default:

                    ResumeState(false);

                    isWatchingLifeVideo = false;

                    break;
            }
        }
        catch (Exception e)
        {
            Logger.E("classic timeout:", e);
        }
    }

    /// <summary>
    /// Play is resumed in every case. A non-success result additionally sets the wait-for-ad state
    /// right after.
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
        // The bar's fill is clamped at 0, so it reads exactly 0 once leftTime goes negative. This
        // ends the run unless an ad is pending.
        if (_ImgSlider.fillAmount == 0 && !isWatchingLifeVideo)
        {
            // 本局结束一切都重头再来
            ClickContinue(null);
            return;
        }

        // Example: if ticks arrive 0.02 s apart, each one removes 0.02 s, and the fill falls by
        // 0.004 per tick from 1.
        leftTime -= (Time.time - updateTime);
        updateTime = Time.time;
        _ImgSlider.fillAmount = leftTime / TOTAL_TIME;
    }


   

  

   



}
