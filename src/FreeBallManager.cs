/*
 * Decides, each time a free-ball offer might appear, which of three outcomes applies and opens the
 * matching popup. A display order is parsed from JSON into slots, taken from the stored remote
 * config or else a bundled resource, and a persisted index walks those slots one per decision.
 * Only a "video" slot can yield an offer. Ordinary users get one random locked skin, while money
 * users may get five special skins once enough days have passed, subject to confirm, refuse and
 * interval counters kept in CommonDataManager. Init must run before any skin getter, since it
 * creates the random source they draw from.
 */
using System;
using System.Collections.Generic;
using RenveVel;
using UnityEngine;
using BSKCore;
using BSKUtil;
using LitJson;

/// <summary>
/// Outcome of one decision: TryShowFreeBallView maps FIVE_FREE_BALL and ONE_FREE_BALL to different
/// popups and EMPTY to none.
/// </summary>
public enum FreeBallStatus
{
    FIVE_FREE_BALL,
    ONE_FREE_BALL,
    EMPTY
}
public class FreeBallManager : Singleton<FreeBallManager>
{
    private const string FreeBall = "freeball";
    private const string FreeBall_Type_Video = "video";

    /// <summary>
    /// Slots from the comma-split display_order value; a slot leads to an offer only when it equals
    /// "video" exactly, so spaces around the commas make a slot miss.
    /// </summary>
    private string[] mFreeBallisplayOrder;
    /// <summary>
    /// Cursor into the order, persisted through AddFreeballPlayIndex and reduced modulo the slot
    /// count when read, so it may grow past the slot count.
    /// </summary>
    private int mFreeBallisplayIndex;
    /// <summary>
    /// Set only after a non-empty remote config is parsed; it tells Init to keep that order instead
    /// of loading the default one.
    /// </summary>
    private bool remoteConfigLoaded = false;

    private System.Random random;

    int index;//测试皮肤计数器

    public void Init()
    {
        Logger.I("FreeBallManager Init", "Logger");
        // Resumes the sequence where the last session stopped. If LoadRemoteConfig ran first, its
        // reset to 0 is replaced here, because that reset is not stored until the next
        // AddFreeballPlayIndex.
        mFreeBallisplayIndex = CommonDataManager.Instance.FreeBallDisplayIndex;
        if (!remoteConfigLoaded)
        {
            LoadDefaultConfig();
        }

        if (CommonDataManager.Instance.DailyAdDisplayConfigReset)
        {
            Logger.I("每天序列重置", "Logger");
            mFreeBallisplayIndex = 0;
            // Clearing the flag makes the daily reset happen once each time the flag is raised.
            CommonDataManager.Instance.DailyAdDisplayConfigReset = false;
        }
        random = new System.Random();
    }

    public void LoadRemoteConfig()
    {
        Logger.I("FreeBallManager LoadRemoteConfig", "Logger");
        // Nothing changes unless the stored config is marked as updated; an empty stored config
        // still resets the index but keeps the previous order and leaves remoteConfigLoaded as it
        // was.
        if (CommonDataManager.Instance.AdDisplayConfigUpdate)
        {
            Logger.I("配置序列需要更新", "Logger");
            mFreeBallisplayIndex = 0;
            string input = CommonDataManager.Instance.AdDisplayConfig;
            if (!string.IsNullOrEmpty(input))
            {
                ParseFreeBallDisplayConfig(input);
                remoteConfigLoaded = true;
            }
        }
    }

    /// <summary>
    /// 尝试展示免费球界面
    /// </summary>
    public GameObject TryShowFreeBallView()
    {
        // Reading FreeBallStatus advances the display index, so every call uses up one slot
        // whatever it returns, except when no order is configured.
        switch (FreeBallStatus)
        {
            case FreeBallStatus.FIVE_FREE_BALL:
                {
                    return WindowUtil.ShowPopUpWindow("SpecialSkinUnlockDialog");
                }
            case FreeBallStatus.ONE_FREE_BALL:
                {
                    return WindowUtil.ShowPopUpWindow("RandomSkinUnlockDialog");
                }
            case FreeBallStatus.EMPTY:
            default:
                return null;
        }
    }

    public BallSkinModel TestRandomSkin
    {
        get
        {
            Dictionary<string, BallSkinModel> LockedSkinModelDic = BallSkinManager.Instance.LockedSkinModelDic;
            // Cycles through locked skins in dictionary order, one per read. With three locked
            // skins and index 4, 4 % 3 = 1 returns the second skin and leaves index at 2.
            index = index % LockedSkinModelDic.Count;
            int _index = 0;
            foreach (KeyValuePair<string, BallSkinModel> item in LockedSkinModelDic)
            {
                if (_index == index)
                {
                    index++;
                    return item.Value;
                }
                _index++;
            }

            return null;
        }
    }

    public BallSkinModel RandomLockedSkin
    {
        get
        {
            List<BallSkinModel> randomList = new List<BallSkinModel>();
            Dictionary<string, BallSkinModel> LockedSkinModelDic = BallSkinManager.Instance.LockedSkinModelDic;
            bool ismoneyUser = CommonDataManager.Instance.IsMoneyUser;
            foreach (KeyValuePair<string, BallSkinModel> item in LockedSkinModelDic)
            {
                // Money users skip skins that are also in the special group, so for them such a
                // skin is reachable only through SpecialRandomLockedSkin.
                if (item.Value.InRandomGroup)
                {
                    if (ismoneyUser && item.Value.InSpecialGroup)
                    {
                        continue;
                    }
                    else
                    {
                        randomList.Add(item.Value);
                    }
                }
            }

            if (randomList.Count > 0)
            {
                // Uniform pick; null when no candidate is left, which FreeBallStatus treats as no
                // single-ball offer.
                return randomList[random.Next(randomList.Count)];
            }

            return null;
        }
    }


    public List<BallSkinModel> SpecialRandomLockedSkin
    {
        get
        {
            List<BallSkinModel> randomList = new List<BallSkinModel>();
            Dictionary<string, BallSkinModel> LockedSkinModelDic = BallSkinManager.Instance.LockedSkinModelDic;
            foreach (KeyValuePair<string, BallSkinModel> item in LockedSkinModelDic)
            {
                if (item.Value.InSpecialGroup)
                {
                    randomList.Add(item.Value);
                }
            }

            // Fewer than five special candidates means no five-ball offer at all.
            if (randomList.Count < 5)
            {
                return null;
            }

            // Dropping random entries until five remain yields a random five-skin subset that
            // keeps dictionary order; with eight candidates, three removals happen.
            while (randomList.Count != 5)
            {
                randomList.RemoveAt(random.Next(randomList.Count));
            }

            return randomList;

        }
    }

    private bool HasAds
    {
        get
        {
            // Either ad type is enough for an offer to count as showable.
            return RewardAdsManager.Instance.IsCanShow() || InterstitialAdsManager.Instance.IsCanShow();
        }
    }

    private FreeBallStatus FreeBallStatus
    {
        get
        {
            FreeBallStatus status = FreeBallStatus.EMPTY;

            #region 序号获取
            // This early return is the only path that does not advance the display index.
            if (mFreeBallisplayOrder == null || mFreeBallisplayOrder.Length == 0)
            {
                Logger.I("免费皮肤解锁视频播放未配置", "Logger");
                status = FreeBallStatus.EMPTY;
                return status;
            }

            // 获取当前计数下
            int orderIndex = mFreeBallisplayIndex % mFreeBallisplayOrder.Length;
            Logger.I("本次配置序号为: " + orderIndex + "配置总量为: " + mFreeBallisplayOrder.Length, "Logger");
            #endregion

            // With four slots and a stored index of 9, slot 9 % 4 = 1 is used.
            string displayType = mFreeBallisplayOrder[orderIndex];

            Logger.I("本次免费皮肤播放奖励类型为: " + displayType, "Logger");

            #region 类型获取


            if (FreeBall_Type_Video.Equals(displayType))
            {
                // Ordinary users get one free ball only when both a random locked skin and an ad
                // are available; otherwise the result is EMPTY and the reason is logged.
                if (!CommonDataManager.Instance.IsMoneyUser)
                {
                    bool hasLocakedSkin = RandomLockedSkin != null;
                    if (hasLocakedSkin && HasAds)
                    {
                        Logger.I("本次免费皮肤播放奖励类型为: 单个免费球", "Logger");
                        status = FreeBallStatus.ONE_FREE_BALL;
                    }
                    else if (!hasLocakedSkin)
                    {
                        Logger.I("本次免费皮肤播放奖励无 : 没有待解锁球", "Logger");
                        status = FreeBallStatus.EMPTY;
                    }
                    else
                    {
                        Logger.I("本次免费皮肤播放奖励无 : 没有视频填充", "Logger");
                        status = FreeBallStatus.EMPTY;
                    }

                }
                else
                {

                    bool hasSpecialSkin = SpecialRandomLockedSkin != null;
                    bool specialSkinReceived = CommonDataManager.Instance.MoneyUserFreeBallConfirm;
                    bool refuseSpecialSkin = CommonDataManager.Instance.MoneyUserFreeBallRefuse;
                    // Equality, not at-least: the counter must climb exactly to the configured
                    // interval through the refuse branch below.
                    bool intervalReady = CommonDataManager.Instance.MoneyUserFreeBallIntervalCount == CommonDataManager.Instance.MoneyUserFreeBallInterval;

                    long firstEnterTime = CommonDataManager.Instance.FirstEnterTime;
                    // Fractional days since first launch; with a threshold of 3, a user who first
                    // launched 2.5 days ago is not yet eligible.
                    double useDays = (DateTime.Now - TimeUtils.ConvertUTCSecondToDateTime(firstEnterTime)).TotalDays;
                    bool dayReady = useDays >= CommonDataManager.Instance.MoneyUserFreeBallSpeacialDays;
                    if (dayReady && hasSpecialSkin && HasAds)
                    {
                        // A confirmed five-ball offer is never made again, while a refusal only
                        // delays it.
                        if (specialSkinReceived)
                        {
                            //已领取过一次特殊免费球
                            Logger.I("本次免费皮肤播放奖励: 领取过特殊免费球", "Logger");
                            status = FreeBallStatus.EMPTY;
                        }
                        else if (refuseSpecialSkin && !intervalReady)
                        {
                            //拒绝领取过一次特殊免费球，未达到间隔
                            Logger.I("本次免费皮肤播放奖励: 未达到特殊免费球间隔", "Logger");
                            status = FreeBallStatus.EMPTY;
                            // With a refusal on record and an interval of 3, decisions that find
                            // the counter at 0, 1 and 2 yield EMPTY and raise it; the next one
                            // finds 3, offers five balls and resets the counter to 0.
                            CommonDataManager.Instance.MoneyUserFreeBallIntervalCount++;
                        }
                        else
                        {
                            Logger.I("本次免费皮肤播放奖励类型为: 五个免费球", "Logger");
                            status = FreeBallStatus.FIVE_FREE_BALL;
                            CommonDataManager.Instance.MoneyUserFreeBallIntervalCount = 0;
                        }
                    }

                    // Money users who miss the five-ball offer for any reason fall back to a
                    // single free ball when ads and a random locked skin exist.
                    if (status == FreeBallStatus.EMPTY && HasAds)
                    {
                        bool hasLocakedSkin = RandomLockedSkin != null;
                        if (hasLocakedSkin)
                        {
                            Logger.I("本次免费皮肤播放奖励类型为: 单个免费球", "Logger");
                            status = FreeBallStatus.ONE_FREE_BALL;
                        }
                        else
                        {
                            Logger.I("本次免费皮肤播放奖励类型为: 没有待解锁球", "Logger");
                        }
                    }

                    // Only logs: status is already EMPTY when no ad can show, because both offer
                    // branches require HasAds.
                    if (!HasAds)
                    {
                        Logger.I("本次免费皮肤播放奖励无 : 没有视频填充", "Logger");
                    }

                }
            }
            else
            {
                status = FreeBallStatus.EMPTY;
                Logger.I("本次免费皮肤播放奖励无 : 配置无", "Logger");
            }
            #endregion

            // Advanced after the decision so the next read moves to the following slot, whichever
            // outcome this one had.
            AddFreeballPlayIndex();

            return status;
        }
    }

    private void AddFreeballPlayIndex()
    {
        mFreeBallisplayIndex++;
        // Written to CommonDataManager so the sequence continues across restarts.
        CommonDataManager.Instance.FreeBallDisplayIndex = mFreeBallisplayIndex;
    }

    private void LoadDefaultConfig()
    {
        Logger.I("FreeBallManager LoadDefaultConfig", "Logger");
        string input = string.Empty;
        Debug.Log(CommonDataManager.Instance.AdDisplayConfig);
        // A stored config takes precedence over the bundled Configs/ad_display_order resource.
        if (string.IsNullOrEmpty(CommonDataManager.Instance.AdDisplayConfig))
        {
            TextAsset configFile = Resources.Load("Configs/ad_display_order") as TextAsset;
            input = configFile.text;
        }
        else
        {
            input = CommonDataManager.Instance.AdDisplayConfig;
        }
        ParseFreeBallDisplayConfig(input);
    }

    private void ParseFreeBallDisplayConfig(string input)
    {
        try
        {
            var jsonRoot = JsonMapper.ToObject(input);
            // Expects an object with a "freeball" object holding a comma-separated "display_order"
            // string, such as "video,x,video" for three slots. Without the key, or when parsing
            // throws, the previous order stays.
            if (jsonRoot.ContainsKey(FreeBall))
            {
                var json_freeball = jsonRoot[FreeBall];
                string display_order = json_freeball.ParseString("display_order", string.Empty);
                mFreeBallisplayOrder = display_order.Split(',');
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
}
