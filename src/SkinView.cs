/*
 * Runs the ball-skin selection page: a scrollable grid with one item per skin, each with a lock
 * mask, a selected frame and a hook mark. Awake gathers child objects by name, then Start calls
 * InitData, InitView and InitGridView in that order, because each step needs what the earlier ones
 * set up. Tapping an unlocked item moves the highlight; tapping a locked one opens an unlock
 * dialog chosen by the skin's unlock type. OK or escape writes the chosen name to BallSkinManager,
 * sends BALLSKIN_CHANGED and plays the out animation. A successful all-skins purchase or a
 * BALLSKIN_UNLOCK notification refreshes the existing grid items in place.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class SkinView : MonoBehaviour
{
    /// <summary>
    /// Name of the prefab loaded in InitView and cloned once per skin by InitGridView.
    /// </summary>
    private const string ITEM_NAME = "SkinItem";
    
    /// <summary>
    /// Every descendant keyed by name, filled in Awake; InitView reads fixed names from it, so a
    /// renamed child throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, GameObject> allObjects;
    private GameObject _GridView;
    private GameObject _SkinItem;
    private GameObject _NoAdItem;
    private ScrollRect _ScrollRect;
    /// <summary>
    /// One grid item per skin name, created once by InitGridView; UpdateGridView reuses these items
    /// rather than building new ones.
    /// </summary>
    private Dictionary<string, GameObject> skinItemDic;
    /// <summary>
    /// OnChooseBall turns off this entry and the hookImgDic entry for the old selection before
    /// turning on both for the new one.
    /// </summary>
    private Dictionary<string, GameObject> selectedImgDic;
    private Dictionary<string, GameObject> hookImgDic;// 钩子选中状态model
    private Dictionary<string, GameObject> skinMaskDic;// 遮罩字典
    [SerializeField]
    private Animator animator;

    private GameObject _IAPLabel;
    private GameObject _BtnOK;
    private Button _BtnReturn;
    private string currentSelecedSkinName;// 当前选中皮肤名称
    private List<string> unlockedSkinList;// 解锁的皮肤名列表
    private Dictionary<string, Sprite> skinDic;// 皮肤名称 ; 皮肤图片
    private ExitGame exitGame;
    private void Awake()
    {
        // Awake runs before Start, so this lookup table is ready when InitView needs it.
        allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        Singleton<EventLogger>.Instance.LogEvent("show_skins_page", "action", "show");
        // Opening the page clears the new-skin flag that SkinUnlockView sets.
        Singleton<CommonDataManager>.Instance.HasNewSkin = false;
    }

    private void Start()
    {
        // InitData creates the dictionaries InitGridItem adds to, and InitView loads the prefab
        // and grid parent that InitGridView uses, so this order is required.
        InitData();
        InitView();
        InitGridView();
    }
    private void OnEnable()
    {
        // Requires an ExitGame in the scene; its flag is set here and cleared in OnDestroy.
        exitGame = FindObjectOfType<ExitGame>();
        exitGame.skinViewEnabled = true;
        // Listeners are added on enable and removed on disable, so a hidden page ignores escape
        // and unlock notifications.
        Singleton<NotificationController>.Instance.AddNotificationListener((uint)NOTIFICATION_ENUM.ESCAPE, Escape);
        Singleton<NotificationController>.Instance.AddNotificationListener((uint)NOTIFICATION_ENUM.BALLSKIN_UNLOCK, CheckUnlockBall);
    }
    private void OnDisable()
    {
        Singleton<NotificationController>.Instance.RemoveEventListener((uint)NOTIFICATION_ENUM.ESCAPE, Escape);
        Singleton<NotificationController>.Instance.RemoveEventListener((uint)NOTIFICATION_ENUM.BALLSKIN_UNLOCK, CheckUnlockBall);
    }
    private void InitData()
    {
        unlockedSkinList = Singleton<BallSkinManager>.Instance.UnlockedSkinNameList;
        selectedImgDic = new Dictionary<string, GameObject>();
        skinMaskDic = new Dictionary<string, GameObject>();
        hookImgDic = new Dictionary<string, GameObject>();
        skinItemDic = new Dictionary<string, GameObject>();
        skinDic = Singleton<BallSkinManager>.Instance.BallSkinSpriteDic;
        // The saved skin: BallSkinManager's would be a skin tried for one round, still locked.
        currentSelecedSkinName = Singleton<CommonDataManager>.Instance.CurrentBallSkinName;

    }
    

    public void Normal()
    {        
        animator.SetBool("normal", true);
    }
    public void Enter()
    {
        animator.SetBool("normal", false);
    }
    public void Out()
    {
        Singleton<SoundController>.Instance.PlayButtonPress();        
        animator.SetTrigger("out");
        // Close is called by name 0.1 seconds after the out trigger, so renaming Close would stop
        // the window from closing here.
        Invoke("Close",0.1f);
    }
    public void Close()
    {
        WindowUtil.CloseWindow(gameObject);
    }
    private void InitView()
    {
        _BtnOK = allObjects["BtnOK"].gameObject;
        UIEventListener.Get(_BtnOK).onClick = OnClickOK;
        GameObject _BtnBuy = allObjects["BtnBuy"].gameObject;
        UIEventListener.Get(_BtnBuy).onClick = OnClickBuy;
        _NoAdItem = allObjects["NoAdBlock"];
        _BtnReturn = allObjects["ButtonReturn"].GetComponent<Button>();
        _BtnReturn.onClick.RemoveAllListeners();
        _BtnReturn.onClick.AddListener(Out);
        _ScrollRect = allObjects["SkinScrollRect"].GetComponent<ScrollRect>();
        _IAPLabel = allObjects["IAPLabel"];

        // Either all skins bought or all unlocked plays the Bought animation state and hides the
        // purchase label.
        if (Singleton<CommonDataManager>.Instance.IsAllSkinBought || Singleton<BallSkinManager>.Instance.IsAllSkinUnlock())
        {
            GetComponent<Animator>().SetTrigger("Bought");
            _IAPLabel.SetActive(false);
        }
        if (Singleton<CommonDataManager>.Instance.IsNoAdBought == true) {
            _NoAdItem.SetActive(false);            
        }
        _GridView = allObjects["Grid"].gameObject;
        _SkinItem = ResourceUtils.GetPrefabView(ITEM_NAME);
    }
    public void NormalPos() {
        _ScrollRect.verticalNormalizedPosition = 1f;
    }
    private void OnClickBuy(GameObject go)
    {
        Singleton<SoundController>.Instance.PlayButtonPress();
        // Buys only when config and product list exist, always using the first product; any
        // exception is logged and swallowed.
        if (UserDataManager.Instance.UserConfig != null && UserDataManager.Instance.UserConfig.mProducts != null) {
            try {
                PlatfromHelper.Instance.PurchaseItem("limited_product", UserDataManager.Instance.UserConfig.mProducts[0].product_id, IAPResult);
            } catch (System.Exception e) {
                Debug.LogError(CustomExtension.LogMessage(e));
            }
        }
    }
    private void IAPResult(PlatfromHelper.PurchaseResult result, string productId)
    {
        // Results for any other product ID are ignored, so only the first configured product's
        // purchase is handled here.
        if (!UserDataManager.Instance.UserConfig.mProducts[0].product_id.Equals(productId)) {
            return;
        }
        if(result == PlatfromHelper.PurchaseResult.ok)
        {
            UserDataManager.Instance.IAPBuyAllSkin(); 
            _IAPLabel.SetActive(false);
            UpdateGridView();
            // Drops the price string's first character before parsing, e.g. "$4.99" becomes 4.99.
            double valueFloat = System.Convert.ToDouble(UserDataManager.Instance.UserConfig.mProducts[0].price.Substring(1));
            // When IsLadyUser is true, the IAP event and RELOAD_DATA notification are skipped; the
            // other success steps still run.
            if (UserDataManager.Instance.UserConfig == null || !UserDataManager.Instance.UserConfig.IsLadyUser) {
                Singleton<EventLogger>.Instance.IAP("AllSkin", valueFloat);
                Singleton<NotificationController>.Instance.SendNotification((uint)NOTIFICATION_ENUM.RELOAD_DATA);
            }
            Singleton<EventLogger>.Instance.LogEvent("buy_all_skins", "action", "success");
            GetComponent<Animator>().SetTrigger("Bought");
            _ScrollRect.verticalNormalizedPosition = 1f;
            AppsFlyerLogger.TrackingInAppEvents("buyallskin", 4.99f, 1);
        }
    }
    
    private void InitGridView()
    {
        // Skin names come from SkinNameDic by position 0 to skinDic.Count − 1, and each name must
        // also be a key in skinDic, which InitGridItem reads.
        for (int i = 0; i < skinDic.Count; i++)
        {
            string _itemName = Singleton<BallSkinManager>.Instance.SkinNameDic[i];
            GameObject _CurrentItem = GameUIUtils.AddViewByPrefab(_SkinItem, _GridView);
            // The object name is the key OnChooseBall uses to find this item's mask and
            // highlights.
            _CurrentItem.name = _itemName;
            _CurrentItem = InitGridItem(_CurrentItem, _itemName,false);
            // A repeated skin name would throw here, since Dictionary.Add rejects duplicate keys.
            skinItemDic.Add(_itemName, _CurrentItem);
        }
        _ScrollRect.verticalNormalizedPosition = 1f;
    }
    private void UpdateGridView()
    {
        // Walks the same positions as InitGridView and reapplies each existing item with isUpdate
        // true, so nothing is added to the dictionaries.
        for(int i =0; i< skinItemDic.Count; i++)
        {
            string _itemName = Singleton<BallSkinManager>.Instance.SkinNameDic[i];
            InitGridItem(skinItemDic[_itemName], _itemName,true);
        }
    }

    /// <summary>
    /// Sets the skin sprite, rewires the button, hides the mask when the skin is unlocked and shows
    /// the frame and hook for the current selection.
    /// </summary>
    private GameObject InitGridItem(GameObject _CurrentItem, string skinName, bool isUpdate)
    {
        Dictionary<string, GameObject> childAllObjects = GameUIUtils.CollectAllGameObjects(_CurrentItem);
        var imgSkin = childAllObjects["ImgSkin"].GetComponent<Image>();
        imgSkin.sprite = skinDic[skinName];

        var btn = childAllObjects["Button"].GetComponent<Button>();
        // Clearing first keeps one handler per button even after UpdateGridView reruns this.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            OnChooseBall(_CurrentItem);
        });

        GameObject SkinMask = childAllObjects["SkinMask"];
        if (unlockedSkinList.Contains(skinName))
        {
            SkinMask.SetActive(false);
        }
        GameObject SelectedImg = childAllObjects["SelectedImg"];
        GameObject HookImg = childAllObjects["ImgHook"];

        if (skinName.Equals(currentSelecedSkinName))
        {
            SelectedImg.SetActive(true);
            HookImg.SetActive(true);
        }
        // Registered only on the first build; a second Add with the same name would throw.
        if (!isUpdate)
        {
            skinMaskDic.Add(skinName, SkinMask);
            selectedImgDic.Add(skinName, SelectedImg);
            hookImgDic.Add(skinName, HookImg);
        }

        return _CurrentItem;
    }


    private void OnClickOK(GameObject obj)
    {
        Singleton<SoundController>.Instance.PlayButtonPress();
        Singleton<BallSkinManager>.Instance.CurrentBallSkinName = currentSelecedSkinName;
        Singleton<NotificationController>.Instance.SendNotification((uint)NOTIFICATION_ENUM.BALLSKIN_CHANGED);
        Out();
    }
    private void Escape(Notification notific)
    {
        // Acts only when the last child of the sender's transform has this view's name; e.g.
        // sender children [Main, SkinView] with this view named SkinView is handled, while a
        // sender with no children is ignored.
        if (notific.sender.gameObject.transform.childCount >= 1 &&
            notific.sender.gameObject.transform.GetChild(notific.sender.gameObject.transform.childCount - 1).name
            == gameObject.name)
        {
            Singleton<BallSkinManager>.Instance.CurrentBallSkinName = currentSelecedSkinName;
            Singleton<NotificationController>.Instance.SendNotification((uint)NOTIFICATION_ENUM.BALLSKIN_CHANGED);
            Out();
        }
    }
    private void CheckUnlockBall(Notification notific) {
        UpdateGridView();
    }

    private void OnChooseBall(GameObject go)
    {
        // An active mask means locked; activeInHierarchy is also false when the item or any
        // ancestor is inactive.
        GameObject _skinMask = skinMaskDic[go.name];
        if(!_skinMask.activeInHierarchy)
        {
            // With no current selection there is no old highlight to clear.
            if (!string.IsNullOrEmpty(currentSelecedSkinName))
            {
                selectedImgDic[currentSelecedSkinName].SetActive(false);
                hookImgDic[currentSelecedSkinName].SetActive(false);
            }
            selectedImgDic[go.name].SetActive(true);
            hookImgDic[go.name].SetActive(true);
            currentSelecedSkinName = go.name;
        }
        else
        {
            // Stores the tried skin in BallSkinManager for the dialog opened below: CoinUnlockType
            // -1 or 0 opens SkinDialog, 1 opens SkinCoinUnlockDialog, and any other value opens
            // nothing.
            Singleton<BallSkinManager>.Instance.UpdateTriedBallModel(go.name);
            BallSkinModel triedBallSkinModel = Singleton<BallSkinManager>.Instance.CurrentTriedBallModel;
            if (triedBallSkinModel.CoinUnlockType == -1 || triedBallSkinModel.CoinUnlockType == 0)
            {
                Logger.I("打开unlock窗口 成就解锁 type: "+ triedBallSkinModel.CoinUnlockType, "Logger");
                WindowUtil.ShowPopUpWindow("SkinDialog", -1);
            }
            else if (triedBallSkinModel.CoinUnlockType == 1)
            {
                Logger.I("打开unlock窗口 金币解锁 type: " + triedBallSkinModel.CoinUnlockType, "Logger");
                WindowUtil.ShowPopUpWindow("SkinCoinUnlockDialog", -1);
            }
        }
    }
    private void OnDestroy() {
        // Clears the ExitGame flag that OnEnable set.
        exitGame.skinViewEnabled = false;
    }
}
