using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenveVel;
using UnityEngine;
using Xunit;

public class EventTests
{
    /// <summary>
    /// Every in-process network test starts here: the URL is set in the environment, then the data
    /// and NetworkManager are reset so that no state from an earlier test leaks in.
    /// </summary>
    private static void FreshEngine(string serverUrl)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
        TestData.FreshData();
        NetworkManager.Instance.Init();
    }

    private static async Task<Microsoft.AspNetCore.Builder.WebApplication> StartServer()
    {
        // Port 0 lets the operating system choose a free port; the actual address is read from
        // app.Urls after the start.
        var app = GameServer.GameServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await app.StartAsync();
        return app;
    }

    [Fact]
    public async Task EventRoundScoreReachesTheServersLeaderboard()
    {
        var app = await StartServer();
        try
        {
            string url = app.Urls.First();
            // The same data folder is handed to the host below, so the play count written here is
            // the one the launched game reads.
            string dataDir = TestData.FreshData();
            // Three rounds played before: the event opens.
            CommonDataManager.Instance.TotalPlayCount = 3;

            using (HostSession game = new HostSession(dataDir, url))
            {
                game.Send("click BtnChoose");
                game.Send("click BtnYes");
                // WaitFor is used because the guide appears only after the server's answer, which
                // arrives in real time.
                Assert.Contains("[EventGuideView]", game.WaitFor("[EventGuideView]"));
                game.Send("click BtnClose");
                Assert.Contains("EventName: Classic Challenge", game.WaitFor("EventName: Classic Challenge"));

                string activity = game.Send("click BtnEvent");
                Assert.Contains("Desc: Score as many points as you can in classic mode.", activity);
                Assert.Contains("BestScore: 0", activity);
                Assert.Contains("[EventView]", game.Send("click BtnPlay"));
                game.Send("tap");
                game.Send("shot in");
                game.Send("wait 1");
                // Two made shots bring the player's score to 4.
                Assert.Contains("SelfScore: <color=#00C1EA>4</color>", game.Send("shot in"));
                game.Send("wait 11");
                game.Send("shot miss");
                game.Send("wait 1.5");
                Assert.Contains("TxtScore: 4", game.Send("click BtnContinue"));

                // The upload is followed by a fresh leaderboard: the player's row on the event screen.
                game.Send("click BtnRetry");
                Assert.Contains("MyRank: 1. User_", game.WaitFor("MyRank: 1. User_"));
                Assert.Contains("BestScore: 4", game.Show());
            }

            // After the host has quit, the engine is reset so that the user id and the cached
            // event are read back from what the game saved.
            Engine.Reset();
            string userId = CommonDataManager.Instance.UserId;
            string eventId = (string)LitJson.JsonMapper.ToObject(CommonDataManager.Instance.CacheEvent)["event_id"];
            using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
            {
                // Asks the server directly, without the game: the nearby list must hold exactly
                // one row, the player's, with the score 4.
                EventLeaderboard board = NetworkParser.ParseLeaderboardData(
                    await http.GetStringAsync(url + "/tbc/game_event/leader_board/" + userId + "?event_id=" + eventId));
                EventLeaderboardItem row = Assert.Single(board.nearby_list);
                Assert.Equal(userId, row.user_id);
                Assert.Equal(4, row.score);
            }
        }
        finally
        {
            await app.StopAsync();
        }
    }

    [Fact]
    public void EventIsOpenFromItsStartToItsDeadlineCountedInWholeSeconds()
    {
        // Example: a start 500 ms ahead or a deadline 300 ms past still counts as open, but 1500
        // ms either way does not.
        long now = TimeUtils.GetCurrentUTCMilliSeconds();
        long day = 24L * 3600 * 1000;
        // Less than a second before the start or after the deadline still counts as open.
        Assert.True(new EventInfoModel { start_timestamp = now + 500, deadline_timestamp = now + day }.isOpen);
        Assert.True(new EventInfoModel { start_timestamp = now - day, deadline_timestamp = now - 300 }.isOpen);
        Assert.False(new EventInfoModel { start_timestamp = now + 1500, deadline_timestamp = now + day }.isOpen);
        Assert.False(new EventInfoModel { start_timestamp = now - day, deadline_timestamp = now - 1500 }.isOpen);
    }

    [Fact]
    public void EventInfoWithoutRuleHasNoConfigButKeepsItsTimes()
    {
        // An empty config object gives a null config, while the title and both timestamps are
        // kept.
        EventInfoModel info = NetworkParser.ParseEventInfo(
            "{\"current_event\":{\"event_id\":\"e1\",\"title\":\"Hoops\",\"config\":{},"
            + "\"start_timestamp\":1700000000000,\"deadline_timestamp\":4102444800000}}");

        Assert.Null(info.config);
        Assert.Equal("Hoops", info.title);
        Assert.Equal(1700000000000L, info.start_timestamp);
        Assert.Equal(4102444800000L, info.deadline_timestamp);
    }

    [Fact]
    public async Task LeaderboardTakesThePlayerJustAboveAsTheScoreToBeat()
    {
        var app = await StartServer();
        try
        {
            FreshEngine(app.Urls.First());
            string eventId = null;
            // The event id is fetched first because each score upload below needs it.
            NetworkManager.Instance.GameEvent("me", resp => eventId = NetworkParser.ParseEventInfo(resp).event_id);
            Frames.StepUntil(() => eventId != null);
            // Each post is awaited before the next, so the board holds first 30, second 20 and me
            // 10.
            foreach (var (user, score) in new[] { ("first", 30), ("second", 20), ("me", 10) })
            {
                bool posted = false;
                NetworkManager.Instance.PostEventData(user, eventId, score, new GoalTimeModel(), resp => posted = true);
                Frames.StepUntil(() => posted);
            }
            // As "me" with 10 the player ranks 3, and the score to beat is the row just above: 20
            // at rank 2.
            CommonDataManager.Instance.UserId = "me";
            bool loaded = false;
            EventHandler<EventArgs> onLoaded = (sender, args) => loaded = true;
            EventManager.Instance.OnEventLeaderboardLoaded += onLoaded;
            EventManager.Instance.FetchLeaderboard(eventId);
            Frames.StepUntil(() => loaded);
            // The handler is removed so it does not stay attached to the EventManager singleton
            // during later tests.
            EventManager.Instance.OnEventLeaderboardLoaded -= onLoaded;

            Assert.Equal(3, EventManager.Instance.UserRankInfo.rank);
            Assert.Equal(20, EventManager.Instance.NearestScoreLimit);
            Assert.Equal(2, EventManager.Instance.NearestRank);
        }
        finally
        {
            await app.StopAsync();
        }
    }

    [Fact]
    public void ScoreViewWithoutAGameRecordGoesOnPastTheUpload()
    {
        // Nothing answers on this URL and the game record is null, so the view has nothing it
        // could upload.
        FreshEngine("http://127.0.0.1:9");
        Host.ComposeScene("Main");
        Engine.Step();
        EventManager.Instance.CurrentGameRecord = null;

        BSKUtil.WindowUtil.ShowNormalWindow("EventScoreView");
        Engine.Run(1);

        // The queue's next steps ran: the free chest or the score view's chest slot.
        Assert.NotNull(GameObject.Find("BigWinView"));
    }

    [Fact]
    public void UploadKeepsTheBestScoreOfEachEvent()
    {
        FreshEngine("http://127.0.0.1:9");
        CommonDataManager.Instance.UserId = "me";
        // A new event id on each run keeps scores saved by other runs out of the maximum.
        string eventId = "best_" + Guid.NewGuid().ToString("N");

        // Uploading 50 and then 30 keeps 50 as the best score, and an unknown event reports 0.
        EventManager.Instance.UploadEventRecord(eventId, 50, new GoalTimeModel());
        EventManager.Instance.UploadEventRecord(eventId, 30, new GoalTimeModel());

        Assert.Equal(50, EventManager.Instance.MaxScoreInEvent(eventId));
        Assert.Equal(0, EventManager.Instance.MaxScoreInEvent("other_" + eventId));
    }
}
