/*
 * Drives the classic-mode score screen on top of BaseScoreView's queue of actions. It adds two
 * steps: uploading an unsynced local score, and the coin-for-ad offer. Each step ends by calling
 * PerformNextAction to hand control on. InitView reads the score, reward label and offer objects
 * from the AllObjects lookup and binds the home and restart buttons. Pressing the ad button shows
 * a rewarded video, or an interstitial when no video can show, and AdCallBack grants the coin
 * reward only on a success result.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using UnityEngine;
using UnityEngine.UI;

public class ClassicScoreView : BaseScoreView
{
	private GameObject _AdsforCoinButton;
	public Button _CoinAdBtn;
	private GameObject _CoinView;
	protected override void BeforeCommonAction () {
		this.AddAction (UploadLocalRecord,false);
    }

	protected override void AfterCommonAction() {
		this.AddAction (ShowVideoTipsView,false);
	}

	protected override void LogEvent () {
		base.LogEvent ();
        // The score goes into one event twice, as text in the label and as the numeric value.
        EventLogger.Instance.LogEventValue("classic_score", "result", ScoreController.Instance.CurrentScore.ToString(), ScoreController.Instance.CurrentScore);
        EventLogger.Instance.LogEvent("show_score_page", "action", "show");

		ReportAdState ("classic_score");
		// The flag is cleared right after logging, so these events fire once per stored flag. The
		// second reports the score divided by 20 with integer division, so a score of 47 logs 2.
		if (CommonDataManager.Instance.IsFirstSolo) {
			EventLogger.Instance.LogEvent ("solo_first_time","action","show");
			EventLogger.Instance.LogEvent ("first_result_solo","action",(ScoreController.Instance.CurrentScore/20).ToString());
			CommonDataManager.Instance.IsFirstSolo = false;
		}
	}

    protected override void InitView() { 
        Text scoreText = AllObjects["TxtScore"].GetComponent<Text>();
        scoreText.text = ScoreController.Instance.CurrentScore.ToString();

		Text coinText = AllObjects["CoinText"].GetComponent<Text>();
		// The reward is shown with a leading plus, so a reward of 50 reads +50.
		coinText.text = "+" + CoinManager.Instance.UrgeVideoReward.ToString();
		// These are kept in fields because ShowVideoTipsView and AdCallBack toggle them later. The
		// button that receives the click comes from the serialized _CoinAdBtn instead.
		_CoinView = AllObjects["CoinView"];

        GameObject noAdBackButton = AllObjects["BtnHome"];
		GameObject noAdRestartButton = AllObjects["BtnYes"];

		_AdsforCoinButton = AllObjects["AdsForCoinButton"];

        // UIEventListener passes the clicked object to both handlers, and neither handler uses it.
        UIEventListener.Get(noAdBackButton).onClick = NoAdClick;
        UIEventListener.Get(noAdRestartButton).onClick = NoAdClickRestart;
    }

	Coroutine coroutine;
	void OnDestroy() {
		if (coroutine != null) {
			StopCoroutine (coroutine);
		}
	}

	private void ShowVideoTipsView() {
		try {
			// _CoinAdBtn is set in the inspector rather than looked up, so all three references
			// are checked. If any is null, the offer is neither shown nor hidden.
			bool exist = (_CoinView != null && _AdsforCoinButton != null && _CoinAdBtn != null);
			// The coin-for-ad offer shows only when the video tip is READY; otherwise it is hidden.
			if (exist && CoinManager.Instance.VideoTipStatus == VideoTipStatus.READY) {
				_CoinView.SetActive (true);
				_AdsforCoinButton.SetActive(true);
				EventLogger.Instance.LogEvent("add_coins_scoreview","classic","show");
				// Listeners are cleared first so that running this step again does not stack a
				// second click handler.
				_CoinAdBtn.onClick.RemoveAllListeners();
				_CoinAdBtn.onClick.AddListener(AdsforCoinClick);
			} else if (exist) {
				_CoinView.SetActive(false);
				_AdsforCoinButton.SetActive(false);
			}
		} finally {
			// Being in finally, the queue advances even if the checks, SetActive or the logging
			// throw.
			PerformNextAction ();
		}
	}

	private void AdsforCoinClick() {
		SoundController.Instance.PlayButtonPress();
		EventLogger.Instance.LogEvent("add_coins_scoreview","classic","click");
		// Rewarded video comes first, and the interstitial is tried only when no video can show;
		// both share one callback and one impression report. If neither can show, only a not-ready
		// failure is reported and no reward follows.
		if (RewardAdsManager.Instance.IsCanShow ()) {
			RewardAdsManager.Instance.ShowAd (VideoAdConst.AD_Location_URGE, AdCallBack);
			VideoAdReportHelper.ReportVideoAdImpresstionSuccess (VideoAdConst.Impresstion_Urge);
		} else {
			if (InterstitialAdsManager.Instance.IsCanShow()) {
				InterstitialAdsManager.Instance.ShowAd (VideoAdConst.AD_Location_URGE, AdCallBack);
				VideoAdReportHelper.ReportVideoAdImpresstionSuccess (VideoAdConst.Impresstion_Urge);
			} else {
				VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
			}
		}

	}
		protected override string AdCallbackLocation {
			get {
				return "solo_end-";
			}
		}
	/// <summary>
	/// Grants the reward for a finished video or a shown interstitial.
	/// </summary>
	private void AdCallBack(AdResult adResult, string name) {
		// Any other result, such as a cancel or failure, returns without granting coins or hiding
		// the button.
		if (adResult != AdResult.AD_VIDEO_SUCCESS && adResult != AdResult.AD_Interstitial_SUCCESS) {
			return;
		}
		// The animation reads UrgeVideoReward before ConfirmUrgeVideoReward runs, so it shows the
		// same amount the label offered in InitView.
		CoinsAnimationController.ShowCoinsAnimation(gameObject, CoinManager.Instance.UrgeVideoReward);
		// The offer button is hidden so the reward is not offered again on this screen.
		_AdsforCoinButton.SetActive(false);
		CoinManager.Instance.ConfirmUrgeVideoReward();
	}

	private void ReportAdState(string location) {
		EventLogger.ReportAdStatus (location);
	}

	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			EventLogger.Instance.LogEvent ("pause_game","action","classic_score");
		}
	}

    void NoAdClick(GameObject go)
    {
		Debug.Log("press no ad click to back home");
		SoundController.Instance.PlayButtonPress();
		EventLogger.Instance.LogEvent("show_score_page", "action", "ClickNoAd");
		ReturnToMenu();
    }

	void NoAdClickRestart(GameObject go)
	{
		EventLogger.Instance.LogEvent("show_score_page", "action", "ClickNoAd");
		SoundController.Instance.PlayButtonPress();
		WindowUtil.ShowNormalWindow ("ClassicView");
		WindowUtil.CloseWindow (gameObject);
		GameController.Instance.ChangeStateToPlay ();
	}

	
	/// <summary>
	/// Only the home button reaches this. After asking for the menu scene restart, it calls
	/// PerformNextAction like the queued steps do.
	/// </summary>
	void ReturnToMenu() {
		FreeChestManager.Instance.didBackingHomeAfterFinishGame();
        BSKSceneManager.RestartMenuScene();
		PerformNextAction ();
    }

	private void UploadLocalRecord() {
		// The post needs both a non-empty user id and the unsynced flag. The score and time
		// sequence come from the player's goal setting, not from ScoreController. Both callbacks
		// are null and PerformNextAction follows at once, so the step never waits for a reply.
		if (!string.IsNullOrEmpty(CommonDataManager.Instance.UserId) && CommonDataManager.Instance.NeedSyncLocalScore) {
			NetworkManager.Instance.PostClassicScore(CommonDataManager.Instance.UserId, GameController.Instance.playerGoalSetting.currentScore, GameController.Instance.playerGoalSetting.GoalTimeSequence, null, null);
		}
		PerformNextAction ();
	}


}
