/*
 * Parses the server's sign-up response into a RemoteConfig and pushes most of its sections into
 * shared singleton managers; PlatfromHelper is the MonoBehaviour that starts the platform helper
 * and receives its string callbacks. Control runs Awake → init → the helper's init and signUp,
 * then the platform calls signUpCallback with JSON, which runs RemoteConfig.fromJson, stores the
 * result in UserDataManager and syncs user fields into CommonDataManager.
 * CommonDataManager.RemoteCallbackState tracks sign-up: init sets 0, a good callback sets 1, the
 * error callback sets -1. Purchases keep one pending callback and product id in fields, which the
 * purchase callbacks later read.
 */
using UnityEngine;
using System.Collections;
using RenveVel;
using BSKCore;
using LitJson;
using System;

/// <summary>
/// Holds the typed parts of the sign-up response; the nested classes are LitJson mapping targets
/// whose member names double as the JSON keys.
/// </summary>
public class RemoteConfig
{
    /// <summary>
    /// Mapped from the top-level "user" object; signUpCallback reads user_id and user_name from it.
    /// </summary>
    public class User
    {

        public int coins { get; set; }
        public int continuous_check_in_days { get; set; }
        public string country_code { get; set; }
        public int diamond { get; set; }
        public string name { get; set; }
        public int timezone { get; set; }
        public string user_id { get; set; }
        public string user_name { get; set; }
        public string ut { get; set; }
    }
    /// <summary>
    /// One entry of an iap_config product array; price stays a string and is handed unchanged to
    /// the platform purchase call.
    /// </summary>
    public class products
    {
        public string price { get; set; }
        public string product_id { get; set; }
        public string product_type { get; set; }
        public int reward_diamonds { get; set; }
        public string title { get; set; }
    }

    /// <summary>
    /// Filled from switchers_config.ai_config when that key exists, otherwise left null.
    /// </summary>
    public class AISettings
    {
        public bool is_dynamic_level { get; set; }
        public bool is_random_level { get; set; }
        public int[] random_range { get; set; }
        public int dynamic_start_level { get; set; }

        //Remote to control AI
        public int level { get; set; }
    }

    public class VideoAds
    {
        public string name { get; set; }
        public string placement_id { get; set; }
        public int order { get; set; }
        public bool enable { get; set; }
        public bool need_reload { get; set; }
    }
    public class ProductTemplate
    {
        public string price { get; set; }
        public string product_id { get; set; }
        public string product_type { get; set; }
        public int reward_diamonds { get; set; }
        public string title { get; set; }
        public int time { get; set; }
        public int reward_money { get; set; }
    }

    /// <summary>
    /// Elements of switchers_config.mode_unlock, stored in ModeUnlocks.
    /// </summary>
    public class UnlockCondition
    {
        public bool active { get; set; }
        public string target { get; set; }
        public string condition { get; set; }
        public int limit { get; set; }
        public string desc { get; set; }
        public string toast { get; set; }
    }

    /// <summary>
    /// Read from iap_config.limited_product without a key check, so that section must exist for
    /// parsing to reach any later section.
    /// </summary>
    public products[] mProducts { get; set; }
    public products[] mNoAdProducts { get; set; }
    /// <summary>
    /// Set to element 0 of the coin_product array; any further elements are ignored, and it stays
    /// null when the key is absent.
    /// </summary>
    public products mCoinProduct { get; set; }

    public User user { get; set; }

    public VideoAds[] mVideoAds { get; set; }

    public AISettings AISetting { get; set; }

    public UnlockCondition[] ModeUnlocks { get; set; }

    /// <summary>
    /// Stays false unless misc_config.isLady_user is present.
    /// </summary>
    public bool IsLadyUser { get; set; }

    /// <summary>
    /// Uses public fields rather than properties; LitJson maps both. A key missing from the JSON
    /// leaves its default (false or 0), and that default is still written into CommonDataManager
    /// below, replacing any earlier value.
    /// </summary>
    public class Switcher
    {
        public bool exit_interstitial;
        public bool solo_ads_show_first;
        public bool pvp_ads_show_first;
        public bool challenge_ads_show_first;
        public bool adventure_ads_show_first;
        public bool tip_popup_enable;
        public bool open_ads;
        public int open_ads_interval;
        public int open_ads_max;
        public int pvp_time;
        public int retry_limit_score;
        public int rate_reward;
        public int event_open_limit;
        public int money_user_freeball_interval;
        public bool reconnect;
        public int money_user_freeball_day_limit;
    }

    /// <summary>
    /// Mapped from misc_config.free_chest.
    /// </summary>
    public class FreeCoinsChestConfig
    {
        public int free_coins;
        public int max_time_per_day;
        public int min_video_interval;
        public int back_home_times;
        public int min_opening_interval;
        public bool enable;
    }

    /// <summary>
    /// Sections are read in a fixed order inside one try block. Any exception ends parsing at that
    /// point, the catch logs it, and the partly filled result is returned, so sections after the
    /// failure are neither stored nor pushed to managers. Besides building the result, the method
    /// writes CommonDataManager fields and initializes several managers.
    /// </summary>
    public static RemoteConfig fromJson(string fromJson)
    {
        RemoteConfig result = new RemoteConfig();
        try
        {
            // The whole string is parsed once; each section is then turned back into JSON text
            // with ToJson and mapped again onto its typed class.
            JsonData jsonFromJson = JsonMapper.ToObject(fromJson);
            string user = jsonFromJson["user"].ToJson();
            User _user = JsonMapper.ToObject<User>(user);
            result.user = _user;
            string products = jsonFromJson["remote_config"]["iap_config"]["limited_product"].ToJson();
            products[] _products = JsonMapper.ToObject<products[]>(products);
            result.mProducts = _products;
            //获取coin的product
            if (JsonDataContainsKey(jsonFromJson["remote_config"]["iap_config"], "coin_product"))
            {
                string coin_product = jsonFromJson["remote_config"]["iap_config"]["coin_product"].ToJson();
                products[] _coin_interval = JsonMapper.ToObject<products[]>(coin_product);
                // An empty coin_product array makes this index throw, which aborts every section
                // after it.
                result.mCoinProduct = _coin_interval[0];
            }
            if (JsonDataContainsKey(jsonFromJson["remote_config"]["iap_config"], "noad_product"))
            {
                string noad_product = jsonFromJson["remote_config"]["iap_config"]["noad_product"].ToJson();
                result.mNoAdProducts = JsonMapper.ToObject<products[]>(noad_product);
            }
            if (JsonDataContainsKey(jsonFromJson["remote_config"], "ads_display_config"))
            {
                //广告展示列表
                string ads_display_config = jsonFromJson["remote_config"]["ads_display_config"].ToJson();
                string adsDisplayConfig = Singleton<CommonDataManager>.Instance.AdDisplayConfig;
                // Plain string comparison of the re-serialized section with the stored one. The
                // update flag and new value are set only when the text differs; identical text
                // just produces the second log line.
                if (!ads_display_config.Equals(adsDisplayConfig))
                {
                    Singleton<CommonDataManager>.Instance.AdDisplayConfigUpdate = true;
                    Singleton<CommonDataManager>.Instance.AdDisplayConfig = ads_display_config;
                    Logger.I("服务器广告序列配置更新: " + ads_display_config);
                }
                Logger.I("服务器广告序列: " + ads_display_config);
            }
            //远程开关
            if (JsonDataContainsKey(jsonFromJson["remote_config"], "switchers_config"))
            {
                if (JsonDataContainsKey(jsonFromJson["remote_config"]["switchers_config"], "ai_config"))
                {
                    //ai配置
                    string ai_config = jsonFromJson["remote_config"]["switchers_config"]["ai_config"].ToJson();
                    AISettings _aiSetting = JsonMapper.ToObject<AISettings>(ai_config);
                    result.AISetting = _aiSetting;
                }
                if (JsonDataContainsKey(jsonFromJson["remote_config"]["switchers_config"], "mode_unlock"))
                {
                    //mode_unlock
                    string modeUnlock = jsonFromJson["remote_config"]["switchers_config"]["mode_unlock"].ToJson();
                    UnlockCondition[] _unlocks = JsonMapper.ToObject<UnlockCondition[]>(modeUnlock);
                    result.ModeUnlocks = _unlocks;
                }
                // Same guard as the other sections, done through LitJson's extension method
                // instead of the local helper.
                if (LitJson.JsonExtension.ContainsKey(jsonFromJson["remote_config"]["switchers_config"], "coin_config"))
                {
                    //coin_config
                    string coins_config = jsonFromJson["remote_config"]["switchers_config"]["coin_config"].ToJson();
                    // The new coin config string is in place before CoinManager reloads.
                    Singleton<CommonDataManager>.Instance.CoinConfig = coins_config;
                    //比赛奖励
                    Singleton<CoinManager>.Instance.LoadRemoteConfig();
                }
            }
            if (JsonDataContainsKey(jsonFromJson["remote_config"], "video_config"))
            {
                //视频广告功能开关
                string video_config = jsonFromJson["remote_config"]["video_config"].ToJson();

                // The config is stored first, then the rewarded-ad manager is initialized with
                // GameController's GameObject.
                Singleton<CommonDataManager>.Instance.VideoSDKConfig = video_config;
                Singleton<RewardAdsManager>.Instance.Init(MonoSingleton<GameController>.Instance.gameObject);

            }
            if (JsonDataContainsKey(jsonFromJson["remote_config"], "native_ads_config"))
            {
                //原生广告功能开关
                string native_ads_config = jsonFromJson["remote_config"]["native_ads_config"].ToJson();
                Singleton<CommonDataManager>.Instance.NativeAdConfig = native_ads_config;
                // Constructed only for what its constructor does; the instance is not kept.
                new SSNativeAdsInitializer();                              

            }
            if (JsonDataContainsKey(jsonFromJson["remote_config"], "interstitial_ads_config"))
            {
                //插屏广告
                string interstitial_ads_config = jsonFromJson["remote_config"]["interstitial_ads_config"].ToJson();
                Singleton<CommonDataManager>.Instance.InterstitialSDKConfig = interstitial_ads_config;
                // The interstitial config is stored before the manager's Init runs.
                Singleton<InterstitialAdsManager>.Instance.Init();
            }
            if (JsonDataContainsKey(jsonFromJson["remote_config"], "misc_config"))
            {
                //杂项配置
                if (JsonDataContainsKey(jsonFromJson["remote_config"]["misc_config"], "switcher"))
                {
                    //杂项配置-开关
                    string switcher = jsonFromJson["remote_config"]["misc_config"]["switcher"].ToJson();
                    // Every switcher value is copied to CommonDataManager before FreeBallManager
                    // reloads below.
                    Switcher _switcher = JsonMapper.ToObject<Switcher>(switcher);
                    //是否结束游戏时展示插屏广告
                    Singleton<CommonDataManager>.Instance.ShowExitGameInterAds = _switcher.exit_interstitial;
                    //单机模式视频广告展示
                    Singleton<CommonDataManager>.Instance.ClassicFirstShowAd = _switcher.solo_ads_show_first;
                    //pvp模式视频广告展示
                    Singleton<CommonDataManager>.Instance.PVPFirstShowAd = _switcher.pvp_ads_show_first;
                    //冒险模式视频广告展示
                    Singleton<CommonDataManager>.Instance.AdventureFirstShowAd = _switcher.adventure_ads_show_first;
                    //视频广告提示
                    Singleton<CommonDataManager>.Instance.VideoTipEnable = _switcher.tip_popup_enable;
                    //游戏开释广告开关
                    Singleton<CommonDataManager>.Instance.OpenGameAds = _switcher.open_ads;
                    //游戏开释广告视频间隔天数
                    Singleton<CommonDataManager>.Instance.OpenGameIntervalDays = _switcher.open_ads_interval;
                    //游戏开释广告视频一天内最大次数
                    Singleton<CommonDataManager>.Instance.OpenGameMaxTimes = _switcher.open_ads_max;
                    //pvp匹配界面地板上涨时间
                    Singleton<CommonDataManager>.Instance.PVPTime = _switcher.pvp_time;
                    //单机模式游戏重开提示分数
                    Singleton<CommonDataManager>.Instance.SoloRetryLimit = _switcher.retry_limit_score;
                    //评价奖励金币资源
                    Singleton<CommonDataManager>.Instance.RateReward = _switcher.rate_reward;
                    // 冒险模式开启轮次
                    Singleton<CommonDataManager>.Instance.EventOpenLimit = _switcher.event_open_limit;
                    // 免费球道版本时上涨时间间隔
                    Singleton<CommonDataManager>.Instance.MoneyUserFreeBallInterval = _switcher.money_user_freeball_interval;
                    // 是否开前重连机制
                    Singleton<CommonDataManager>.Instance.ReconnectEnable = _switcher.reconnect;
                    // 轮次为免费球道时的特殊轮数
                    Singleton<CommonDataManager>.Instance.MoneyUserFreeBallSpeacialDays = _switcher.money_user_freeball_day_limit;

                    // Runs only when the switcher section was present.
                    Singleton<FreeBallManager>.Instance.LoadRemoteConfig();
                }
                if (JsonDataContainsKey(jsonFromJson["remote_config"]["misc_config"], "isLady_user"))
                {
                    //版本是加大版 isLady_user
                    result.IsLadyUser = (bool)jsonFromJson["remote_config"]["misc_config"]["isLady_user"];
                }
                if (JsonDataContainsKey(jsonFromJson["remote_config"]["misc_config"], "free_chest"))
                {
                    string free_chest = jsonFromJson["remote_config"]["misc_config"]["free_chest"].ToJson();
                    Logger.I("remote config free chest" + free_chest);
                    FreeCoinsChestConfig _freeChest = JsonMapper.ToObject<FreeCoinsChestConfig>(free_chest);
                    // 免费金币奖励配置 
                    Singleton<CommonDataManager>.Instance.FreeChestCoins = _freeChest.free_coins;
                    Singleton<CommonDataManager>.Instance.FreeChestMaxTimesPerDay = _freeChest.max_time_per_day;
                    Singleton<CommonDataManager>.Instance.FreeChestTriggerMinVideoInterval = _freeChest.min_video_interval;
                    Singleton<CommonDataManager>.Instance.FreeChestTriggerBackHomeTimes = _freeChest.back_home_times;
                    Singleton<CommonDataManager>.Instance.FreeChestOpeningMinInterval = _freeChest.min_opening_interval;
                    // A false enable calls nothing here; it does not switch the chest off.
                    if (_freeChest.enable)
                    {
                        // 免费金币
                        (Singleton<FreeChestManager>.Instance).enableFreeChest();
                    }
                    
                }
            }
        }
        catch (Exception e)
        {
            // Errors are logged, not rethrown; callers always get a non-null RemoteConfig.
            Logger.E("RemoteConfig", e);
        }
        return result;
    }
    /// <summary>
    /// 根据传入的Key查Data里是否包含该Key
    /// </summary>
    /// <param name="data">JsonData对象</param>
    /// <param name="key">对象中的Key</param>
    static bool JsonDataContainsKey(JsonData data, string key)
    {
        // Returns false for a null value or any non-object JSON (array, string, number, bool), so
        // a section of the wrong type is skipped instead of indexed.
        bool result = false;
        if (data == null)
        {
            return result;
        }
        if (data.IsObject == false)
        {
            return result;//不是json对象
        }
        // JsonData implements the non-generic IDictionary, which supplies Contains for object
        // keys.
        var tdict = data as System.Collections.IDictionary;
        if (tdict == null)
        {
            return result;
        }

        if (tdict.Contains(key))
        {
            result = true;
        }
        return result;
    }
}
/// <summary>
/// Unity-side bridge to the native helper. Public methods forward to mHelperBase, and the callback
/// methods take one string from the platform.
/// </summary>
public class PlatfromHelper : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; later instances never replace it.
    /// </summary>
    private static volatile PlatfromHelper _Instance;

    public static PlatfromHelper Instance 
    {
        get
        {
            return _Instance;
        }
    }


    public enum PurchaseResult
    {
        cancel = 0,
        ok = 1
    }

    /// <summary>
    /// Callback that PurchaseItem stores; the purchase callbacks invoke it with the stored product
    /// id.
    /// </summary>
    public delegate void SendResult(PurchaseResult result, string Id);
    private SendResult mSendResult;

    public const float UPDATETIME = 5.0f;
    private float updateTime = 1.0f;

    // 订单匹配ID
    String mId;

    /// <summary>
    /// Assigned in init from AndroidHelper.Instance; each forwarding method checks it for null, so
    /// calls do nothing when no helper exists.
    /// </summary>
    IHelperBase mHelperBase;

    private void pu(PurchaseResult result, string Id)
    {

    }

    void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
            // Keeps the GameObject named "Platform_oc" alive across scene loads; that object is
            // looked up by name, not taken from this component.
            DontDestroyOnLoad(GameObject.Find("Platform_oc"));
            updateTime = 0;
            init();
        }
        // Registered in every Awake, even by an instance that is not _Instance; OnDestroy removes
        // it.
        NotificationController.Instance.AddNotificationListener(NotificationController.NotificationType.GameControllerReconnectEvent, Reconnect);
    }

    void OnDestroy()
    {
        NotificationController.Instance.RemoveEventListener(NotificationController.NotificationType.GameControllerReconnectEvent, Reconnect);
    }

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    void init()
    {
        // Marks sign-up as pending before the request goes out; the sign-up callbacks later set 1
        // or -1.
        CommonDataManager.Instance.RemoteCallbackState = 0;
        Debug.Log("sign init");
        mHelperBase = AndroidHelper.Instance;

        if (mHelperBase != null)
        {
            // The helper is initialized before signUp is requested.
            mHelperBase.init();
            //请求用户userId
            mHelperBase.signUp();
        }
    }

    public void signUpCallback(string result)
    {
        Debug.Log("signUpCallback  : " + result);

        try
        {
            // If parsing failed before "user" was read, userConfig.user is null, and reading
            // user_id below throws into the empty catch. The state then stays 0 and no sign-in
            // notification is sent.
            RemoteConfig userConfig = RemoteConfig.fromJson(result);
            UserDataManager.Instance.UserConfig = userConfig;
            //如果CommonDataManager中目前没有user的信息，则同步。
            if (CommonDataManager.Instance.UserId == string.Empty)
            {
                CommonDataManager.Instance.UserId = userConfig.user.user_id;
            }
            CommonDataManager.Instance.UserName = userConfig.user.user_name;
            EventLogger.Instance.SignIn(CommonDataManager.Instance.UserId);
            // The state is set before the notification, so listeners already see 1.
            CommonDataManager.Instance.RemoteCallbackState = 1;
            //发送消息通知主界面登陆成功
            NotificationController.Instance.SendNotification(NotificationController.NotificationType.UserManagerSigninNotification);
            AdReportUtil.InitGiftFireTrack();
        }
        catch (Exception e)
        {

        }
    }

    public void signErrorCallback(string result)
    {
        try
        {
            // On error the state becomes -1, and both ad managers are initialized with whatever ad
            // configs were stored earlier, since fromJson never ran.
            CommonDataManager.Instance.RemoteCallbackState = -1;
            Debug.Log("signErrorCallback  : " + result);
            Singleton<RewardAdsManager>.Instance.Init(MonoSingleton<GameController>.Instance.gameObject);
            Singleton<InterstitialAdsManager>.Instance.Init();
        }
        catch (Exception e)
        {
        }
    }

    public void signUp()
    {
        if (mHelperBase != null)
        {
            mHelperBase.signUp();
        }
    }

    public void reportAppFlyer(string mediaSource)
    {
        if (mHelperBase != null)
        {
            mHelperBase.reportAppFlyer(mediaSource);
        }
    }

    /// <summary>
    /// Only one purchase is tracked at a time. A second call before a callback arrives replaces the
    /// delegate and id, so the callback reports the newer product.
    /// </summary>
    public void PurchaseItem(string productKey, string productId, SendResult pSendResult)
    {
        mSendResult = pSendResult;
        mId = productId;

        if (mHelperBase != null)
        {
            // The price comes from the stored remote config; productKey names the iap_config
            // section the product came from.
            mHelperBase.purchaseItem(productKey, productId, ProductPrice(productKey,productId));
        }
    }

    /// <summary>
    /// Looks up the price of productId in the config section named by productKey, or returns an
    /// empty string when nothing matches.
    /// </summary>
    string ProductPrice(string productKey, string productId)
    {
        string result = string.Empty;
        switch (productKey)
        {
            case "limited_product":
                RemoteConfig.products[] _list = UserDataManager.Instance.UserConfig.mProducts;
                foreach (var item in _list)
                {
                    if (item.product_id == productId)
                    {
                        result = item.price;
                        break;
                    }
                }
                //本地测试关闭价格初始化
                return "$4.99";
            // Linear search; the first product whose id equals productId supplies the price, and
            // no match leaves the empty string.
            case "noad_product":
                RemoteConfig.products[] _list2 = UserDataManager.Instance.UserConfig.mNoAdProducts;
                foreach (var item in _list2)
                {
                    if (item.product_id == productId)
                    {
                        result = item.price;
                        break;
                    }
                }
                break;
            // Only the single stored coin product is compared.
            case "coin_product":
                RemoteConfig.products _item = UserDataManager.Instance.UserConfig.mCoinProduct;
                if (_item.product_id == productId)
                {
                    result = _item.price;
                }
                break;
            // Unknown keys give an empty price.
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Any non-null result counts as success. The analytics event is logged even when result is
    /// null, and its name is "buy_iap_" plus the media source, e.g. a source "organic" gives
    /// "buy_iap_organic".
    /// </summary>
    public void purchaseCallback(string result)
    {
        Debug.Log("purchaseCallback : " + result);
        try
        {
            if (result != null)
            {
                mSendResult(PurchaseResult.ok, mId);
            }
            Singleton<EventLogger>.Instance.LogEvent("buy_iap_" + CommonDataManager.Instance.MediaSource, "platform", mId);
        }
        catch (Exception e)
        {
            Debug.LogError(e.StackTrace);
        }
    }

    /// <summary>
    /// Reports cancel through the same stored delegate and id as a success would.
    /// </summary>
    public void PurchaseErrorCallback(string result)
    {
        Debug.Log("PurchaseErrorCallback : " + result);
        mSendResult(PurchaseResult.cancel, mId);
    }

    /// <summary>
    /// Only logs; the pending purchase delegate is not invoked.
    /// </summary>
    public void PurchaseSyncErrorCallback(string result)
    {
        Debug.Log("PurchaseSyncErrorCallback: " + result);
    }

    public void feedback()
    {
        if (mHelperBase != null)
        {
            mHelperBase.feedback();
        }
    }

    public void rateUs()
    {
        if (mHelperBase != null)
        {
            ((AndroidHelper)mHelperBase).rateUsOnGooglePlay();
        }
    }

    /**
     * Remote配置收到之后重新连接
     */
    private void Reconnect(Notification notific)
    {
        // Rerunning init resets the state to 0 and requests sign-up again, so a fresh
        // signUpCallback rebuilds the config.
        init();
    }
    public string getDeviceId()
    {
        // Stays empty when no helper was assigned.
        string deviceId = string.Empty;
        if (mHelperBase != null)
        {
            deviceId = mHelperBase.getDeviceId();
        }
        return deviceId;
    }
}
