/*
 * Shows how to unlock the ball skin currently being tried, and lets the player buy it with coins
 * or watch an ad to use it. After the base start, the model is read from BallSkinManager.
 * Depending on its coin unlock type, the dialog fills in achievement progress, the coin price, or
 * both. Confirming spends the coins, records the skin as unlocked and sends two notifications.
 * Trying shows a rewarded video, or an interstitial when no video can show, and the callback then
 * loads the main scene in classic mode. Closing plays a disappear animation and closes the window
 * 0.3 seconds later.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinDialog : BaseDialog {
    private Dictionary<string, GameObject> allObjects;
    private Text _DescriptionTxt;
    private Text _UnlockProgressTxt;
    private Slider _UnlockProgress;       // bar
    private Image _UnlockBallImg;
    private BallSkinModel ballSkinModel;
    private GameObject _ContentView;


    void Start () {
        base.Start();

        // InitData must run before InitView, because InitView reads ballSkinModel throughout.
        InitData();
        InitView();
    }

	private void OnEnable () {
		// Escape handles SKIN_DIALOG_SHOW and closes this dialog only when it matches the sender's
		// last child.
		NotificationController.Instance.AddNotificationListener (NotificationName.SKIN_DIALOG_SHOW, Escape);
	}

	private void OnDisable() {
		NotificationController.Instance.RemoveEventListener (NotificationName.SKIN_DIALOG_SHOW, Escape);
	}

    /// <summary>
    ///初始化数据
    /// </summary>
    private void InitData()
    {
        ballSkinModel = BallSkinManager.Instance.CurrentTriedBallModel;
    }

    /// <summary>
    /// 初始化UI
    /// </summary>
    private void InitView()
    {
        allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        _UnlockBallImg = allObjects["BallImage"].GetComponent<Image>();
        _UnlockBallImg.sprite = ballSkinModel.BallSprite;

        _ContentView = allObjects["ContentView"];

        // Types -1 and 0 load the achievement view, and types 1 and 0 load the coin view. Type 0
        // shows both.
        bool hasAchievementUnlockCondition = ballSkinModel.CoinUnlockType == -1 || ballSkinModel.CoinUnlockType == 0;
        if (hasAchievementUnlockCondition)
        {
            LoadAchievementUnlockView();
        }

        bool hasCoinUnlockCondition = ballSkinModel.CoinUnlockType == 1 || ballSkinModel.CoinUnlockType == 0;
        if (hasCoinUnlockCondition)
        {
            LoadCoinUnlcokView();
        }

        GameObject button = allObjects["TryButton"];
        Button _TryBtn = button.GetComponent<Button>();
        // Example: with a 500-coin price and 300 coins held, the try button is disabled.
        bool hasEnoughCoin = CoinManager.Instance.HasEnoughCoin(ballSkinModel.CoinUnlockNum);
        _TryBtn.interactable = hasEnoughCoin;
    }

    private void LoadAchievementUnlockView()
    {
        // Any exception while finding the progress widgets or computing progress is caught and
        // ignored. The achievement view is then left as far as it got.
        try
        {
            _DescriptionTxt = allObjects["UnlockConditionText"].GetComponent<Text>();
            _DescriptionTxt.text = ballSkinModel.Description;
            _UnlockProgressTxt = allObjects["UnlockProgressText"].GetComponent<Text>();
            _UnlockProgress = allObjects["UnlockProgress"].GetComponent<Slider>();

            InitSliderState();
        }
        catch (Exception){}
    }

    private void LoadCoinUnlcokView()
    {
        allObjects["CoinCount"].GetComponent<Text>().text = ballSkinModel.CoinUnlockNum.ToString();
        allObjects["CoinIcon"].SetActive(true);
    }

    private void InitSliderState()
    {
        int currentProgress = 0;
        // UnlockType is cast to SkinUnlockType. A value that matches no case leaves progress at 0.
        switch ((SkinUnlockType)ballSkinModel.UnlockType)
        {
            case SkinUnlockType.ContinuousDays:
                string continuousGameDays = CommonDataManager.Instance.ContinuousGameDays;
                // Counters saved as JSON strings are parsed with LitJson. An empty or null string
                // leaves progress at 0.
                if (!string.IsNullOrEmpty(continuousGameDays))
                {
                    LoginTimeModel loginTimeModel = JsonMapper.ToObject<LoginTimeModel>(continuousGameDays);
                    currentProgress = loginTimeModel.ContinuousDay;
                }
                break;
            case SkinUnlockType.BestScore:
                currentProgress = CommonDataManager.Instance.BestScore;
                break;
            case SkinUnlockType.PlaySessions:
                currentProgress = CommonDataManager.Instance.PlaySessions;
                break;
            case SkinUnlockType.MaxCombo:
                currentProgress = CommonDataManager.Instance.MaxCombo;
                break;
            case SkinUnlockType.Goals:
                currentProgress = CommonDataManager.Instance.GoalsNum;
                break;
            case SkinUnlockType.DifferentSkinsUsed:
                string useDifferentSkinNames = CommonDataManager.Instance.UseDifferentSkinNames;
                if (!string.IsNullOrEmpty(useDifferentSkinNames))
                {
                    // Progress is the number of names in the stored JSON list, so ["a","b"] counts
                    // as 2.
                    currentProgress = JsonMapper.ToObject<List<string>>(useDifferentSkinNames).Count;
                }               
                break;
            case SkinUnlockType.DifferentSkinsTried:
                string tryDifferentSkinNames = CommonDataManager.Instance.TryDifferentSkinNames;
                if (!string.IsNullOrEmpty(tryDifferentSkinNames))
                {
                    currentProgress = JsonMapper.ToObject<List<string>>(tryDifferentSkinNames).Count;
                }                
                break;
            case SkinUnlockType.TrySkinTimes:
                currentProgress = CommonDataManager.Instance.TrySkinTimes;
                break;
        }

        // The float cast avoids integer division, so 3 of 10 gives 0.3. The text always shows the
        // raw count, such as 12/10.
        _UnlockProgress.value = (float)currentProgress / ballSkinModel.UnlockNum;
        _UnlockProgressTxt.text = string.Format("<color=#00C1EAFF>{0}</color>/{1}", currentProgress, ballSkinModel.UnlockNum);
    }

    /// <summary>
    /// UI的点击事件
    /// </summary>
    public void OnClickClose()
    {
        SoundController.Instance.PlayButtonPress();
        Animator anim = _ContentView.GetComponent<Animator>();
        anim.SetBool("Disappear", true);
        // The 0.3-second delay gives the Disappear animation time to play. Invoke finds
        // CloseUnlockView by its name string.
        Invoke("CloseUnlockView", 0.3f);
    }

    private void CloseUnlockView() 
    {
        WindowUtil.CloseWindow(gameObject);
    }

	private void Escape (Notification notific) {
        // The dialog closes only when the sender's last child has this object's name, so a
        // notification for another topmost window leaves it open. A sender with no children is
        // ignored.
        if (notific.sender.gameObject.transform.childCount >= 1 && Equals(notific.sender.gameObject.transform.GetChild(notific.sender.gameObject.transform.childCount - 1).name, gameObject.name))
        {
            WindowUtil.CloseWindow(gameObject);
        }
    }

    protected override void OnClickConfirm()
    {
        // The base confirm runs whatever the balance. The purchase and the close happen only when
        // the coins are enough; otherwise the dialog stays open.
        base.OnClickConfirm();
        if (CoinManager.Instance.HasEnoughCoin(ballSkinModel.CoinUnlockNum))
        {
            // Coins are deducted before the skin is recorded as unlocked, and only then are the
            // two notifications sent.
            CoinManager.Instance.CoinCount -= ballSkinModel.CoinUnlockNum;
            BallSkinManager.Instance.AddUnlockedSkinName(ballSkinModel.Name, false);
            NotificationController.Instance.SendNotification(NotificationName.BALL_SKIN_HAS_CHANGED);
            NotificationController.Instance.SendNotification(NotificationName.SELECTED_BALL_SKIN);
            OnClickClose();
        }
    }


    private void OnClickNull(GameObject obj)
    {

    }

    public void OnClickTry()
    {
        // If neither kind of ad can show, nothing happens and the dialog stays open.
        if (RewardAdsManager.Instance.IsCanShow())
        {
            RewardAdsManager.Instance.ShowAd("tryskin", AdCallBack);
        }
        else if (InterstitialAdsManager.Instance.IsCanShow())
        {
            InterstitialAdsManager.Instance.ShowAd("tryskin", AdCallBack);
        }
    }

    private void AdCallBack(AdResult adResult, string name)
    {
        // Video and interstitial success differ only in the logged event. In both, the tried skin
        // becomes OnceSkinName.
        if (adResult == AdResult.AD_VIDEO_SUCCESS)
        {
            EventLogger.Instance.LogEvent("watch_video", "action", "try_skin-" + name);
            BallSkinManager.Instance.OnceSkinName = ballSkinModel.Name;

        }
        else if(adResult == AdResult.AD_Interstitial_SUCCESS)
        {
            EventLogger.Instance.LogEvent("interstitial_ad_show", "action", "try_skin-" + name);
            BallSkinManager.Instance.OnceSkinName = ballSkinModel.Name;
        }
        // These lines run for every result, failed or cancelled ads included, so the main scene
        // loads in classic mode either way. Only the skin assignment depends on success.
        UserDataManager.Instance.CurrentPattern = BSKGameModel.Classic;
        BSKSceneManager.LoadMainScene();
    }

}
