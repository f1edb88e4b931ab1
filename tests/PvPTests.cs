/*
 * Checks the PvP mode: a launched host plays a timed match and the saved record is then read back,
 * and the rules for results and AI level win rates are tested directly. `using static TestData`
 * makes FreshData here resolve to TestData.FreshData, which resets the shared data before each
 * test. SavedAILevels reads the AI level records that the game stores as JSON under the
 * "ai_record" PlayerPrefs key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveVel;
using UnityEngine;
using Xunit;
using static TestData;

public class PvPTests
{
    private static List<AILevelRecord> SavedAILevels()
    {
        return LitJson.JsonMapper.ToObject<List<AILevelRecord>>(PlayerPrefs.GetString("ai_record"));
    }

    [Fact]
    public void UnlockedPlayerPlaysATimedMatchAndReadsTheSavedResult()
    {
        FreshData();
        // The data folder that FreshData set up is read from the environment and handed to the
        // host, so the team name and play count written next reach the launched game.
        string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        CommonDataManager.Instance.CurrentTeamName = "Dragons";
        CommonDataManager.Instance.TotalPlayCount = 3;

        string result;
        using (HostSession game = new HostSession(dir))
        {
            game.Send("wait 1");
            Assert.Contains("PlayerName: YOU", game.Send("click BtnPvP"));
            Assert.Contains("OpponentName: User_", game.Send("wait 2.5"));
            Assert.Contains("CountDown: 3", game.Send("wait 3.5"));
            game.Send("wait 3.5");
            game.Send("tap");
            game.Send("shot in");
            // After the 58-second wait the match is not over yet; the score view appears 2.5
            // seconds later.
            Assert.DoesNotContain("[PVPScoreView]", game.Send("wait 58"));
            result = game.Send("wait 2.5");
            // After the 3-second wait the reward rotation starts (a chest).
            Assert.Contains("[BigWinView]", game.Send("wait 3.5"));
        }

        // After the host has quit, the engine is reset so that the record and the counters are
        // read from what the game saved.
        Engine.Reset();
        PvPGameRecord record = GameRecordManager.Instance.LoadPvPGameRecord().Single();
        // One made shot gives the player 2 points, against an AI of level 1.
        Assert.Equal(2, record.PlayScore);
        Assert.Equal(1, record.AILevel);
        Assert.True(record.AIScore > 0);
        Assert.Contains("Result_Theirs: <color=#ff7f44>" + record.AIScore + "</color>", result);
        Assert.Contains("Result_Ours: <color=#00C1EA>" + record.PlayScore + "</color>", result);
        Assert.Contains(record.Result == GameResult.Win ? "WinView: YOU WIN!" : record.Result == GameResult.Lost ? "LoseView: YOU LOSE" : "DrawView: DRAW", result);
        Assert.True(CommonDataManager.Instance.PvPUnLocked);
        Assert.Equal(1, CommonDataManager.Instance.PvPPlayCount);
        Assert.Equal(4, CommonDataManager.Instance.TotalPlayCount);
        AILevelRecord level = SavedAILevels()[0];
        // The AI level record counts from the AI's side: its win count is 1 only when the player
        // lost.
        Assert.Equal(record.Result == GameResult.Lost ? 1 : 0, level.winCount);
        Assert.Equal(1, level.winCount + level.failCount);
    }

    [Fact]
    public void PvPResultIsSeenFromThePlayerAndEqualScoresDraw()
    {
        // Results are seen from the player: equal scores draw, and a lower player score is a loss.
        Assert.Equal(GameResult.Draw, new PvPGameRecord { PlayScore = 4, AIScore = 4 }.Result);
        Assert.Equal(GameResult.Lost, new PvPGameRecord { PlayScore = 4, AIScore = 5 }.Result);
        Assert.Equal(GameResult.Win, new PvPGameRecord { PlayScore = 5, AIScore = 4 }.Result);
    }

    [Fact]
    public void AWinIsAPlayerScoreAboveTheAIs()
    {
        FreshData();
        Host.ComposeScene("Main");
        GameController.Instance.playerGoalSetting.currentScore = 5;
        GameController.Instance.aiGoalSetting.currentScore = 4;
        ScoreController scores = new ScoreController();
        // IsWin requires a strictly higher player score, so 5 against 5 is not a win.
        Assert.True(scores.IsWin);
        GameController.Instance.aiGoalSetting.currentScore = 5;
        Assert.False(scores.IsWin);
    }

    [Fact]
    public void AILevelWinRateCountsAnythingButAnAIWinAsAFailAndSurvivesTheNextLaunch()
    {
        FreshData();
        AILevelRecord.Instance.Init();
        AILevelRecord.Instance.UpdateAILevelRecord(8, 1);
        // Two results of 1 count as AI wins, while 0 and 2 both count as fails, so level 8 ends
        // with 2 wins, 2 fails and a win rate of 0.5.
        AILevelRecord.Instance.UpdateAILevelRecord(8, 1);
        AILevelRecord.Instance.UpdateAILevelRecord(8, 0);
        AILevelRecord.Instance.UpdateAILevelRecord(8, 2);
        // Calling Init again reloads the saved records, which shows the counts survive a new
        // launch.
        AILevelRecord.Instance.Init();

        List<AILevelRecord> levels = SavedAILevels();
        Assert.Equal(10, levels.Count);
        Assert.Equal(8, levels[7].aiLevel);
        Assert.Equal(2, levels[7].winCount);
        Assert.Equal(2, levels[7].failCount);
        Assert.Equal(0.5, levels[7].winRate);
        // The AI of that level finds its row of probabilities.
        Assert.Contains(CSVModelManager.Instance.GetAILevel(), model => model.aiLevel == 8);
        // An untouched level such as level 2 keeps zero wins and zero fails.
        Assert.Equal(0, levels[1].winCount + levels[1].failCount);
    }
}
