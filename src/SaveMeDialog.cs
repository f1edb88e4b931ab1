/*
 * Runs the revive prompt: a countdown bar follows the ball, and the player can pay coins or watch
 * a rewarded video to keep playing. InitView asks CoinManager for the revive status and shows the
 * coin or video button, or opens the score view when the status is none of COIN, VIDEO or
 * NOT_ENOUGH_COIN. A successful revive resumes play, sends REVIVE, counts the retry and closes the
 * dialog; an empty bar or the continue button sends REVIVEFAIL instead. When coins are short, a
 * buy-coins window opens with time frozen. Two notifications then finish the purchase and report
 * when that window closed, so the countdown can leave out the paused span.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaveMeDialog : MonoBehaviour {
	[SerializeField]
	private GameObject _TimeSlider;
	[SerializeField]
	private Button _ReviveButton;
	[SerializeField]
	private Button _ContinueButton;
	[SerializeField]
	private Image _BallImage;
	[SerializeField]
	private IntVariable retryTimes;
	[SerializeField]
	private IntVariable retryVideoPlayTimes;
	[SerializeField]
	private GoalSetting playerGoalSetting;
	private GameObject _ShootView;
	private GameObject _TimeOutBuyCoinsView;
	private Image _ImgSlider;
	/// <summary>
	/// This is the total countdown, read from CoinManager when the component is created. leftTime
	/// starts from it, and the bar fill is leftTime / TOTAL_TIME.
	/// </summary>
	private float TOTAL_TIME = CoinManager.Instance.TimeoutCountDownTime;
	private GameObject ball;
	private Dictionary<string, GameObject> allObjects;
	private bool isWatchingLifeVideo;
	private float leftTime;
	private float updateTime;
	private bool isScoreViewShow;
	private int continueCoinCount = 200;
	private GameObject coinButton;
	private GameObject videoButton;
	private Text continueCoinCountText;
	private float showTimeOutBuyViewTime;
	private float closeTimeOutBuyViewTime;
	private float deltaTime;
	private float continueButtonDelay;
	void Start () { 
		InitData ();
		InitView ();
		// Start aligns the timer with the ball once, and Update repeats this every frame.
		_TimeSlider.transform.position = ball.transform.position;
	}


    /// <summary>
    /// 初始化属性
    /// </summary>
    private void InitData()
    {
        // realtimeSinceStartup keeps running while Time.timeScale is 0, so the countdown
        // bookkeeping is in real seconds.
        updateTime = Time.realtimeSinceStartup;
		continueButtonDelay = Time.realtimeSinceStartup;
        ball = GameObject.Find("ball_2D");
        _ShootView = GameObject.Find("ShootView");
		allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
		leftTime = TOTAL_TIME; //总时间
		isScoreViewShow = false; //是否显示scoreview
		_ImgSlider = allObjects["ImgSilder"].GetComponent<Image>();  //总时间进度条
		continueCoinCountText = allObjects["CoinText"].GetComponent<Text> ();
		coinButton = allObjects ["Coin"];
		videoButton = allObjects ["Video"];
    }
	private void OnEnable () {
		// Listeners are added on enable and removed on disable, so purchase notifications reach
		// only an enabled dialog.
		NotificationController.Instance.AddNotificationListener (NotificationName.IAP_ANIM_DONE, IAPAnimDoneCallBack);
		NotificationController.Instance.AddNotificationListener (NotificationName.GET_CLOSE_TIMEOUT_BUY_COINS_VIEW_TIME, GetCloseTimeoutBuyCoinsViewTime);
	}

	private void OnDisable() {
		NotificationController.Instance.RemoveEventListener (NotificationName.IAP_ANIM_DONE, IAPAnimDoneCallBack);
		NotificationController.Instance.RemoveEventListener (NotificationName.GET_CLOSE_TIMEOUT_BUY_COINS_VIEW_TIME, GetCloseTimeoutBuyCoinsViewTime);
	}

    /// <summary>
    /// 初始化UI
    /// </summary>
    private void InitView()
    {
		UIEventListener.Get (_ReviveButton.gameObject).onClick = OnClickRevive;

		// The displayed cost depends on the revives already used and on the current score.
		continueCoinCountText.text = CoinManager.Instance.RebornCost(retryTimes.Value,playerGoalSetting.currentScore).ToString();

		// COIN and NOT_ENOUGH_COIN both show the coin button, and only the logged event differs.
		// Any status other than the three checked skips the prompt and opens the score view.
		if (CoinManager.Instance.GetRebornStatus (playerGoalSetting.currentScore,retryTimes.Value,retryVideoPlayTimes.Value) == RebornStatus.COIN) {
			coinButton.SetActive (true);
			videoButton.SetActive (false);
			EventLogger.Instance.LogEvent ("save_me",GetCurrentPattern(),"coins_enough_show");
		} else if (CoinManager.Instance.GetRebornStatus (playerGoalSetting.currentScore,retryTimes.Value,retryVideoPlayTimes.Value) == RebornStatus.VIDEO) {
			coinButton.SetActive (false);
			videoButton.SetActive (true);
			EventLogger.Instance.LogEvent ("save_me",GetCurrentPattern(),"video_show");
		} else if (CoinManager.Instance.GetRebornStatus (playerGoalSetting.currentScore,retryTimes.Value,retryVideoPlayTimes.Value) == RebornStatus.NOT_ENOUGH_COIN) {
			coinButton.SetActive (true);
			videoButton.SetActive (false);
			EventLogger.Instance.LogEvent ("save_me",GetCurrentPattern(),"coins_noenough_show");
		} else {
			ShowScoreView ();
		}
    }
		/// <summary>
		/// The continue button gets its handler only when this public method is called. An empty
		/// bar calls ClickContinue directly instead.
		/// </summary>
		public void RegisterContinueAction() {
			UIEventListener.Get(_ContinueButton.gameObject).onClick = ClickContinue;
	}

	private void ShowScoreView() {
		// Event mode opens EventScoreView and every other mode opens ClassicScoreView. Then both
		// this dialog and the shoot view are destroyed.
		WindowUtil.ShowPopUpWindow (UserDataManager.Instance.CurrentPattern == BSKGameModel.Event ? "EventScoreView" : "ClassicScoreView");
		NotificationController.Instance.SendNotification(NotificationName.GAME_OVER);
		Destroy (gameObject);
		Destroy (_ShootView);
	}

	private void ShowContinueButton() {
		_ContinueButton.gameObject.SetActive (true);
	}

	private void OnClickRevive(GameObject go) {
		SoundController.Instance.PlayButtonPress ();
		// Whichever button is active picks the path: the coin button pays, and otherwise the video
		// path runs.
		if (coinButton.gameObject.activeInHierarchy) {
			int costCoin = CoinManager.Instance.RebornCost(retryTimes.Value,playerGoalSetting.currentScore);
			// The retry counter goes up only after the revive, so the cost and status computed
			// later see the new count.
			if (CoinManager.Instance.CoinCount >= costCoin) {
				CoinManager.Instance.CoinCount -= costCoin;
				ResumeState(true);
				NotificationController.Instance.SendNotification(NotificationName.REVIVE);
				retryTimes.Value += 1;
				EventLogger.Instance.LogEvent ("save_me",GetCurrentPattern(),"coins_enough_yes");
				WindowUtil.CloseWindow (gameObject);
			} else {
				// The buy window opens and time is frozen. Its open time is stored so
				// UpdateTimeSlider can subtract the pause once the close time arrives.
				_TimeOutBuyCoinsView = WindowUtil.ShowPopUpWindow ("TimeOutBuyCoinsView");

				EventLogger.Instance.LogEvent ("save_me",GetCurrentPattern(),"coins_noenough_click");
				showTimeOutBuyViewTime = Time.realtimeSinceStartup;
				Time.timeScale = 0f;
			}

		} else {
			EventLogger.Instance.LogEvent ("save_me", GetCurrentPattern (), "video_yes");
			if (RewardAdsManager.Instance.IsCanShow ()) {
				RewardAdsManager.Instance.ShowAd (VideoAdConst.AD_Location_Timeout, AdCallBack);
				// While this flag is set, an empty bar does not close the dialog, so the video can
				// finish.
				isWatchingLifeVideo = true;
			} else {
				VideoAdReportHelper.ReportVideoAdImpresstionFail (VideoAdConst.FAIL_NotReady);
			}
		}
	}

	private string GetCurrentPattern () {
		if (UserDataManager.Instance.CurrentPattern == BSKGameModel.Adventure) {
			return "challenge";
		} else if (UserDataManager.Instance.CurrentPattern == BSKGameModel.Event) {
			return "event";
		} else {
			return "solo";
		}
	}
	/// <summary>
	/// ChangeStateToPlay runs in both cases. After a failed ad, ChangeStateToWaitForAd follows it,
	/// so that state is the last one set.
	/// </summary>
	private void ResumeState(bool isAdSuccess) {
		GameController.Instance.ChangeStateToPlay ();
		if (!isAdSuccess) {
			GameController.Instance.ChangeStateToWaitForAd ();
		}
	}
	/// <summary>
	/// A finished video counts against both retry counters, while an interstitial success revives
	/// without counting a retry. Failures, cancels and any other result clear the watching flag so
	/// the bar can expire again. Exceptions are logged and not rethrown.
	/// </summary>
	private void AdCallBack(AdResult adResult, string name) {
		try {
			switch (adResult) {
			case AdResult.AD_VIDEO_SUCCESS:
				ResumeState(true);
				NotificationController.Instance.SendNotification(NotificationName.REVIVE);
				WindowUtil.CloseWindow(gameObject);
				retryTimes.Value += 1;
				retryVideoPlayTimes.Value += 1;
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
				//插屏
				NotificationController.Instance.SendNotification(NotificationName.REVIVE);
				ResumeState(true);
				WindowUtil.CloseWindow(gameObject);
				break;
			default:
				ResumeState(false);
				isWatchingLifeVideo = false;
				break;
			}
		} catch (Exception e) {
			Logger.E (" timeout:",e);
		}
	}

	private void UpdateTimeSlider() {

		// The bar does not move while timeScale is 0, as it is while the buy-coins window is open.
		if (Time.timeScale != 0f) {
			// Unity clamps fillAmount to 0..1, so a negative leftTime shows as exactly 0 and ends
			// the dialog on the next frame. The null sender means no button sound plays.
			if (_ImgSlider.fillAmount == 0f && !isWatchingLifeVideo) {
				ClickContinue (null);
				return;
			}
			SoundController.Instance.PlayTimeOutCountDown ();

			// deltaTime is the length of the buy-coins pause, and updateTime is stored shifted
			// back by it. Example: the window is open from 12 to 15 and the last update was at 12,
			// so deltaTime is 3. A frame at 15.1 subtracts 15.1 - 3 - 12 = 0.1 from leftTime and
			// stores 12.1.
			deltaTime = closeTimeOutBuyViewTime - showTimeOutBuyViewTime;
			leftTime -= Time.realtimeSinceStartup - deltaTime - updateTime;
			updateTime = Time.realtimeSinceStartup - deltaTime;
			// For example, 5 seconds left of 10 gives a half-filled bar.
			_ImgSlider.fillAmount = leftTime / TOTAL_TIME;
		}
	}

	private void ClickContinue(GameObject go) {
		if (go != null) {
			SoundController.Instance.PlayButtonPress ();
		}
		// REVIVEFAIL is sent at most once per dialog, even if both the bar and the button arrive
		// here. The window is closed on every call.
		if (!isScoreViewShow) {
			isScoreViewShow = !isScoreViewShow;
			NotificationController.Instance.SendNotification(NotificationName.REVIVEFAIL);
		}
		WindowUtil.CloseWindow (gameObject);
	}

	private void OnDestroy() {
		// The static flag on Ball is cleared however the dialog goes away: revive, continue or
		// score view.
		Ball.isSaveMeDialogShow = false;
	}

    // Update is called once per frame
    void Update () {
		UpdateTimeSlider ();
        _TimeSlider.transform.position = ball.transform.position;
        // The sprite is read again every frame, so a skin change while the dialog is open shows at
        // once.
        _BallImage.sprite = BallSkinManager.Instance.CurrentBallSkin;  // 获取正式ball贴图    
    }

	/// <summary>
	/// This runs when the purchase animation finishes. It charges the cost at the current retry
	/// count, revives the same way the coin path does, and closes both this dialog and the
	/// buy-coins window.
	/// </summary>
	private void IAPAnimDoneCallBack (Notification notification) {
		int costCoin = CoinManager.Instance.RebornCost(retryTimes.Value,playerGoalSetting.currentScore);
		CoinManager.Instance.CoinCount -= costCoin;
		NotificationController.Instance.SendNotification(NotificationName.REVIVE);
		retryTimes.Value += 1;
		ResumeState(true);
		WindowUtil.CloseWindow (gameObject);
		WindowUtil.CloseWindow (_TimeOutBuyCoinsView);
	}

	private void GetCloseTimeoutBuyCoinsViewTime (Notification notification) {
		// The value is set against showTimeOutBuyViewTime, so it must be a realtimeSinceStartup
		// reading. Casting a boxed value that is not a float throws.
		closeTimeOutBuyViewTime = (float)notification.param [0];
	}
}
