/*
 * Keeps the game's persistent settings, counters, flags and cached remote-config text, most of
 * them as a property tied to one string key in LocalPlayPrefs.Instance. Apart from the two checks
 * derived from AppFlyer, getters call the private GetValue with a default for their key and
 * setters call SaveValue, so this class holds no state of its own and every read goes back to the
 * store. ResetDailyData rewrites the daily counters and stamps the day, and ResetEveryData
 * restores the flags and counters kept for one run. Long values are saved as decimal text and
 * parsed back with Convert.ToInt32. Some methods build their key by appending a level index or an
 * event id to a fixed prefix.
 */
using System;
using UnityEngine;

namespace RenveVel
{
    /// <summary>
    /// Passes itself as the type argument of Singleton, and callers reach the store through this
    /// class. Its only members besides constants are accessors. A compound update such as CoinCount
    /// += 5 is therefore one GetValue call and one SaveValue call: with 12 stored, the get returns
    /// 12 and the set writes 17.
    /// </summary>
    public class CommonDataManager : Singleton<CommonDataManager>
    {

        #region PrivateField

        /// <summary>
        /// CurrentBallSkinName returns this name until a skin name has been saved, so a fresh
        /// install reads as this skin.
        /// </summary>
        private const string DEFAULT_SKIN_NAME = "basketball";

        /// <summary>
        /// These string values are the persisted keys themselves. If one is changed, data saved
        /// under the old text is no longer found and the getter falls back to its default.
        /// </summary>
        private const string KEY_LAST_VERSION_CODE = "last_version_code";
        private const string KEY_BEST_SCORE = "best_score";
        private const string KEY_SOUND_IS_ON = "sound_is_on";
        private const string KEY_CURRENT_BALL_SKIN_NAME = "current_ball_skin_name";
        private const string KEY_TEAM_NAME = "team_name";
        private const string KEY_USER_ID = "user_id";
        private const string KEY_USER_NAME = "user_name";

        private const string KEY_IS_IAP_NO_AD_BOUGHT = "is_iap_no_ad_bought";
        private const string KEY_IS_IAP_ALL_SKIN_BOUGHT = "is_iap_all_skin_bought";
        private const string KEY_UNLOCKED_SKIN = "unlocked_skin";
        private const string KEY_PLAY_SESSIONS = "play_sessions";
        private const string KEY_RED_DOT = "red_dot";

        private const string KEY_USE_DIFFERENT_SKIN_NAMES = "use_different_skin_names";
        private const string KEY_TRY_DIFFERENT_SKIN_NAMES = "try_different_skin_names";
        private const string KEY_TRY_SKIN_TIMES = "try_skin_times";
        private const string KEY_CONTINUOUS_GAME_DAYS = "continuous_game_days";
        private const string KEY_GOALS_NUM = "goals_num";
        private const string KEY_MAX_COMBO = "max_combo";

        private const string KEY_IS_CLEAR_DATA = "is_clear_data";
        private const string KEY_HAD_SHOW_GUIDE = "had_show_guide";
        private const string KEY_FIRST_SOLO = "first_solo";
        private const string KEY_FIRST_PVP = "first_pvp";
        private const string KEY_FIRST_CHOOSE_MODE = "first_choose_mode";


        /// <summary>
        /// The three config keys hold text exactly as it was handed to their setters; this class
        /// neither parses nor checks it, and an unsaved key reads as "".
        /// </summary>
        private const string KEY_SDK_CONFIG = "v_sdk_config_r3";
        private const string KEY_NATIVE_AD_CONFIG = "v_native_config_r1";
        private const string KEY_Interstitial_SDK_CONFIG = "v_Interstitial_sdk_config_r1";

        private const string KEY_SOLO_COUNT = "solo_count";
        private const string KEY_ADVENTURE_COUNT = "adventure_count";
        private const string KEY_DAILY_SOLO_COUNT = "daily_solo_count";
        private const string KEY_PVP_COUNT = "pvp_count";
        private const string KEY_DAILY_PVP_COUNT = "daily_pvp_count";
        private const string KEY_DAILY_ADVENTURE_COUNT = "daily_adventure_count";
        private const string KEY_PLAY_COUNT = "play_count";
        private const string KEY_DAILY_PLAY_COUNT = "daily_play_count";
        private const string KEY_PVP_UNLOCK = "pvp_unlock";
        private const string KEY_CHOOSE_FIRST_AFTER_UNLOCK = "first_choose_mode_after_unlock";
        private const string KEY_FIRST_ENTER = "first_enter";

        private const string KEY_FIRST_ENTER_TIME = "first_enter_time_new";
        private const string KEY_LAST_RATE_TIME = "last_rate_time";

        private const string KEY_DAILY_ENTER_TIME = "daily_enter_time";

        private const string KEY_RESET_QUEUE_TIME = "reset_queue_time";
        private const string KEY_RESET_CAP_TIME = "reset_cap_time";

        private const string KEY_CURRENT_COIN_NUM = "current_coin_num";

        private const string KEY_RESET_INTERSTITIAL_CAP_TIME = "reset_int_cap_time";
        private const string KEY_RESET_INTERSTITIAL_QUEUE_TIME = "reset_int_queue_time";

        private const string KEY_EXITGAME_INTERS = "switch_exitgame_InterstitialAds";

        private const string KEY_CLASSIC_AD_FIRST = "switch_solo_show_ads_first";
        private const string KEY_PVP_AD_FIRST = "switch_pvp_show_ads_first";
        private const string KEY_ADVENTURE_AD_FIRST = "switch_adventure_show_ads_first";

        private const string KEY_LAST_UNLOCK_LEVEL = "last_unlock_level";

        /// <summary>
        /// Prefixes completed with a level index, so level 4 reads and writes
        /// "first_play_adventure_level_4" and "pass_adventure_level_4". Each level index therefore
        /// has its own flag.
        /// </summary>
        private const string KEY_FIRST_PLAY_ADVENTURE_LEVEL = "first_play_adventure_level_";
        private const string KEY_PASS_ADVENTURE_LEVEL = "pass_adventure_level_";

        private const string KEY_APPFLY = "key_appfly_r2";
        private const string KEY_APPSFLYER_SRC = "key_appsflyer_src";
        private const string KEY_MEDIA_SOURCE = "key_media_source";

        //记录每一次游戏生命周期，每次重新开始游戏都会重置
        private const string EVERY_OPEN_GAME = "open_game";
        /// <summary>
        /// ResetEveryData writes all five EVERY_ keys, together with KEY_EVERY_SHOW_ADS_SUCCESS,
        /// KEY_EVERY_SHOW_OPEN_ADS and KEY_EVERY_PLAY_COUNT. Code that reads them after that call
        /// sees true, 0, or the time taken at that moment.
        /// </summary>
        private const string EVERY_AD_PLAY = "every_ad_play";
        private const string EVERY_ENTER_START = "enter_start";
        private const string EVERY_START_TIMESTAMP = "enter_start_timestamp";
        private const string EVERY_FIRST_CLICK = "first_click";

        private const string KEY_WORLD_HIGHEST_SCORE = "world_highest_score";
        private const string KEY_SERVER_POST_DATA = "server_post_data";
        private const string KEY_NEED_SYNC_SCORE = "need_sync_score";

        private const string KEY_OPEN_ADS = "open_ads";
        private const string KEY_OPEN_ADS_INTERVAL = "open_ads_interval";
        private const string KEY_OPEN_ADS_MAX = "open_ads_max";
        private const string KEY_OPEN_ADS_TIMES = "open_ads_times";
        private const string KEY_EVERY_SHOW_OPEN_ADS = "every_show_start_ads";
        private const string KEY_EVERY_SHOW_ADS_SUCCESS = "every_show_ads";
        private const string KEY_EVERY_PLAY_COUNT = "every_play_count";

        private const string KEY_CAMPAIGN_ID = "campaign_id";
        private const string KEY_AF_SITE_ID = "af_site_id";
        private const string KEY_AF_CHANNEL = "af_channel";

        private const string KEY_VIBRATE_ENABLE = "Vibrate";
        private const string KEY_FIRST_AD_REMOTE_CONFIG = "is_first_ad_remote";

        private const string KEY_PVP_TIME = "pvp_time";

        private const string KEY_REMOTE_CALLBACK = "remote_callback";
        private const string KEY_COIN_COUNT = "key_coin";

        private const string KEY_SOLO_RETRY_SCORE_LIMIT = "solo_retry_limit";
        private const string KEY_TIMESEQUENCE = "time_sequence";

        /// <summary>
        /// The event id is appended with no separator, so id "7" gives "event_maxscore7" and
        /// "event_has_enter7". A null id appends nothing and falls back to the bare prefix key.
        /// </summary>
        private const string KEY_EVENT_MAXSCORE = "event_maxscore";
        private const string KEY_ENTER_EVENT = "event_has_enter";

        private const string KEY_RATE_REWARD = "rate_reward";
        private const string KEY_RATE_CONFIRM = "rate_confirm";

        private const string KEY_GAMEPLAY_DAYS = "gameplaydays";

        private const string KEY_DAILY_COINBOX = "coinbox_daily";

        private const string KEY_DAILY_COIVIDEO = "coinvideo_daily";

        private const string KEY_VIDEO_TIMESTAMP = "video_timestamp";


        /// <summary>
        /// The key is shared only with the CoinConfig property.
        /// </summary>
        private const string KEY_COIN_CONFIG = "coin_config";

        #endregion

        /// <summary>
        /// Returns the stored text unchanged, or "" if nothing was saved. This class never reads
        /// inside the text, so its format is up to the code that writes it.
        /// </summary>
        public string CoinConfig
        {
            get
            {
                return GetValue(KEY_COIN_CONFIG, "");
            }
            set
            {
                SaveValue(KEY_COIN_CONFIG, value);
            }
        }

        /// <summary>
        /// Stores text only; FreeBallDisplayIndex is a separate key that the caller must keep in
        /// step with this text.
        /// </summary>
        public string FreeBallDisplayConfig
        {
            get
            {
                return GetValue("free_ball_display_config", "");
            }
            set
            {
                SaveValue("free_ball_display_config", value);
            }
        }

        /// <summary>
        /// Reads 0 until a value is saved. Nothing here bounds it against the length of whatever
        /// FreeBallDisplayConfig holds.
        /// </summary>
        public int FreeBallDisplayIndex
        {
            get
            {
                return GetValue("free_ball_display_index", 0);
            }
            set
            {
                SaveValue("free_ball_display_index", value);
            }
        }

        /// <summary>
        /// The literal key "ad_display_order" appears in both accessors and must stay identical in
        /// the two.
        /// </summary>
        public string AdDisplayConfig
        {
            get
            {
                return GetValue("ad_display_order", "");
            }
            set
            {
                SaveValue("ad_display_order", value);
            }
        }

        public string TipDisplayConfig
        {
            get
            {
                return GetValue("tip_display_order", "");
            }
            set
            {
                SaveValue("tip_display_order", value);
            }
        }

        /// <summary>
        /// Clears every counter tied to one day in a single call. Each assignment is its own
        /// SaveValue, so the steps run in order and nothing rolls back. The method does not check
        /// whether a new day has begun; callers compare DailyEnterTime themselves and then call
        /// this.
        /// </summary>
        public void ResetDailyData()
        {
            // Stores whatever TimeUtils.Day0 returns for the current time after
            // ConvertDateTimeToUTC. The DailyEnterTime setter writes that long as decimal text.
            DailyEnterTime = TimeUtils.Day0(TimeUtils.ConvertDateTimeToUTC(DateTime.Now));
            DailyPvPPlayCount = 0;
            DailySoloPlayCount = 0;
            DailyTotalPlayCount = 0;
            DailyAdventureCount = 0;
            DailyCoinBox = 0;
            DailyCoinVideo = 0;
            // Unlike the counters, this flag is set to true rather than cleared. It stays true
            // until some caller sets DailyAdDisplayConfigReset back to false.
            DailyAdDisplayConfigReset = true;
            // These two counters have no daily key of their own, yet they are zeroed in the same
            // call as the daily counters.
            RewardItemPlayCount = 0;
            VideoTipPlayCount = 0;
        }

        /// <summary>
        /// Restores the run-scoped values: five flags back to true and two counters to 0. The start
        /// stamp is then taken last, from TimeUtils.GetCurrentUTSeconds, and saved as text through
        /// EveryStartTimestamp.
        /// </summary>
        public void ResetEveryData()
        {
            EveryEnterStart = true;
            EveryFirstClick = true;
            EveryOpenGame = true;
            EveryShowAds = true;
            EveryOpenGameAds = true;
            EveryPlayCount = 0;
            EveryAdPlay = 0;
            // Once this runs, the EveryStartTimestamp getter reads this saved value instead of
            // falling back to the current time.
            EveryStartTimestamp = TimeUtils.GetCurrentUTSeconds();
        }

        /// <summary>
        /// Holds a single string; how individual times are packed into it is left to the caller.
        /// </summary>
        public string GoalTimeSequence
        {
            get
            {
                return GetValue(KEY_TIMESEQUENCE, "");
            }
            set
            {
                SaveValue(KEY_TIMESEQUENCE, value);
            }
        }

        public int GamePlayDaysCount
        {
            get
            {
                return GetValue(KEY_GAMEPLAY_DAYS, 0);
            }
            set
            {
                SaveValue(KEY_GAMEPLAY_DAYS, value);
            }
        }

        /// <summary>
        /// Reads 10 until another amount is saved under KEY_RATE_REWARD. hasRateApp uses a separate
        /// key.
        /// </summary>
        public int RateReward
        {
            get
            {
                return GetValue(KEY_RATE_REWARD, 10);
            }
            set
            {
                SaveValue(KEY_RATE_REWARD, value);
            }
        }
        
        /// <summary>
        /// Uses a literal key instead of a constant and reads 3 until a value is saved.
        /// </summary>
        public int EventOpenLimit
        {
            get
            {
                return GetValue("EventOpenLimit", 3);
            }
            set
            {
                SaveValue("EventOpenLimit", value);
            }
        }

        public int SoloRetryLimit
        {
            get
            {
                return GetValue(KEY_SOLO_RETRY_SCORE_LIMIT, 0);
            }
            set
            {
                SaveValue(KEY_SOLO_RETRY_SCORE_LIMIT, value);
            }
        }

        /// <summary>
        /// Stored under "key_coin", which is separate from currentCoinNum's "current_coin_num".
        /// Writing one does not change the other.
        /// </summary>
        public int CoinCount
        {
            get
            {
                return GetValue(KEY_COIN_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_COIN_COUNT, value);
            }
        }

        /// <summary>
        /// Uses the literal "RemoteCallbackState" as its key; the constant KEY_REMOTE_CALLBACK
        /// holds different text and is not the key read here.
        /// </summary>
        public int RemoteCallbackState
        {
            get
            {
                return GetValue("RemoteCallbackState", 0);
            }
            set
            {
                SaveValue("RemoteCallbackState", value);
            }
        }

        /// <summary>
        /// Defaults to true, so vibration reads as on until false is saved.
        /// </summary>
        public bool GameVibrate
        {
            get
            {
                return GetValue(KEY_VIBRATE_ENABLE, true);
            }
            set
            {
                SaveValue(KEY_VIBRATE_ENABLE, value);
            }
        }

        /// <summary>
        /// The literal key is used as written in both accessors. If only one of them is edited, the
        /// getter goes back to returning false.
        /// </summary>
        public bool MoneyUserFreeBallConfirm
        {
            get
            {
                return GetValue("MOneyUserFreeBallConfirm", false);
            }
            set
            {
                SaveValue("MOneyUserFreeBallConfirm", value);
            }
        }

        public bool MoneyUserFreeBallRefuse
        {
            get
            {
                return GetValue("MoneyUserFreeBallRefuse", false);
            }
            set
            {
                SaveValue("MoneyUserFreeBallRefuse", value);
            }
        }

        public bool ReconnectEnable
        {
            get
            {
                return GetValue("ReconnectEnable", false);
            }
            set
            {
                SaveValue("ReconnectEnable", value);
            }
        }

        /// <summary>
        /// Reads 3 until a value is saved.
        /// </summary>
        public int MoneyUserFreeBallSpeacialDays
        {
            get
            {
                return GetValue("MoneyUserFreeBallSpeacialDays", 3);
            }
            set
            {
                SaveValue("MoneyUserFreeBallSpeacialDays", value);
            }
        }

        /// <summary>
        /// This and MoneyUserFreeBallIntervalCount below both read 0 until saved. Any link between
        /// the two is kept by callers.
        /// </summary>
        public int MoneyUserFreeBallInterval
        {
            get
            {
                return GetValue("MoneyUserFreeBallInterval", 0);
            }
            set
            {
                SaveValue("MoneyUserFreeBallInterval", value);
            }
        }

        public int MoneyUserFreeBallIntervalCount
        {
            get
            {
                return GetValue("MoneyUserFreeBallIntervalCount", 0);
            }
            set
            {
                SaveValue("MoneyUserFreeBallIntervalCount", value);
            }
        }

        public bool FirstShowEvent
        {
            get
            {
                return GetValue("first_show_event", true);
            }
            set
            {
                SaveValue("first_show_event", value);
            }
        }

        /// <summary>
        /// This and CacheLeaderboard hold raw cached text, "" when absent. Nothing here expires or
        /// checks it.
        /// </summary>
        public string CacheEvent
        {
            get
            {
                return GetValue("Cache_Event", "");
            }
            set
            {
                SaveValue("Cache_Event", value);
            }
        }

        public string CacheLeaderboard
        {
            get
            {
                return GetValue("Cache_Leaderboard", "");
            }
            set
            {
                SaveValue("Cache_Leaderboard", value);
            }
        }

        /// <summary>
        /// The cap and queue time properties are plain strings, "" until saved. Their format is set
        /// by the code that writes them, and this class does not parse them.
        /// </summary>
        public string ResetInterstitialCapTime
        {
            get
            {
                return GetValue(KEY_RESET_INTERSTITIAL_CAP_TIME, "");
            }
            set
            {
                SaveValue(KEY_RESET_INTERSTITIAL_CAP_TIME, value);
            }
        }

        public string QueueInterstitialAdTime
        {
            get
            {
                return GetValue(KEY_RESET_INTERSTITIAL_QUEUE_TIME, "");
            }
            set
            {
                SaveValue(KEY_RESET_INTERSTITIAL_QUEUE_TIME, value);
            }

        }

        public string ResetCapTime
        {
            get
            {
                return GetValue(KEY_RESET_CAP_TIME, "");
            }
            set
            {
                SaveValue(KEY_RESET_CAP_TIME, value);
            }
        }

        /// <summary>
        /// Defaults to true, so the first read before any save returns true.
        /// </summary>
        public bool FirstAdRemote
        {
            get
            {
                return GetValue(KEY_FIRST_AD_REMOTE_CONFIG, true);
            }
            set
            {
                SaveValue(KEY_FIRST_AD_REMOTE_CONFIG, value);
            }
        }

        public bool hasRateApp
        {
            get
            {
                return GetValue(KEY_RATE_CONFIRM, false);
            }
            set
            {
                SaveValue(KEY_RATE_CONFIRM, value);
            }
        }

        public string QueueAdTime
        {
            get
            {
                return GetValue(KEY_RESET_QUEUE_TIME, "");
            }
            set
            {
                SaveValue(KEY_RESET_QUEUE_TIME, value);
            }
        }

        /// <summary>
        /// The stored text is what IsGoodUser and IsMoneyUser compare. Writing here changes both
        /// results on their next read.
        /// </summary>
        public string AppFlyer
        {
            get { return GetValue(KEY_APPFLY, ""); }
            set { SaveValue(KEY_APPFLY, value); }
        }

        public string AppFlyerSrc
        {
            get { return GetValue(KEY_APPSFLYER_SRC, ""); }
            set { SaveValue(KEY_APPSFLYER_SRC, value); }
        }

        /// <summary>
        /// True whenever AppFlyer is anything other than exactly "Non-organic", including the ""
        /// read before any value is saved. It is always the opposite of IsMoneyUser.
        /// </summary>
        public bool IsGoodUser
        {
            get
            {
                return AppFlyer != "Non-organic";
            }
        }

        /// <summary>
        /// True only for the exact string "Non-organic", compared with an ordinal == that respects
        /// case, so "non-organic" reads as false.
        /// </summary>
        public bool IsMoneyUser
        {
            get
            {
                return AppFlyer == "Non-organic";
            }
        }

        public string AfSiteId
        {
            get { return GetValue(KEY_AF_SITE_ID, ""); }
            set { SaveValue(KEY_AF_SITE_ID, value); }
        }

        public string campaignId
        {
            get
            {
                return GetValue(KEY_CAMPAIGN_ID, "");
            }
            set
            {
                SaveValue(KEY_CAMPAIGN_ID, value);
            }
        }

        public string afChannel
        {
            get
            {
                return GetValue(KEY_AF_CHANNEL, "");
            }
            set
            {
                SaveValue(KEY_AF_CHANNEL, value);
            }
        }

        public string MediaSource
        {
            get { return GetValue(KEY_MEDIA_SOURCE, ""); }
            set { SaveValue(KEY_MEDIA_SOURCE, value); }
        }

        /// <summary>
        /// Holds whatever value was last saved; the setter does not compare it against BestScore or
        /// any older value.
        /// </summary>
        public int WorldHighestScore
        {
            get { return GetValue(KEY_WORLD_HIGHEST_SCORE, 0); }
            set { SaveValue(KEY_WORLD_HIGHEST_SCORE, value); }
        }

        public bool NeedSyncLocalScore
        {
            get { return GetValue(KEY_NEED_SYNC_SCORE, false); }
            set { SaveValue(KEY_NEED_SYNC_SCORE, value); }
        }

        /// <summary>
        /// Saved as decimal text, for example 12345 becomes "12345", and read back with
        /// Convert.ToInt32. A missing key parses the default "0" and returns 0.
        /// </summary>
        public long FirstEnterTime
        {
            get { return Convert.ToInt32(GetValue(KEY_FIRST_ENTER_TIME, "0")); }
            set { SaveValue(KEY_FIRST_ENTER_TIME, value.ToString()); }
        }

        /// <summary>
        /// Uses the same text storage as FirstEnterTime, and returns 0 before any popup time has
        /// been saved.
        /// </summary>
        public long LastRatePopupTime
        {
            get { return Convert.ToInt32(GetValue(KEY_LAST_RATE_TIME, "0")); }
            set { SaveValue(KEY_LAST_RATE_TIME, value.ToString()); }
        }

        /// <summary>
        /// Zeroed by ResetDailyData, as DailyCoinVideo is.
        /// </summary>
        public int DailyCoinBox
        {
            get { return GetValue(KEY_DAILY_COINBOX, 0); }
            set { SaveValue(KEY_DAILY_COINBOX, value); }
        }

        /// <summary>
        /// Reads false until ResetDailyData raises it, and it stays true until a caller saves
        /// false.
        /// </summary>
        public bool DailyAdDisplayConfigReset
        {
            get { return GetValue("ad_display_daily", false); }
            set { SaveValue("ad_display_daily", value); }
        }

        public bool AdDisplayConfigUpdate
        {
            get { return GetValue("ad_display_update", false); }
            set { SaveValue("ad_display_update", value); }
        }

        public bool VideoTipEnable
        {
            get { return GetValue("VideoTipEnable", false); }
            set { SaveValue("VideoTipEnable", value); }
        }

        /// <summary>
        /// Zeroed by ResetDailyData together with RewardItemPlayCount.
        /// </summary>
        public int VideoTipPlayCount
        {
            get { return GetValue("VideoTipPlayCount", 0); }
            set { SaveValue("VideoTipPlayCount", value); }
        }

        public int RewardItemPlayCount
        {
            get { return GetValue("RewardItemPlayCount", 0); }
            set { SaveValue("RewardItemPlayCount", value); }
        }

        public int DailyCoinVideo
        {
            get { return GetValue(KEY_DAILY_COIVIDEO, 0); }
            set { SaveValue(KEY_DAILY_COIVIDEO, value); }
        }

        /// <summary>
        /// Written by ResetDailyData as text and parsed back with Convert.ToInt32. It reads 0 until
        /// the first reset.
        /// </summary>
        public long DailyEnterTime
        {
            get { return Convert.ToInt32(GetValue(KEY_DAILY_ENTER_TIME, "0")); }
            set { SaveValue(KEY_DAILY_ENTER_TIME, value.ToString()); }
        }

        public bool FirstChooseAfterUnlock
        {
            get
            {
                return GetValue(KEY_CHOOSE_FIRST_AFTER_UNLOCK, false);
            }
            set
            {
                SaveValue(KEY_CHOOSE_FIRST_AFTER_UNLOCK, value);
            }
        }

        /// <summary>
        /// Defaults to true, so every read returns true until a caller saves false.
        /// </summary>
        public bool FirstEnter
        {
            get
            {
                return GetValue(KEY_FIRST_ENTER, true);
            }
            set
            {
                SaveValue(KEY_FIRST_ENTER, value);
            }
        }

        /// <summary>
        /// Defaults to true; the key text begins with "switch_", unlike most keys here.
        /// </summary>
        public bool ShowExitGameInterAds
        {
            get { return GetValue(KEY_EXITGAME_INTERS, true); }
            set { SaveValue(KEY_EXITGAME_INTERS, value); }
        }

        public bool PvPUnLocked
        {
            get
            {
                return GetValue(KEY_PVP_UNLOCK, false);
            }
            set
            {
                SaveValue(KEY_PVP_UNLOCK, value);
            }
        }

        /// <summary>
        /// Neither this total nor the per-mode counts below are updated here; callers increment
        /// each counter they need, and the total is not derived from the others.
        /// </summary>
        public int TotalPlayCount
        {
            get
            {
                return GetValue(KEY_PLAY_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_PLAY_COUNT, value);
            }
        }

        public int SoloPlayCount
        {
            get
            {
                return GetValue(KEY_SOLO_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_SOLO_COUNT, value);
            }
        }

        public int AdventurePlayCount
        {
            get
            {
                return GetValue(KEY_ADVENTURE_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_ADVENTURE_COUNT, value);
            }
        }

        public int PvPPlayCount
        {
            get
            {
                return GetValue(KEY_PVP_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_PVP_COUNT, value);
            }
        }

        public int DailyTotalPlayCount
        {
            get
            {
                return GetValue(KEY_DAILY_PLAY_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_DAILY_PLAY_COUNT, value);
            }
        }

        public int DailySoloPlayCount
        {
            get
            {
                return GetValue(KEY_DAILY_SOLO_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_DAILY_SOLO_COUNT, value);
            }
        }

        public int DailyPvPPlayCount
        {
            get
            {
                return GetValue(KEY_DAILY_PVP_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_DAILY_PVP_COUNT, value);
            }
        }

        public int DailyAdventureCount
        {
            get
            {
                return GetValue(KEY_DAILY_ADVENTURE_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_DAILY_ADVENTURE_COUNT, value);
            }
        }

        /// <summary>
        /// Classic mode defaults to true while the PvP and adventure versions below default to
        /// false.
        /// </summary>
        public bool ClassicFirstShowAd
        {
            get { return GetValue(KEY_CLASSIC_AD_FIRST, true); }
            set { SaveValue(KEY_CLASSIC_AD_FIRST, value); }
        }

        public bool PVPFirstShowAd
        {
            get { return GetValue(KEY_PVP_AD_FIRST, false); }
            set { SaveValue(KEY_PVP_AD_FIRST, value); }
        }

        public bool AdventureFirstShowAd
        {
            get { return GetValue(KEY_ADVENTURE_AD_FIRST, false); }
            set { SaveValue(KEY_ADVENTURE_AD_FIRST, value); }
        }

        public bool FirstChooseMode
        {
            get
            {
                return GetValue(KEY_FIRST_CHOOSE_MODE, true);
            }
            set
            {
                SaveValue(KEY_FIRST_CHOOSE_MODE, value);
            }
        }

        public string VideoSDKConfig
        {
            get
            {
                return GetValue(KEY_SDK_CONFIG, "");
            }
            set
            {
                SaveValue(KEY_SDK_CONFIG, value);
            }
        }

        public string NativeAdConfig
        {
            get
            {
                return GetValue(KEY_NATIVE_AD_CONFIG, "");
            }
            set
            {
                SaveValue(KEY_NATIVE_AD_CONFIG, value);
            }
        }

        public string InterstitialSDKConfig
        {
            get
            {
                return GetValue(KEY_Interstitial_SDK_CONFIG, "");
            }
            set
            {
                SaveValue(KEY_Interstitial_SDK_CONFIG, value);
            }
        }

        public string VersionCode
        {
            get
            {
                return GetValue(KEY_LAST_VERSION_CODE, "");
            }
            set
            {
                SaveValue(KEY_LAST_VERSION_CODE, value);
            }
        }

        /// <summary>
        /// The setter saves any value, lower ones included. Keeping only the best score depends on
        /// the caller comparing before it assigns.
        /// </summary>
        public int BestScore
        {
            get
            {
                return GetValue(KEY_BEST_SCORE, 0);
            }
            set
            {
                SaveValue(KEY_BEST_SCORE, value);
            }
        }

        public bool HasNewSkin
        {
            get
            {
                return GetValue(KEY_RED_DOT, false);
            }
            set
            {
                SaveValue(KEY_RED_DOT, value);
            }
        }

        public bool HadShowGuide
        {
            get
            {
                return GetValue(KEY_HAD_SHOW_GUIDE, false);
            }
            set
            {
                SaveValue(KEY_HAD_SHOW_GUIDE, value);
            }
        }

        public bool SoundIsOn
        {
            get
            {
                return GetValue(KEY_SOUND_IS_ON, true);
            }
            set
            {
                SaveValue(KEY_SOUND_IS_ON, value);
            }
        }

        /// <summary>
        /// Falls back to DEFAULT_SKIN_NAME, not "", when no skin has been saved.
        /// </summary>
        public string CurrentBallSkinName
        {
            get
            {
                return GetValue(KEY_CURRENT_BALL_SKIN_NAME, DEFAULT_SKIN_NAME);
            }
            set
            {
                SaveValue(KEY_CURRENT_BALL_SKIN_NAME, value);
            }
        }

        public string CurrentTeamName
        {
            get
            {
                return GetValue(KEY_TEAM_NAME, "");
            }
            set
            {
                SaveValue(KEY_TEAM_NAME, value);
            }
        }

        public string UserId
        {
            get
            {
                return GetValue(KEY_USER_ID, "");
            }
            set
            {
                SaveValue(KEY_USER_ID, value);
            }
        }

        public string UserName
        {
            get
            {
                return GetValue(KEY_USER_NAME, "");
            }
            set
            {
                SaveValue(KEY_USER_NAME, value);
            }
        }

        public bool IsNoAdBought
        {
            get
            {
                return GetValue(KEY_IS_IAP_NO_AD_BOUGHT, false);
            }
            set
            {
                SaveValue(KEY_IS_IAP_NO_AD_BOUGHT, value);
            }
        }

        public bool IsAllSkinBought
        {
            get
            {
                return GetValue(KEY_IS_IAP_ALL_SKIN_BOUGHT, false);
            }
            set
            {
                SaveValue(KEY_IS_IAP_ALL_SKIN_BOUGHT, value);
            }
        }

        /// <summary>
        /// One string holds all unlocked skins; how they are joined and split is up to callers.
        /// </summary>
        public string UnlockedSkin
        {
            get
            {
                return GetValue(KEY_UNLOCKED_SKIN, "");
            }
            set
            {
                SaveValue(KEY_UNLOCKED_SKIN, value);
            }
        }

        public int PlaySessions
        {
            get
            {
                return GetValue(KEY_PLAY_SESSIONS, 0);
            }
            set
            {
                SaveValue(KEY_PLAY_SESSIONS, value);
            }
        }

        public string UseDifferentSkinNames
        {
            get
            {
                return GetValue(KEY_USE_DIFFERENT_SKIN_NAMES, "");
            }
            set
            {
                SaveValue(KEY_USE_DIFFERENT_SKIN_NAMES, value);
            }
        }

        public string TryDifferentSkinNames
        {
            get
            {
                return GetValue(KEY_TRY_DIFFERENT_SKIN_NAMES, "");
            }
            set
            {
                SaveValue(KEY_TRY_DIFFERENT_SKIN_NAMES, value);
            }
        }

        public int TrySkinTimes
        {
            get
            {
                return GetValue(KEY_TRY_SKIN_TIMES, 0);
            }
            set
            {
                SaveValue(KEY_TRY_SKIN_TIMES, value);
            }
        }

        /// <summary>
        /// Stored as text, not as a number, and "" until saved.
        /// </summary>
        public string ContinuousGameDays
        {
            get
            {
                return GetValue(KEY_CONTINUOUS_GAME_DAYS, "");
            }
            set
            {
                SaveValue(KEY_CONTINUOUS_GAME_DAYS, value);
            }
        }

        public int GoalsNum
        {
            get
            {
                return GetValue(KEY_GOALS_NUM, 0);
            }
            set
            {
                SaveValue(KEY_GOALS_NUM, value);
            }
        }

        public int MaxCombo
        {
            get
            {
                return GetValue(KEY_MAX_COMBO, 0);
            }
            set
            {
                SaveValue(KEY_MAX_COMBO, value);
            }
        }

        public bool IsClearData
        {
            get
            {
                return GetValue(KEY_IS_CLEAR_DATA, false);
            }
            set
            {
                SaveValue(KEY_IS_CLEAR_DATA, value);
            }
        }

        public bool IsFirstSolo
        {
            get
            {
                return GetValue(KEY_FIRST_SOLO, true);
            }
            set
            {
                SaveValue(KEY_FIRST_SOLO, value);
            }
        }

        public bool IsFirstPVP
        {
            get
            {
                return GetValue(KEY_FIRST_PVP, true);
            }
            set
            {
                SaveValue(KEY_FIRST_PVP, value);
            }
        }

        /// <summary>
        /// Writes a flag under a separate key for each event. Ids that differ only in their suffix
        /// text each get their own key.
        /// </summary>
        public void setHasEnterEventScore(string eventId, bool enter)
        {
            SaveValue(KEY_ENTER_EVENT + eventId, enter);
        }

        public bool getHasEnterEventScore(string eventId)
        {
            return GetValue(KEY_ENTER_EVENT + eventId, false);
        }

        /// <summary>
        /// Returns 0 for an event with no saved score. setMaxEventScore below overwrites the value
        /// without checking it, so only a caller's comparison keeps it a maximum.
        /// </summary>
        public int getMaxEventScore(string eventId)
        {
            return GetValue(KEY_EVENT_MAXSCORE + eventId, 0);
        }

        public void setMaxEventScore(string eventId, int score)
        {
            SaveValue(KEY_EVENT_MAXSCORE + eventId, score);
        }

        public bool OpenGameAds
        {
            get
            {
                return GetValue(KEY_OPEN_ADS, false);
            }
            set
            {
                SaveValue(KEY_OPEN_ADS, value);
            }
        }

        public bool EveryShowAds
        {
            get
            {
                return GetValue(KEY_EVERY_SHOW_ADS_SUCCESS, true);
            }
            set
            {
                SaveValue(KEY_EVERY_SHOW_ADS_SUCCESS, value);
            }
        }

        public bool EveryOpenGameAds
        {
            get
            {
                // Per-run flag; ResetEveryData sets it back to true each launch.
                return GetValue(KEY_EVERY_SHOW_OPEN_ADS, true);
            }
            set
            {
                SaveValue(KEY_EVERY_SHOW_OPEN_ADS, value);
            }
        }

        /// <summary>
        /// Reads 30 until another value is saved.
        /// </summary>
        public int PVPTime
        {
            get
            {
                return GetValue(KEY_PVP_TIME, 30);
            }
            set
            {
                SaveValue(KEY_PVP_TIME, value);
            }
        }

        /// <summary>
        /// Set to 0 by ResetEveryData; EveryAdPlay below is reset there too.
        /// </summary>
        public int EveryPlayCount
        {
            get
            {
                return GetValue(KEY_EVERY_PLAY_COUNT, 0);
            }
            set
            {
                SaveValue(KEY_EVERY_PLAY_COUNT, value);
            }
        }

        public int EveryAdPlay
        {
            get
            {
                return GetValue(EVERY_AD_PLAY, 0);
            }
            set
            {
                SaveValue(EVERY_AD_PLAY, value);
            }
        }

        /// <summary>
        /// These three open-ad values all read 0 until saved. OpenGameTimes is not compared with
        /// OpenGameMaxTimes here.
        /// </summary>
        public int OpenGameIntervalDays
        {
            get
            {
                return GetValue(KEY_OPEN_ADS_INTERVAL, 0);
            }
            set
            {
                SaveValue(KEY_OPEN_ADS_INTERVAL, value);
            }
        }

        public int OpenGameMaxTimes
        {
            get
            {
                return GetValue(KEY_OPEN_ADS_MAX, 0);
            }
            set
            {
                SaveValue(KEY_OPEN_ADS_MAX, value);
            }
        }

        public int OpenGameTimes
        {
            get
            {
                return GetValue(KEY_OPEN_ADS_TIMES, 0);
            }
            set
            {
                SaveValue(KEY_OPEN_ADS_TIMES, value);
            }
        }

        /// <summary>
        /// Reads the flag and clears it in one call: the first call for a level returns true and
        /// saves false, and every later call returns false. A second check in the same frame
        /// therefore sees false, so call it once per decision.
        /// </summary>
        public bool IsFirstPlayAdventureLevel(int levelIndex)
        {
            bool value = GetValue(KEY_FIRST_PLAY_ADVENTURE_LEVEL + levelIndex, true);
            if (value)
            {
                // The flag is written only when it was still true, so a call on a level already
                // seen does no write.
                SaveValue(KEY_FIRST_PLAY_ADVENTURE_LEVEL + levelIndex, false);
            }
            return value;
        }

        public bool EveryOpenGame
        {
            get
            {
                return GetValue(EVERY_OPEN_GAME, true);
            }
            set
            {
                SaveValue(EVERY_OPEN_GAME, value);
            }
        }

        public bool EveryFirstClick
        {
            get
            {
                return GetValue(EVERY_FIRST_CLICK, true);
            }
            set
            {
                SaveValue(EVERY_FIRST_CLICK, value);
            }
        }

        public bool EveryEnterStart
        {
            get
            {
                return GetValue(EVERY_ENTER_START, true);
            }
            set
            {
                SaveValue(EVERY_ENTER_START, value);
            }
        }

        /// <summary>
        /// Backed by decimal text and parsed with Convert.ToInt32, like the other long properties.
        /// </summary>
        public long EveryStartTimestamp
        {
            get
            {
                // The default is built from the current time on every call and never saved. Until
                // ResetEveryData or a setter writes the key, each read returns a new current time
                // rather than one fixed start.
                string _timestamp = GetValue(EVERY_START_TIMESTAMP, TimeUtils.GetCurrentUTSeconds().ToString());
                return Convert.ToInt32(_timestamp);
            }
            set
            {
                SaveValue(EVERY_START_TIMESTAMP, value.ToString());
            }
        }

        public long LastRewardVideoPlayTimeStamp
        {
            get
            {
                // A missing value reads as 0, so before any video has played the cooldown since
                // the last video has long passed.
                string _timestamp = GetValue(KEY_VIDEO_TIMESTAMP, "0");
                return Convert.ToInt32(_timestamp);
            }
            set
            {
                // Saved as decimal text so the getter's Convert.ToInt32 can parse it back.
                SaveValue(KEY_VIDEO_TIMESTAMP, value.ToString());
            }
        }

        /// <summary>
        /// Reads false for a level until SetPassPlayAdventureLevel saves true under the same index.
        /// </summary>
        public bool GetPassPlayAdventureLevel(int levelIndex)
        {
            return GetValue(KEY_PASS_ADVENTURE_LEVEL + levelIndex, false);
        }

        public void SetPassPlayAdventureLevel(int levelIndex,bool value)
        {
            SaveValue(KEY_PASS_ADVENTURE_LEVEL + levelIndex, value);
        }

        /// <summary>
        /// Reads 1, not 0, until a value is saved.
        /// </summary>
        public int LastUnlockLevel
        {
            get
            {
                return GetValue(KEY_LAST_UNLOCK_LEVEL, 1);
            }
            set
            {
                SaveValue(KEY_LAST_UNLOCK_LEVEL, value);
            }
        }

        /// <summary>
        /// Separate from CoinCount under a different key. Changing one leaves the other unchanged.
        /// </summary>
        public int currentCoinNum
        {
            get
            {
                return GetValue(KEY_CURRENT_COIN_NUM, 0);
            }
            set
            {
                SaveValue(KEY_CURRENT_COIN_NUM, value);
            }
        }

        /// <summary>
        /// Holds text exactly as given, "" when absent. NeedSyncLocalScore is a separate flag.
        /// </summary>
        public string ServerPostData
        {
            get { return GetValue(KEY_SERVER_POST_DATA, ""); }
            set { SaveValue(KEY_SERVER_POST_DATA, value); }
        }

        /// <summary>
        /// The free-chest values read 0 until saved, except FreeChestTriggerBackHomeTimes, which
        /// reads 3, and FreeChestTriggerDay, which reads -1.
        /// </summary>
        public int FreeChestCoins
        {
            get
            {
                return GetValue("FreeChestCoins", 0);
            }
            set
            {
                SaveValue("FreeChestCoins", value);
            }
        }

        public int FreeChestMaxTimesPerDay
        {
            get
            {
                return GetValue("FreeChestMaxTimesPerDay", 0);
            }
            set
            {
                SaveValue("FreeChestMaxTimesPerDay", value);
            }
        }

        public int FreeChestTriggerMinVideoInterval
        {
            get
            {
                return GetValue("FreeChestTriggerMinVideoInterval", 0);
            }
            set
            {
                SaveValue("FreeChestTriggerMinVideoInterval", value);
            }
        }

        public int FreeChestTriggerBackHomeTimes
        {
            get
            {
                return GetValue("FreeChestTriggerBackHomeTimes", 3);
            }
            set
            {
                SaveValue("FreeChestTriggerBackHomeTimes", value);
            }
        }

        /// <summary>
        /// Reads -1 until a value is saved, which differs from a stored day of 0.
        /// </summary>
        public int FreeChestTriggerDay
        {
            get
            {
                return GetValue("FreeChestTriggerDay", -1);
            }
            set
            {
                SaveValue("FreeChestTriggerDay", value);
            }
        }

        public int FreeChestOpeningTimeInDay
        {
            get
            {
                return GetValue("FreeChestOpeningTimeInDay", 0);
            }
            set
            {
                SaveValue("FreeChestOpeningTimeInDay", value);
            }
        }

        public int FreeChestOpeningMinInterval
        {
            get
            {
                return GetValue("FreeChestOpeningMinInterval", 0);
            }
            set
            {
                SaveValue("FreeChestOpeningMinInterval", value);
            }
        }

        /// <summary>
        /// The single write path: every setter and reset ends here. It forwards the key and value
        /// to LocalPlayPrefs.Instance.Save with true as the third argument, and T is taken from the
        /// value's static type.
        /// </summary>
        private void SaveValue<T>(string key, T value)
        {
            LocalPlayPrefs.Instance.Save(key, value, true);
        }

        /// <summary>
        /// The single read path. T is inferred from the default argument, so a literal 0, false or
        /// "" picks int, bool or string. The long properties pass "0" and read a string.
        /// LocalPlayPrefs.Instance.GetValue receives the key, that default and true.
        /// </summary>
        private T GetValue<T>(string key, T defaultValue)
        {
            return LocalPlayPrefs.Instance.GetValue(key, defaultValue, true);
        }
    }
}
