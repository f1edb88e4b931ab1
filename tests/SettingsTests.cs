/*
 * Drives the game through HostSession text commands or straight through Engine and the game's
 * singletons, then checks screen dumps, component state and saved data. The first test plays a
 * session with clicks, keys and waits, then resets the Engine over that session's folder to read
 * what was saved. StartScreen prepares a fresh folder with a chosen team and timing values,
 * composes the "Main" scene and runs it; the rate-prompt, settings-slide and no-ads tests build on
 * it. The sound test wires three AudioSources into SoundController and checks which one each call
 * plays.
 */
using System;
using RenveVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsFoldOutVibrateBackKeyAndPauseThroughTheHost()
    {
        // Declared outside the using block because the saved settings are only read back after the
        // session is disposed.
        string dataDir;
        using (HostSession game = new HostSession())
        {
            dataDir = game.DataDir;
            game.Send("click BtnChoose");
            game.Send("click BtnYes");
            game.Send("wait 1");

            // Both replies are joined so the assertions find the item labels in either one.
            string open = game.Send("click BtnSetting") + game.Send("wait 0.5");
            Assert.Contains("BtnVibrate: VIBRATE", open);
            Assert.Contains("BtnFeedback: FEEDBACK", open);
            // Vibration is toggled here; the check after the session reads GameVibrate back as
            // false.
            game.Send("click BtnVibrate");
            // A second click on BtnSetting folds the items away, so after the wait the shown
            // screen no longer lists BtnVibrate.
            game.Send("click BtnSetting");
            game.Send("wait 0.5");
            Assert.DoesNotContain("BtnVibrate", game.Show());

            Assert.Contains("[SkinView]", game.Send("click BtnSkin"));
            game.Send("wait 0.5");
            Assert.Contains("closed [SkinView]", game.Send("key escape") + game.Send("wait 0.5"));

            game.Send("click BtnStart");
            game.Send("wait 1");
            game.Send("tap");
            Assert.Contains("[PauseView]", game.Send("key escape"));
            // Paused, the round clock (10 s) holds: after resuming, a goal is a plain one, no buzzer beater.
            game.Send("wait 11");
            Assert.Contains("closed [PauseView]", game.Send("click ButtonResume"));
            Assert.Contains("TxtBallPlus: Swish!", game.Send("shot in"));
        }

        // Resetting the Engine over the session's folder reloads CommonDataManager from what the
        // host saved.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Engine.Reset();
        Assert.False(CommonDataManager.Instance.GameVibrate);
    }

    // The host's scene on a fresh data folder, a team chosen: the start screen, opened a while.
    private static void StartScreen(long firstEnter, long lastRatePrompt, float seconds = 0.1f)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        TestData.FreshData();
        CommonDataManager data = CommonDataManager.Instance;
        // All fields are written before ComposeScene so the start screen that the scene builds
        // reads these values.
        data.CurrentTeamName = "Tigers";
        data.AppFlyer = "Non-organic";
        data.DailyEnterTime = TimeUtils.GetCurrentUTSeconds();
        data.DailyTotalPlayCount = 2;
        data.FirstEnterTime = firstEnter;
        data.LastRatePopupTime = lastRatePrompt;
        data.RateReward = 100;
        Host.ComposeScene("Main");
        Engine.Run(seconds);
    }

    [Fact]
    public void RatePromptWaitsTwoWholeDaysFromFirstEntryAndTwoDaysFromTheLastPrompt()
    {
        long now = TimeUtils.GetCurrentUTSeconds();
        // First entry 47 hours ago is under two whole days (48 h), so no prompt appears even with
        // no earlier prompt.
        StartScreen(now - 47 * 3600, 0);
        Assert.Null(GameObject.Find("RateRewardView"));

        // 49 hours since first entry and exactly 2 × 86400 = 172800 s since the last prompt: the
        // prompt shows, with RateReward 100 in its message.
        StartScreen(now - 49 * 3600, now - 2 * 86400);
        GameObject view = GameObject.Find("RateRewardView");
        Assert.Equal("Rate us 5 stars for 100", view.transform.Find("Message").GetComponent<Text>().text);
        int coins = CoinManager.Instance.CoinCount;
        // Rating sets hasRateApp and adds RateReward to the coins read just before.
        Engine.Click(view.transform.Find("BtnRate").gameObject);
        Assert.True(CommonDataManager.Instance.hasRateApp);
        Assert.Equal(coins + 100, CoinManager.Instance.CoinCount);

        // Same first entry, but the last prompt was only 86400 s (one day) ago, so no prompt.
        StartScreen(now - 49 * 3600, now - 86400);
        Assert.Null(GameObject.Find("RateRewardView"));
    }

    [Fact]
    public void SettingsToggledAgainMidSlideShowTheItemsAtTheirPlace()
    {
        StartScreen(TimeUtils.GetCurrentUTSeconds(), 0, 1f);
        GameObject toggle = GameObject.Find("BtnSetting");
        Transform vibrate = toggle.transform.parent.Find("BtnVibrate");
        // BtnVibrate is moved to y = 100 before any click, so the final check shows that the
        // slides end at this resting place and not at a position caught mid-slide.
        vibrate.localPosition = new Vector3(0, 100, 0);

        // Open, close before the slide ends, open again before the closing slide ends.
        Engine.Click(toggle);
        Engine.Run(0.05f);
        Engine.Click(toggle);
        Engine.Run(0.05f);
        Engine.Click(toggle);
        Engine.Run(0.5f);
        // Three clicks leave the settings open: BtnVibrate is active and back at y 100 after the
        // two interrupted slides.
        Assert.True(vibrate.gameObject.activeSelf);
        Assert.Equal(100f, vibrate.localPosition.y);
    }

    [Fact]
    public void NoAdsPurchaseAnsweredUnpaidGrantsNothing()
    {
        StartScreen(TimeUtils.GetCurrentUTSeconds(), 0, 1f);
        GameObject buy = GameObject.Find("BtnNoAds");
        // The first purchase is answered unpaid: IsNoAdBought stays false and the button stays
        // shown.
        Engine.Click(buy);
        Engine.Run(0.1f);
        Assert.False(CommonDataManager.Instance.IsNoAdBought);
        Assert.True(buy.activeInHierarchy);

        // With NextPurchasePaid set, the next purchase answers paid, so the flag is set and the
        // button hides.
        AndroidHelper.NextPurchasePaid = true;
        Engine.Click(buy);
        Engine.Run(0.1f);
        Assert.True(CommonDataManager.Instance.IsNoAdBought);
        Assert.False(buy.activeInHierarchy);
    }

    [Fact]
    public void SoundControllerPlaysBallSoundsOnThePlayersOrTheAisSource()
    {
        Engine.Reset();
        GameObject go = new GameObject("Audio");
        AudioSource main = go.AddComponent<AudioSource>();
        AudioSource player = go.AddComponent<AudioSource>();
        AudioSource ai = go.AddComponent<AudioSource>();
        // Argument order is main, player, ai: ball sounds with the flag true go to the second
        // source, with false to the third, and playGoal to the first.
        SoundController.Instance.SetupAudioResource(main, player, ai);

        // A ring impact of 8 for the player plays on the player's source at volume 1 while the
        // AI's stays silent.
        SoundController.Instance.PlayImpactRing(8f, true);
        Assert.True(player.isPlaying);
        Assert.False(ai.isPlaying);
        Assert.Equal(1f, player.volume);

        // A floor impact of 4 for the AI plays at volume 0.5 and pitch about 1.07, compared to 3
        // decimals, and main is left silent.
        SoundController.Instance.PlayImpactFloor(4f, false);
        Assert.True(ai.isPlaying);
        Assert.Equal(0.5f, ai.volume);
        Assert.Equal(1.07f, ai.pitch, 3);
        Assert.False(main.isPlaying);

        SoundController.Instance.playGoal();
        Assert.True(main.isPlaying);
    }
}
