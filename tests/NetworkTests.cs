/*
 * Checks the game's network layer against a real server and against raw sockets. GameServerFixture
 * starts one GameServer app for the whole class. xUnit builds a new NetworkTests for each test, so
 * the constructor resets the engine, points GAME_SERVER_URL at the fixture and initialises
 * NetworkManager before every test. Tests swap that variable partway through to send a single
 * request elsewhere: to a port with no listener, or to a RawListener that stays silent or writes a
 * fixed raw response. Frames.StepUntil pumps engine frames until a callback sets a local variable.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Jalsarix.Network;
using Microsoft.AspNetCore.Builder;
using RenveVel;
using UnityEngine;
using Xunit;

/// <summary>
/// The game server stand-in, started once for the class on a free loopback port.
/// </summary>
public sealed class GameServerFixture : IAsyncLifetime
{
    private WebApplication app;

    public string Url { get; private set; }

    public async Task InitializeAsync()
    {
        // Port 0 lets the operating system choose a free loopback port, so several test runs do
        // not collide.
        app = GameServer.GameServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await app.StartAsync();
        // The real URL, including the chosen port, is only known once the app has started.
        Url = app.Urls.First();
    }

    public async Task DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }
}

public class NetworkTests : IClassFixture<GameServerFixture>
{
    private readonly GameServerFixture server;

    public NetworkTests(GameServerFixture server)
    {
        this.server = server;
        // Engine state is reset before each test so that one test's requests and settings do not
        // reach the next.
        Engine.Reset();
        UseServer(server.Url);
        NetworkManager.Instance.Init();
    }

    [Fact]
    public void ClassicScorePostedIsReadBackAsWorldRecord()
    {
        bool posted = false;
        NetworkManager.Instance.PostClassicScore("player-a", 87, new GoalTimeModel(), response => posted = true);
        Frames.StepUntil(() => posted);

        string board = null;
        NetworkManager.Instance.ClassicLeaderboard("player-b", response => board = response);
        Frames.StepUntil(() => board != null);

        // A score posted by one player is read back by another as the classic world record, 87.
        Assert.Equal(87, NetworkParser.ParseClassicLeaderboard(board));
    }

    [Fact]
    public void RefusedAndAbortedRequestsReachOnFail()
    {
        ErrorState? refused = null;
        // FreePort returns a port that had no listener a moment ago, so the connection is refused
        // and the request ends in Error.
        UseServer("http://127.0.0.1:" + FreePort());
        NetworkManager.Instance.ClassicLeaderboard("player-a", response => { }, (state, msg) => refused = state);
        Frames.StepUntil(() => refused != null);
        Assert.Equal(ErrorState.Error, refused);

        using (RawListener silent = new RawListener(null))
        {
            ErrorState? aborted = null;
            UseServer(silent.Url);
            // The listener never answers, so the request stays pending until it is aborted through
            // the tag that GameEvent returned, which gives Aborted.
            string tag = NetworkManager.Instance.GameEvent("player-a", response => { }, (state, msg) => aborted = state);
            NetworkManager.Instance.AbortRequest(tag);
            Frames.StepUntil(() => aborted != null);
            Assert.Equal(ErrorState.Aborted, aborted);
        }
    }

    [Fact]
    public void RequestMadeWithNoNetworkEndsInErrorUnsent()
    {
        ErrorState? failed = null;
        // While the network is unreachable the post fails with Error; the later leaderboard must
        // not show 999, which shows that the score never reached the server.
        Engine.InternetReachability = NetworkReachability.NotReachable;
        NetworkManager.Instance.PostClassicScore("player-offline", 999, new GoalTimeModel(), response => { }, (state, msg) => failed = state);
        Frames.StepUntil(() => failed != null);
        Assert.Equal(ErrorState.Error, failed);

        string board = null;
        Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        NetworkManager.Instance.ClassicLeaderboard("player-b", response => board = response);
        Frames.StepUntil(() => board != null);
        Assert.NotEqual(999, NetworkParser.ParseClassicLeaderboard(board));
    }

    [Fact]
    public void Status956MapsToBonusAlreadyGot()
    {
        // Connection: close and a zero Content-Length mark the end of the response, so the client
        // can complete it and map status 956 to BonusAlreadyGotError.
        using (RawListener listener = new RawListener("HTTP/1.1 956 Bonus Already Got\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"))
        {
            ErrorState? failed = null;
            UseServer(listener.Url);
            NetworkManager.Instance.GameEvent("player-a", response => { }, (state, msg) => failed = state);
            Frames.StepUntil(() => failed != null);
            Assert.Equal(ErrorState.BonusAlreadyGotError, failed);
        }
    }

    [Fact]
    public void SecondRequestWithSameTagAbortsTheFirst()
    {
        using (RawListener silent = new RawListener(null))
        {
            ErrorState? first = null;
            string firstAnswer = null;
            string second = null;
            UseServer(silent.Url);
            // Both calls are leaderboard requests for the same player: the first goes to the
            // silent listener and the second to the real server.
            NetworkManager.Instance.ClassicLeaderboard("player-a", response => firstAnswer = response, (state, msg) => first = state);
            UseServer(server.Url);
            NetworkManager.Instance.ClassicLeaderboard("player-a", response => second = response);
            Frames.StepUntil(() => first != null && second != null);

            // The first request is aborted and its success callback never runs, while the second
            // one answers with score_info.
            Assert.Equal(ErrorState.Aborted, first);
            Assert.Null(firstAnswer);
            Assert.Contains("score_info", second);
        }
    }

    [Fact]
    public void LeaderboardItemWithoutUserNameIsNamedFromItsId()
    {
        // "abc1234567890" has 13 characters, so the name becomes "User_" plus its last 9
        // characters, "234567890"; "short" is used as it stands, and "12.9" reads as 12.
        EventLeaderboard board = NetworkParser.ParseLeaderboardData(
            "{\"top_list\":[{\"user_id\":\"abc1234567890\",\"rank\":1,\"score_number_part\":\"12.9\"},"
            + "{\"user_id\":\"short\",\"rank\":2,\"score_number_part\":\"5\"}]}");

        Assert.Equal("User_234567890", board.top_list[0].user_name);
        Assert.Equal(12, board.top_list[0].score);
        Assert.Equal("short", board.top_list[1].user_name);
    }

    [Fact]
    public void LeaderboardScoreReadsTheSameUnderACommaDecimalCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so "12.9" must still read as 12 under it;
        // the finally block puts the previous culture back.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            EventLeaderboard board = NetworkParser.ParseLeaderboardData(
                "{\"top_list\":[{\"user_id\":\"u1\",\"rank\":1,\"score_number_part\":\"12.9\"}]}");
            Assert.Equal(12, board.top_list[0].score);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void BindingASocialAccountLogsNoAuthToken()
    {
        // The game logs to standard error when GAME_LOG is set, so standard error is captured here
        // and both it and the variable are restored afterwards.
        TextWriter stderr = Console.Error;
        string gameLog = Environment.GetEnvironmentVariable("GAME_LOG");
        StringWriter log = new StringWriter();
        Environment.SetEnvironmentVariable("GAME_LOG", "1");
        Console.SetError(log);
        try
        {
            bool done = false;
            NetworkManager.Instance.BindSNSService("player-a", "facebook", "token-5d2e91", response => done = true, (state, msg) => done = true);
            Frames.StepUntil(() => done);
        }
        finally
        {
            Console.SetError(stderr);
            Environment.SetEnvironmentVariable("GAME_LOG", gameLog);
        }
        // The provider name must appear in the log, but the token must not.
        Assert.Contains("facebook", log.ToString());
        Assert.DoesNotContain("token-5d2e91", log.ToString());
    }

    [Fact]
    public void ACorruptEventCacheIsSkippedWhenTheEventManagerIsMade()
    {
        TestData.FreshData();
        // Both caches hold truncated JSON; creating an EventManager must leave both values null
        // instead of throwing.
        CommonDataManager.Instance.CacheEvent = "{\"event_id\":\"ev";
        CommonDataManager.Instance.CacheLeaderboard = "{\"top_list\":[";

        EventManager manager = new EventManager();

        Assert.Null(manager.CurrentEvent);
        Assert.Null(manager.CurrentLeaderboard);
    }

    private static void UseServer(string url)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
    }

    private static int FreePort()
    {
        // Binds port 0, reads the port the operating system chose and releases it, so the caller
        // gets a port with no listener.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// A throwaway loopback HTTP listener: answers each request with the given raw response, or
    /// with null keeps the connection open and never answers.
    /// </summary>
    private sealed class RawListener : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Connections accepted in silent mode are kept here so they stay open without an answer
        /// until Dispose.
        /// </summary>
        private readonly ConcurrentBag<TcpClient> held = new ConcurrentBag<TcpClient>();

        public RawListener(string answer)
        {
            listener.Start();
            // Serving runs in the background, so the constructor returns as soon as the listener
            // is bound.
            Task.Run(() => Serve(answer));
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private async Task Serve(string answer)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    // Stopping the listener in Dispose makes the pending accept throw, and the
                    // catch ends the serving loop.
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                if (answer == null)
                {
                    held.Add(client);
                    continue;
                }
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    string request = string.Empty;
                    // Reads until the blank line that ends the headers, or until the peer closes;
                    // any body is ignored.
                    while (!request.Contains("\r\n\r\n"))
                    {
                        int read = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (read == 0)
                        {
                            break;
                        }
                        request += Encoding.ASCII.GetString(buffer, 0, read);
                    }
                    // The same raw answer is written for every request, and the using block then
                    // closes the connection.
                    byte[] response = Encoding.ASCII.GetBytes(answer);
                    await stream.WriteAsync(response, 0, response.Length);
                }
            }
        }

        public void Dispose()
        {
            // The listener is stopped first so no new connection is accepted while the held ones
            // are closed.
            listener.Stop();
            foreach (TcpClient client in held)
            {
                client.Dispose();
            }
        }
    }
}
