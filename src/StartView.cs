/*
 * Drives the start screen's widgets: records, the skin preview marquee, the no-ads purchase, the
 * folding settings buttons, the PVP lock state, adventure progress, the event banner and the
 * animator states. Each widget is set through its own public method. Start applies the saved
 * vibration setting and the folded settings layout, then puts GameController into its start-up
 * state. The skin image is re-applied every frame from curBallSkin, which ShowCurrentSkin sets.
 * Settings toggles slide with DOTween, and each slide is killed with completion before a new one
 * starts, so positions are read at rest.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartView : MonoBehaviour
{
    [Header("事件模式相关")]
    [SerializeField] Transform _ActionRoot;
    [SerializeField] Transform _EventRoot;
    [SerializeField] Image _EventIcon;
    [SerializeField] Text _EventName;
    [SerializeField] CountDownController _EventCountDown;
    [SerializeField] GameObject EventTipLabel;
    [SerializeField] Button EventEnterBtn;
    [SerializeField] DOTweenAnimation eventAnimation;
    [SerializeField] DOTweenAnimation tapAnimation;
    [SerializeField] Image EventIcon;
    [Header("pvp模式相关")]
    [SerializeField] Transform _PvpRoot;
    [SerializeField] Image _PvpIcon;
    [SerializeField] Text _PvpUnlockProgressTxt;
    [SerializeField] Text _PvpUnlockToastTxt;
    [SerializeField] GameObject _PvpUnlockToast;
    [SerializeField] Color _UnlockColor = Color.white;
    [SerializeField] Color _LockColor = Color.black;
    [Header("挑战相关")]
    [SerializeField] Transform _AdvRoot;
    [SerializeField] Image _AdvProgressImg;
    [SerializeField] Text _AdvProgressText;
    [Header("皮肤相关")]
    [SerializeField] Transform _SkinRoot;
    [SerializeField] GameObject _RedDot;
    [SerializeField] Image _CurrentSkin;
    [SerializeField] Image _SkinPreview;
    [Header("纪录相关")]
    [SerializeField] Transform _RecordRoot;
    [SerializeField] Text _LocalRecordPrefix;
    [SerializeField] Text _LocalRecordText;
    [SerializeField] Text _WorldRecordPrefix;
    [SerializeField] Text _WorldRecordText;
    [Header("IAP相关")]
    [SerializeField] Transform _IapRoot;
    [SerializeField] Text _IapPrice;
    [Header("动画相关")]
    [SerializeField] GameObject _Fire;
    [SerializeField] Animator animator;
    [Header("审核相关")]
    [SerializeField] GameObject _ResotreBtn;

    [Header("设置相关")]
    [SerializeField] GameObject _SettingBlock;
    [SerializeField] GameObject _SettingToggle;
    [SerializeField] GameObject _VibrateToggle;
    [SerializeField] GameObject _FeedbackToggle;
    [SerializeField] Image _VibrateImg;
    [SerializeField] Image _SettingImg;
    [SerializeField] Image _FeedbackImg;
    [SerializeField] Color ActiveColor;
    [SerializeField] Color UnactiveColor;

    /// <summary>
    /// Seconds between random skin changes in the preview marquee.
    /// </summary>
    public float MaqueeInterval = 1.6f;
    /// <summary>
    /// Written by ShowCurrentSkin and applied to _CurrentSkin every frame in Update while it is
    /// non-null.
    /// </summary>
    private Sprite curBallSkin;

    /// <summary>
    /// Starts false, so the settings row begins folded, with the vibrate and feedback toggles
    /// hidden.
    /// </summary>
    private bool isSettingUnfolded;

    private void Start()
    {
        InitView();
        MonoSingleton<GameController>.Instance.ChangeStateToStartUp();
    }

    private void Update()
    {
        if (curBallSkin != null)
        {
            _CurrentSkin.sprite = curBallSkin;
        }
    }

    private void InitView()
    {
         // The vibrate icon colour mirrors the stored preference: ActiveColor when on,
         // UnactiveColor when off.
         _VibrateImg.color = CommonDataManager.Instance.GameVibrate ? ActiveColor : UnactiveColor;
        _SettingImg.color = !isSettingUnfolded ? ActiveColor : UnactiveColor;
        _VibrateToggle.SetActive(isSettingUnfolded);
        _FeedbackToggle.SetActive(isSettingUnfolded);

    }


 
    public void OnClickBuy(GameObject ob)
    {

        OnClickBuy();

    }


    public void OnClickBuy()
    {
    
        // Both checks guard the lookup of the first no-ads product. An empty product list throws
        // inside the try and is only logged.
        if (UserDataManager.Instance.UserConfig !=null && UserDataManager.Instance.UserConfig.mNoAdProducts !=null)
        {
            try
            {
                PlatfromHelper.Instance.PurchaseItem("noad_product", UserDataManager.Instance.UserConfig.mNoAdProducts[0].product_id, IAPResult);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.LogMessage());
            }
          
        }
    }

    private void IAPResult(PlatfromHelper.PurchaseResult result, string productId)
    {
        // Purchase callbacks for any product other than the first no-ads entry are ignored.
        if (!UserDataManager.Instance.UserConfig.mNoAdProducts[0].product_id.Equals(productId))
        {
          
            return;
        }

        bool succcess = result == PlatfromHelper.PurchaseResult.ok;
        if (succcess)
        {
            
            // Only an "ok" result records the purchase and hides the buy button. Any other result
            // leaves everything unchanged.
            UserDataManager.Instance.IAPBuyNoAds();

            // Drops the first character of the price string before parsing, so "$1.99" becomes
            // 1.99.
            double price = Convert.ToDouble(UserDataManager.Instance.UserConfig.mNoAdProducts[0].price.Substring(1));

            Singleton<EventLogger>.Instance.IAP("NoAds", price);
            Singleton<EventLogger>.Instance.LogEvent("buy_no_ads", "action", "success");

            _IapRoot.gameObject.SetActive(false);
            // This tracking event always sends 1.99 as the value, not the parsed price.
            AppsFlyerLogger.TrackingInAppEvents("buynoads", 1.99f,1);
        }
        else
        {  
          
        }
    }

    /// <summary>
    /// 显示Restore按钮
    /// </summary>
    /// <param name="show"></param>
    public void ShowRestoreBtn(bool show)
    {
        // The restore button is optional, so an unassigned reference is skipped.
        if(_ResotreBtn) _ResotreBtn.SetActive(show);
    }
    /// <summary>
    /// 显示振动按钮
    /// </summary>
    /// <param name="show"></param>
    public void ShowVibrateBtn(bool show)
    {
        // Hides or shows the whole settings block, not only the vibrate toggle.
        if (_SettingBlock) _SettingBlock.SetActive(show);
    }

    public void RefreshIAPStatus()
    {
       
        _IapRoot.gameObject.SetActive(!CommonDataManager.Instance.IsNoAdBought);
    }

    public void ShowLocalRecord(string record)
    {
        // A null or empty record hides the prefix label and clears the value text.
        if (string.IsNullOrEmpty(record))   
        {
            _LocalRecordPrefix.gameObject.SetActive(false);
            _LocalRecordText.text = string.Empty;
        }
        else
        {
            _LocalRecordPrefix.gameObject.SetActive(true);
            _LocalRecordText.text = record;
        }
    }

    public void ShowWorldRecord(string record)
    {
        // Both world-record labels are optional. If either is unassigned, the call does nothing.
        if (_WorldRecordPrefix != null && _WorldRecordText != null)
        {
            if (string.IsNullOrEmpty(record))
            {
                _WorldRecordPrefix.gameObject.SetActive(false);
                _WorldRecordText.text = string.Empty;
            }
            else
            {
                _WorldRecordPrefix.gameObject.SetActive(true);
                _WorldRecordText.text = record;
            }
        }
    }
 
    public void ShowSkinReddot(bool show)
    {
        _RedDot.SetActive(show);
    }

    public void MarqueeBallSkins(List<Sprite> sprites)
    {
        // Each call starts another endless loop. Repeated calls therefore run several marquees
        // side by side.
        StartCoroutine(MarqueeShow(sprites));
    }

    IEnumerator MarqueeShow(List<Sprite> sprites)
    {
        while (true)
        {
            // Random.Range with integers excludes the upper bound, so the index is 0 to Count-1.
            // An empty list throws here.
            Sprite sprite = sprites[UnityEngine.Random.Range(0, sprites.Count)];
            _SkinPreview.sprite = sprite;
            yield return new WaitForSeconds(MaqueeInterval);
        }
    }


    public void ShowCurrentSkin(Sprite sprite)
    {
        curBallSkin = sprite;
    }

    public void ToggleSetting()
    {
        // Flipping the flag first makes both slide animations and the icon colour follow the new
        // state.
        isSettingUnfolded = !isSettingUnfolded;
        _SettingImg.color = !isSettingUnfolded ? ActiveColor : UnactiveColor;
        // The index sets the slide time: 0.12 s for vibrate and 0.24 s for feedback, so the two
        // items arrive one after the other.
        SettingItemAnimation( _VibrateToggle.transform, _VibrateImg ,1, isSettingUnfolded);
        SettingItemAnimation(_FeedbackToggle.transform, _FeedbackImg, 2, isSettingUnfolded);

        // In debug builds the settings button also opens the AI level screen.
        if (AppConfig.Debug)
        {
            WindowUtil.ShowPopUpWindow("SettingView", -1, true);
        }
    }

    private void SettingItemAnimation(Transform transform, Image icon,int index, bool show)
    {
        // Duration grows with index, for example index 2 gives 0.24 s.
        float t = index * 0.12f;
        // A slide still running is finished first (a pending hide completes), so the rest position
        // is read, not a mid-slide one.
        DOTween.Kill(transform, true);
        Vector3 initPosition = transform.localPosition;
        if (show)
        {
            // Showing starts the item at local y 0 and slides it back up to the rest y read above.
            transform.localPosition = new Vector3(initPosition.x, 0f, initPosition.z);
            transform.gameObject.SetActive(true);
             transform.DOLocalMoveY(initPosition.y, t);
        }
        else
        {
            // Hiding slides the item to y 0, then deactivates it and restores the rest position.
            // This keeps the next show reading the right y.
            transform.DOLocalMoveY(0, t).OnComplete(() => { transform.gameObject.SetActive(false);
                transform.localPosition = initPosition;
            });
        }
    }


    public void OpenFeedback()
    {
        if (AppConfig.Debug)
        {
            WindowUtil.ShowPopUpWindow("RandomSkinUnlockDialog", -1, true);
        }
        else
        {
            PlatfromHelper.Instance.feedback();
        }
    }

    public void ToggleVibrate()
    {
        bool vibrate = CommonDataManager.Instance.GameVibrate;
        vibrate = !vibrate;
        /* 竖直跳动动画      */
        DOTween.Kill(_VibrateImg.transform, true);
        // Moves the icon 10 units down and back over two 0.15 s legs.
        _VibrateImg.transform.DOLocalMoveY(_VibrateImg.transform.localPosition.y - 10, 0.15f).SetLoops(2, LoopType.Yoyo);
        _VibrateImg.color = vibrate ? ActiveColor : UnactiveColor;
        CommonDataManager.Instance.GameVibrate = vibrate;

        if (vibrate)
        {
            // Vibrates once as feedback only when the setting is being turned on.
            Handheld.Vibrate();
        }

        if (AppConfig.Debug)
        {
            // In debug builds, also sets the AppFlyer value: "Non-organic" when vibration turns on
            // and "Organic" when it turns off.
            CommonDataManager.Instance.AppFlyer = vibrate ? "Non-organic" : "Organic";
        }
    }

    public void ShowPvpBtn()
    {
        // Unlocked PVP hides the progress text and any toast.
        _PvpIcon.color = _UnlockColor;
        _PvpUnlockProgressTxt.gameObject.SetActive(false);
        _PvpUnlockToastTxt.gameObject.SetActive(false);
        _PvpUnlockToast.gameObject.SetActive(false);
        
    }
    public void ShowLockedPvp(string lockText)
    {
        // Locked PVP greys the icon with _LockColor and shows the given progress text.
        _PvpIcon.color = _LockColor;
        _PvpUnlockProgressTxt.gameObject.SetActive(true);
        _PvpUnlockProgressTxt.text = lockText;
        _PvpUnlockToastTxt.gameObject.SetActive(false);
        _PvpUnlockToast.gameObject.SetActive(false);

    }

    public void ShowPopupUpWindow(string msg)
    {
        _PvpUnlockToastTxt.gameObject.SetActive(true);
        _PvpUnlockToast.SetActive(true);
        _PvpUnlockToastTxt.text = msg;
    }

    public void DismissPopupUpWindow()
    {
        _PvpUnlockToastTxt.gameObject.SetActive(false);
        _PvpUnlockToast.SetActive(false);
    }
    public void ShowAdventureProgress(int value,int max)
    {
        // Float math avoids integer division. Example: value 3 and max 10 give a fill of 0.3 and
        // the text "3/10".
        _AdvProgressImg.fillAmount = value * 1.0F / max;
        _AdvProgressText.text = string.Format("{0}/{1}", value,max);
    }

    public void EnterGame()
    {
        // Entering the game or the skin view cuts the fire effect to a single particle. The
        // animator state then selects the transition: 2 for game, 1 for skin, 0 for normal.
        _Fire.GetComponent<ParticleSystem>().maxParticles = 1;
        animator.SetInteger("state", 2);
    }

    public void EnterSkin()
    {
        _Fire.GetComponent<ParticleSystem>().maxParticles = 1;
        animator.SetInteger("state", 1);
    }

    public void ShowEvent(EventInfoModel eventInfo)
    {
        float h = 23;
        // A closed event leaves the banner untouched.
        if (!eventInfo.isOpen)
        {
            return;
        }
       
        _EventName.text = eventInfo.title;
        // The millisecond gap to the deadline is converted to whole seconds. A deadline 90 000 ms
        // away gives 90.
        long leftTime = (eventInfo.deadline_timestamp - TimeUtils.GetCurrentUTCMilliSeconds())/1000;
        
        _EventCountDown.lastSecond = leftTime;
        
        EventIcon.sprite = EventManager.Instance.CurrentEventIcon;

        var startPosition = _ActionRoot.transform.position;

        // Moves the action row up to local y 23 to make room for the event banner.
        _ActionRoot.transform.localPosition = new Vector3(0, h, 0);

        _EventRoot.gameObject.SetActive(true);

        // Clearing listeners first keeps repeated ShowEvent calls from stacking click handlers.
        EventEnterBtn.onClick.RemoveAllListeners();
        EventEnterBtn.onClick.AddListener(() =>
        {

            SoundController.Instance.PlayButtonPress();

            Singleton<EventLogger>.Instance.LogEvent("enter_event", "action", "startview");

            WindowUtil.ShowPopUpWindow("EventActivityView");

            RefreshSoAds();

        });

        // Both animations are optional. The event animation restarts and the tap animation pauses.
        if (eventAnimation)
        {
            eventAnimation.DORestart();
        }

        if (tapAnimation)
        {
            tapAnimation.DOPause();
        }


    }

    public void ShowEventGuideView()
    {
        _EventRoot.gameObject.SetActive(false);
        WindowUtil.ShowPopUpWindow("EventGuideView");
    }

    public void ShowNewEventDialog()
    {
        WindowUtil.ShowPopUpWindow("EventDialog");
    }

    public void OpenBuyCoins()
    {
        WindowUtil.ShowPopUpWindow("BuyCoinsView", -1, true);
    }
    

    public void EnterNormal()
    {
        animator.SetInteger("state", 0);
    }

    void RefreshSoAds()
    {
        // Looks up the NativeSoAds child by name and re-renders its ads only if the controller
        // component is present.
        NativeSoAdsController SoAds = gameObject.transform.Find("NativeSoAds").GetComponent<NativeSoAdsController>();
        if (SoAds != null)
        {
            SoAds.RenderAdsWithPlacement ();

        }
    }
}
