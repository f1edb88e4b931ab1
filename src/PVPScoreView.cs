/*
 * Shows the end screen of a match against the AI, comparing scores held in two serialized
 * GoalSetting assets. InitView looks up the win, lose and draw panels and the two score texts,
 * then ShowResult picks a panel and logs the outcome with the challenge level from the AISetting
 * resource. ShowResult also saves a match record, updates the AI level record and binds the OK
 * button. In the base class's action queue, a three-second wait is added before the common steps
 * and a return to the menu after them. The Destoried flag lets only the first of the OK path and
 * the queued return load the menu.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Versus-AI score screen.
/// </summary>
public class PVPScoreView : BaseScoreView
{
    /// <summary>
    /// These outcome codes go to UpdateAILevelRecord. A draw counts as AI_FAIL, because only a
    /// strictly higher AI score is passed as AI_WIN.
    /// </summary>
    private const int AI_WIN = 1;
    private const int AI_FAIL = 0;

    private Text _TheirsResultText;
    private Text _OurResultText;
    
    private GameObject _WinView;
    private GameObject _LoseView;
    private GameObject _DrawView;
    private GameObject _ResultView;
    private GameObject _GameOverView;

    public Button _OkBtn;
    public GoalSetting playerGoalSetting;
    public GoalSetting aiGoalSetting;
    public bool Destoried = false;

    private Animator[] anims;
	private Queue<UnityEngine.Events.UnityAction> Actions;
	protected override void BeforeCommonAction () {
		AddAction(new UnityEngine.Events.UnityAction(WaitForShowAd),false);
    }

	protected override void AfterCommonAction() {
        AddAction(new UnityEngine.Events.UnityAction(ReturnToMenu),false);
	}

	IEnumerator WaitAnimationEnd() {
		// PerformNextAction runs only after this wait, so the queue holds for three seconds of
		// scaled game time.
		yield return new WaitForSeconds(3);
		PerformNextAction ();
	}

	private void WaitForShowAd() {
		StartCoroutine (WaitAnimationEnd());
	}

    protected override void InitView()
    {
        _WinView = AllObjects["WinView"];
        _LoseView = AllObjects["LoseView"];
        _DrawView = AllObjects["DrawView"];
        _ResultView = AllObjects["ResultContent"];
        _GameOverView = AllObjects["GameOver"];

        _TheirsResultText = AllObjects["Result_Theirs"].GetComponent<Text>();
        _OurResultText = AllObjects["Result_Ours"].GetComponent<Text>();

        ShowResult();
    }

	protected override void LogEvent () {
		EventLogger.Instance.LogEvent("pvp_score","action","show");
		// Reachability is logged as 0 when the network is unreachable and 1 otherwise.
		EventLogger.Instance.LogEvent("internet_when_result","result", Application.internetReachability == NetworkReachability.NotReachable ? "0" : "1");
        ReportAdState("pvp_score");
    }

	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			EventLogger.Instance.LogEvent (" pause_game","action","pvp_score");
		}
	}

    private void ShowDrawTheme()
    {
        _WinView.SetActive(false);
        _LoseView.SetActive(false);
        _DrawView.SetActive(true);
    }

    private void ShowWinTheme()
    {
        SoundController.Instance.PlayWin();
        _WinView.SetActive(true);
        _LoseView.SetActive(false);
        _DrawView.SetActive(false);
    }

    private void ShowLoseTheme()
    {
        SoundController.Instance.PlayLose();
        _WinView.SetActive(false);
        _LoseView.SetActive(true);
        _DrawView.SetActive(false);
    }

    public void ShowResult()
    {
        _GameOverView.SetActive(false);
        _ResultView.SetActive(true);

        // The challenge level that is logged and recorded below comes from this asset, loaded from
        // Resources on each call.
        AIMode aiMode = (Resources.Load("Configs/AISetting")) as AIMode;
        int playerScore = playerGoalSetting.currentScore;
        int aiScore = aiGoalSetting.currentScore;

        // Each score is wrapped in a rich-text color tag: the AI's goes in the theirs text and the
        // player's in the ours text.
        _TheirsResultText.text = "<color=#ff7f44>" + aiScore + "</color>";
        _OurResultText.text = "<color=#00C1EA>" + playerScore + "</color>";

        string result = string.Empty;
        // The three comparisons exclude each other, so exactly one theme shows and result ends as
        // win, lose or draw. For example, player 12 and AI 12 gives draw.
        if (playerScore > aiScore)
        {
            ShowWinTheme();
            result = "win";
        }

        if (aiScore > playerScore)
        {
            ShowLoseTheme();
            result = "lose";
        }

        if (aiScore == playerScore)
        {
            ShowDrawTheme();
            result = "draw";
        }
		// Level and result are joined by an underscore, so level 3 with a win logs 3_win. The
		// first-match event below joins them with a hyphen.
		EventLogger.Instance.LogEvent("pvp_result","result",aiMode.AIChallengeLevel + "_" + result);

		// The flag is cleared right after logging, so the first-match events are sent once per
		// stored flag.
		if (CommonDataManager.Instance.IsFirstPVP) {
			EventLogger.Instance.LogEvent ("pvp_first_time","action","show");
			EventLogger.Instance.LogEvent ("first_result_pvp","action",string.Format ("{0}-{1}",aiMode.AIChallengeLevel,result));
			CommonDataManager.Instance.IsFirstPVP = false;
		}

		// 保存对战记录
		GameRecordManager.Instance.SavePvPGameRecord(new PvPGameRecord{
			PlayScore = playerScore,
            PlayTime = DateTime.Now,
            AILevel = aiMode.AIChallengeLevel,
            AIScore = aiScore
        });
		// PlayTime in the saved record is local device time. The level record only gets AI_WIN
		// when the AI scored more.
		AILevelRecord.Instance.UpdateAILevelRecord(aiMode.AIChallengeLevel, aiScore > playerScore ? AI_WIN : AI_FAIL);

		// The OK handler is assigned here, so the button responds only after ShowResult has run.
		UIEventListener.Get(_OkBtn.gameObject).onClick = NoAdClick;
    }

	
	public void AnimOver_2 ()
	{
		EventLogger.Instance.LogEvent("pvp_score", "action", "ClickNoAd");
		ReturnToMenu();
	}

	public void NoAdClick(GameObject gameObject)
	{
		SoundController.Instance.PlayButtonPress();
		// Every Animator under the result panel gets the Disappear trigger. The return to the menu
		// is delayed by one second so the animations can play.
		anims = _ResultView.GetComponentsInChildren<Animator>();

		for (int i = 0; i < anims.Length; i++)
		{
			anims[i].SetTrigger("Disappear");
		}

        // Invoke looks up AnimOver_2 by its name string, so renaming that method stops this call
        // without a compile error.
        Invoke("AnimOver_2", 1f);
	}

	void ReturnToMenu() {
        // Both the OK path and the queued ReturnToMenu step can arrive here. Only the first one
        // loads the menu and closes the window.
        if (Destoried) {
            return;
        }
        Destoried = true;
        FreeChestManager.Instance.didBackingHomeAfterFinishGame();
        BSKSceneManager.LoadMenuScene();
        WindowUtil.CloseWindow(gameObject);
    }

    // 上报广告是否存在
	private void ReportAdState(string location) {
		EventLogger.ReportAdStatus (location);
	}

	protected override string AdCallbackLocation {
		get {
			return "pvp_end-";
		}
	}
}
