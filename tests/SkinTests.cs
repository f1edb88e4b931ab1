/*
 * Tests the ball skin rules: how a BallSkinModel decides IsUnlocked from its unlock condition and
 * the saved progress, how BallSkinManager queues, announces and clears newly unlocked skins and
 * lists the locked ones, and a host session that tries, buys and chooses a skin. Helpers build a
 * manager as the game starts it, build a model from a condition made up in the test, count locked
 * items in a screen dump, and reload saved data from a folder. Each test begins from FreshData, so
 * progress counters and unlock lists start from their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BSKCore;
using LitJson;
using RenveVel;
using UnityEngine;
using Xunit;
using static TestData;

public class SkinTests
{
    // The skin manager as the game starts it, on the data saved so far.
    private static BallSkinManager StartSkins()
    {
        // Tests call this after writing saved fields such as UnlockedSkin, so Init starts from
        // them.
        BallSkinManager skins = new BallSkinManager();
        skins.Init();
        return skins;
    }

    private static BallSkinModel Skin(int coinUnlockType, SkinUnlockType type, int unlockNumber)
    {
        // The tests use CoinUnlockType -1 for achievement only, 0 for achievement or coins and 1
        // for coins only, as the unlock test below checks.
        return new BallSkinModel(new TUnlockSkinConditionModel
        {
            Name = "test_skin", CoinUnlockType = coinUnlockType, Type = (int)type, UnlockNumber = unlockNumber
        });
    }

    private static int Locked(string screen)
    {
        // Each locked grid item shows one line ending in this label, so the count is the number of
        // locked skins on screen.
        return screen.Split('\n').Count(line => line.EndsWith("SkinMask: LOCKED"));
    }

    // The current skin and the number of skins tried, as the host saved them.
    private static (string, int) SavedSkin(string dir)
    {
        // Resetting the Engine over the folder reloads CommonDataManager, so the tuple reflects
        // what the host wrote, not what this process set.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Engine.Reset();
        return (CommonDataManager.Instance.CurrentBallSkinName, CommonDataManager.Instance.TrySkinTimes);
    }

    [Fact]
    public void PlayerTriesThenBuysACoinSkinAndChoosesIt()
    {
        string dir = FreshData();
        CommonDataManager.Instance.CurrentTeamName = "Eagles";
        // 500 coins cover the 400-coin skin, leaving the 100 checked after the session.
        CommonDataManager.Instance.CoinCount = 500;

        using (HostSession game = new HostSession(dir))
        {
            game.Send("wait 3");
            // Opening the skin view shows 11 locked items to start.
            Assert.Equal(11, Locked(game.Send("click BtnSkin")));
            // The billing stand-in answers unpaid: nothing unlocks.
            game.Send("click BtnBuy");
            game.Send("wait 1");
            Assert.Equal(11, Locked(game.Show()));

            // The last item of the grid: watermelon, 400 coins only. Tried for one round first.
            Assert.Contains("CoinCount: 400", game.Send("click Button"));
            game.Send("click TryButton");
            // Trying a skin plays a round; two seconds later the start view is back.
            Assert.Contains("[StartView]", game.Send("wait 2"));
            // A second try in the same launch plays its video once the network has loaded again.
            game.Send("wait 10");
            game.Send("click BtnSkin");
            game.Send("click Button");
            game.Send("click TryButton");
            Assert.Contains("[StartView]", game.Send("wait 2"));
            // OK keeps the saved skin, not the one tried.
            game.Send("click BtnSkin");
            game.Send("click BtnOK");
            // Two tries are counted, yet the current skin is still basketball.
            Assert.Equal(("basketball", 2), SavedSkin(dir));

            game.Send("click BtnSkin");
            game.Send("click Button");
            // Unlocking with coins closes the dialog and the locked count drops from 11 to 10.
            game.Send("click BtnUnlock");
            Assert.Contains("closed [SkinCoinUnlockDialog]", game.Send("wait 1"));
            Assert.Equal(10, Locked(game.Show()));
            // Selecting the now unlocked item and pressing OK makes it the saved current skin.
            game.Send("click Button");
            game.Send("click BtnOK");
            Assert.Contains("closed [SkinView]", game.Send("wait 1"));
        }

        Assert.Equal(("watermelon", 2), SavedSkin(dir));
        // 500 − 400 = 100 coins saved.
        Assert.Equal(100, CommonDataManager.Instance.CoinCount);
    }

    [Fact]
    public void SkinIsUnlockedByItsAchievementUnlessItIsSoldForCoinsOnly()
    {
        FreshData();
        // Traced: at PlaySessions 19, below the 20 needed, all three stay locked; at 20 the
        // achievement-only and either skins unlock, while the coins-only one stays locked.
        BallSkinModel achievement = Skin(-1, SkinUnlockType.PlaySessions, 20);
        BallSkinModel either = Skin(0, SkinUnlockType.PlaySessions, 20);
        BallSkinModel coins = Skin(1, SkinUnlockType.PlaySessions, 0);

        CommonDataManager.Instance.PlaySessions = 19;
        Assert.False(achievement.IsUnlocked);
        Assert.False(either.IsUnlocked);
        Assert.False(coins.IsUnlocked);

        CommonDataManager.Instance.PlaySessions = 20;
        Assert.True(achievement.IsUnlocked);
        Assert.True(either.IsUnlocked);
        Assert.False(coins.IsUnlocked);
    }

    [Fact]
    public void EachAchievementCountsItsOwnProgress()
    {
        CommonDataManager data = CommonDataManager.Instance;
        // Each action raises one counter to 2 through its own saved field: continuous days through
        // a LoginTimeModel JSON, the two distinct-skin counts through JSON arrays of two names.
        Dictionary<SkinUnlockType, Action> reachTwo = new Dictionary<SkinUnlockType, Action>
        {
            { SkinUnlockType.ContinuousDays, () => data.ContinuousGameDays = JsonMapper.ToJson(new LoginTimeModel { ContinuousDay = 2 }) },
            { SkinUnlockType.BestScore, () => data.BestScore = 2 },
            { SkinUnlockType.PlaySessions, () => data.PlaySessions = 2 },
            { SkinUnlockType.MaxCombo, () => data.MaxCombo = 2 },
            { SkinUnlockType.Goals, () => data.GoalsNum = 2 },
            { SkinUnlockType.DifferentSkinsUsed, () => data.UseDifferentSkinNames = "[\"basketball\",\"love\"]" },
            { SkinUnlockType.DifferentSkinsTried, () => data.TryDifferentSkinNames = "[\"ninja\",\"love\"]" },
            { SkinUnlockType.TrySkinTimes, () => data.TrySkinTimes = 2 },
        };
        foreach (KeyValuePair<SkinUnlockType, Action> reached in reachTwo)
        {
            // FreshData before each entry makes only one counter 2 at a time.
            FreshData();
            reached.Value();
            foreach (SkinUnlockType type in reachTwo.Keys)
            {
                // A threshold-2 achievement skin of every type is built, and only the one whose
                // type matches the raised counter must unlock; the message names the pair on
                // failure.
                Assert.True(Skin(-1, type, 2).IsUnlocked == (type == reached.Key), reached.Key + " unlocks " + type);
            }
        }
    }

    [Fact]
    public void ReachedAchievementQueuesItsSkinOnceAndSendsItWithTheModel()
    {
        FreshData();
        BallSkinManager skins = StartSkins();
        List<object> sent = new List<object>();
        // Keeps the first notification parameter, so the test can check that the very model queued
        // was sent.
        Action<Notification> listener = notific => sent.Add(notific.param[0]);
        NotificationController.Instance.AddNotificationListener(14u, listener);
        // The listener is removed in finally so later tests do not collect into this list.
        try
        {
            CommonDataManager.Instance.PlaySessions = 20;
            skins.CheckHadUnlockBall(SkinUnlockType.PlaySessions, true);
            // Two checks at the same progress queue ninja once and send one notification.
            skins.CheckHadUnlockBall(SkinUnlockType.PlaySessions, true);

            BallSkinModel ninja = Assert.Single(skins.NewUnlockedSkins);
            Assert.Equal("ninja", ninja.Name);
            Assert.Same(ninja, Assert.Single(sent));
            Assert.Contains("ninja", skins.UnlockedSkinNameList);
            Assert.True(CommonDataManager.Instance.HasNewSkin);

            // The start screen has shown it: the next round does not announce it again.
            skins.ClearNewUnlockedSkins();
            // After clearing, the same progress queues nothing new and sends nothing more.
            skins.CheckHadUnlockBall(SkinUnlockType.PlaySessions, true);
            Assert.Empty(skins.NewUnlockedSkins);
            Assert.Single(sent);
        }
        finally
        {
            NotificationController.Instance.RemoveEventListener(14u, listener);
        }
    }

    [Fact]
    public void SkinBoughtWithCoinsIsNotAnnouncedWhenItsAchievementIsReached()
    {
        FreshData();
        BallSkinManager skins = StartSkins();
        // With love already in the unlocked list, reaching BestScore 50 with the second argument
        // false leaves the queue empty.
        skins.AddUnlockedSkinName("love");

        CommonDataManager.Instance.BestScore = 50;
        skins.CheckHadUnlockBall(SkinUnlockType.BestScore, false);

        Assert.Empty(skins.NewUnlockedSkins);
    }

    [Fact]
    public void LockedSkinsLeaveOutTheSkinsUnlockedBeforeAndSinceLaunch()
    {
        FreshData();
        // meteor is saved as unlocked before Init and volleyball is added after it; neither is
        // listed as locked, and 9 locked skins remain.
        CommonDataManager.Instance.UnlockedSkin = "[\"basketball\",\"meteor\"]";
        BallSkinManager skins = StartSkins();
        skins.AddUnlockedSkinName("volleyball");

        Dictionary<string, BallSkinModel> locked = skins.LockedSkinModelDic;

        Assert.DoesNotContain("meteor", locked.Keys);
        Assert.DoesNotContain("volleyball", locked.Keys);
        Assert.Contains("pumpkin", locked.Keys);
        Assert.Equal(9, locked.Count);
    }
}
