/*
 * Tracks the coin balance and the daily counters that gate coin rewards, and decides what the
 * score screen, the coin tip and the revive prompt offer. init copies the stored counters from
 * CommonDataManager and parses the coin and display-order JSON, using stored text when present and
 * bundled resources otherwise. It also subscribes to the free-chest notification. LoadRemoteConfig
 * can later re-parse the stored configuration. PlayRewardItem picks an entry from the score-screen
 * order using a rotating counter. It reports the outcome through its callback, either at once,
 * through an ad manager, or through the chest notification. Every counter increment is written
 * back to CommonDataManager so that it survives restarts.
 */
using System;
using System.Collections.Generic;
using BSKCore;
using RenveVel;
using BSKUtil;
using LitJson;
using UnityEngine;

/// <summary>
/// Most config fields stay at their defaults, and the lists stay null, until init or
/// LoadRemoteConfig has parsed a coin config, so init must run before rewards or reborn costs are
/// read.
/// </summary>
public class CoinManager : Singleton<CoinManager>
{
    /// <summary>
    /// These are section keys in the display-order JSON: scoreview fills mAdDisplayOrder and tip
    /// fills mTipDisplayOrder.
    /// </summary>
    private const string SCORE_VIEW = "scoreview";
    private const string TIPS = "tip";
    /// <summary>
    /// These values are compared exactly against the comma-split display_order entries, which are
    /// not trimmed. An entry written as " chest" matches nothing and takes the no-ad branch.
    /// </summary>
    private const string TIP_TYPE_VIDEO = "video";
    private const string AD_TYPE_CHEST = "chest";
    private const string AD_TYPE_VIDEO = "video";
    private const string AD_TYPE_INTERSTITIAL = "interstitial_third_party";

    /// <summary>
    /// The balance is loaded directly in init and otherwise changed only through CoinCount, which
    /// clamps it at zero and persists it.
    /// </summary>
    private int mCoinCount;

    //屏幕上方的奖励箱子金币
    private List<int> coinsInBox;
    //紧急奖励视频产出
    private int urgeVideoRewards;
    //紧急奖励视频播放间隔
    public int urgeVideoRequestInterval { get; private set; }
    //紧急奖励视频最大次数
    private int maxCoinvideoOpenTimes;
    //超时弹窗倒计时
    public int TimeoutCountDownTime { get; private set; }

    /// <summary>
    /// A show-every-N-daily-plays interval used by ShowCoinPopupTips, where zero turns the popup
    /// off.
    /// </summary>
    private int tipPopupInterval;
    //重生范围
    private List<int> rebornScoreRange;
    //消耗的金币
    private List<int> rebornScoreCost;
    //冒险模式重生消耗的金币
    private int challengeRebornCost;
    //重生次数(视频)
    private int maxRebornVideoPlayTimes;
    //积分重生最大次数
    private int maxRebornTimes;
    public int maxChallengeRebornTimes { get; private set; }


    //控制结果页面播放类型
    private string rewardItemPlayPlace;

    /// <summary>
    /// A cursor into mAdDisplayOrder that is taken modulo its length. It is persisted on each
    /// increment and reset to 0 by the daily reset flag or by a display-config update.
    /// </summary>
    private int rewardItemPlayCount;
    //今日strong视频播放次数
    private int coinvideoOpenTimes;
    //今日coinbox播放次数
    private int coinboxOpenTimes;
    //是否从远程配置文件拉取过配置
    private bool loadRemoteConfig;
    /// <summary>
    /// A cursor into mTipDisplayOrder that advances each time VideoTipStatus reaches its lookup.
    /// </summary>
    private int TipShowChanceCount;
    private bool TipShowEnable;
    /// <summary>
    /// Both arrays come from splitting a display_order string on commas. Each stays null until a
    /// config containing its section has been parsed.
    /// </summary>
    private string[] mAdDisplayOrder;
    private string[] mTipDisplayOrder;
    //是否启用币重生模式
    private bool rebornCoinMode = true;

    /// <summary>
    /// Holds the score-screen callback while the chest popup is open. didFinishedFreeChest invokes
    /// it once and then clears it.
    /// </summary>
    private OnRewardItemPlayed mRewardItemPlayCallback;

    public CoinManager()
    {
    }
    public void init()
    {
        Logger.I("CoinManager init", "Logger");
        mCoinCount = CommonDataManager.Instance.CoinCount;
        coinboxOpenTimes = CommonDataManager.Instance.DailyCoinBox;
        coinvideoOpenTimes = CommonDataManager.Instance.DailyCoinVideo;
        rewardItemPlayCount = CommonDataManager.Instance.RewardItemPlayCount;
        TipShowChanceCount = CommonDataManager.Instance.VideoTipPlayCount;
        TipShowEnable = CommonDataManager.Instance.VideoTipEnable;
        // loadRemoteConfig becomes true only after LoadRemoteConfig has parsed a non-empty ad
        // display config, so an earlier remote parse is not overwritten here.
        if (!loadRemoteConfig)
        {
            LoadDefaultConfig();
        }
        registerNotification();

        // Restarts the score-screen order from its first entry once per flagged day. The flag is
        // cleared so that later inits do not reset again.
        if (CommonDataManager.Instance.DailyAdDisplayConfigReset)
        {
            Logger.I("每天广告序列重置", "Logger");
            rewardItemPlayCount = 0;
            CommonDataManager.Instance.DailyAdDisplayConfigReset = false;
        }

        // Debug builds add 99999 coins on every init, and the amount is persisted through the
        // CoinCount setter.
        if (AppConfig.Debug)
        {
            CoinCount += 99999;
        }
    }

    /// <summary>
    /// The coin config is re-parsed whenever stored text exists. The display orders are re-parsed
    /// only when the update flag is set, and both cursors are then reset so that the new order
    /// starts at its first entry. The flag is cleared even when the stored display config is empty.
    /// </summary>
    public void LoadRemoteConfig()
    {
        var remoteCoinConfig = CommonDataManager.Instance.CoinConfig;
        if (!string.IsNullOrEmpty(remoteCoinConfig))
        {
            ParseCoinConfig(remoteCoinConfig);
        }

        if (CommonDataManager.Instance.AdDisplayConfigUpdate)
        {
            Logger.I("广告序列需要更新", "Logger");
            rewardItemPlayCount = 0;
            TipShowChanceCount = 0;
            var remoteAdDisplayConfig = CommonDataManager.Instance.AdDisplayConfig;
            if (!string.IsNullOrEmpty(remoteAdDisplayConfig))
            {
                ParseScoreViewAdDisplayConfig(remoteAdDisplayConfig);
                ParseTipAdDisplayConfig(remoteAdDisplayConfig);
                loadRemoteConfig = true;
            }
            CommonDataManager.Instance.AdDisplayConfigUpdate = false;
        }
    }

    void registerNotification()
    {
        NotificationController.Instance.AddNotificationListener((uint)NCMSG.RewardBoxFreeFinished, didFinishedFreeChest);
    }

    public bool ShowCoinPopupTips
    {
        get
        {
            // With an interval of 3, the popup shows at daily play counts 0, 3, 6 and so on.
            // Checking for zero first avoids a modulo by zero.
            return tipPopupInterval != 0 && CommonDataManager.Instance.DailyTotalPlayCount % tipPopupInterval == 0;
        }
    }

    /// <summary>
    /// The time is stored as UTC seconds. CanShowUrgeVideo and VideoTipStatus compare it with the
    /// current time for their cooldown.
    /// </summary>
    public DateTime LastRewardVideoPlayTime
    {
        get
        {
            long timeStamp = CommonDataManager.Instance.LastRewardVideoPlayTimeStamp;
            return TimeUtils.ConvertUTCSecondToDateTime(timeStamp);
        }
        set
        {
            CommonDataManager.Instance.LastRewardVideoPlayTimeStamp = TimeUtils.ConvertDateTimeToUTC(value);
        }
    }

    /// <summary>
    /// Example: with the order video,chest,interstitial_third_party and a count of 4, the index is
    /// 4 % 3 = 1, so the chest is chosen. Every branch except the empty-order one advances the
    /// counter, even when nothing was shown, so the next call moves on to the next entry.
    /// </summary>
    public void PlayRewardItem(string place, OnRewardItemPlayed playCallback)
    {
        Logger.I("准备播放结果页: " + place, "Logger");
        // When no order is configured, the callback gets an immediate success with "noad" and the
        // counter is not advanced.
        if (mAdDisplayOrder == null || mAdDisplayOrder.Length == 0)
        {
            Logger.I("播放结果页奖励未配置", "Logger");
            if (playCallback != null) playCallback(AdResult.AD_VIDEO_SUCCESS, "noad");
            EventLogger.Instance.LogEvent("score_view", "show", "null");
            return;
        }
        var index = rewardItemPlayCount % mAdDisplayOrder.Length;
        Logger.I("本次结果页播放序号为: " + index + "配置总量为: " + mAdDisplayOrder.Length, "Logger");
        var adType = mAdDisplayOrder[index];
        Logger.I("本次播放奖励类型为: " + adType, "Logger");
        rewardItemPlayPlace = place;
        // The video branch tries a rewarded ad first and falls back to an interstitial. If neither
        // is ready, it reports an immediate "noad" success. A no-ads purchase skips the ad but
        // still counts as a turn.
        if (AD_TYPE_VIDEO.Equals(adType))
        {
            //[report]
            VideoAdReportHelper.ReportVideoImpresstionChance(VideoAdConst.Impresstion_Score);

            if (CommonDataManager.Instance.IsNoAdBought)
            {
                Logger.I("本次准备播放视频:用户已购买IAP", "Logger");
                //[report]
                VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_IAP);
                if (playCallback != null) playCallback(AdResult.AD_VIDEO_SUCCESS, "noad");
                EventLogger.Instance.LogEvent("score_view", "show", "iap");
                AddRewardItemPlayCount();
                return;
            }

            if (RewardAdsManager.Instance.IsCanShow())
            {
                // For shown ads the callback is not invoked here; the ad manager calls it when the
                // ad reports a result.
                RewardAdsManager.Instance.ShowAd(place, (result, name) =>
                {
                    playCallback(result, name);
                });

                EventLogger.Instance.LogEvent("score_view", "show", "video");
            }
            else if(InterstitialAdsManager.Instance.IsCanShow())
            {
                InterstitialAdsManager.Instance.ShowAd(place, (result, name) =>
                {
                    playCallback(result, name);
                });

                EventLogger.Instance.LogEvent("score_view", "show", "ins");

                //[report] 没有视频, 但有插屏
                VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
            }
            else
            {
                if (playCallback != null) playCallback(AdResult.AD_VIDEO_SUCCESS, "noad");

                //[report]
                VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);

                EventLogger.Instance.LogEvent("score_view", "show", "null_nofill");
                Logger.I("本次准备播放视频:实际未播放", "Logger");
            }
            AddRewardItemPlayCount();
        }
        else if (AD_TYPE_INTERSTITIAL.Equals(adType))
        {
            if (CommonDataManager.Instance.IsNoAdBought)
            {
                Logger.I("本次准备播放插屏:用户已购买IAP", "Logger");
                // This purchased-no-ads path reports AD_CLOSE, while the other "noad" paths in
                // this method report AD_VIDEO_SUCCESS.
                if (playCallback != null) playCallback(AdResult.AD_CLOSE, "noad");
                EventLogger.Instance.LogEvent("score_view", "show", "iap");
                AddRewardItemPlayCount();
                return;
            }

            if (InterstitialAdsManager.Instance.IsCanShow())
            {
                Logger.I("本次准备播放插屏:实际播放插屏", "Logger");
                InterstitialAdsManager.Instance.ShowAd(place, (result, name) =>
                {
                    playCallback(result, name);
                });
                EventLogger.Instance.LogEvent("score_view", "show", "ins");
            }
            else
            {
                if (playCallback != null) playCallback(AdResult.AD_VIDEO_SUCCESS, "noad");
                EventLogger.Instance.LogEvent("score_view", "show", "null_nofill");
                Logger.I("本次准备播放插屏:实际未播放", "Logger");
            }
            AddRewardItemPlayCount();
        }
        else if (AD_TYPE_CHEST.Equals(adType))
        {
            // The chest shows while today's open count is below the number of configured chest
            // values. With [20,40,60] it shows for opens 0 through 2.
            var dailyChestLimit = coinsInBox.Count;

            if (coinboxOpenTimes < dailyChestLimit)
            {
                // The callback is not invoked now. didFinishedFreeChest calls it when the
                // RewardBoxFreeFinished notification arrives, while the counter below advances
                // immediately.
                mRewardItemPlayCallback = playCallback;
                EventLogger.Instance.LogEvent("score_view", "show", AD_TYPE_CHEST);

                WindowUtil.ShowPopUpWindow("BigWinView");
                Logger.I("本次准备播放箱子:实际播放金币箱", "Logger");
            }
            else
            {
                if (playCallback != null) playCallback(AdResult.AD_VIDEO_SUCCESS, "noad");
                EventLogger.Instance.LogEvent("score_view", "show", "null_nochest");
                Logger.I("本次未播放箱子:金币领取达到上限", "Logger");
            }
            AddRewardItemPlayCount();
        }
        else
        {
            Logger.I("本次无准备播放", "Logger");
            if (playCallback != null) playCallback(AdResult.AD_VIDEO_SUCCESS, "noad");
            EventLogger.Instance.LogEvent("score_view", "show", "null");
            AddRewardItemPlayCount();
        }
    }

    void AddRewardItemPlayCount()
    {
        rewardItemPlayCount++;
        // Persisting on each increment keeps the position in the order across restarts.
        CommonDataManager.Instance.RewardItemPlayCount = rewardItemPlayCount;
    }
    void AddVideoTipChanceCount()
    {
        TipShowChanceCount++;
        CommonDataManager.Instance.VideoTipPlayCount = TipShowChanceCount;
    }

    public int CoinCount
    {
        get { return mCoinCount; }
        // Negative values are stored as 0. For example, a balance of 10 minus 25 becomes 0.
        // CoinChanged is sent on every set, even when the value is unchanged.
        set
        {
            CommonDataManager.Instance.CoinCount = Math.Max(0, value);
            mCoinCount = Math.Max(0, value);
            NotificationController.Instance.SendNotification((uint)NCMSG.CoinChanged);
        }
    }

    public bool HasEnoughCoin(int number)
    {
        // A negative request throws instead of returning false.
        if (number < 0)
            throw new Exception("coin 值不能小于0");
        return CoinCount >= number;
    }

    public int UrgeVideoReward
    {
        get
        {
            return urgeVideoRewards;
        }
    }

    /// <summary>
    /// Credits the fixed video reward and counts the daily use. Stamping the time starts the
    /// cooldown that CanShowUrgeVideo and VideoTipStatus check.
    /// </summary>
    public void ConfirmUrgeVideoReward()
    {
        CoinCount += UrgeVideoReward;
        coinvideoOpenTimes++;
        CommonDataManager.Instance.DailyCoinVideo = coinvideoOpenTimes;
        LastRewardVideoPlayTime = System.DateTime.Now;
    }

    public UrgeVideoStatus CanShowUrgeVideo
    {
        get
        {
            var cap = coinvideoOpenTimes >= maxCoinvideoOpenTimes;
            // Because the comparison uses <=, reaching exactly the interval still counts as
            // cooling down. For example, with an interval of 300 seconds, a video played 120
            // seconds ago means cd is true.
            var cd = (DateTime.Now - LastRewardVideoPlayTime).TotalSeconds <= urgeVideoRequestInterval;

            // READY requires all three conditions. Otherwise CAPPED is reported before INCD, and
            // NOAD is reported only when neither applies.
            if (HasAds && !cap && !cd)
            {
                return UrgeVideoStatus.READY;
            }
            if (cap)
            {
                return UrgeVideoStatus.CAPPED;
            }
            if (cd)
            {
                return UrgeVideoStatus.INCD;
            }

            return UrgeVideoStatus.NOAD;
        }
    }

    /// <summary>
    /// The daily open count indexes the chest list, and counts past the end repeat the last value.
    /// With [20,40,60], opens 0, 1 and 2 give 20, 40 and 60, and open 5 also gives 60.
    /// </summary>
    public int BoxReward
    {
        get
        {
            if (coinsInBox == null || coinsInBox.Count == 0)
            {
                Logger.E("配置的箱子产出为空", "Logger");
                // A null or empty list falls back to 60 coins, and the error is logged.
                return 60;
            }
            int current;
            if (coinboxOpenTimes < 0 || coinboxOpenTimes >= coinsInBox.Count)
            {
                current = coinsInBox[coinsInBox.Count - 1];
            }
            else
            {
                current = coinsInBox[coinboxOpenTimes];
            }
            Logger.I("金币箱子为: " + current, "Logger");
            return current;
        }
    }

    /// <summary>
    /// The caller supplies the amount, which is not re-read from BoxReward. The incremented open
    /// count drives both BoxReward and the chest limit in PlayRewardItem.
    /// </summary>
    public void ConfirmBoxReward(int reward)
    {
        CoinCount += reward;
        coinboxOpenTimes++;
        CommonDataManager.Instance.DailyCoinBox = coinboxOpenTimes;
    }

    public int RebornCost(int retryTimes, int currentScore)
    {
        // Adventure mode, or a missing cost table, uses the flat challenge cost.
        if (rebornScoreCost == null || rebornScoreCost.Count == 0 || UserDataManager.Instance.CurrentPattern == BSKGameModel.Adventure)
        {
            return challengeRebornCost;
        }
        int index = 0;
        // Starting at 1 means the first range entry is never compared, so scores below range[1]
        // use cost[0]. With range [0,100,500] and score 250, 100 is at or below 250 so the index
        // becomes 1, then 250 is below 500 and the loop breaks.
        for (int i = 1; i < rebornScoreRange.Count; i++)
        {
            int threshold = rebornScoreRange[i];
            if (currentScore < threshold)
                break;
            index = i;
        }
        // The index is clamped so that a range list longer than the cost list picks the last cost.
        // With costs [10,20,40] and index 1, the cost is 20.
        int cost = rebornScoreCost[Math.Min(rebornScoreCost.Count - 1, index)];
        if (UserDataManager.Instance.CurrentPattern == BSKGameModel.Event)
        {
            // Event mode doubles the cost, so 20 becomes 40.
            cost *= 2;
        }
        return cost;
    }

    /// <summary>
    /// The reborn limit is checked first. In coin mode, affordable coins win over a video. Next, an
    /// exhausted video allowance gives NOT_ENOUGH_COIN. Otherwise the result depends on rewarded-ad
    /// readiness. Without coin mode, only a rewarded ad can revive.
    /// </summary>
    public RebornStatus GetRebornStatus(int currentScore, int retryTimes, int retryVideoPlayTimes)
    {
        if (retryTimes >= maxRebornTimes)
        {
            return RebornStatus.FAIL;
        }

        if (rebornCoinMode)
        {
            if(RebornCost(retryTimes, currentScore) <= CoinCount)
            {
                return RebornStatus.COIN;
            }
            if(retryVideoPlayTimes >= maxRebornVideoPlayTimes)
            {
                return RebornStatus.NOT_ENOUGH_COIN;
            }

            return RewardAdsManager.Instance.IsCanShow() ? RebornStatus.VIDEO : RebornStatus.NO_AD_AND_NOT_ENOUGH_COIN;
        }
        else
        {
            return RewardAdsManager.Instance.IsCanShow() ? RebornStatus.VIDEO : RebornStatus.FAIL;
        }
    }

    /// <summary>
    /// Each read that gets past the empty and disabled checks consumes one entry of the tip order,
    /// so reading this getter has a side effect. READY uses the same cap and cooldown tests as
    /// CanShowUrgeVideo.
    /// </summary>
    public VideoTipStatus VideoTipStatus
    {
        get
        {
            Logger.I("准备显示看视频加金币", "Logger");
            if (mTipDisplayOrder == null || mTipDisplayOrder.Length == 0 )
            {
                return VideoTipStatus.EMPTY;
            }
            if(!TipShowEnable)
            {
                return VideoTipStatus.EMPTY;
            }

            var index = TipShowChanceCount % mTipDisplayOrder.Length;
            Logger.I("本次看视频加金币播放序号为: " + index + "配置总量为: " + mTipDisplayOrder.Length, "Logger");
            var adType = mTipDisplayOrder[index];
            Logger.I("本次看视频加金币播放类型为: " + adType, "Logger");
            AddVideoTipChanceCount();
            if (TIP_TYPE_VIDEO.Equals(adType))
            {
                var cap = coinvideoOpenTimes >= maxCoinvideoOpenTimes;
                var cd = (DateTime.Now - LastRewardVideoPlayTime).TotalSeconds <= urgeVideoRequestInterval;
                return (!cap && HasAds && !cd) ? VideoTipStatus.READY : VideoTipStatus.NOT_READY;
            }
            else
            {

                return VideoTipStatus.EMPTY;
            }
        }
    }

    bool HasAds
    {
        // Either ad type counts as available.
        get { return RewardAdsManager.Instance.IsCanShow() || InterstitialAdsManager.Instance.IsCanShow(); }
    }

    void didFinishedFreeChest(Notification notification)
    {
        // The null check makes notifications that arrive without a pending chest do nothing. The
        // place passed on is the one from the latest PlayRewardItem.
        if (mRewardItemPlayCallback != null)
        {
            mRewardItemPlayCallback(AdResult.AD_CHEST_SUCCESS, rewardItemPlayPlace);
            mRewardItemPlayCallback = null;
        }
    }

    /// <summary>
    /// Stored text takes precedence over the bundled TextAsset. Both display parsers read the same
    /// JSON text.
    /// </summary>
    void LoadDefaultConfig()
    {
        var coinConfig = string.Empty;
        if (string.IsNullOrEmpty(CommonDataManager.Instance.CoinConfig))
        {
            var config = Resources.Load("Configs/coin_config") as TextAsset;
            coinConfig = config.text;
        }
        else
        {
            coinConfig = CommonDataManager.Instance.CoinConfig;
        }
        ParseCoinConfig(coinConfig);

        var adDisplayOrderConfig = string.Empty;
        Debug.Log(CommonDataManager.Instance.AdDisplayConfig);
        if (string.IsNullOrEmpty(CommonDataManager.Instance.AdDisplayConfig))
        {
            var config = Resources.Load("Configs/ad_display_order") as TextAsset;
            adDisplayOrderConfig = config.text;
        }
        else
        {
            adDisplayOrderConfig = CommonDataManager.Instance.AdDisplayConfig;
        }
        ParseScoreViewAdDisplayConfig(adDisplayOrderConfig);
        ParseTipAdDisplayConfig(adDisplayOrderConfig);
    }

    /// <summary>
    /// Fields are assigned in sequence. If parsing fails midway, the earlier fields keep their new
    /// values and the later ones keep their old values. The exception is logged and not rethrown.
    /// </summary>
    private void ParseCoinConfig(string input)
    {
        try
        {
            var json = JsonMapper.ToObject(input);
            coinsInBox = ParseIntArray(json, "chest_coin");
            urgeVideoRewards = json.ParseInt("video_reward_coin");
            urgeVideoRequestInterval = json.ParseInt("video_reward_interval");
            maxCoinvideoOpenTimes = json.ParseInt("video_reward_limit");
            tipPopupInterval = json.ParseInt("tip_popup_interval");
            TimeoutCountDownTime = json.ParseInt("reborn_count_down");
            rebornScoreRange = ParseIntArray(json, "reborn_cost_range");
            rebornScoreCost = ParseIntArray(json, "reborn_cost_value");
            challengeRebornCost = json.ParseInt("reborn_challenge_cost");
            maxRebornVideoPlayTimes = json.ParseInt("reborn_video_limit");
            maxRebornTimes = json.ParseInt("reborn_limit");
            maxChallengeRebornTimes = json.ParseInt("reborn_challenge_limit");
            rebornCoinMode = ParseBool(json, "reborn_coin_mode", true);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    void ParseScoreViewAdDisplayConfig(string input)
    {
        try
        {
            var json = JsonMapper.ToObject(input);
            // Without the section, the previous mAdDisplayOrder is kept rather than cleared.
            if (json.ContainsKey(SCORE_VIEW))
            {
                var scoreView = json[SCORE_VIEW];
                var orderString = scoreView.ParseString("display_order");
                mAdDisplayOrder = orderString.Split(',');
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    void ParseTipAdDisplayConfig(string input)
    {
        try
        {
            var json = JsonMapper.ToObject(input);
            // Without the section, the previous tip order is kept.
            if (json.ContainsKey(TIPS))
            {
                var tips = json[TIPS];
                var orderString = tips.ParseString("display_order");
                mTipDisplayOrder = orderString.Split(',');
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// A missing key or a non-array value gives an empty list, never null. An element that cannot
    /// be cast to int throws, and the caller's try block catches it.
    /// </summary>
    List<int> ParseIntArray(JsonData jsonData, string key)
    {
        var list = new List<int>();
        if (jsonData.ContainsKey(key))
        {
            var raw = jsonData[key];
            if (raw.IsArray)
            {
                for (int i = 0, count = raw.Count; i < count; i++)
                {
                    list.Add((int)raw[i]);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// The default is used only when the key is absent. A present non-boolean value throws on the
    /// cast.
    /// </summary>
    bool ParseBool(JsonData jsonData, string key, bool defaultValue = false)
    {
        var boolValue = defaultValue;
        if (jsonData.ContainsKey(key))
        {
            boolValue = (bool)jsonData[key];
        }
        return boolValue;
    }
}
