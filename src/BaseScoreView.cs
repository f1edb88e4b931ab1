/*
 * Drives the post-game result screen. Awake collects the view's child objects and switches the
 * game controller to game over. Start resets the time scale and builds a queue of follow-up steps
 * that run one at a time. Each step must end by calling PerformNextAction, either directly or
 * through an ad callback or a dialog's onDismiss; otherwise the remaining steps never run.
 * Subclasses supply InitView, LogEvent and the Before/After hooks, and can queue their own steps
 * with AddAction.
 */
using System.Collections.Generic;
using BSKCore;
using RenveVel;
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseScoreView : MonoBehaviour {
    /// <summary>
    /// Filled in Awake from CollectAllGameObjects and keyed by string, so subclasses can reach
    /// child objects in InitView.
    /// </summary>
    protected Dictionary<string, GameObject> AllObjects;
    /// <summary>
    /// FIFO queue of pending steps; CheckNewSkin can push entries to the front.
    /// </summary>
    private List<UnityAction> actions;
    private int newSkinCount;

    protected abstract void BeforeCommonAction();
    protected abstract void AfterCommonAction();

    protected abstract void InitView();

    void Awake() {
        AllObjects = BSKUtil.GameUIUtils.CollectAllGameObjects(gameObject);

        MonoSingleton<GameController>.Instance.ChangeStateToGameOver();
    }

    void Start() {
        // Resets the time scale so that scaled timers and animations run normally on this screen.
        Time.timeScale = 1;
        actions = new List<UnityAction>();
        InitView();
        LogEvent();
        // Steps queued in BeforeCommonAction run ahead of the common ones, and steps queued in
        // AfterCommonAction run after them, unless they are added with atFront.
        BeforeCommonAction();

        // Order: free chest, ad, reconnect prompt, new skins, free ball, then new skins again so
        // skins unlocked by the free ball are also shown.
        AddAction(CheckFreeChest);
        AddAction(ShowAd);
        AddAction(CheckNetworkConnection);
        AddAction(CheckNewSkin);
        AddAction(CheckFreeBall);
        AddAction(CheckNewSkin);
        AfterCommonAction();
        PerformNextAction();
    }

    protected virtual void LogEvent() {
        Singleton<EventLogger>.Instance.LogEvent("internet_when_result", "result",
            Application.internetReachability == NetworkReachability.NotReachable ? "0" : "1");
    }

    protected void PerformNextAction() {
        if (actions.Count > 0) {
            UnityAction act = actions[0];
            // The step is removed before it is invoked, so a step that calls PerformNextAction
            // synchronously moves on instead of rerunning itself. An empty queue simply ends the
            // chain.
            actions.RemoveAt(0);

            act();
        }
    }

    protected void AddAction(UnityAction action, bool atFront = false) {
        if (action != null) {
            if (atFront) {
                // The step runs next. Several front inserts run in reverse order, which does not
                // matter for the identical ShowBallSkinEquip entries.
                actions.Insert(0, action);
            } else {
                actions.Add(action);
            }
        }
    }

    /// <summary>
    /// The free chest hands on when it is done; with no chest to show, at once.
    /// </summary>
    private void CheckFreeChest() {
        Singleton<FreeChestManager>.Instance.tryToShowFreeChestAfterGameOver(PerformNextAction);
    }

    private void ShowAd() {
        Singleton<SoundController>.Instance.Stop();
        Singleton<CoinManager>.Instance.PlayRewardItem(VideoAdConst.AD_Location_SCORE, AdResultCallBack);
    }

    private void AdResultCallBack(AdResult adResult, string name) {
        if (adResult == AdResult.AD_VIDEO_SUCCESS) {
            Singleton<EventLogger>.Instance.LogEvent("watch_video", "action", AdCallbackLocation + name);
        } else if (adResult == AdResult.AD_Interstitial_SUCCESS) {
            Singleton<EventLogger>.Instance.LogEvent("interstitial_ad_show", "action", AdCallbackLocation + name);
        } else if (adResult == AdResult.AD_NATIVE_SUCCESS) {
            Singleton<EventLogger>.Instance.LogEvent("native_ad_show", "action", AdCallbackLocation + name);
        }

        // The chain continues whatever the ad result is, so an ad that is unavailable does not
        // block the later steps.
        PerformNextAction();
    }

    protected virtual string AdCallbackLocation {
        get {
            return "solo_end-";
        }
    }

    private void CheckNetworkConnection() {
        Logger.I("CheckNetworkConnection", "Logger");
        bool reconnectEnable = Singleton<CommonDataManager>.Instance.ReconnectEnable;
        bool isOffline = Application.internetReachability == NetworkReachability.NotReachable;

        // The popup appears only when reconnect prompting is enabled and there is no connectivity;
        // in any other case the step passes straight on.
        if (reconnectEnable && isOffline) {
            var reconnectObj = BSKUtil.WindowUtil.ShowPopUpWindow("ReconnectView", -1, true);
            var dialog = reconnectObj.GetComponent<BaseDialog>();
            if (dialog) dialog.onDismiss += PerformNextAction;

            Singleton<EventLogger>.Instance.LogEvent("show_internet_request", "action", "show");
        } else {
            PerformNextAction();
        }
    }

	private void CheckFreeBall() {
		var freeBallObj = Singleton<FreeBallManager>.Instance.TryShowFreeBallView();
		
		// A missing view, or one without a BaseDialog, leaves nothing to wait for, so the chain
		// continues at once.
		if (freeBallObj && freeBallObj.GetComponent<BaseDialog>()) {
			freeBallObj.GetComponent<BaseDialog>().onDismiss += PerformNextAction;
		} else {
			PerformNextAction();
		}
    }

    private void CheckNewSkin() {
        // Example: with 2 new skins and the queue at [CheckFreeBall, CheckNewSkin], the queue
        // becomes [ShowBallSkinEquip, ShowBallSkinEquip, CheckFreeBall, CheckNewSkin].
        newSkinCount = Singleton<BallSkinManager>.Instance.NewUnlockedSkins.Count;
        for (int i = 0; i < newSkinCount; i ++) {
            AddAction(ShowBallSkinEquip, true);
        }
        PerformNextAction();
    }

    private void ShowBallSkinEquip() {
        var skinUnlockObj = BSKUtil.WindowUtil.ShowPopUpWindow("SkinUnlockView");
        var skinUnlockView = skinUnlockObj.GetComponent<SkinUnlockView>();
        if (skinUnlockView) {
            skinUnlockView.Show(Singleton<BallSkinManager>.Instance.NewUnlockedSkins[0], false);
            // Each queued call shows and removes the head of the list, so the later CheckNewSkin
            // counts only skins added since.
            Singleton<BallSkinManager>.Instance.NewUnlockedSkins.RemoveAt(0);
        }
        var dialog = skinUnlockObj.GetComponent<BaseDialog>();
        if (dialog) dialog.onDismiss += PerformNextAction;
    }
}
