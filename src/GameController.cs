using System;
using BSKCore;
using BSKUtil;
using LitJson;
using RenveVel;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's controller, living for the app as the coroutine host of plain classes: on the first
/// start of the app it sets the managers going, on every scene load it opens the first window,
/// and it keeps the play state of a round.
/// </summary>
public class GameController : MonoSingleton<GameController>
{
    public enum GameState
    {
        StartUp,
        Play,
        Pause,
        WaitForAd,
        Complete,
        GameOver
    }

    public GoalSetting playerGoalSetting;
    public GoalSetting aiGoalSetting;
    [SerializeField]
    private EnvironmentConfig environmentConfig;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioSource playerAudio;
    [SerializeField]
    private AudioSource aiAudio;

    // The managers are plain singletons that live as long as the app, so they start once.
    private static bool launched = false;

    // Seconds on a full round clock. No config holds a round length, so it is a constant.
    private const float ClassicRoundTime = 10f;

    private float timeLeft = ClassicRoundTime;

    public float TimeLeft
    {
        get { return timeLeft; }
    }

    // An adventure level's clock is its time limit.
    private float RoundTime
    {
        get { return UserDataManager.Instance.CurrentPattern == BSKGameModel.Adventure ? (float)AdventureManager.Instance.CurrentLevel.AdventureSetting.TimeLimit : ClassicRoundTime; }
    }

    public EnvironmentConfig EnvironmentConfig
    {
        get { return environmentConfig; }
    }

    public GameState State { get; private set; }

    public bool IsPlaying
    {
        get { return State == GameState.Play; }
    }

    public bool IsCompelete()
    {
        return State == GameState.Complete;
    }

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        NotificationController.Instance.AddNotificationListener((uint)NotificationTypes.GAME_SCORE, OnGoal);
        NotificationController.Instance.AddNotificationListener(NotificationName.REVIVE, OnRevive);
        NotificationController.Instance.AddNotificationListener((uint)NotificationMsg.BeginTimeTurning, OnRevive);
        NotificationController.Instance.AddNotificationListener(NotificationName.REVIVEFAIL, OnRoundEnd);
        NotificationController.Instance.AddNotificationListener((uint)NotificationMsg.ShowScore, OnRoundEnd);
        NotificationController.Instance.AddNotificationListener(NotificationName.GAME_OVER, OnGameOver);
        NotificationController.Instance.AddNotificationListener(Message.PlayStart, OnPlayStart);
    }

    void OnDisable()
    {
        NotificationController.Instance.RemoveEventListener((uint)NotificationTypes.GAME_SCORE, OnGoal);
        NotificationController.Instance.RemoveEventListener(NotificationName.REVIVE, OnRevive);
        NotificationController.Instance.RemoveEventListener((uint)NotificationMsg.BeginTimeTurning, OnRevive);
        NotificationController.Instance.RemoveEventListener(NotificationName.REVIVEFAIL, OnRoundEnd);
        NotificationController.Instance.RemoveEventListener((uint)NotificationMsg.ShowScore, OnRoundEnd);
        NotificationController.Instance.RemoveEventListener(NotificationName.GAME_OVER, OnGameOver);
        NotificationController.Instance.RemoveEventListener(Message.PlayStart, OnPlayStart);
    }

    /// <summary>
    /// The round clock drains in Play. At zero the round is Complete (the ball in flight may
    /// still score); a PvP match ends there.
    /// </summary>
    void Update()
    {
        if (State != GameState.Play)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0)
        {
            return;
        }
        if (UserDataManager.Instance.CurrentPattern == BSKGameModel.PvP)
        {
            EndRound();
        }
        else if (UserDataManager.Instance.CurrentPattern == BSKGameModel.Adventure)
        {
            // An adventure level stops here: more time for a video, or its result.
            State = GameState.Pause;
            WindowUtil.ShowPopUpWindow("AdvTimeoutView");
        }
        else
        {
            State = GameState.Complete;
        }
    }

    // A goal within NoGoalTime of the last one is its repeat, as BaseShootController ignores it.
    private const float NoGoalTime = 0.5f;
    private float lastGoalTime;

    /// <summary>
    /// A goal of the player's ball refills the clock (a PvP match and an adventure level keep
    /// their own), counts, and sounds: a clean goal (no more hits than MaxCollideCount) has its
    /// own sound.
    /// </summary>
    private void OnGoal(Notification notific)
    {
        if (Time.time - lastGoalTime <= NoGoalTime)
        {
            return;
        }
        lastGoalTime = Time.time;
        if (notific.sender.tag != Ball.TAG_PLAYER)
        {
            return;
        }
        if (UserDataManager.Instance.CurrentPattern != BSKGameModel.PvP && UserDataManager.Instance.CurrentPattern != BSKGameModel.Adventure)
        {
            timeLeft = RoundTime;
        }
        UserDataManager.Instance.AddGoalsNum();
        if (notific.sender.GetComponent<Ball>().collideCount <= environmentConfig.MaxCollideCount)
        {
            SoundController.Instance.playClearGoal();
        }
        else
        {
            SoundController.Instance.playGoal();
        }
    }

    /// <summary>
    /// A revive, or time turned back, plays on with a full clock and the refill sound.
    /// </summary>
    private void OnRevive(Notification notific)
    {
        RefillClock();
        SoundController.Instance.playRefill();
    }

    /// <summary>
    /// The warm-up is over: the PvP match runs for PVPTime seconds.
    /// </summary>
    private void OnPlayStart(Notification notific)
    {
        timeLeft = CommonDataManager.Instance.PVPTime;
        State = GameState.Play;
    }

    private void OnRoundEnd(Notification notific)
    {
        EndRound();
    }

    /// <summary>
    /// Ends the round: GAME_OVER records it, then the mode's score view opens. An adventure level
    /// goes back to the menu, whose start screen opens the adventure view.
    /// </summary>
    private void EndRound()
    {
        NotificationController.Instance.SendNotification(NotificationName.GAME_OVER);
        switch (UserDataManager.Instance.CurrentPattern)
        {
            case BSKGameModel.PvP:
                WindowUtil.ShowPopUpWindow("PVPScoreView");
                break;
            case BSKGameModel.Event:
                WindowUtil.ShowPopUpWindow("EventScoreView");
                break;
            case BSKGameModel.Adventure:
                BSKSceneManager.RestartMenuScene();
                break;
            default:
                WindowUtil.ShowPopUpWindow("ClassicScoreView");
                break;
        }
    }

    /// <summary>
    /// The round is over (SaveMeDialog sends GAME_OVER itself when no revive is left): its record
    /// goes where its mode keeps it, the skin unlocks are checked, the one-round skin is dropped,
    /// and the next round starts with no revives used and a full clock.
    /// </summary>
    private void OnGameOver(Notification notific)
    {
        State = GameState.GameOver;
        int score = playerGoalSetting.currentScore;
        switch (UserDataManager.Instance.CurrentPattern)
        {
            case BSKGameModel.PvP:
                // PVPScoreView saves the match with the AI's level.
                break;
            case BSKGameModel.Event:
                // EventView keeps EventManager.CurrentGameRecord through the round.
                break;
            case BSKGameModel.Adventure:
                TAdventureSetting level = AdventureManager.Instance.CurrentLevel.AdventureSetting;
                AdventureGameRecord record = new AdventureGameRecord { LevelIndex = level.ID, Type = level.Type, PlayScore = score, AdventurePoint = score, TargetePoint = level.TargetValue, PlayTime = DateTime.Now };
                AdventureManager.Instance.UpdateLevelRecord(record);
                if (record.isWin)
                {
                    CommonDataManager.Instance.SetPassPlayAdventureLevel(level.ID, true);
                }
                break;
            default:
                SaveClassicRecord(score);
                break;
        }
        UserDataManager.Instance.AddPlaySessions();
        BallSkinManager.Instance.CheckDiffSkins();
        foreach (SkinUnlockType type in Enum.GetValues(typeof(SkinUnlockType)))
        {
            BallSkinManager.Instance.CheckHadUnlockBall(type, false);
        }
        BallSkinManager.Instance.ClearOnceSkin();
        Resources.Load<IntVariable>("Configs/RetryTimes").Value = 0;
        Resources.Load<IntVariable>("Configs/RetryVideoPlayTimes").Value = 0;
        RefillClock();
    }

    /// <summary>
    /// A new best score is kept and marked for upload.
    /// </summary>
    private void SaveClassicRecord(int score)
    {
        CommonDataManager data = CommonDataManager.Instance;
        if (score > data.BestScore)
        {
            data.BestScore = score;
            data.NeedSyncLocalScore = true;
            SoundController.Instance.playNewRecord();
        }
        else
        {
            SoundController.Instance.playGameOver();
        }
        GameRecordManager.Instance.SaveClassicGameRecord(new ClassicGameRecord { PlayScore = score, PlayTime = DateTime.Now });
    }

    /// <summary>
    /// A full clock at normal speed: Ball slows time while a missed last shot falls.
    /// </summary>
    private void RefillClock()
    {
        timeLeft = RoundTime;
        Time.timeScale = 1;
        Time.fixedDeltaTime = Time.timeScale * 0.01f;
    }

    void Start()
    {
        SoundController.Instance.SetupAudioResource(audioSource, playerAudio, aiAudio);
        if (!launched)
        {
            launched = true;
            Launch();
        }
        OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (string.IsNullOrEmpty(TeamManager.Instance.CurrentTeamName))
        {
            WindowUtil.ShowNormalWindow("ChooseTeamView");
        }
        else
        {
            WindowUtil.ShowNormalWindow("StartView");
        }
    }

    private void Launch()
    {
        CommonDataManager data = CommonDataManager.Instance;
        data.ResetEveryData();
        long now = TimeUtils.GetCurrentUTSeconds();
        if (data.FirstEnterTime == 0)
        {
            data.FirstEnterTime = now;
        }
        if (!TimeUtils.isSameDay(data.DailyEnterTime, now))
        {
            data.ResetDailyData();
            data.GamePlayDaysCount++;
            LoginTimeModel login = string.IsNullOrEmpty(data.ContinuousGameDays) ? new LoginTimeModel() : JsonMapper.ToObject<LoginTimeModel>(data.ContinuousGameDays);
            login.ContinuousDay = login.CheckTime() ? login.ContinuousDay + 1 : 0;
            login.UpdateTime();
            data.ContinuousGameDays = JsonMapper.ToJson(login);
        }

        NetworkManager.Instance.Init();
        UserDataManager.Instance.Init();
        CoinManager.Instance.init();
        AILevelRecord.Instance.Init();
        FreeBallManager.Instance.Init();
        new AppsFlyerPlugin().Init();
    }

    /// <summary>
    /// The AppLovin SDK sends its messages here (AppLovinAds names this object); the video
    /// networks take them.
    /// </summary>
    void onAppLovinEventReceived(string ev)
    {
        RewardAdsManager.Instance.SendMsg(ev);
    }

    public void ChangeStateToStartUp()
    {
        State = GameState.StartUp;
    }

    public void ChangeStateToPlay()
    {
        // A round started from the menu starts with a full clock.
        if (State == GameState.StartUp)
        {
            RefillClock();
        }
        // Play resumed from Pause resumes the environment audio that the pause paused.
        else if (State == GameState.Pause)
        {
            SoundController.Instance.ResumeEnvrionmentAudio();
        }
        State = GameState.Play;
    }

    public void ChangeStateToPause()
    {
        State = GameState.Pause;
        SoundController.Instance.PauseEnvrionmentAudio();
    }

    public void ChangeStateToWaitForAd()
    {
        State = GameState.WaitForAd;
    }

    public void ChangeStateToGameOver()
    {
        State = GameState.GameOver;
    }
}
