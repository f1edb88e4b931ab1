/*
 * Tests adventure mode: one level played through HostSession to a pass, the win and quick-lose
 * rules of AdventureGameRecord by level type, how AdventureLevel formats its name and description,
 * how AdventureManager builds each level's record from saved ones and decides on the fail notice,
 * and the daily reset of the adventure count. FreshManager resets the saved data before making
 * each manager, so every manager starts from fresh data.
 */
using RenveVel;
using UnityEngine;
using Xunit;

public class AdventureTests
{
    private static AdventureManager FreshManager()
    {
        TestData.FreshData();
        return new AdventureManager();
    }

    private static AdventureGameRecord Record(int type, double point, double target)
    {
        return new AdventureGameRecord { Type = type, AdventurePoint = point, TargetePoint = target };
    }

    [Fact]
    public void ALevelPlayedPastItsTargetIsPassedAndCountsOnTheStartScreen()
    {
        using var game = new HostSession();
        game.Send("click BtnChoose");
        game.Send("click BtnYes");
        game.Send("wait 1");
        game.Send("click BtnAdventure");
        // Level 1's target is 10 points; the six shots go in, then waiting out the clock opens
        // AdvTimeoutView.
        Assert.Contains("TxtLevelDesc: Score 10 points", game.Send("click Level 1"));
        game.Send("click BtnPlay");
        for (int i = 0; i < 6; i++)
        {
            game.Send("tap");
            game.Send("shot in");
            game.Send("wait 1");
        }
        Assert.Contains("[AdvTimeoutView]", game.Send("wait 55"));
        game.Send("click BtnContinue");
        game.Send("wait 1");

        string screen = game.Show();
        // The expected text puts TxtPassed right after Level 1's name and before Level 2's, so the
        // pass belongs to Level 1.
        Assert.Contains("TxtLevelName: Level 1\n  TxtPassed: PASSED\n  TxtLevelName: Level 2\n", screen);
        Assert.DoesNotContain("LEVEL FAILED", screen);
        // 1/6: one passed level out of six.
        Assert.Contains("AdventureProgress: 1/6", screen);
    }

    [Fact]
    public void TypeZeroWinsOnReachingOrPassingAPositiveTargetAndNeverLosesQuickly()
    {
        Assert.True(Record(0, 10, 10).isWin);
        Assert.True(Record(0, 12, 10).isWin);
        Assert.False(Record(0, 9, 10).isWin);
        // A target of 0 is never won, even by a point equal to it.
        Assert.False(Record(0, 0, 0).isWin);
        Assert.False(Record(0, 12, 10).QuickLose);
    }

    [Fact]
    public void TypeTwoWinsOnlyOnTheExactTargetAndOvershootingIsAQuickLose()
    {
        Assert.True(Record(2, 8, 8).isWin);
        Assert.False(Record(2, 8, 8).QuickLose);
        Assert.False(Record(2, 9, 8).isWin);
        // Type 2 one point over the target is a quick lose, unlike type 0's 12 over 10 above.
        Assert.True(Record(2, 9, 8).QuickLose);
        Assert.False(Record(2, 7, 8).isWin);
        Assert.False(Record(2, 7, 8).QuickLose);
    }

    [Fact]
    public void LevelDescShowsTheTimeLimitOnlyForTimedTypesInWholeNumbers()
    {
        // TargetValue 7.6 prints as 8 and TimeLimit 44.6 as 45: both are rounded to whole numbers.
        AdventureLevel plain = new AdventureLevel(new TAdventureSetting { ID = 2, Type = 2, TargetValue = 7.6, TimeLimit = 30, Name = "Level {0}", Desc = "Score {0}" });
        AdventureLevel timed = new AdventureLevel(new TAdventureSetting { ID = 4, Type = 3, TargetValue = 12, TimeLimit = 44.6, Name = "Level {0}", Desc = "Score {0} in {1} seconds" });

        Assert.Equal("Level 2", plain.LevelName);
        Assert.Equal("Score 8", plain.LevelDesc);
        Assert.Equal("Score 12 in 45 seconds", timed.LevelDesc);
    }

    [Fact]
    public void InitKeepsTheBestSavedRecordOfEachLevelAndAnEmptyOneOfItsTypeElse()
    {
        AdventureManager manager = FreshManager();
        // Three records for level 1, saved as 5, 12, 7; the best, 12, is kept rather than the
        // last.
        GameRecordManager.Instance.SaveAdventureGameRecord(new AdventureGameRecord { LevelIndex = 1, AdventurePoint = 5 });
        GameRecordManager.Instance.SaveAdventureGameRecord(new AdventureGameRecord { LevelIndex = 1, AdventurePoint = 12 });
        GameRecordManager.Instance.SaveAdventureGameRecord(new AdventureGameRecord { LevelIndex = 1, AdventurePoint = 7 });

        manager.Init();
        AdventureLevel[] levels = manager.AllAdventureLevel();

        Assert.Equal(12, levels[0].GameRecord.AdventurePoint);
        // levels[2] has no saved record, so it gets an empty one carrying its setting's ID and its
        // type, 2.
        Assert.Equal(0, levels[2].GameRecord.AdventurePoint);
        Assert.Equal(levels[2].AdventureSetting.ID, levels[2].GameRecord.LevelIndex);
        Assert.Equal(2, levels[2].GameRecord.Type);
    }

    [Fact]
    public void TheFailNoticeFollowsTheRecordOfTheRoundJustPlayed()
    {
        AdventureManager manager = FreshManager();
        manager.Init();
        manager.CurrentLevel = manager.AllAdventureLevel()[0];
        // With no record for the level yet, the notice is due.
        Assert.True(manager.NeedShowFailDialog);

        manager.UpdateLevelRecord(new AdventureGameRecord { LevelIndex = 1, AdventurePoint = 11, TargetePoint = 10 });
        Assert.False(manager.NeedShowFailDialog);

        // A worse round after a win brings the notice back: it follows the latest record, not the
        // best.
        manager.UpdateLevelRecord(new AdventureGameRecord { LevelIndex = 1, AdventurePoint = 4, TargetePoint = 10 });
        Assert.True(manager.NeedShowFailDialog);
    }

    [Fact]
    public void ANewDayClearsTheDailyAdventureCount()
    {
        TestData.FreshData();
        CommonDataManager.Instance.DailyAdventureCount = 4;

        CommonDataManager.Instance.ResetDailyData();

        Assert.Equal(0, CommonDataManager.Instance.DailyAdventureCount);
    }
}
