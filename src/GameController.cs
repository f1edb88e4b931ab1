using System;
using BSKUtil;
using LitJson;
using RenveVel;
using UnityEngine;

/// <summary>
/// The scene's controller: on the first start of the app it sets the managers going, on every
/// scene load it opens the first window, and it keeps the play state of a round.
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

    void Start()
    {
        SoundController.Instance.SetupAudioResource(audioSource, playerAudio, aiAudio);
        if (!launched)
        {
            launched = true;
            Launch();
        }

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

    public void ChangeStateToStartUp()
    {
        State = GameState.StartUp;
    }

    public void ChangeStateToPlay()
    {
        State = GameState.Play;
    }

    public void ChangeStateToPause()
    {
        State = GameState.Pause;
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
