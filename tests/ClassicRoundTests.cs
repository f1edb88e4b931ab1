/*
 * Tests classic mode at three depths: a whole round driven by HostSession commands, the ball's
 * throw and hoop triggers driven through a Host, and GoalSetting, the round clock, the round end
 * and the coin rules called directly. FreshScene and Setting give the direct tests a newly
 * composed Main scene and a GoalSetting whose points are known, so scores can be traced: a clean
 * goal is NormalScore plus ClearScore, 1 + 1 = 2, and long, effect and buzzer points add to that.
 * RebornRules loads a fixed coin config from which the reborn tests read their tiers and caps.
 */
using System;
using System.Collections.Generic;
using BSKCore;
using RenveVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClassicRoundTests
{
    [Fact]
    public void ClassicRoundPlaysFromStartToTheScoreScreen()
    {
        using var game = new HostSession();
        game.Send("click BtnChoose");
        game.Send("click BtnYes");
        game.Send("wait 1");
        Assert.Contains("[ClassicView]", game.Send("click BtnStart") + game.Send("wait 1"));
        game.Send("tap");

        // A clean goal: the normal point and the clean point.
        string goal = game.Send("shot in");
        // The first clean goal: 1 normal point plus 1 clean point.
        Assert.Contains("TxtScorePlus: +2", goal);
        Assert.Contains("TxtBallPlus: Swish!", goal);
        game.Send("wait 1");
        game.Send("shot in");

        // The clock runs out: the ball in flight still scores, a buzzer beater (with a combo of
        // three clean goals), and the clock is full again.
        game.Send("wait 11");
        string buzzer = game.Send("shot in");
        Assert.Contains("TxtScorePlus: +5", buzzer);
        Assert.Contains("TxtBallPlus: Buzzer Beater!", buzzer);

        // Out of time again, the missed last shot opens the revive offer: a video revive, then
        // out of time once more.
        game.Send("wait 11");
        // With the clock out, missing the last shot is what opens SaveMeDialog.
        Assert.Contains("[SaveMeDialog]", game.Send("shot miss"));
        game.Send("wait 1.5");
        game.Send("click BtnRevive");
        // Thirteen seconds after the revive lets the refilled clock run out once more.
        game.Send("wait 13");
        game.Send("shot miss");
        game.Send("wait 1.5");
        string end = game.Send("click BtnContinue");
        Assert.Contains("closed [SaveMeDialog]", end);
        // 9 = 2 + 2 + 5 from the three goals; the misses add nothing.
        Assert.Contains("TxtScore: 9", end);
        // After the video the free chest shows; the score view's own chest waits its turn.
        Assert.Equal(2, end.Split("[BigWinView]").Length);

        string home = game.Send("click BtnHome") + game.Send("wait 1");
        // The home screen shows the round's 9 as the best.
        Assert.Contains("BestScore: 9", home);
    }

    // A trigger of the hoop, as physics reports it for the player's ball moving up or down.
    private static void Through(GameObject ball, string trigger, float velocityY)
    {
        // The velocity is set before the trigger message, so the ball's direction is in place when
        // the handler runs.
        ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0, velocityY);
        // The new object's name, triggerRing or triggerNet, is what tells the ball which trigger
        // it met.
        ball.SendMessage("OnTriggerEnter2D", new GameObject(trigger).AddComponent<CircleCollider2D>());
    }

    [Fact]
    public void ATapThrowsTheBallAndOnlyAThrowFallingThroughRingAndNetScores()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        TestData.FreshData();
        CommonDataManager.Instance.CurrentTeamName = "Tigers";
        Host host = new Host();
        host.Start();
        host.Execute("click BtnStart");
        host.Execute("wait 1");
        GameObject ball = GameObject.FindGameObjectWithTag(Ball.TAG_PLAYER);
        GoalSetting score = GameController.Instance.playerGoalSetting;

        host.Execute("tap");
        // A tap sets the ball's velocity to (4.7, 18) at once.
        Assert.Equal(new Vector2(4.7f, 18), ball.GetComponent<Rigidbody2D>().velocity);

        // Through the ring, out over the rim; the next throw touches the net while falling.
        Through(ball, "triggerRing", -5);
        host.Execute("tap");
        Through(ball, "triggerNet", -5);
        // Up through net and ring from below, then back down through them.
        Through(ball, "triggerNet", 5);
        Through(ball, "triggerRing", 5);
        Through(ball, "triggerRing", -5);
        Through(ball, "triggerNet", -5);
        // None of these scored: ring alone, net alone on a new throw, and a rise through net and
        // ring followed by a fall through them within the same throw.
        Assert.Equal(0, score.currentScore);

        // A second later a fresh throw falling through ring then net scores 2, a clean goal.
        host.Execute("wait 1");
        host.Execute("tap");
        Through(ball, "triggerRing", -5);
        Through(ball, "triggerNet", -5);
        Assert.Equal(2, score.currentScore);
    }

    // The host's scene on a fresh engine with its own data folder; the round scores with setting.
    private static GameController FreshScene(GoalSetting setting)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        TestData.FreshData();
        Host.ComposeScene("Main");
        // One step runs the newly composed scene before GameController.Instance is read.
        Engine.Step();
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Classic;
        // Replaces the scene's GoalSetting so the round scores with the test's numbers.
        GameController.Instance.playerGoalSetting = setting;
        return GameController.Instance;
    }

    // Scores of the real config, with combos out of reach so that no other round's clean count
    // (ScoreController is made once a process) can change a goal's score.
    private static GoalSetting Setting()
    {
        EnvironmentConfig config = ScriptableObject.CreateInstance<EnvironmentConfig>();
        config.NormalScore = 1;
        config.ClearScore = 1;
        config.EffectScore = 1;
        config.BuzzerScore = 2;
        config.LongScore = 1;
        // With HeightLimit 3, maxHeight 1000 counts as a long shot and 0 does not.
        config.HeightLimit = 3;
        config.ComboLimit = 1000;
        config.NormalString = "Nice!";
        config.ClearString = "Swish!";
        config.LongString = "Long Shot!";
        config.BuzzerString = "Buzzer Beater!";
        GoalSetting setting = ScriptableObject.CreateInstance<GoalSetting>();
        setting.environmentConfig = config;
        // Initialize sets the round's score to zero, as NonCleanGoalDropsTheBallBackToNormal
        // checks.
        setting.Initialize();
        return setting;
    }

    private static Ball NewBall(GoalSetting setting)
    {
        // New GameObjects start active, so the tests can see which effect object the ball's state
        // leaves on.
        Ball ball = new GameObject("ball_2D").AddComponent<Ball>();
        ball.goalSetting = setting;
        ball.BallEffectImage = new GameObject("effect").AddComponent<Image>();
        ball.StartBallEffect = new GameObject("start");
        ball.BonusBallEffect = new GameObject("bonus");
        ball.UltimateBallEffect = new GameObject("ultimate");
        return ball;
    }

    private static void Goal(GoalSetting setting, Ball ball, int hits)
    {
        // collideCount 0 makes a clean goal and 1 a non-clean one.
        ball.collideCount = hits;
        setting.OnGoal(ball);
    }

    [Fact]
    public void CleanStreakRaisesTheBallToBonusThenUltimate()
    {
        GoalSetting setting = Setting();
        FreshScene(setting);
        Ball ball = NewBall(setting);

        // The first clean goal stays Normal and scores 2.
        Goal(setting, ball, 0);
        Assert.Equal(BallEffectState.Normal, setting.goalState.ballEffect);
        Assert.Equal("Swish!", setting.GoalPoupText());
        // The second raises the ball to Bonus, but it still scores 2 and the ball is not on fire.
        Goal(setting, ball, 0);
        Assert.Equal(BallEffectState.Bonus, setting.goalState.ballEffect);
        Assert.False(setting.isOnFire);
        // The third raises it to Utilmate: on fire, with only the ultimate effect shown.
        Goal(setting, ball, 0);
        Assert.Equal(BallEffectState.Utilmate, setting.goalState.ballEffect);
        Assert.True(setting.isOnFire);
        Assert.True(ball.UltimateBallEffect.activeSelf);
        Assert.False(ball.BonusBallEffect.activeSelf);

        // Goals in the ultimate state carry the effect point.
        Goal(setting, ball, 0);
        Assert.Equal(3, setting.SingleShotScore);
        // 9 = 2 + 2 + 2 from the first three goals plus 3, which is 1 normal, 1 clean and 1 effect
        // point.
        Assert.Equal(9, setting.currentScore);
    }

    [Fact]
    public void NonCleanGoalDropsTheBallBackToNormal()
    {
        GoalSetting setting = Setting();
        FreshScene(setting);
        Ball ball = NewBall(setting);
        Goal(setting, ball, 0);
        Goal(setting, ball, 0);
        Assert.Equal(BallEffectState.Bonus, setting.goalState.ballEffect);

        // One hit ends the streak: back to Normal, CleanCount 0, 1 point and the normal text.
        Goal(setting, ball, 1);
        Assert.Equal(BallEffectState.Normal, setting.goalState.ballEffect);
        Assert.True(ball.StartBallEffect.activeSelf);
        Assert.Equal(0, setting.CleanCount);
        Assert.Equal(1, setting.SingleShotScore);
        Assert.Equal("Nice!", setting.GoalPoupText());

        // A new round starts from nothing.
        setting.Initialize();
        Assert.Equal(0, setting.currentScore);
    }

    [Fact]
    public void LongShotCountsOnlyForItsOwnGoal()
    {
        GoalSetting setting = Setting();
        FreshScene(setting);
        Ball ball = NewBall(setting);

        // Far over HeightLimit 3: 1 normal + 1 clean + 1 long point = 3.
        ball.maxHeight = 1000;
        Goal(setting, ball, 0);
        Assert.Equal("Long Shot!", setting.GoalPoupText());
        Assert.Equal(3, setting.SingleShotScore);
        ball.maxHeight = 0;
        // The long point does not carry over: maxHeight 0 gives a plain clean goal of 2.
        Goal(setting, ball, 0);
        Assert.Equal("Swish!", setting.GoalPoupText());
        Assert.Equal(2, setting.SingleShotScore);
    }

    [Fact]
    public void RoundClockRunsOutUnlessAGoalRefillsItThenAGoalIsABuzzerBeater()
    {
        GoalSetting setting = Setting();
        GameController controller = FreshScene(setting);
        Ball ball = NewBall(setting);
        ball.gameObject.tag = Ball.TAG_PLAYER;
        // Kept still: this ball has no body for its Update.
        ball.gameObject.SetActive(false);
        controller.ChangeStateToPlay();
        // Nine seconds pass; the goal notification right after refills the clock.
        Engine.Run(9);
        NotificationController.Instance.SendNotification((uint)NotificationTypes.GAME_SCORE, ball.gameObject);
        // The repeat of the goal within NoGoalTime does not count.
        NotificationController.Instance.SendNotification((uint)NotificationTypes.GAME_SCORE, ball.gameObject);
        Assert.Equal(1, CommonDataManager.Instance.GoalsNum);
        Engine.Run(9);
        // 18 s in but only 9 since the refill, so the round still plays; 1.1 s more ends it.
        Assert.True(controller.IsPlaying);
        Engine.Run(1.1f);
        Assert.True(controller.IsCompelete());

        Goal(setting, ball, 0);
        // 4 = 1 normal + 1 clean + 2 buzzer points for a goal after the clock ran out.
        Assert.Equal(4, setting.SingleShotScore);
        Assert.Equal("Buzzer Beater!", setting.GoalPoupText());

        // A revive plays on at normal speed with a full clock.
        Time.timeScale = 0.015f;
        controller.ChangeStateToPlay();
        NotificationController.Instance.SendNotification(NotificationName.REVIVE);
        // REVIVE restores timeScale from 0.015 to 1.
        Assert.Equal(1f, Time.timeScale);
        Engine.Run(9.9f);
        // 9.9 s after the revive the round still plays.
        Assert.True(controller.IsPlaying);
    }

    [Fact]
    public void RoundEndKeepsOnlyANewBestAndMarksItForUpload()
    {
        GoalSetting setting = Setting();
        GameController controller = FreshScene(setting);
        CommonDataManager.Instance.BestScore = 10;
        CommonDataManager.Instance.NeedSyncLocalScore = false;

        setting.currentScore = 4;
        // A score of 4 under a best of 10 ends the game and opens ClassicScoreView, but keeps the
        // best and leaves the upload flag off.
        NotificationController.Instance.SendNotification(NotificationName.REVIVEFAIL);
        Assert.Equal(GameController.GameState.GameOver, controller.State);
        Assert.NotNull(GameObject.Find("ClassicScoreView"));
        Assert.Equal(10, CommonDataManager.Instance.BestScore);
        Assert.False(CommonDataManager.Instance.NeedSyncLocalScore);

        setting.currentScore = 12;
        // 12 beats the best of 10, so it is saved and NeedSyncLocalScore set; both rounds were
        // kept as records, giving 2.
        NotificationController.Instance.SendNotification((uint)NotificationMsg.ShowScore);
        Assert.Equal(12, CommonDataManager.Instance.BestScore);
        Assert.True(CommonDataManager.Instance.NeedSyncLocalScore);
        Assert.Equal(2, GameRecordManager.Instance.LoadClassicGameRecord().Count);
    }

    // The bundled reborn rules: score tiers from 0, 20, 50 and 100.
    private static void RebornRules()
    {
        TestData.FreshData();
        // reborn_cost_range [0,20,50,100] pairs with reborn_cost_value [20,40,60,100]; the caps
        // are reborn_video_limit 2 and reborn_limit 3.
        CommonDataManager.Instance.CoinConfig = "{\"chest_coin\":[20,40,60],\"video_reward_coin\":50,\"video_reward_interval\":60,"
            + "\"video_reward_limit\":5,\"tip_popup_interval\":3,\"reborn_count_down\":5,\"reborn_cost_range\":[0,20,50,100],"
            + "\"reborn_cost_value\":[20,40,60,100],\"reborn_challenge_cost\":30,\"reborn_video_limit\":2,\"reborn_limit\":3,"
            + "\"reborn_challenge_limit\":2,\"reborn_coin_mode\":true}";
        CoinManager.Instance.LoadRemoteConfig();
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Classic;
    }

    [Fact]
    public void RebornCostFollowsTheScoreTiers()
    {
        RebornRules();
        Assert.Equal(20, CoinManager.Instance.RebornCost(0, 19));
        // Score 19 is under the 20 tier and costs 20; 20 opens the next tier and costs 40.
        Assert.Equal(40, CoinManager.Instance.RebornCost(0, 20));
        // 99 falls in the 50 tier, costing 60; 500 is past 100, costing 100.
        Assert.Equal(60, CoinManager.Instance.RebornCost(2, 99));
        Assert.Equal(100, CoinManager.Instance.RebornCost(0, 500));

        UserDataManager.Instance.CurrentPattern = BSKGameModel.Event;
        // Event mode asks 80 for a score of 20, where Classic asks 40.
        Assert.Equal(80, CoinManager.Instance.RebornCost(0, 20));
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Adventure;
        // Adventure asks 30, the reborn_challenge_cost, even at a score of 500.
        Assert.Equal(30, CoinManager.Instance.RebornCost(0, 500));
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Classic;
    }

    [Fact]
    public void RebornStatusPutsTheReviveCapFirstThenCoinsThenTheVideoCap()
    {
        RebornRules();
        CoinManager.Instance.CoinCount = 500;
        // A second argument of 3, equal to reborn_limit, gives FAIL though 500 coins are there.
        Assert.Equal(RebornStatus.FAIL, CoinManager.Instance.GetRebornStatus(0, 3, 0));
        // A third argument of 2, equal to reborn_video_limit, gives COIN while 500 coins cover the
        // cost.
        Assert.Equal(RebornStatus.COIN, CoinManager.Instance.GetRebornStatus(0, 2, 2));

        CoinManager.Instance.CoinCount = 19;
        // With 19 coins, below the lowest cost of 20, the same call gives NOT_ENOUGH_COIN.
        Assert.Equal(RebornStatus.NOT_ENOUGH_COIN, CoinManager.Instance.GetRebornStatus(0, 2, 2));
    }

    [Fact]
    public void ClassicRecordsKeepTheBestAndTheNewest()
    {
        TestData.FreshData();
        foreach (int score in new[] { 5, 9, 3, 7 })
        {
            GameRecordManager.Instance.SaveClassicGameRecord(new ClassicGameRecord { PlayScore = score });
        }

        List<ClassicGameRecord> records = GameRecordManager.Instance.LoadClassicGameRecord();
        // Four saves of 5, 9, 3, 7 leave 9, the best, and 7, the newest.
        Assert.Equal(new[] { 9, 7 }, records.ConvertAll(r => r.PlayScore));
        Assert.Equal(9, GameRecordManager.Instance.TopClassicGameRecord().PlayScore);
    }
}
