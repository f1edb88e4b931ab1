/*
 * Start-screen tests run the GameServer app in process on a local port, point HostSession at it
 * and check screens through their text dumps; the others test LocalPlayPrefs, RemoteConfig
 * parsing, PvP unlock conditions and the start-ad flag directly on the game's singletons. The
 * first test seeds a world record through the server's leaderboard route, plays a first launch
 * through team choice, then writes a best score into the saved folder and relaunches to see it on
 * the first screen. Each server test stops the app in finally, even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Jalsarix.Network;
using RenveVel;
using UnityEngine;
using Xunit;

public class StartScreenTests
{
    [Fact]
    public async Task FirstLaunchChoosesATeamThenTheStartScreenShowsRecordsProgressAndPvpLock()
    {
        // Port 0 lets the system pick a free port; app.Urls gives the address actually bound.
        var app = GameServer.GameServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await app.StartAsync();
        try
        {
            string url = app.Urls.First();
            string body = "{\"score\":87}";
            // The path is built with Encrpt over the same body that is posted, so the server
            // records 87 as the world record the start screen shows later.
            Uri seed = new UriBuilder(url).Path("/tbc/leader_board/update_highest_score/someone").Encrpt(body).Uri;
            using (HttpClient http = new HttpClient())
            {
                (await http.PostAsync(seed, new StringContent(body))).EnsureSuccessStatusCode();
            }

            string dataDir;
            // With no folder passed, the session's folder is read from DataDir so the second
            // launch reuses it.
            using (HostSession game = new HostSession(null, url))
            {
                dataDir = game.DataDir;
                Assert.Contains("[ChooseTeamView]", game.FirstScreen);
                game.Send("click BtnTeam");
                // Clicking BtnTeam changes the shown team name to Dragons.
                Assert.Contains("[ChooseTeamView]\n  TxtTeamName: Dragons", game.Show());
                Assert.Contains("[ChooseTeamConfirmView]", game.Send("click BtnChoose"));
                game.Send("click BtnYes");

                // WaitFor returns the screen once the world record line appears, i.e. after the
                // server answered.
                string screen = game.WaitFor("  WorldRecord: 87");
                Assert.DoesNotContain("ChooseTeam", screen);
                Assert.Contains("  WorldRecord: 87", screen);
                Assert.Contains("  AdventureProgress: 0/6", screen);
                Assert.Contains("  PvpLock: Play 0/3 games to unlock", screen);
                // A first launch has no best score, so no Best line is shown.
                Assert.DoesNotContain("  Best", screen);
            }

            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Engine.Reset();
            // The first reset loads the saved folder so BestScore 42 is written into it; the
            // second reset follows before the host reopens the folder.
            CommonDataManager.Instance.BestScore = 42;
            Engine.Reset();

            using (HostSession game = new HostSession(dataDir, url))
            {
                // The sign-up answers after the start screen opened: its lock text comes from OnLoginComplete.
                Assert.Contains("[StartView]", game.FirstScreen);
                Assert.Contains("  BestPrefix: BEST", game.FirstScreen);
                Assert.Contains("  BestScore: 42", game.FirstScreen);
                Assert.Contains("  PvpLock: Play 0/3 games to unlock", game.FirstScreen);
            }
        }
        finally
        {
            await app.StopAsync();
        }
    }

    [Fact]
    public async Task ALoginAfterTheStartScreenOpenedShowsTheEventGuideOnce()
    {
        var app = GameServer.GameServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await app.StartAsync();
        try
        {
            // A later launch: the start screen loads the event, then the sign-up answers.
            string dataDir = TestData.FreshData();
            CommonDataManager.Instance.CurrentTeamName = "Dragons";
            CommonDataManager.Instance.UserId = "someone";
            CommonDataManager.Instance.TotalPlayCount = 3;
            using (HostSession game = new HostSession(dataDir, app.Urls.First()))
            {
                // After the guide appears, one more second must not add another: splitting on the
                // tag gives 2 parts for exactly one occurrence.
                game.WaitFor("[EventGuideView]");
                game.Send("wait 1");
                Assert.Equal(2, game.Show().Split("[EventGuideView]").Length);
            }
        }
        finally
        {
            await app.StopAsync();
        }
    }

    [Fact]
    public void LocalPlayPrefsKeepsBoolAsZeroOrOneAndLongAsTextAcrossARestart()
    {
        TestData.FreshData();
        // The bool is stored as int 1, the long as text, since 5000000000 is above the int maximum
        // 2147483647.
        LocalPlayPrefs.Instance.Save("flag", true);
        LocalPlayPrefs.Instance.Save("stamp", 5000000000L);
        PlayerPrefs.SetInt("two", 2);
        PlayerPrefs.Save();

        Engine.Reset();

        Assert.Equal(1, PlayerPrefs.GetInt("flag"));
        Assert.True(LocalPlayPrefs.Instance.GetValue("flag", false));
        // A plain int 2 does not read back as true.
        Assert.False(LocalPlayPrefs.Instance.GetValue("two", true));
        Assert.Equal("5000000000", PlayerPrefs.GetString("stamp"));
        Assert.Equal(5000000000L, LocalPlayPrefs.Instance.GetValue("stamp", 0L));
        LocalPlayPrefs.Instance.Save("flag", false);
        // Saving false writes int 0.
        Assert.Equal(0, PlayerPrefs.GetInt("flag"));
    }

    [Fact]
    public void RemoteConfigWithoutSwitchersKeepsUserAndProductsAndLeavesPvpOpen()
    {
        TestData.FreshData();
        RemoteConfig config = RemoteConfig.fromJson("{\"user\":{\"user_id\":\"u1\",\"user_name\":\"Ann\"},"
            + "\"remote_config\":{\"iap_config\":{\"limited_product\":[{\"price\":\"$4.99\",\"product_id\":\"p1\"}]}}}");

        Assert.Equal("u1", config.user.user_id);
        Assert.Equal("p1", config.mProducts[0].product_id);
        // Without the switcher sections, the coin product, mode unlocks and AI settings stay null;
        // with no unlock condition, PvPModeUnlockCondiction returns null, leaving PvP open.
        Assert.Null(config.mCoinProduct);
        Assert.Null(config.ModeUnlocks);
        Assert.Null(config.AISetting);
        UserDataManager.Instance.UserConfig = config;
        Assert.Null(UnlockUtils.PvPModeUnlockCondiction());
    }

    [Fact]
    public void PvpUnlocksWhenTheActiveConditionsCounterReachesItsLimit()
    {
        TestData.FreshData();
        RemoteConfig.UnlockCondition inactive = new RemoteConfig.UnlockCondition { active = false, target = "pvp", condition = "solo_count", limit = 1 };
        RemoteConfig.UnlockCondition plays = new RemoteConfig.UnlockCondition { active = true, target = "pvp", condition = "play_count", limit = 3 };
        UserDataManager.Instance.UserConfig = new RemoteConfig { ModeUnlocks = new[] { inactive, plays } };
        // The active condition is returned, though the inactive one comes first in the array.
        Assert.Same(plays, UnlockUtils.PvPModeUnlockCondiction());

        CommonDataManager.Instance.TotalPlayCount = 2;
        // Traced: 2 plays of a limit of 3 stays locked with CurrentValue 2; at 3 it unlocks.
        UnlockResult locked = UnlockUtils.SatisfyCondition(plays);
        Assert.False(locked.Unlocked);
        Assert.Equal(2, locked.CurrentValue);
        CommonDataManager.Instance.TotalPlayCount = 3;
        Assert.True(UnlockUtils.SatisfyCondition(plays).Unlocked);

        RemoteConfig.UnlockCondition unknown = new RemoteConfig.UnlockCondition { condition = "stars", limit = 1 };
        // An unrecognised condition name does not unlock, even with limit 1 and no progress
        // needed.
        Assert.False(UnlockUtils.SatisfyCondition(unknown).Unlocked);
    }

    [Fact]
    public void EachLaunchAllowsTheStartAdAgain()
    {
        TestData.FreshData();
        CommonDataManager.Instance.EveryOpenGameAds = false;
        // ResetEveryData sets EveryOpenGameAds back to true, allowing the start ad again.
        CommonDataManager.Instance.ResetEveryData();
        Assert.True(CommonDataManager.Instance.EveryOpenGameAds);
    }
}
