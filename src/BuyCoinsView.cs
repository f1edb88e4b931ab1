/*
 * Coin shop dialog with two ways to gain coins: a free reward for watching a rewarded or
 * interstitial ad, and an in-app purchase of the remotely configured coin product. Start fills the
 * labels from the remote config and CoinManager. Update then keeps the free button's interactable
 * state, label and listener in step with CoinManager's urge-video status every frame. Ad and
 * purchase results come back through callbacks that credit coins and play
 * CoinsAnimationController's fly-in; a successful purchase also turns on the no-ads flag and swaps
 * the gold display.
 */
using RenveVel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuyCoinsView : BaseDialog
{
    [SerializeField] private Button _FreeButton;
    [SerializeField] private Text _FreeCoinsNumber;
    [SerializeField] private Text _BuyCoinsNumber;
    [SerializeField] private Text _FreeText;
    [SerializeField] private Image _FreeImageDown;
    [SerializeField] private Image _FreeImageUp;

    [SerializeField] private GameObject _GoldPlusAds;
    [SerializeField] private GameObject _GoldWithNoAds;
    [SerializeField] private Animator _Animator;
    [SerializeField] private Text _MoneyText;
    [SerializeField] private Text _MoneyRewardCoins;
    /// <summary>
    /// Coin amount shown for the purchase when the remote config has no coin product; otherwise
    /// InitView overwrites it with reward_diamonds.
    /// </summary>
    private int MoneyRewardCoins = 1500;

    protected override void Start()
    {
        base.Start();
        InitView();
        InitButton();
        Singleton<EventLogger>.Instance.LogEvent("show_add_coins", "video_iap_page", "show");
    }
    
    
    private void InitView()
    {
        VideoAdReportHelper.ReportVideoImpresstionChance(VideoAdConst.Impresstion_Urge);
        // With no config or no coin product, MoneyRewardCoins keeps 1500 and _MoneyText keeps
        // whatever text the prefab holds.
        if (UserDataManager.Instance.UserConfig != null)
        {
            if (UserDataManager.Instance.UserConfig.mCoinProduct != null)
            {
                RemoteConfig.products iap = UserDataManager.Instance.UserConfig.mCoinProduct;
                MoneyRewardCoins = iap.reward_diamonds;
                _MoneyText.text = "ONLY " + UserDataManager.Instance.UserConfig.mCoinProduct.price;

            }

        }

        _BuyCoinsNumber.text = "+" + MoneyRewardCoins;
        _FreeCoinsNumber.text = "+" + CoinManager.Instance.UrgeVideoReward;
        _MoneyRewardCoins.text = "+" + MoneyRewardCoins;
        ChangeGoldState();
    }
    
    
    private void ChangeGoldState()
    {
        if (CommonDataManager.Instance.IsNoAdBought)
        {
            _GoldPlusAds.SetActive(false);
            _GoldWithNoAds.SetActive(true);
        }
        else
        {
            _GoldPlusAds.SetActive(true);
            _GoldWithNoAds.SetActive(false);
        }
    }
    private void InitButton()
    {
        // Only the READY status binds a listener here. RemoveAllListeners clears runtime
        // listeners, so a repeat call still leaves a single one, while persistent listeners set in
        // the Inspector stay.
        switch (CoinManager.Instance.CanShowUrgeVideo)
        {
            case UrgeVideoStatus.READY:
            _FreeButton.onClick.RemoveAllListeners();
            _FreeButton.onClick.AddListener(() =>
            {
                WatchAd();
            });
            break;
        }
    }
    
    protected override void OnClickConfirm()
    {
        base.OnClickConfirm();
        BuyCoins();
    }

    protected override void OnClickExit()
    {
        base.OnClickExit();
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
        Invoke("CloseDialog", 0.3f);
    }

    public void OnClickClose()
    {
        Singleton<SoundController>.Instance.PlayButtonPress();
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
        // The Disappear animation gets the 0.3 second delay below before CloseDialog removes the
        // window; CoinsAnimationView also calls this method once its coins have landed.
        _Animator.SetBool("Disappear", true);
        Invoke("CloseDialog", 0.3f);
    }
    
    private void CloseDialog()
    {
        BSKUtil.WindowUtil.CloseWindow(gameObject);
    }
    private void WatchAd()
    {
        Singleton<EventLogger>.Instance.LogEvent("show_add_coins", "video_iap_page", "click_watch");
        Singleton<SoundController>.Instance.PlayButtonPress();
        // A rewarded video is preferred and the interstitial is only a fallback; both report
        // success as soon as the ad is shown, before AdCallBack learns the outcome.
        if (Singleton<RewardAdsManager>.Instance.IsCanShow())
        {
            Singleton<RewardAdsManager>.Instance.ShowAd(VideoAdConst.AD_Location_URGE, AdCallBack);
            VideoAdReportHelper.ReportVideoAdImpresstionSuccess(VideoAdConst.Impresstion_Urge);
        }
        else if(Singleton<InterstitialAdsManager>.Instance.IsCanShow())
        {
            //插屏直接放奖励
            Singleton<InterstitialAdsManager>.Instance.ShowAd(VideoAdConst.AD_Location_URGE, AdCallBack);
            VideoAdReportHelper.ReportVideoAdImpresstionSuccess(VideoAdConst.Impresstion_Urge);
        }
        else
        {
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
        }
    }
    private void AdCallBack(AdResult adResult ,string name)
    {
        try
        {
            // Any other result grants nothing. The animation reads UrgeVideoReward after
            // ConfirmUrgeVideoReward has run, and an exception from either call is caught and
            // dropped.
            if (adResult == AdResult.AD_VIDEO_SUCCESS || adResult == AdResult.AD_Interstitial_SUCCESS)
            {
                CoinManager.Instance.ConfirmUrgeVideoReward();
                CoinsAnimationController.ShowCoinsAnimation(this.gameObject, CoinManager.Instance.UrgeVideoReward);
            }
        }
        catch (System.Exception EX)
        {
            return;
        }
    }

    
    
    private void BuyCoins()
    {
        Singleton<EventLogger>.Instance.LogEvent("show_add_coins", "video_iap_page", "click_iap");
        // Without a config or coin product the tap is logged but no purchase starts; the outcome
        // arrives later through IAPResult.
        if (UserDataManager.Instance.UserConfig != null)
        {
            if (UserDataManager.Instance.UserConfig.mCoinProduct != null)
            {
                try
                {
                    PlatfromHelper.Instance.PurchaseItem("coin_product", UserDataManager.Instance.UserConfig.mCoinProduct.product_id, IAPResult);
                
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(CustomExtension.LogMessage(ex));
                }

            }

        }
    }
    private void IAPResult(PlatfromHelper.PurchaseResult result, string productId)
    {
        // The buy event is logged before the product and result checks, so it is also recorded for
        // failed purchases and for other products.
        Singleton<EventLogger>.Instance.LogEvent("buy_coins", "action", "buy");
        Debug.Log("qaqa  IAPResult  success :  " + productId);
        // Results for other product ids are ignored, so a purchase started elsewhere does not
        // credit coins here.
        if (UserDataManager.Instance.UserConfig.mCoinProduct.product_id.Equals(productId) == false)
        {
            return;
        }

        if (result == PlatfromHelper.PurchaseResult.ok)
        {

            CoinManager.Instance.CoinCount += UserDataManager.Instance.UserConfig.mCoinProduct.reward_diamonds;
            CoinsAnimationController.ShowCoinsAnimation(gameObject, UserDataManager.Instance.UserConfig.mCoinProduct.reward_diamonds);
            string moneyAmount = UserDataManager.Instance.UserConfig.mCoinProduct.price;
            // The first character of the price string is dropped before parsing, so a price like
            // "$4.99" is reported as 4.99. If the parse throws, the coins above are already added,
            // but the no-ads flag and ChangeGoldState below are skipped.
            AppsFlyerLogger.TrackingInAppEvents("coin", double.Parse(moneyAmount.Substring(1, moneyAmount.Length - 1)), 1);
            // Any successful coin purchase also turns on the no-ads flag, and ChangeGoldState then
            // shows the no-ads gold display.
            if (!CommonDataManager.Instance.IsNoAdBought)
            {
                CommonDataManager.Instance.IsNoAdBought = true;

            }
            ChangeGoldState();

        }
        else
        {
            Debug.Log("购买失败，id为 : " + productId);
        }
        
    }

    
    private void ColorGrey()
    {
        _FreeImageDown.color = new Color32(75, 75, 75, 255);
        _FreeImageUp.color = new Color32(135, 135, 135, 255);
    }

    private void ColorGreen()
    {
        _FreeImageDown.color = new Color32(163, 93, 0, 255);
        _FreeImageUp.color = new Color32(255, 154, 0, 255);
    }
    /// <summary>
    /// Runs every frame, so the button, its label and its single listener follow CoinManager's
    /// status without any event; a status not listed leaves them unchanged.
    /// </summary>
    private void Update()
    {   switch (CoinManager.Instance.CanShowUrgeVideo)
        {
            case UrgeVideoStatus.READY:
                _FreeButton.interactable = true;
                _FreeText.text = "FREE COINS";
                _FreeButton.onClick.RemoveAllListeners();
                _FreeButton.onClick.AddListener(() =>
                {
                    WatchAd();
                });
                break;
            case UrgeVideoStatus.CAPPED:
                _FreeButton.interactable = false;
                _FreeText.text = "FREE COINS";
                break;
            case UrgeVideoStatus.INCD:
                _FreeButton.interactable = false;
                // Seconds left of the cooldown: the interval minus the whole seconds since the
                // last reward video, by local clock. With an interval of 300 and 75 seconds
                // elapsed, 225 is displayed as 03:45.
                int timeLeft = CoinManager.Instance.urgeVideoRequestInterval -
                               (int)(System.DateTime.Now - CoinManager.Instance.LastRewardVideoPlayTime).TotalSeconds;
                _FreeText.text = (timeLeft / 60).ToString("D2") + ":" + (timeLeft % 60).ToString("D2");
                break;
            case UrgeVideoStatus.NOAD:
                _FreeButton.interactable = false;
                _FreeText.text = "FREE COINS";
                break;
        }
    }
}
