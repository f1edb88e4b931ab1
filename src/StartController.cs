/*
 * Runs the start screen. On Start it wires the button handlers, fills the view with skins, scores
 * and adventure progress, requests the world leaderboard, and runs a series of checks: PvP unlock,
 * opening interstitial, rate popup, event info and a pending adventure. Listeners added in
 * OnEnable and removed in OnDisable let other screens refresh the skin, IAP status, overlay state
 * and event display, and a login reruns the unlock, restore and event loads. Newly unlocked skins
 * are queued and shown one dialog at a time, starting once the popup root has no children, and
 * each UNLOCK_NEXT_DIALOG notification advances the queue. The mode buttons set CurrentPattern on
 * UserDataManager and open the matching window, and one-shot flags in CommonDataManager are
 * cleared right after their analytics event is logged.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using BSKUtil;
using RenveVel;
using BSKCore;

public class StartController : MonoBehaviour
{
    [SerializeField]
    private StartView StartView;

    /// <summary>
    /// Popup for skin unlocks; UnLockNext opens it and closes it once the queue is empty.
    /// </summary>
    private GameObject _UnlockDialog;
    private SkinUnlockView _UnlockDialogScript;

    /// <summary>
    /// Result of the last PvP unlock check. It stays null until LoadUnlockState runs, and its
    /// Unlocked and CurrentValue decide what OnClickPvP does.
    /// </summary>
    private UnlockResult pvpUnlockResult;

    /// <summary>
    /// Skins waiting for the unlock dialog, in the order NewUnlockedSkins lists them. The capacity
    /// of 1 only sizes the first buffer, and the queue grows as needed.
    /// </summary>
    private Queue<BallSkinModel> skinDialogQueue = new Queue<BallSkinModel>(1);

    [SerializeField]
    private Button PvPBtn;

    [SerializeField]
    private Button AdventureBtn;

    [SerializeField]
    private Button SkinBtn;

    private Button StartBtn;

    /// <summary>
    /// Objects whose SortingOrderCtrl OverlayCtrl switches into or out of overlay mode.
    /// </summary>
    [SerializeField]
    private List<GameObject> overlayObject;

    /// <summary>
    /// The running lock-message coroutine, kept so that a second tap can stop it before starting a
    /// new one.
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// Parent of popup windows. Its child count gates the skin-unlock check in Update, and
    /// OverlayCtrl counts its active children.
    /// </summary>
    private GameObject PoupRoot;

    /// <summary>
    /// Set once CheckUnlockSkin has run, so unlock dialogs are queued at most once per lifetime of
    /// this controller.
    /// </summary>
    private bool isUnlockSkinChecked = false;

    // Use this for initialization
    private void Start()
    {
        // adventure
        StartCoroutine(LoadAdventureState());

        // Assigning onClick replaces any handler set earlier on the same listener.
        UIEventListener.Get(AdventureBtn.gameObject).onClick = OnClickChallenge;
        UIEventListener.Get(SkinBtn.gameObject).onClick = OnClickSkin;
        StartView.MarqueeBallSkins(BallSkinManager.Instance.AllBallSkin);
        StartView.ShowCurrentSkin(BallSkinManager.Instance.CurrentBallSkin);
        ShowLocalRecord();

        // Looked up by name once here; OverlayCtrl repeats the lookup if this returned null.
        PoupRoot = GameObject.Find("PoupRoot");

        // The flag is cleared after logging, so enter_game is logged on the first Start that finds
        // it set.
        if (CommonDataManager.Instance.EveryEnterStart)
        {
            EventLogger.Instance.LogEvent("enter_game", "action", "startview");
            CommonDataManager.Instance.EveryEnterStart = false;
        }

        GameController.Instance.ChangeStateToStartUp();

        if (!string.IsNullOrEmpty(CommonDataManager.Instance.UserId))
        {
            // The response arrives later in ShowWorldRecord. Without a user id no request is made.
            NetworkManager.Instance.ClassicLeaderboard(CommonDataManager.Instance.UserId, ShowWorldRecord, null);
        }

        // Applies the overlay state once at startup, before any OVERLAY_CTRL notification arrives.
        OverlayCtrl(null);

        LoadRestoreState();
        // ShowStartAds clears EveryOpenGameAds when it shows an ad, so later checks fail while
        // that flag stays false.
        ShowStartAds();

        LoadUnlockState();

        CheckRatePopup();

        LoadEvent();

        CheckAdventure();
        FreeChestManager.Instance.tryToShowFreeChestWhenBackingHome();
    }

    private void Update()
    {
        // Polls each frame until the popup root has no children, then runs CheckUnlockSkin once.
        if(!isUnlockSkinChecked && PoupRoot.transform.childCount == 0)
        {
            CheckUnlockSkin();
            isUnlockSkinChecked = true;
        }
    }

    private void CheckAdventure()
    {
        // Reopens the adventure view when Adventure is the current mode.
        if(UserDataManager.Instance.CurrentPattern == BSKGameModel.Adventure)
            WindowUtil.ShowPopUpWindow("AdventureView");
    }

    void OnEnable()
    {
        // Each listener added here is removed in OnDisable with the same delegate, so disabling
        // the screen stops all six handlers.
        NotificationController.Instance.AddNotificationListener((uint)NotificationType.UNLOCK_NEXT_DIALOG, UnLockNext);
        NotificationController.Instance.AddNotificationListener((uint)NotificationType.REFRESH_SKIN, ShowCurrentSkin);
        NotificationController.Instance.AddNotificationListener((uint)NotificationType.SHOW_IAP_STATUS, CheckIAPStatus);
        NotificationController.Instance.AddNotificationListener((uint)NotificationType.LOGIN_SUCCESS, OnLoginComplete);
        NotificationController.Instance.AddNotificationListener((uint)NotificationType.OVERLAY_CTRL, OverlayCtrl);
        NotificationController.Instance.AddNotificationListener((uint)NotificationType.EVENT_TUTORIAL_COMPLETE, OnEventGuideComplete);
    }

    void OnDisable()
    {
        NotificationController.Instance.RemoveEventListener((uint)NotificationType.UNLOCK_NEXT_DIALOG, UnLockNext);
        NotificationController.Instance.RemoveEventListener((uint)NotificationType.REFRESH_SKIN, ShowCurrentSkin);
        NotificationController.Instance.RemoveEventListener((uint)NotificationType.SHOW_IAP_STATUS, CheckIAPStatus);
        NotificationController.Instance.RemoveEventListener((uint)NotificationType.LOGIN_SUCCESS, OnLoginComplete);
        NotificationController.Instance.RemoveEventListener((uint)NotificationType.OVERLAY_CTRL, OverlayCtrl);
        NotificationController.Instance.RemoveEventListener((uint)NotificationType.EVENT_TUTORIAL_COMPLETE, OnEventGuideComplete);
    }

    private void CheckIAPStatus(Notification notific)
    {
        StartView.RefreshIAPStatus();
    }

    /// <summary>
    /// Handler for REFRESH_SKIN. It redraws the current skin and sets the red dot from HasNewSkin.
    /// </summary>
    private void ShowCurrentSkin(Notification notific)
    {
        StartView.ShowCurrentSkin(BallSkinManager.Instance.CurrentBallSkin);
        StartView.ShowSkinReddot(CommonDataManager.Instance.HasNewSkin);
    }

    /// <summary>
    /// Shows the next queued skin in a newly opened SkinUnlockView. When the queue is empty, it
    /// clears the manager's new-unlock list and closes the dialog. CheckUnlockSkin calls it
    /// directly to show the first skin, and each UNLOCK_NEXT_DIALOG notification moves one step.
    /// For example, three new skins give three dialogs, and the fourth call clears the list and
    /// closes the last one.
    /// </summary>
    private void UnLockNext(Notification notific)
    {
        if (skinDialogQueue.Count > 0)
        {
            BallSkinModel model = skinDialogQueue.Dequeue();
            _UnlockDialog = null;
            if (_UnlockDialog == null)
            {
                _UnlockDialog = WindowUtil.ShowPopUpWindow("SkinUnlockView");
                _UnlockDialogScript = _UnlockDialog.GetComponent<SkinUnlockView>();
            }
            _UnlockDialogScript.Show(model, true);
        }
        else
        {
            BallSkinManager.Instance.ClearNewUnlockedSkins();
            WindowUtil.CloseWindow(_UnlockDialog);
        }
        StartView.ShowSkinReddot(CommonDataManager.Instance.HasNewSkin);
    }

    /// <summary>
    /// LoadEvent does nothing without a user id, so when Start ran before login, this is where
    /// events are first fetched.
    /// </summary>
    private void OnLoginComplete(Notification notific)
    {
        LoadUnlockState();
        LoadRestoreState();
        Logger.I("OnLoginComplete LoadEvent");
        LoadEvent();
    }

    /// <summary>
    /// Returns true when opening ads are on, FirstEnterTime is set, more than OpenGameIntervalDays
    /// have passed since then, OpenGameTimes is below OpenGameMaxTimes and EveryOpenGameAds is set.
    /// For example, an interval of 3, a first entry 4 days ago and 1 of 2 shows gives true.
    /// </summary>
    private bool CheckStartAds()
    {
        bool showAds = false;
        if (CommonDataManager.Instance.OpenGameAds)
        {
            var firstTime = TimeUtils.ConvertUTCSecondToDateTime(CommonDataManager.Instance.FirstEnterTime);
            // The != 0 check keeps an unset first-enter time from passing the day test.
            if (((DateTime.Now - firstTime).TotalDays > CommonDataManager.Instance.OpenGameIntervalDays) && CommonDataManager.Instance.FirstEnterTime != 0)
            {
                showAds = CommonDataManager.Instance.OpenGameTimes < CommonDataManager.Instance.OpenGameMaxTimes 
                    && CommonDataManager.Instance.EveryOpenGameAds;
            }
        }
        return showAds;
    }

    private void ShowStartAds()
    {
        // OpenGameTimes counts the shows against OpenGameMaxTimes, and clearing EveryOpenGameAds
        // blocks any further opening ad while it stays false.
        if (CheckStartAds() && InterstitialAdsManager.Instance.IsCanShow() && CommonDataManager.Instance.EveryOpenGameAds)
        {
            InterstitialAdsManager.Instance.ShowAd("startAd", AdCallBack, null);
            CommonDataManager.Instance.EveryOpenGameAds = false;
            CommonDataManager.Instance.OpenGameTimes = CommonDataManager.Instance.OpenGameTimes + 1;

        }
    }

    /// <summary>
    /// A best score of 0 or less shows an empty label instead of a number.
    /// </summary>
    void ShowLocalRecord()
    {
        int yourScore = CommonDataManager.Instance.BestScore;

        if(yourScore > 0)
        {
            StartView.ShowLocalRecord(yourScore.ToString());
        }
        else
        {
            StartView.ShowLocalRecord(string.Empty);
        }
    }

    /// <summary>
    /// Enters overlay mode only when the parent has exactly one active child and no child of
    /// PoupRoot is active; otherwise it cancels overlay mode. It runs from Start and on each
    /// OVERLAY_CTRL notification. For example, with one popup open, every overlay object gets
    /// CancelOverlay.
    /// </summary>
    void OverlayCtrl(Notification notific)
    {
        var root = gameObject.transform.parent.transform;
        var count = 0;
        var isRootCanvasEnable = false;
        var isPoupRootCanvasEnable = false;

        foreach (Transform child in root)
        {
            if (child.gameObject.active)
            {
                count++;
            }
        }

        // This screen is itself an active child of root, so a count of 1 means it is the only one.
        if (count == 1)
        {
            isRootCanvasEnable = true;
        }

        count = 0;
        if(PoupRoot == null)
        {
            PoupRoot = GameObject.Find("PoupRoot");
        }

        foreach (Transform child in PoupRoot.transform)
        {
            if (child.gameObject.active)
            {
                count++;
            }
        }

        if (count == 0)
        {
            isPoupRootCanvasEnable = true;
        }



        if (isRootCanvasEnable && isPoupRootCanvasEnable)
        {
            for (int i = 0; i < overlayObject.Count; i++)
            {
                // Each overlay object must carry a SortingOrderCtrl component.
                overlayObject[i].GetComponent<SortingOrderCtrl>().EnterOverlay();
            }
        }
        else
        {
            for (int i = 0; i < overlayObject.Count; i++)
            {
                overlayObject[i].GetComponent<SortingOrderCtrl>().CancelOverlay();
            }
        }
    }

    /// <summary>
    /// Parses the leaderboard reply, stores the top score in WorldHighestScore and shows it.
    /// </summary>
    void ShowWorldRecord(string text)
    {
        int classicHighest = NetworkParser.ParseClassicLeaderboard(text);
        CommonDataManager.Instance.WorldHighestScore = classicHighest;
        StartView.ShowWorldRecord(CommonDataManager.Instance.WorldHighestScore.ToString());
    }

    /// <summary>
    /// Queues all newly unlocked skins and opens the first dialog. A null or empty list only
    /// refreshes the red dot.
    /// </summary>
    void CheckUnlockSkin()
    {
        StartView.ShowSkinReddot(CommonDataManager.Instance.HasNewSkin);

        List<BallSkinModel> list = BallSkinManager.Instance.NewUnlockedSkins;
        if (list != null && list.Count > 0)
        {
            foreach (var item in list)
            {
                skinDialogQueue.Enqueue(item);
            }
            UnLockNext(null);
        }
    }

    /// <summary>
    /// Shows the vibrate button once a user config exists; the method runs again after login.
    /// </summary>
    void LoadRestoreState()
    {
        if (UserDataManager.Instance.UserConfig != null)
        {
            bool isLadyUser = UserDataManager.Instance.UserConfig.IsLadyUser;
            StartView.ShowVibrateBtn(true);
        }
    }

    /// <summary>
    /// With no unlock condition, PvP counts as unlocked. Otherwise the condition is evaluated, and
    /// a locked button shows the condition's desc formatted with the current progress. For example,
    /// a desc of "{0}/10" and a CurrentValue of 4 give "4/10". The click handler is reassigned on
    /// every call.
    /// </summary>
    void LoadUnlockState()
    {
        var unlockConditon = UnlockUtils.PvPModeUnlockCondiction();
        if(unlockConditon == null)
        {
            pvpUnlockResult = UnlockResult.unlock;
            StartView.ShowPvpBtn();
        }
        else
        {
            pvpUnlockResult = UnlockUtils.SatisfyCondition(unlockConditon);
            if (pvpUnlockResult.Unlocked)
            {
                StartView.ShowPvpBtn();
                if (!CommonDataManager.Instance.PvPUnLocked)
                {
                    // First time met: the next mode chosen is logged as the first after the unlock.
                    CommonDataManager.Instance.PvPUnLocked = CommonDataManager.Instance.FirstChooseAfterUnlock = true;
                }
            }
            else
            {
                StartView.ShowLockedPvp(string.Format(unlockConditon.desc, pvpUnlockResult.CurrentValue));
            }
        }
        UIEventListener.Get(PvPBtn.gameObject).onClick = OnClickPvP;
    }

    public void OnClickPvP(GameObject gameObject)
    {
        SoundController.Instance.PlayButtonPress();
        LogEveryFirstClick("pvp");

        // pvpUnlockResult is null only before LoadUnlockState has run; a tap then goes straight into
        // the game.
        if (pvpUnlockResult != null && !pvpUnlockResult.Unlocked)
        {
            var unlockConditon = UnlockUtils.PvPModeUnlockCondiction();
            if (unlockConditon != null)
            {
                // Stopping the running toast and dismissing it first makes repeated taps restart
                // the two-second timer instead of stacking messages.
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                    StartView.DismissPopupUpWindow();
                }
                coroutine = StartCoroutine(AlertLockMessage(string.Format(unlockConditon.toast, pvpUnlockResult.CurrentValue)));
            }
        }
        else
        {
            EnterPvPGame();
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the message stays longer when Time.timeScale is below 1.
    /// </summary>
    private IEnumerator AlertLockMessage(string alertMsg)
    {
        StartView.ShowPopupUpWindow(alertMsg);
        yield return new WaitForSeconds(2.0f);
        StartView.DismissPopupUpWindow();
    }

    /// <summary>
    /// Reads the progress one frame after Init, then shows passed levels against the total level
    /// count.
    /// </summary>
    private IEnumerator LoadAdventureState()
    {
        AdventureManager.Instance.Init();

        yield return null;

        StartView.ShowAdventureProgress(AdventureManager.Instance.TotalPassNumber, AdventureManager.Instance.AllAdventureLevel().Length);
    }

    /// <summary>
    /// Logs each first-choice event once, sets PvP as the current mode, opens the loading window
    /// and closes this screen.
    /// </summary>
    void EnterPvPGame()
    {
        if (CommonDataManager.Instance.FirstChooseMode)
        {
            EventLogger.Instance.LogEvent("choose_mode_first_time", "action", "pvp");
            CommonDataManager.Instance.FirstChooseMode = false;
        }

        if (CommonDataManager.Instance.FirstChooseAfterUnlock)
        {
            EventLogger.Instance.LogEvent("mode_after_unlock", "action", "pvp");
            CommonDataManager.Instance.FirstChooseAfterUnlock = false;
        }


        UserDataManager.Instance.CurrentPattern = BSKGameModel.PvP;
        WindowUtil.ShowPopUpWindow("PVPLoadingView");
        WindowUtil.CloseWindow(gameObject);
    }
    
    /// <summary>
    /// Adventure opens as a popup over this screen, which stays open, and the native ad is then
    /// re-rendered.
    /// </summary>
    public void OnClickChallenge(GameObject gameObject)
    {
        SoundController.Instance.PlayButtonPress();
        LogEveryFirstClick("challenge");
        EnterAdventureGame();
        RefreshSoAds();
    }

    /// <summary>
    /// Classic entry runs as a coroutine, so its steps are spread over frames.
    /// </summary>
    public void OnClickStart(GameObject gameObject)
    {
        SoundController.Instance.PlayButtonPress();
        StartCoroutine(EnterClassicGame());
    }

    public void OnClickSkin(GameObject gameObject)
    {
        SoundController.Instance.PlayButtonPress();
        LogEveryFirstClick("skin");
        EnterSkin();
        RefreshSoAds();
    }

    /// <summary>
    /// EveryFirstClick is cleared after the first log, so only the first of the pvp, challenge,
    /// skin or classic taps is recorded while it is set.
    /// </summary>
    private void LogEveryFirstClick(string choose)
    {
        if (CommonDataManager.Instance.EveryFirstClick)
        {
            EventLogger.Instance.LogEvent("first_click", "action", choose);
            CommonDataManager.Instance.EveryFirstClick = false;
        }
    }

    private void EnterChallengeGame()
    {
        WindowUtil.ShowPopUpWindow("ChallengeView");
    }

        
    private void EnterAdventureGame()
    {

        WindowUtil.ShowPopUpWindow("AdventureView");

    }

    /// <summary>
    /// Hides the red dot without changing HasNewSkin, so ShowCurrentSkin or CheckUnlockSkin can
    /// show it again.
    /// </summary>
    public void EnterSkin()
    {
        WindowUtil.ShowPopUpWindow("SkinView");
        StartView.ShowSkinReddot(false);
    }

    /// <summary>
    /// Unsubscribes from OnEventLoaded, so event dialogs no longer open from this screen.
    /// </summary>
    public void PlayEnterAnimation()
    {
        StartView.EnterGame();
        EventManager.Instance.OnEventLoaded -= OnEventLoaded;
    }
    #region Event

    /// <summary>
    /// Returns early without a user id, or when TotalPlayCount is below EventOpenLimit (for
    /// example, 3 plays with a limit of 5). Given a current event, it shows that event at once and
    /// reopens the activity view if Event is the current mode. It then requests fresh info, whose
    /// arrival calls OnEventLoaded.
    /// </summary>
    void LoadEvent()
    {
        if (string.IsNullOrEmpty(CommonDataManager.Instance.UserId))
        {
            return;
        }

        if (CommonDataManager.Instance.TotalPlayCount < CommonDataManager.Instance.EventOpenLimit)
        {
            return;
        }

        var e = EventManager.Instance.CurrentEvent;

        if (e != null)
        {
            if(UserDataManager.Instance.CurrentPattern == BSKGameModel.Event)
            {
                WindowUtil.ShowPopUpWindow("EventActivityView");
                RefreshSoAds();
            }

            EventManager.Instance.FetchLeaderboard(e.event_id);

            StartView.ShowEvent(e);
        }

        // LoadEvent also runs on every login, so the handler is taken off first to stay subscribed
        // once.
        EventManager.Instance.OnEventLoaded -= OnEventLoaded;
        EventManager.Instance.OnEventLoaded += OnEventLoaded;
        EventManager.Instance.FetchEventInfo();
    }

    /// <summary>
    /// Removing the handler here stops the manager from calling into a destroyed controller.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.OnEventLoaded -= OnEventLoaded;
    }

    /// <summary>
    /// Runs when event info arrives and does nothing without a current event. show_event_button is
    /// logged only while EventButtonShowSuccess is false. When FirstShowEvent is false the
    /// new-event dialog opens; otherwise the guide view opens, and its EVENT_TUTORIAL_COMPLETE
    /// later redraws the event through OnEventGuideComplete.
    /// </summary>
    void OnEventLoaded(object sender, EventArgs args)
    {
        Logger.I("new event load");

        var e = EventManager.Instance.CurrentEvent;

        if (e == null)
        {
            return;
        }

        if (!EventManager.Instance.EventButtonShowSuccess)
        {
            EventLogger.Instance.LogEvent("show_event_button", "action", "show");
            EventManager.Instance.EventButtonShowSuccess = true;
        }

        EventManager.Instance.FetchLeaderboard(e.event_id);

        if (CommonDataManager.Instance.FirstShowEvent == false)
        {
            StartView.ShowEvent(e);
            StartView.ShowNewEventDialog();
        }
        else
        {
            StartView.ShowEvent(e);
            StartView.ShowEventGuideView();
        }
    }

    void OnEventGuideComplete(Notification notific)
    {
        if(EventManager.Instance.CurrentEvent != null)
            StartView.ShowEvent(EventManager.Instance.CurrentEvent);
    }
    #endregion

    /// <summary>
    /// The rate popup shows only for users who are not marked good and have not rated yet. It also
    /// needs two or more days since first entry, two or more plays today and two or more days since
    /// the last popup. The popup time is stored before the window opens. For example, a first entry
    /// 3 days ago, 2 plays today and a last popup 1 day ago give nothing.
    /// </summary>
    void CheckRatePopup()
    {
        if (CommonDataManager.Instance.IsGoodUser)
        {
            return;
        }

        if (CommonDataManager.Instance.hasRateApp)
        {
            return;
        }

        long unixDate = CommonDataManager.Instance.FirstEnterTime;

        TimeSpan span = System.DateTime.Now - TimeUtils.ConvertUTCSecondToDateTime(unixDate);

        // The cast truncates, so 47 hours count as 1 day.
        int days = (int)span.TotalDays;

        if (days >= 2 && CommonDataManager.Instance.DailyTotalPlayCount >= 2)
        {
            int diffDay = TimeUtils.DiffDay(CommonDataManager.Instance.LastRatePopupTime, TimeUtils.ConvertDateTimeToUTC(DateTime.Now));
            if (diffDay >= 2) // 冷却期
            {
                CommonDataManager.Instance.LastRatePopupTime = TimeUtils.GetCurrentUTSeconds();
                WindowUtil.ShowPopUpWindow("RateRewardView");
            }
        }
    }

    /// <summary>
    /// Logs the first-choice events, then waits a frame before the first-click log and another
    /// before closing. This window closes before CurrentPattern is set to Classic and ClassicView
    /// opens.
    /// </summary>
    private IEnumerator EnterClassicGame()
    {

        if (CommonDataManager.Instance.FirstChooseMode)
        {
            EventLogger.Instance.LogEvent("choose_mode_first_time", "action", "solo");
            CommonDataManager.Instance.FirstChooseMode = false;
        }

        if (CommonDataManager.Instance.FirstChooseAfterUnlock)
        {
            EventLogger.Instance.LogEvent("mode_after_unlock", "action", "solo");
            CommonDataManager.Instance.FirstChooseAfterUnlock = false;
        }

        yield return null;
        LogEveryFirstClick("classic");

        yield return null;
        WindowUtil.CloseWindow(gameObject);
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Classic;

        WindowUtil.ShowNormalWindow("ClassicView");
    }

    /// <summary>
    /// Logs a successful interstitial with its placement name. Any exception is caught and written
    /// to the error log, so it does not leave this callback.
    /// </summary>
    private void AdCallBack(AdResult adResult, string name)
    {
        try
        {
            switch (adResult)
            {
                case AdResult.AD_Interstitial_SUCCESS:
                    EventLogger.Instance.LogEvent("interstitial_ad_show", "action", "startgame-" + name);
                    break;
                case AdResult.AD_VIDEO_FAILED:
                    break;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.LogMessage());
        }
    }

    /// <summary>
    /// Finds the child named NativeSoAds and has its controller render the ad again.
    /// </summary>
    void RefreshSoAds()
    {
        var nativeSoAds = gameObject.transform.Find("NativeSoAds").GetComponent<NativeSoAdsController>();
        if(nativeSoAds != null)
            nativeSoAds.RenderAdsWithPlacement();
    }
}
