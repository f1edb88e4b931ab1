/*
 * Coin purchase window with a back button and a buy button for the remotely configured coin
 * product. Start fills the labels from the remote config, shows the gold display that matches the
 * no-ads flag and wires both buttons. A successful purchase result credits the coins, plays the
 * coin animation, turns on the no-ads flag and refreshes the display. Going back reports a
 * cancelled ad opportunity, sends listeners the close time and leaves the game running in slow
 * motion.
 */
using RenveVel;
using UnityEngine;
using UnityEngine.UI;

public class TimeOutBuyCoinsView : MonoBehaviour
{
    public Text _MoneyText;
    public Text _MoneyRewardCoins;
    [SerializeField] private Button _BackWards;
    [SerializeField] private Button _MoneyButton;
    [SerializeField] private Text _BuyCoinsNumber;
    [SerializeField] private GameObject _GoldPlusAds;
    [SerializeField] private GameObject _GoldWithNoAds;
    [SerializeField] private GameObject _Bg;
    /// <summary>
    /// Shown when the config has no coin product; otherwise InitView replaces it with
    /// reward_diamonds.
    /// </summary>
    private int MoneyRewardCoins = 1500;

    void Start()
    {
        InitView();
        InitButton();
        Singleton<EventLogger>.Instance.LogEvent("show_add_coins", "iap_page", "show"); 
    }

    private void InitView()
    {
        VideoAdReportHelper.ReportVideoImpresstionChance(VideoAdConst.Impresstion_Urge);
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
        // RemoveAllListeners drops earlier runtime listeners, so each button keeps a single click
        // handler.
        _BackWards.onClick.RemoveAllListeners();
        _BackWards.onClick.AddListener(() =>
        {
            BSKUtil.WindowUtil.CloseWindow(gameObject);
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
            Singleton<SoundController>.Instance.PlayButtonPress();
            // The close time is sent as realtimeSinceStartup, which keeps counting at real speed
            // whatever the time scale is.
            Singleton<BSKCore.NotificationController>.Instance.SendNotification(BSKCore.NotificationName.GET_CLOSE_TIMEOUT_BUY_COINS_VIEW_TIME, Time.realtimeSinceStartup);
            // Game time then runs at 1.5% speed. fixedDeltaTime becomes 0.015 × 0.01 = 0.00015,
            // which still gives one physics step per 0.01 real seconds.
            Time.timeScale = 0.015f;
            Time.fixedDeltaTime = Time.timeScale * 0.01f;
        });
        _MoneyButton.onClick.RemoveAllListeners();
        _MoneyButton.onClick.AddListener(() =>
        {
            Singleton<EventLogger>.Instance.LogEvent("show_add_coins", "iap_page", "click_iap");
            Singleton<SoundController>.Instance.PlayButtonPress();
            BuyCoins();
            // The background hides as soon as the purchase starts, before its result is known, and
            // nothing here shows it again on failure.
            _Bg.SetActive(false);
        });

    }

    private void BuyCoins()
    {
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
        // Results for other product ids are ignored.
        if (UserDataManager.Instance.UserConfig.mCoinProduct.product_id.Equals(productId) == false)
        {
            return;
        }

        // On failure only a log line is written; the coins and the no-ads flag are untouched.
        if (result == PlatfromHelper.PurchaseResult.ok)
        {
            CoinManager.Instance.CoinCount += UserDataManager.Instance.UserConfig.mCoinProduct.reward_diamonds;
            CoinsAnimationController.ShowCoinsAnimation(gameObject, UserDataManager.Instance.UserConfig.mCoinProduct.reward_diamonds);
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

    /// <summary>
    /// Closes this window through WindowUtil, as BuyCoinsView's CloseDialog does.
    /// </summary>
    public void Destroy()
    {
        BSKUtil.WindowUtil.CloseWindow(gameObject);
    }
    void Update()
    {

    }
}
