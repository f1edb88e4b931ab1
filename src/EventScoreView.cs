/*
 * Shows the result screen of an event round, with the score taken from the current game record.
 * Work runs as a chain of queued actions, and each action must call PerformNextAction or the chain
 * stops. The upload is queued from the before-common hook. Resetting the shown flag and the
 * optional coins-for-ad offer are queued from the after-common hook. The home and retry buttons
 * leave the screen. The coin button plays a rewarded ad or an interstitial, and a successful
 * result grants the coin reward through the shared callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BSKCore;
using RenveVel;
using BSKUtil;
using System;

public class EventScoreView : BaseScoreView {

    private const string AD_TAG = "EventScoreView";
    /// <summary>
    /// Used both as the score log event name and as the ad status report tag.
    /// </summary>
    private const string TAG = "event_score";

    public Text _ScoreText;

    public Button _HomeBtn;
    public Button _RetryBtn;

    [SerializeField]
    private GameObject _AdsforCoinButton;
    [SerializeField]
    private GameObject _CoinView;
    [SerializeField]
    private Text _AdsforCoinText;
    public Button _CoinAdBtn;

    protected override void BeforeCommonAction() {
        // UploadEventData calls PerformNextAction itself, so the chain continues even when the
        // upload is skipped.
        AddAction(UploadEventData);
    }

    protected override void AfterCommonAction() {
        // ResetEvent is queued ahead of ShowVideoTipsView, so the shown flag is cleared before the
        // coin offer is checked.
        AddAction(ResetEvent);
        AddAction(ShowVideoTipsView);
    }

    protected override void InitView() {

        // EventScore falls back to 0 when there is no current event or game record.
        _ScoreText.text = EventScore.ToString();

        // Listeners are removed before adding, so repeated InitView calls never stack duplicate
        // handlers.
        _HomeBtn.onClick.RemoveAllListeners();
        _HomeBtn.onClick.AddListener(NoAdClick);

        _RetryBtn.onClick.RemoveAllListeners();
        _RetryBtn.onClick.AddListener(NoAdClickRestart);

        _AdsforCoinText.text = Singleton<CoinManager>.Instance.UrgeVideoReward.ToString();
    }

    protected override void LogEvent() {
        if (Singleton<EventManager>.Instance.CurrentEvent != null) {
            // The score is logged after integer division by 10, as both label and value. For
            // example, 137 is logged as 13.
            Singleton<EventLogger>.Instance.LogEventValue(TAG, GetEventName(Singleton<EventManager>.Instance.CurrentEvent.config), (EventScore/10).ToString(), EventScore/10);
            Singleton<EventLogger>.Instance.LogEvent("play_event_times", GetEventName(Singleton<EventManager>.Instance.CurrentEvent.config), "play");
        }
        // Logs 0 when the device has no network, and 1 for any reachable network.
        Singleton<EventLogger>.Instance.LogEvent("internet_when_result", "result", Application.internetReachability == NetworkReachability.NotReachable ? "0" : "1");
        EventLogger.ReportAdStatus(TAG);
    }

    private void ResetEvent() {
        Singleton<EventManager>.Instance.HasShow = false;
        PerformNextAction();
    }

    private string GetEventName(EventConfigModel model) {
        // Stays solo for any eventType outside the four listed modes.
        string name = "solo";
        switch (model.eventType) {
            case (int)ModeType.CrazyHoops:
                name = "crazy";
                break;
            case (int)ModeType.Clearkiller:
                name = "solo";
                break;
            case (int)ModeType.StarEater:
                name = "start";
                break;
            case (int)ModeType.Combo:
                name = "combo";
                break;
        }
        return name;
    }

    private void ShowVideoTipsView()
    {
        try
        {
            // All three references must be assigned. If any one is missing, nothing is toggled,
            // but the chain still advances.
            var couldShow = _CoinView != null && _AdsforCoinButton != null && _CoinAdBtn != null;
            // A READY status shows the offer and binds the click. Any other status hides both the
            // coin view and the button.
            if (couldShow && Singleton<CoinManager>.Instance.VideoTipStatus == VideoTipStatus.READY)
            {
                _CoinView.SetActive(true);
                _AdsforCoinButton.SetActive(true);
                Singleton<EventLogger>.Instance.LogEvent("add_coins_scoreview", "event", "show");
                _CoinAdBtn.onClick.RemoveAllListeners();
                _CoinAdBtn.onClick.AddListener(AdsforCoinClick);
            }
            else if (couldShow)
            {
                _CoinView.SetActive(false);
                _AdsforCoinButton.SetActive(false);
            }
            PerformNextAction();
        }
        catch (Exception)
        {
            // An exception anywhere in the checks or logging is swallowed, and the chain is
            // advanced anyway.
            PerformNextAction();
        }

    }

    private void AdsforCoinClick()
    { 
        Singleton<EventLogger>.Instance.LogEvent("add_coins_scoreview", "event", "click");
        Singleton<SoundController>.Instance.PlayButtonPress();
        // A rewarded ad is preferred. An interstitial is the fallback, and the same callback
        // grants the reward for a finished video or a shown interstitial.
        if (Singleton<RewardAdsManager>.Instance.IsCanShow()) {
            Singleton<RewardAdsManager>.Instance.ShowAd(VideoAdConst.AD_Location_URGE, UrgeAdCallBack, null);

            VideoAdReportHelper.ReportVideoAdImpresstionSuccess(VideoAdConst.Impresstion_Urge);
        } else if (Singleton<InterstitialAdsManager>.Instance.IsCanShow()) {
            Singleton<InterstitialAdsManager>.Instance.ShowAd(VideoAdConst.AD_Location_URGE, UrgeAdCallBack, null);

            VideoAdReportHelper.ReportVideoAdImpresstionSuccess(VideoAdConst.Impresstion_Urge);
        } else {
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
        }

        // The button is hidden after every click, whether an ad was shown or not.
        _AdsforCoinButton.SetActive(false);
    }

    private void UploadEventData() {
        // The upload needs both the current event and its game record. If either is null, it is
        // skipped without notice.
        if (Singleton<EventManager>.Instance.CurrentEvent != null && Singleton<EventManager>.Instance.CurrentGameRecord != null) {
            Singleton<EventManager>.Instance.UploadEventRecord(Singleton<EventManager>.Instance.CurrentEvent.event_id, EventScore,
                Singleton<EventManager>.Instance.CurrentGameRecord.GoalTimeSequence);
        }
        PerformNextAction();
    }

    private int EventScore {
        get {
            if (Singleton<EventManager>.Instance.CurrentEvent == null || Singleton<EventManager>.Instance.CurrentGameRecord == null)
            {
                return 0;
            }
            return Singleton<EventManager>.Instance.CurrentGameRecord.PlayScore;
        }
    }

    private void NoAdClick() {
        Logger.I("press no ad click to back home", "Logger");
        Singleton<SoundController>.Instance.PlayButtonPress();
        Singleton<EventLogger>.Instance.LogEvent("show_score_page", "action", "ClickNoAd");
        // Closes this window, tells the chest manager the player is heading home, then loads the
        // menu scene.
        ReturnToMenu();
    }

    private void NoAdClickRestart() {
        Singleton<EventLogger>.Instance.LogEvent("show_score_page", "action", "ClickNoAd");
        Singleton<SoundController>.Instance.PlayButtonPress();
        MonoSingleton<GameController>.Instance.ChangeStateToPlay();
        // The Event pattern is set before the main scene reloads, so the new scene starts in event
        // mode.
        Singleton<UserDataManager>.Instance.CurrentPattern = BSKGameModel.Event;
        BSKSceneManager.LoadMainScene();
    }

    private void ReturnToMenu() {
        WindowUtil.CloseWindow(gameObject);
        Singleton<FreeChestManager>.Instance.didBackingHomeAfterFinishGame();
        BSKSceneManager.LoadMenuScene();
    }

    private void UrgeAdCallBack(AdResult adResult, string name) {
        // Only a finished video or a shown interstitial grants coins. Any other result returns
        // with no reward and no log.
        if (adResult != AdResult.AD_VIDEO_SUCCESS && adResult != AdResult.AD_Interstitial_SUCCESS) {
            return;
        }
        // The ad name is appended to the same event_end- prefix that AdCallbackLocation returns.
        Singleton<EventLogger>.Instance.LogEvent("watch_video", "action", "event_end-" + name);
        CoinsAnimationController.ShowCoinsAnimation(gameObject, Singleton<CoinManager>.Instance.UrgeVideoReward);
        _AdsforCoinButton.SetActive(false);
        // The animation shows UrgeVideoReward before ConfirmUrgeVideoReward runs, so it displays
        // the amount that is being granted.
        Singleton<CoinManager>.Instance.ConfirmUrgeVideoReward();
    }

    protected override string AdCallbackLocation {
        get {
            return "event_end-";
        }
    }

}
