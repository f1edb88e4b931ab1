/*
 * Exercises coins, chests, the reward rotation, the free chest, the coin animation and the
 * free-ball offer, both by typing commands into a launched host through HostSession and by
 * building the managers in-process. The in-process tests share the CommonDataManager singleton, so
 * each one starts by resetting it through FreshData. They then write the config fields they need
 * before making a manager and change single fields between assertions to move it from case to
 * case. NoAds and VideoReady empty or fill the ad managers' ready queues, and many of the expected
 * answers depend on that.
 */
using System.Collections.Generic;
using BSKCore;
using RenveVel;
using UnityEngine;
using Xunit;

public class CoinTests
{
    /// <summary>
    /// Lets the round clock run out, misses, and waits out SaveMeDialog: what the score view shows.
    /// </summary>
    private static string PlayRound(HostSession game)
    {
        game.Send("tap");
        game.Send("wait 11");
        game.Send("shot miss");
        // Only the output of the last command is returned, so callers see the screen after the
        // 7-second wait and not the screens printed by the earlier steps.
        return game.Send("wait 7");
    }

    [Fact]
    public void ChestInTheScoreViewAddsItsCoinsToTheBalance()
    {
        // `using var` disposes the session when the method ends, which sends "quit" to the host
        // and kills it if it has not exited within 10 seconds.
        using var game = new HostSession();
        // Clicks through the menus to the first round; each Send blocks until the host prints its
        // "> " prompt, so these steps run strictly one after another.
        game.Send("click BtnTeam");
        game.Send("click BtnChoose");
        game.Send("click BtnYes");
        game.Send("click BtnStart");
        string score = PlayRound(game);
        Assert.Contains("[ClassicScoreView]", score);
        // On a fresh data folder no chest has been opened yet, so the score view shows a zero
        // balance and offers the first chest, worth ×20.
        Assert.Contains("CoinLab: 0", score);
        Assert.Contains("IncreasedLab: ×20", score);
        game.Send("click BtnOk");
        // Confirming the chest and waiting 3 seconds lets the 20 coins reach the balance.
        Assert.Contains("CoinLab: 20", game.Send("wait 3"));
        Assert.Contains("closed [BigWinView]", game.Send("click BtnOk"));

        // The second round's score view plays its video; after it the third round, whose slot is
        // the interstitial, offers the free chest (the day's second, ×40). It is a step of the
        // queue, so the free-ball offer waits for it.
        game.Send("click BtnNoThanks");
        game.Send("click BtnYes");
        PlayRound(game);
        // The second round's screen is not checked; the extra wait lets its score view play out
        // before the next offer is declined.
        game.Send("wait 3");
        game.Send("click BtnNoThanks");
        game.Send("click BtnYes");
        string third = PlayRound(game);
        Assert.Contains("IncreasedLab: ×40", third);
        Assert.DoesNotContain("[RandomSkinUnlockDialog]", third);
    }

    /// <summary>
    /// Gives every in-process manager test the same starting data, so values left in the shared
    /// CommonDataManager by an earlier test cannot change the results; the daily reset flag is
    /// cleared on top of TestData's defaults.
    /// </summary>
    private static void FreshData()
    {
        TestData.FreshData();
        CommonDataManager.Instance.DailyAdDisplayConfigReset = false;
    }

    /// <summary>
    /// The three config fields are written before the manager is created and init() is called, so
    /// it starts from these values and not from those of a previous test.
    /// </summary>
    private static CoinManager Coins(string coinConfig, int chestsToday, string displayOrder)
    {
        FreshData();
        CommonDataManager.Instance.CoinConfig = coinConfig;
        CommonDataManager.Instance.DailyCoinBox = chestsToday;
        CommonDataManager.Instance.AdDisplayConfig = displayOrder;
        CoinManager coins = new CoinManager();
        coins.init();
        return coins;
    }

    /// <summary>
    /// Loops rather than removing a single ad because several ads may be queued; it stops only when
    /// neither manager can show an ad.
    /// </summary>
    private static void NoAds()
    {
        while (RewardAdsManager.Instance.IsCanShow())
        {
            RewardAdsManager.Instance.RemoveReadyAd();
        }
        while (InterstitialAdsManager.Instance.IsCanShow())
        {
            InterstitialAdsManager.Instance.RemoveReadyAd();
        }
    }

    /// <summary>
    /// The final assert keeps later failures honest: if the one added ad did not make the manager
    /// showable, the READY and dialog expectations would fail for a reason unrelated to them.
    /// </summary>
    private static void VideoReady()
    {
        CommonDataManager.Instance.VideoSDKConfig = "[]";
        RewardAdsManager.Instance.Init(null);
        RewardAdsManager.Instance.AddReadyAd(new AdmobAds());
        Assert.True(RewardAdsManager.Instance.IsCanShow());
    }

    [Fact]
    public void BoxRewardIsTodaysChestValueClampedToTheLast()
    {
        // chest_coin [20,40,60] with one chest already opened today picks index 1, so the reward
        // is 40.
        CoinManager coins = Coins("{\"chest_coin\":[20,40,60]}", 1, "{}");
        Assert.Equal(40, coins.BoxReward);
        // Two confirmations add 40 + 60 = 100 coins and raise the day's count from 1 to 3; index 3
        // lies past the end of the list, so BoxReward clamps to the last value, 60.
        coins.ConfirmBoxReward(40);
        coins.ConfirmBoxReward(60);
        Assert.Equal(60, coins.BoxReward);
        Assert.Equal(100, coins.CoinCount);
        Assert.Equal(3, CommonDataManager.Instance.DailyCoinBox);
        // An empty chest_coin array with no chests opened does not give zero: the manager falls
        // back to a reward of 60.
        Assert.Equal(60, Coins("{\"chest_coin\":[]}", 0, "{}").BoxReward);
    }

    [Fact]
    public void UrgeVideoIsReadyWithAnAdOutsideCapAndCooldownAndCappedBeatsCooldown()
    {
        // Each video pays 50 coins; the interval is 60 and only one rewarded video is allowed.
        string config = "{\"video_reward_coin\":50,\"video_reward_interval\":60,\"video_reward_limit\":1}";
        CoinManager coins = Coins(config, 0, "{}");
        NoAds();
        // A new install has watched no video, so it is not cooling down.
        Assert.Equal(UrgeVideoStatus.NOAD, coins.CanShowUrgeVideo);
        VideoReady();
        Assert.Equal(UrgeVideoStatus.READY, coins.CanShowUrgeVideo);
        // Once the single allowed video is confirmed, the status is CAPPED even though the last
        // video was just watched, so the cap is checked before the cooldown.
        coins.ConfirmUrgeVideoReward();
        Assert.Equal(50, coins.CoinCount);
        Assert.Equal(UrgeVideoStatus.CAPPED, coins.CanShowUrgeVideo);

        // With the limit raised to 5 the cap is not reached, and a last play time of now falls
        // inside the 60-second interval, so the status is INCD.
        CoinManager cooling = Coins(config.Replace("\"video_reward_limit\":1", "\"video_reward_limit\":5"), 0, "{}");
        CommonDataManager.Instance.LastRewardVideoPlayTimeStamp = TimeUtils.GetCurrentUTSeconds();
        Assert.Equal(UrgeVideoStatus.INCD, cooling.CanShowUrgeVideo);
    }

    [Fact]
    public void RewardRotationAdvancesOnEverySlotButAnEmptyOrder()
    {
        // With one chest value and two chests already opened the chest slot is over its cap, and
        // with no ads loaded none of the four slots has anything to show.
        CoinManager coins = Coins("{\"chest_coin\":[20]}", 2, "{\"scoreview\":{\"display_order\":\"video,interstitial_third_party,chest,banner\"}}");
        NoAds();
        List<string> results = new List<string>();
        // Records each callback as "result name" so the sequence of answers can be compared as a
        // whole.
        OnRewardItemPlayed record = (result, name) => results.Add(result + " " + name);
        for (int i = 0; i < 4; i++)
        {
            coins.PlayRewardItem("score", record);
        }
        // The play count still advances once for each of the four calls, even though every slot
        // answered "noad".
        Assert.Equal(4, CommonDataManager.Instance.RewardItemPlayCount);
        Assert.Equal(new[] { "AD_VIDEO_SUCCESS noad", "AD_VIDEO_SUCCESS noad", "AD_VIDEO_SUCCESS noad", "AD_VIDEO_SUCCESS noad" }, results);

        // Under today's cap the chest slot opens BigWinView and answers when the chest is done.
        CoinManager chest = Coins("{\"chest_coin\":[20]}", 0, "{\"scoreview\":{\"display_order\":\"chest\"}}");
        results.Clear();
        // No callback arrives yet; the rotation waits for the chest to finish.
        chest.PlayRewardItem("score", record);
        Assert.Equal(1, CommonDataManager.Instance.RewardItemPlayCount);
        Assert.Empty(results);
        // Sending RewardBoxFreeFinished stands for the chest closing, and only then does the
        // callback report AD_CHEST_SUCCESS.
        NotificationController.Instance.SendNotification((uint)NCMSG.RewardBoxFreeFinished);
        Assert.Equal(new[] { "AD_CHEST_SUCCESS score" }, results);

        // At today's cap (one chest value, one chest opened) the slot shows no chest.
        CoinManager capped = Coins("{\"chest_coin\":[20]}", 1, "{\"scoreview\":{\"display_order\":\"chest\"}}");
        results.Clear();
        capped.PlayRewardItem("score", record);
        Assert.Equal(new[] { "AD_VIDEO_SUCCESS noad" }, results);

        // The order is keyed "tip", so the "score" request finds no order: the count stays 0 while
        // the callback still gets the no-ad answer.
        CoinManager empty = Coins("{}", 0, "{\"tip\":{\"display_order\":\"video\"}}");
        results.Clear();
        empty.PlayRewardItem("score", record);
        Assert.Equal(0, CommonDataManager.Instance.RewardItemPlayCount);
        Assert.Equal(new[] { "AD_VIDEO_SUCCESS noad" }, results);
    }

    [Fact]
    public void FreeChestAfterGameOverKeepsToItsSwitchIntervalAndDailyCap()
    {
        FreshData();
        CommonDataManager data = CommonDataManager.Instance;
        data.FreeChestOpeningMinInterval = 600;
        data.FreeChestMaxTimesPerDay = 1;
        data.FreeChestTriggerMinVideoInterval = 300;
        FreeChestManager chest = new FreeChestManager();
        NoAds();
        // The offer stays off until enableFreeChest is called.
        Assert.False(chest.shouldShowFreeChestAfterGameOver());
        chest.enableFreeChest();
        Assert.True(chest.shouldShowFreeChestAfterGameOver());
        VideoReady();
        // With a reward video ready the offer turns off again and only comes back once
        // didFinishWatchingVideo is reported.
        Assert.False(chest.shouldShowFreeChestAfterGameOver());
        chest.didFinishWatchingVideo();
        Assert.True(chest.shouldShowFreeChestAfterGameOver());

        // Showing the chest counts one opening for today, which closes the offer under both the
        // 600 interval and the daily cap of 1.
        chest.tryToShowFreeChestAfterGameOver();
        Assert.Equal(1, data.FreeChestOpeningTimeInDay);
        Assert.False(chest.shouldShowFreeChestAfterGameOver());
        // Dropping the interval to 0 is not enough while the cap of 1 is used up; only raising the
        // cap to 2 reopens the offer, so each rule blocks on its own.
        data.FreeChestOpeningMinInterval = 0;
        Assert.False(chest.shouldShowFreeChestAfterGameOver());
        data.FreeChestMaxTimesPerDay = 2;
        Assert.True(chest.shouldShowFreeChestAfterGameOver());
    }

    [Fact]
    public void CoinAnimationClosesWhenItsLastCoinLands()
    {
        FreshData();
        Host.ComposeScene("Main");
        // One engine step after composing the Main scene, so that the scene is set up before a
        // pop-up is opened over it.
        Engine.Step();
        GameObject parent = BSKUtil.WindowUtil.ShowPopUpWindow("BuyCoinsView");
        CoinsAnimationController.ShowCoinsAnimation(parent, 50);
        GameObject view = parent.GetComponentInChildren<CoinsAnimationView>().gameObject;
        Transform target = view.transform.Find("CoinImg");
        List<Transform> coins = new List<Transform>();
        // The coin transforms are collected now, while the view exists, because the loop below
        // runs until the view is gone.
        foreach (Transform coin in view.transform.Find("Chest"))
        {
            coins.Add(coin);
        }

        Frames.StepUntil(() => view == null);

        // The animation uses 12 coin objects even though it is asked to show 50 coins.
        Assert.Equal(12, coins.Count);
        Assert.All(coins, coin =>
        {
            // Every coin must end at CoinImg's local position, to 3 decimal places, by the time
            // the view closes.
            Assert.Equal(target.localPosition.x, coin.localPosition.x, 3);
            Assert.Equal(target.localPosition.y, coin.localPosition.y, 3);
        });
    }

    /// <summary>
    /// The free-ball display order is written before the manager is created and initialised.
    /// </summary>
    private static FreeBallManager FreeBalls(string order)
    {
        CommonDataManager.Instance.AdDisplayConfig = "{\"freeball\":{\"display_order\":\"" + order + "\"}}";
        FreeBallManager balls = new FreeBallManager();
        balls.Init();
        return balls;
    }

    [Fact]
    public void FreeBallFollowsTheDisplayOrderAndTheLockedGroups()
    {
        FreshData();
        // FreeBallManager reads the shared skin manager: give it this data folder's skins.
        Singletons.With(new BallSkinManager(), () =>
        {
            BallSkinManager.Instance.Init();
            CommonDataManager data = CommonDataManager.Instance;
            FreeBallManager balls = FreeBalls("video");
            NoAds();
            // With no ads loaded the "video" order has nothing to show, so no dialog opens.
            Assert.Null(balls.TryShowFreeBallView());
            VideoReady();
            Assert.Equal("RandomSkinUnlockDialog", balls.TryShowFreeBallView().name);
            // A "banner" order gives no dialog even though a video is now ready.
            Assert.Null(FreeBalls("banner").TryShowFreeBallView());

            // A "Non-organic" AppFlyer value switches the offer to SpecialSkinUnlockDialog until
            // MoneyUserFreeBallConfirm is set.
            data.AppFlyer = "Non-organic";
            Assert.Equal("SpecialSkinUnlockDialog", balls.TryShowFreeBallView().name);
            data.MoneyUserFreeBallConfirm = true;
            Assert.Equal("RandomSkinUnlockDialog", balls.TryShowFreeBallView().name);
            // RandomLockedSkin is drawn 20 times to check that no draw ever comes from the special
            // group.
            for (int i = 0; i < 20; i++)
            {
                Assert.False(balls.RandomLockedSkin.InSpecialGroup);
            }

            data.AppFlyer = "";
            // Unlocking every locked skin of the random group leaves nothing to give away, so the
            // offer returns null.
            foreach (BallSkinModel skin in BallSkinManager.Instance.LockedSkinModelDic.Values)
            {
                if (skin.InRandomGroup)
                {
                    BallSkinManager.Instance.AddUnlockedSkinName(skin.Name);
                }
            }
            Assert.Null(balls.TryShowFreeBallView());
        });
    }
}
