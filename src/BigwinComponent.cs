using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using BSKUtil;
using DG.Tweening;
using RenveVel;
using SSNativeAdsManagerNameSpace;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Animator bool parameter names used with SetBool on the chest and double-icon animators.
/// </summary>
public static class BigwinConstants {
    public static string AnimationSeal = "start";
    public static string AnimationReset = "reset";

    public static string AnimationChestZoom = "chestZoom";
    public static string AnimationChestOut = "chestOut";
    public static string AnimationChestShake = "chestShake";
}

/// <summary>
/// Runs the free-chest reward popup as a small state machine. In Init the popup shows OPEN and, if
/// a rewarded video is ready, a double button; a successful video doubles the displayed reward. The
/// first OK grants the coins and shakes the chest, and one real second later it fetches a "big_win"
/// native ad and calls changeToOpen. That call then opens a separate native ad window, zooms the
/// chest toward an ad card, or zooms and opens the chest, depending on the ad and the user flags.
/// Animation-event methods then reveal the ad card or fly coins and update the counter. The second
/// OK or closeAction sends RewardBoxFreeFinished and closes.
/// </summary>
public class BigwinComponent : MonoBehaviour {
    public GameObject currentCoinView;
    public Text coinLab;
    public Image coinImg;
    public GameObject increasedCoinView;
    public Text increasedLab;
    public Image increasedDoubleIcon;
    public Image chestDoubleIcon;
    public Button doubleBtn;
    public Text doubleLab;
    public Button okBtn;
    public Text okLab;
    public Text nativeCoinCount;
    public GameObject chest;
    public GameObject bigWinAdView;
    public Animator chestDoubleIconAnimator;
    public Animator chestAnimator;
    public Animator increasedCoinAnimator;

    /// <summary>
    /// Stays null until FetchAdAndRender runs; a null ad selects the plain chest-opening path.
    /// </summary>
    private SSReformedNativeAd nativeAd;

    /// <summary>
    /// Flow: Init, optionally Doubleing then Double, then Opening, then Open. okAction only
    /// distinguishes Open from every other state.
    /// </summary>
    private enum BigwinState {
        None,
        Init,
        Doubleing,
        Double,
        Opening,
        Open
    }

    private BigwinState state = BigwinState.None;

    public GameObject coinItem;
    public GameObject fireworkParticle;

    /// <summary>
    /// Set only by a successful double video. It doubles the granted reward and suppresses the
    /// interstitial on close.
    /// </summary>
    private bool isDouble;

    void Awake() {
    }

    // Use this for initialization
    void Start() {
        // Copies BoxReward into FreeChestCoins so that every label and the granted reward use one
        // base amount; for example, 50 shows "×50", and "×100" once doubled.
        Singleton<CommonDataManager>.Instance.FreeChestCoins = Singleton<CoinManager>.Instance.BoxReward;

        setCurrentCoinNumber(currentNumber());
        setIncreasedLabNumber(increasedNumber());

        VideoAdReportHelper.ReportVideoImpresstionChance(VideoAdConst.Impresstion_Double);

        // When no rewarded video is ready, the double button is hidden and a not-ready failure is
        // reported.
        var show_double = Singleton<RewardAdsManager>.Instance.IsCanShow();
        changeToInit(show_double);
        if (!show_double) {
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NotReady);
        }
    }

    void showDoubleVideo() {
        if (Singleton<RewardAdsManager>.Instance.IsCanShow()) {
            // Only AD_VIDEO_SUCCESS doubles. Any other result leaves the state at Doubleing with
            // the button hidden, so OK still grants the single reward.
            Singleton<RewardAdsManager>.Instance.ShowAd(VideoAdConst.AD_Location_Double,
                delegate(AdResult state, string msg) { if (state == AdResult.AD_VIDEO_SUCCESS) { changeToDouble(); } });
        } else {
            VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_NativeAd);
        }
    }

    void coinFlyAnimation() {
        increasedCoinView.gameObject.SetActive(true);
        increasedCoinAnimator.enabled = true;
        float x = 0;
        float y = 0;
        float r = 150;
        // Each of the 12 coins gets a random target within ±150 on each axis around the chest
        // centre.
        for (var i = 0; i < 12; i++) {
            x = Random.Range(-r, r);
            y = Random.Range(-r, r);

            var coin = Instantiate(coinItem, Vector3.zero, Quaternion.Euler(Vector3.zero), chest.transform);
            var image = coin.GetComponent<Image>();
            image.color = new Color(1, 1, 1, 0);
            coin.transform.localPosition = Vector3.zero;

            var sequence = DOTween.Sequence();
            // The second argument makes the tween run on unscaled time.
            sequence.SetUpdate(UpdateType.Normal, true);
            // The longest path is a 0.25 s delay plus a 0.15 s burst out, then a 0.25 s wait plus
            // a 0.5 s flight, which totals 1.15 s and matches waitIncreasedCoinNumber.
            sequence.Append(coin.transform.DOLocalMove(new Vector3(x, y, 0), 0.15f).SetDelay(UnityEngine.Random.Range(0f, 0.25f)));
            sequence.Join(image.DOFade(1, 0.25f));
            // The coins are children of the chest, so the coin icon's world position is converted
            // into chest-local space.
            Vector3 end = chest.transform.InverseTransformPoint(coinImg.transform.position);
            sequence.Append(coin.transform.DOLocalMove(end, 0.5f).SetDelay(0.25f)).AppendCallback(() => {
                Destroy(coin);
            });
        }
    }

    IEnumerator FetchAdAndRender() {
        // Gives the shake one real second to play before the ad is fetched and the chest opens.
        yield return new WaitForSecondsRealtime(1);

        nativeAd = MonoSingleton<SSNativeAdsManager>.Instance.FetchPreloadAdAtPlacement("big_win");
        changeToOpen();
    }

    int increasedNumber() {
        return Singleton<CommonDataManager>.Instance.FreeChestCoins;
    }

    int currentNumber() {
        return Singleton<CoinManager>.Instance.CoinCount;
    }

    public void setCurrentCoinNumber(int number) {
        coinLab.text = number.ToString();
    }

    public void setIncreasedLabNumber(int number) {
        increasedLab.text = "×" + number;
        nativeCoinCount.text = "×" + number;
    }

    public void changeToInit(bool showDouble = true) {
        Singleton<EventLogger>.Instance.LogEvent("show_chest", "double", showDouble ? "double" : "no double");

        okLab.text = "OPEN";

        doubleBtn.gameObject.SetActive(showDouble);

        state = BigwinState.Init;
    }

    public void changeToDouble() {
        isDouble = true;
        increasedDoubleIcon.gameObject.SetActive(true);
        chestDoubleIcon.gameObject.SetActive(true);

        // Both labels end up showing twice FreeChestCoins.
        nativeCoinCount.text = "×" + Singleton<CommonDataManager>.Instance.FreeChestCoins * 2;
        setIncreasedLabNumber(increasedNumber() * 2);
        chestDoubleIconAnimator.SetBool(BigwinConstants.AnimationSeal, true);

        state = BigwinState.Double;
    }

    public void changeToShake() {
        chestAnimator.SetBool(BigwinConstants.AnimationChestShake, true);

        increasedCoinView.gameObject.SetActive(false);
        doubleBtn.gameObject.SetActive(false);
        okBtn.gameObject.SetActive(false);

        state = BigwinState.Opening;
    }
    
    private bool nativeAdShown = false;    

    public void changeToOpen() {
        if (nativeAd != null) {
            // When an ad exists and both flags are set, this popup closes and the ad opens in
            // NativeAdView. Otherwise the chest zooms and OK becomes "Get it now". Without an ad,
            // the chest zooms and opens, which leads to chestOutEnd.
            if (Singleton<CommonDataManager>.Instance.IsGoodUser && Singleton<CommonDataManager>.Instance.IsNoAdBought) {
                WindowUtil.CloseWindow(this.gameObject);
                
                var nativeView = WindowUtil.ShowPopUpWindow("NativeAdView", -1, true);
                var component = nativeView.GetComponent<NativeAdView>();
                var adInfo = nativeAd.platform.ToString() + "-" + nativeAd.placementId + "-" + nativeAd.placementKey + "-openchestnormalads";
                    
                Singleton<EventLogger>.Instance.LogEvent("native_ad_register", "adinfo", adInfo);
                AppsFlyerLogger.trackEvent("native_ad_register", "adinfo", adInfo);
                    
                component.LoadAd(nativeAd);
                // Marks the ad as shown, which prevents the interstitial on close.
                nativeAdShown = true;
            } else {
                chestAnimator.SetBool(BigwinConstants.AnimationChestZoom, true);
                okBtn.gameObject.SetActive(true);
                okLab.text = "Get it now";
            }
        } else {
            chestAnimator.SetBool(BigwinConstants.AnimationChestZoom, true);
            chestAnimator.SetBool(BigwinConstants.AnimationChestOut, true);
        }
        
        state = BigwinState.Open;
    }

    public void doubleAction() {
        Singleton<SoundController>.Instance.PlayButtonPress();
        Singleton<EventLogger>.Instance.LogEvent("double_chest_action", "clickAction", "double");
        doubleBtn.gameObject.SetActive(false);

        showDoubleVideo();

        state = BigwinState.Doubleing;
    }

    public void okAction() {
        Singleton<SoundController>.Instance.PlayButtonPress();
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);

        // In Open, OK finishes the popup. In Init, Doubleing or Double, it grants the reward and
        // starts opening the chest.
        if (state == BigwinState.Open) {
            Singleton<BSKCore.NotificationController>.Instance.SendNotification((uint)BSKCore.NCMSG.RewardBoxFreeFinished);
            WindowUtil.CloseWindow(this.gameObject);
            // The interstitial is shown only when the reward was not doubled and no native ad was
            // shown.
            if (!isDouble && Singleton<InterstitialAdsManager>.Instance.IsCanShow() && !nativeAdShown) {
                Singleton<InterstitialAdsManager>.Instance.ShowAd("Bigwin", null);
            }
        } else {
            // Example: with FreeChestCoins at 50 and isDouble true, 100 coins are confirmed.
            var reward = increasedNumber() * (isDouble ? 2 : 1);
            Singleton<CoinManager>.Instance.ConfirmBoxReward(reward);

            // An active double button means the player opened the chest without trying the double.
            if (doubleBtn.IsActive()) {
                Singleton<EventLogger>.Instance.LogEvent("double_chest_action", "clickAction", "open");
            }
            changeToShake();
            StartCoroutine(FetchAdAndRender());
        }
    }

    /// <summary>
    /// Works in any state and never calls ConfirmBoxReward, so coins are granted only if OK was
    /// pressed earlier.
    /// </summary>
    public void closeAction() {
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
        Singleton<BSKCore.NotificationController>.Instance.SendNotification((uint)BSKCore.NCMSG.RewardBoxFreeFinished);
        WindowUtil.CloseWindow(this.gameObject);

        if (!isDouble && Singleton<InterstitialAdsManager>.Instance.IsCanShow() && !nativeAdShown) {
            Singleton<InterstitialAdsManager>.Instance.ShowAd("Bigwin", null);
        }
        
        if (nativeAd != null) {
            var adInfo = "close-freechestbigwin-" + nativeAd.placementId + "-" + nativeAd.platform.ToString();
            
            Singleton<EventLogger>.Instance.LogEvent("native_ad_action", "adinfo", adInfo);
            AppsFlyerLogger.trackEvent("native_ad_action", "adinfo", adInfo);
        }
    }

    /// <summary>
    /// Configures a Facebook "big_win" placement, makes Facebook the only priority and asks for 5
    /// preloaded ads, which FetchAdAndRender later draws from.
    /// </summary>
    public void PreloadAd() {
        var defaultBigwinPlacement = new SSPlacementModel("big_win",
            new List<string>() {"YOUR_FB_PLACEMENT_ID_1", "YOUR_FB_PLACEMENT_ID_2"}, SSNativeAdsLoadImageOption.All,
            SSNativeAdsPlatform.Facebook);

        List<SSPlacementModel> placements = new List<SSPlacementModel>() {defaultBigwinPlacement};
        MonoSingleton<SSNativeAdsManager>.Instance.ConfigurePlacementModels(placements);

        List<SSNativeAdsPlatform> priority = new List<SSNativeAdsPlatform>() {SSNativeAdsPlatform.Facebook};
        MonoSingleton<SSNativeAdsManager>.Instance.SetPriority(priority);
        MonoSingleton<SSNativeAdsManager>.Instance.PreloadNativeAds("big_win", 5);
    }

    /// <summary>
    /// Animation event at the end of the chest zoom. With an ad, it swaps the chest for the ad card
    /// and registers the card with okBtn among its buttons. In both cases it hides the double icon.
    /// </summary>
    public void chestZoomEnd() {
        Debug.Log("chestZoomEnd");
        if (nativeAd != null) {
            var adInfo = nativeAd.platform.ToString() + "-" + nativeAd.placementId + "-" + nativeAd.placementKey + "-openchestbinwin";
            
            Singleton<EventLogger>.Instance.LogEvent("native_ad_register", "adinfo", adInfo);
            AppsFlyerLogger.trackEvent("native_ad_register", "adinfo", adInfo);
            
            AdReportUtil.ReportNativeGift("openchestbinwin", nativeAd.placementId);

            bigWinAdView.SetActive(true);
            chest.SetActive(false);

            var adComponent = bigWinAdView.GetComponent<BigwinAdComponent>();
            adComponent.loadNativeAd(nativeAd);
            adComponent.showAd(true);
            Singleton<SoundController>.Instance.PlayBigwinCard();
            // Updates the counter immediately, because this path skips chestOutEnd and its delayed
            // update.
            increasedCoinNumber();

            MonoSingleton<SSNativeAdsManager>.Instance.RegisterNativeAd(nativeAd, bigWinAdView.gameObject, new Button[] {okBtn});
            nativeAdShown = true;

            // Assignment replaces any click handler that was set earlier on the shared manager.
            MonoSingleton<SSNativeAdsManager>.Instance.NativeAdDidClickCallBack = (placementId, platform) => {
                Debug.Log("Bigwin NativeAdDidClickCallBack");
                var clickInfo = "click-freechestbigwin-" + placementId + "-" + platform.ToString();
                Singleton<EventLogger>.Instance.LogEvent("native_ad_action", "adinfo", clickInfo);
                AppsFlyerLogger.trackEvent("native_ad_action", "adinfo", clickInfo);
                AdReportUtil.ReportNativeGiftClicked("openchestbinwin", nativeAd.placementId);
            };
        }
        chestDoubleIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Animation event on the no-ad path. Coins fly in, OK becomes the close button, the sound
    /// plays at 0.6 s and the counter updates at 1.15 s as the last coin lands.
    /// </summary>
    public void chestOutEnd() {
        coinFlyAnimation();
        okBtn.gameObject.SetActive(true);
        okLab.text = "OK";
        Singleton<SoundController>.Instance.PlayBigwinOpen();

        StartCoroutine(waitIncreasedCoinNumber());
        StartCoroutine(coinSound());
    }

    public void chestZoomStart() {
        fireworkParticle.SetActive(true);
    }

    IEnumerator waitIncreasedCoinNumber() {
        yield return new WaitForSecondsRealtime(1.15f);
        increasedCoinNumber();
    }

    IEnumerator coinSound() {
        yield return new WaitForSecondsRealtime(.6f);

        Singleton<SoundController>.Instance.PlayBigwinCoin();
    }

    void increasedCoinNumber() {
        // Re-reads CoinCount so that the label shows the current total.
        setCurrentCoinNumber(currentNumber());
    }
}
