/*
 * Checks how RewardAdsManager picks a rewarded-video network and hands back its result. FakeAd
 * networks are written into the manager's private list by reflection, and a fake never ends a show
 * by itself: the test ends it by calling the HandleResult the fake stored, so it controls when
 * results arrive and can read IsCanShow in between. Besides these, the file plays a whole save-me
 * round through HostSession, one AppLovin show on the composed scene, one Vungle show driven by
 * raising the Vungle class's events directly, and the parsing of the video SDK config.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using RenveVel;
using UnityEngine;
using Xunit;
using static TestData;

public class AdsTests
{
    /// <summary>
    /// A network whose readiness the test sets; it keeps the result callback of its last show.
    /// </summary>
    private sealed class FakeAd : AdBase
    {
        /// <summary>
        /// Read on every CanShow call, so a test can change readiness between shows.
        /// </summary>
        public bool Ready;
        public int Shows;
        /// <summary>
        /// Holds the callback of the last ShowAds; calling it is what ends a show in these tests.
        /// </summary>
        public HandleResult Result;

        public FakeAd(string placementId, int plays, bool ready)
        {
            // PlayCount is the per-network cap; the tests use 0 for a network at its cap and 3 for
            // one under it.
            PlacementId = placementId;
            PlayCount = plays;
            Ready = ready;
        }

        public override AdId GetId()
        {
            return AdId.UNITY_VIDEO;
        }

        public override string GetName()
        {
            // Returning the placement id lets the tests pass the same value as name and placement
            // when they call Result.
            return PlacementId;
        }

        public override void Init()
        {
        }

        public override AdResultReason CanShow()
        {
            // Not ready maps to eIsloading, the state the manager is expected to pass over.
            return Ready ? AdResultReason.eReady : AdResultReason.eIsloading;
        }

        public override void ShowAds(HandleResult result, OnAdStarted onAdStarted = null)
        {
            Shows++;
            Result = result;
        }
    }

    /// <summary>
    /// A manager initialised with no networks from the config, then given the fakes in this order.
    /// </summary>
    private static RewardAdsManager ManagerWith(params FakeAd[] ads)
    {
        // FreshData runs first, so the config written next and the manager start from fresh data.
        FreshData();
        // An empty JSON array gives Init no networks of its own, so the list set below holds only
        // the fakes.
        CommonDataManager.Instance.VideoSDKConfig = "[]";
        RewardAdsManager manager = new RewardAdsManager();
        manager.Init(null);
        // The field is private; replacing it sets the order in which the manager tries the
        // networks, which FirstReadyNetworkUnderItsCapIsChosen depends on.
        typeof(RewardAdsManager).GetField("rewardAdList", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(manager, new List<AdBase>(ads));
        foreach (FakeAd ad in ads)
        {
            // Each fake is also registered through AddReadyAd, the manager's public entry for a
            // network that is ready.
            manager.AddReadyAd(ad);
        }
        return manager;
    }

    /// <summary>
    /// Throws and lets the round clock run out until SaveMeDialog opens (the ball may need to miss).
    /// </summary>
    private static string RunOut(HostSession game)
    {
        game.Send("tap");
        // Twelve one-second waits; the loop returns at the first wait whose output names
        // SaveMeDialog.
        for (int second = 0; second < 12; second++)
        {
            if (game.Send("wait 1").Contains("[SaveMeDialog]"))
            {
                return game.Show();
            }
        }
        // If the loop ends without the dialog, a missed shot is reported and the screen is read
        // one second later.
        game.Send("shot miss");
        game.Send("wait 1");
        return game.Show();
    }

    [Fact]
    public void SaveMeWithTooFewCoinsRevivesByVideoUntilTheVideoCapThenAsksForCoins()
    {
        using (HostSession game = new HostSession())
        {
            game.Send("click BtnTeam");
            game.Send("click BtnChoose");
            game.Send("click BtnYes");
            // HOME before the interstitial's first load, which waits 30 s.
            game.Send("click BtnStart");
            game.Send("wait 1");
            game.Send("key escape");
            game.Send("click ButtonHome");
            game.Send("click BtnStart");
            game.Send("wait 1");
            // Each pass runs the clock out, takes the video revive and checks that the round
            // resumed: the dialog closes within 2 s and ClassicView shows without
            // ClassicScoreView.
            for (int revive = 0; revive < 2; revive++)
            {
                Assert.Contains("  Video: WATCH VIDEO", RunOut(game));
                game.Send("click BtnRevive");
                Assert.Contains("closed [SaveMeDialog]", game.Send("wait 2"));
                string screen = game.Show();
                Assert.Contains("[ClassicView]", screen);
                Assert.DoesNotContain("ClassicScoreView", screen);
            }

            // Two video revives used up reborn_video_limit: the revive now costs coins.
            string last = RunOut(game);
            Assert.Contains("  CoinText: 20", last);
            Assert.DoesNotContain("WATCH VIDEO", last);

            // The interstitial loaded after all, and shows on the score screen or back home.
            game.Send("wait 2");
            game.Send("click BtnContinue");
            game.Send("wait 3");
            game.Send("click BtnHome");
            game.Send("wait 3");
            // The log comes over standard error, a little after the screen.
            Assert.True(SpinWait.SpinUntil(() => game.Log.Contains("ironsource Interstitial ad closed"), 10000));
        }
    }

    [Fact]
    public void FirstReadyNetworkUnderItsCapIsChosen()
    {
        FakeAd capped = new FakeAd("capped", 0, true);
        FakeAd loading = new FakeAd("loading", 3, false);
        FakeAd first = new FakeAd("first", 3, true);
        FakeAd second = new FakeAd("second", 3, true);
        RewardAdsManager manager = ManagerWith(capped, loading, first, second);

        // The order is capped, loading, first, second: capped is ready but has a play count of 0
        // and loading is not ready, so first is the first network that passes both checks and
        // second is never reached.
        manager.ShowAd("test", (result, name) => { });

        Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { capped.Shows, loading.Shows, first.Shows, second.Shows });
    }

    [Fact]
    public void CappedNetworkIsUsedInTheForcedPassWhenNoOtherIsReady()
    {
        FakeAd loading = new FakeAd("loading", 3, false);
        FakeAd capped = new FakeAd("capped", 0, true);
        RewardAdsManager manager = ManagerWith(loading, capped);

        // Only loading and capped exist, so no ready network is under its cap; the manager still
        // shows capped, whose play count is 0.
        manager.ShowAd("test", (result, name) => { });

        Assert.Equal(0, loading.Shows);
        Assert.Equal(1, capped.Shows);
    }

    [Fact]
    public void ResultReachesTheCallerOnce()
    {
        FakeAd ad = new FakeAd("only", 3, true);
        RewardAdsManager manager = ManagerWith(ad);
        List<AdResult> answers = new List<AdResult>();

        manager.ShowAd("test", (result, name) => answers.Add(result));
        ad.Result(AdResult.AD_VIDEO_SUCCESS, ad.GetName(), ad.PlacementId);
        // A second call of the same stored callback must not reach the caller again; answers keeps
        // one success.
        ad.Result(AdResult.AD_VIDEO_SUCCESS, ad.GetName(), ad.PlacementId);

        Assert.Equal(new[] { AdResult.AD_VIDEO_SUCCESS }, answers);
    }

    [Fact]
    public void CannotShowWhileAShowIsRunning()
    {
        FakeAd first = new FakeAd("first", 3, true);
        FakeAd second = new FakeAd("second", 3, true);
        RewardAdsManager manager = ManagerWith(first, second);

        manager.ShowAd("test", (result, name) => { });
        // Read between ShowAd and the result, while the fake's show is still open.
        bool whileShowing = manager.IsCanShow();
        // A cancel also ends the show, so IsCanShow turns true again.
        first.Result(AdResult.AD_VIDEO_CANCEL, first.GetName(), first.PlacementId);

        Assert.False(whileShowing);
        Assert.True(manager.IsCanShow());

        // A show that finds no network ready ends at once.
        FakeAd loading = new FakeAd("loading", 3, false);
        RewardAdsManager none = ManagerWith(loading);
        none.ShowAd("test", (result, name) => { });
        // The only fake is not ready, so IsCanShow is true straight after ShowAd.
        Assert.True(none.IsCanShow());
    }

    [Fact]
    public void VideoClosedBeforeItsEndPaysNothing()
    {
        FakeAd ad = new FakeAd("only", 3, true);
        RewardAdsManager manager = ManagerWith(ad);
        Singletons.With(manager, () =>
        {
            // The chest's double video is cancelled: the chest pays its plain reward.
            Host.ComposeScene("Main");
            Engine.Step();
            BigwinComponent chest = BSKUtil.WindowUtil.ShowPopUpWindow("BigWinView").GetComponent<BigwinComponent>();
            Engine.Step();
            int reward = CommonDataManager.Instance.FreeChestCoins;
            int coins = CoinManager.Instance.CoinCount;
            // doubleAction starts the double-reward video; the manager shows its only fake, and
            // the cancel on the next line is that show's result.
            chest.doubleAction();
            ad.Result(AdResult.AD_VIDEO_CANCEL, ad.GetName(), ad.PlacementId);
            chest.okAction();
            // The reward is not doubled: with a FreeChestCoins of 20 the label reads ×20 rather
            // than ×40 and the coin count rises by 20.
            Assert.Equal("×" + reward, chest.increasedLab.text);
            Assert.Equal(coins + reward, CoinManager.Instance.CoinCount);
        });

        // Vungle tells a view closed before its end: the caller hears a cancel.
        VungleAds vungle = new VungleAds();
        vungle.SetPlacementConfig(new PlacementConfig("vp:vapp", 3));
        vungle.Init();
        // Raising the events at once skips the waits of the Vungle class itself, whose init and
        // each load only report after 0.5 s of unscaled time.
        RaiseVungle("onInitializeEvent");
        RaiseVungle("adPlayableEvent", "vp", true);
        List<AdResult> answers = new List<AdResult>();
        // Shown through the adapter itself, not a manager, so every result it reports reaches
        // answers.
        vungle.ShowAds((result, name, placementId) => answers.Add(result));
        // IsCompletedView false is the only difference from what Vungle.playAd reports after a
        // full view.
        RaiseVungle("onAdFinishedEvent", "vp", new AdFinishedEventArgs { IsCompletedView = false });
        Assert.Equal(new[] { AdResult.AD_VIDEO_CANCEL }, answers);
    }

    /// <summary>
    /// What the Vungle SDK reports, as it would report it.
    /// </summary>
    private static void RaiseVungle(string sdkEvent, params object[] args)
    {
        ((System.Delegate)typeof(Vungle).GetField(sdkEvent, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DynamicInvoke(args);
    }

    [Fact]
    public void AppLovinVideoPaysAndEndsTheShow()
    {
        FreshData();
        // One enabled AppLovin entry, so the manager's only network is the AppLovin adapter.
        CommonDataManager.Instance.VideoSDKConfig = "[{\"name\":\"applovin\",\"placement_id\":\"applovin-key\",\"order\":1,\"enable\":true,\"need_reload\":true}]";
        RewardAdsManager manager = new RewardAdsManager();
        Singletons.With(manager, () =>
        {
            Host.ComposeScene("Main");
            // Called after the scene is composed so that GameController.Instance exists to pass
            // in.
            manager.Init(GameController.Instance.gameObject);
            // Steps frames until the first load makes IsCanShow true.
            Frames.StepUntil(manager.IsCanShow);
            List<AdResult> answers = new List<AdResult>();

            manager.ShowAd("saveme", (result, name) => answers.Add(result));
            // The SDK's messages reach the network through GameController; the ad loads again.
            Frames.StepUntil(manager.IsCanShow);

            // Exactly one success: the show paid once and the reload that follows reported nothing
            // more.
            Assert.Equal(new[] { AdResult.AD_VIDEO_SUCCESS }, answers);
        });
    }

    [Fact]
    public void AdsConfigSkipsDisabledEntriesAndFollowsOrder()
    {
        FreshData();
        CommonDataManager.Instance.VideoSDKConfig =
            "[{\"name\":\"vungle\",\"placement_id\":\"vp:vapp\",\"order\":3,\"enable\":true,\"need_reload\":true},"
            + "{\"name\":\"unity\",\"placement_id\":\"1234567\",\"order\":1,\"enable\":false,\"need_reload\":true},"
            + "{\"name\":\"admob\",\"placement_id\":\"admob-unit\",\"order\":2,\"enable\":true,\"need_reload\":true}]";
        AdsConfig config = new AdsConfig();

        List<AdBase> ads = config.GetList();

        // The disabled unity entry is dropped and the rest sorted by order ascending: admob (2)
        // before vungle (3), though vungle comes first in the JSON.
        Assert.Equal(new[] { typeof(AdmobAds), typeof(VungleAds) }, ads.Select(ad => ad.GetType()));
        Assert.True(config.GetPlacementCount("admob-unit") > 0);
        // A disabled entry's placement gets a count of 0.
        Assert.Equal(0, config.GetPlacementCount("1234567"));
    }
}
