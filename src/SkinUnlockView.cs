/*
 * Shows one newly unlocked ball skin's sprite and description, and either equips it on confirm or
 * simply closes. Show stores the model and the notify flag; OnClickConfirm and OnDestroy read them
 * later. Show sets CommonDataManager.HasNewSkin to true and confirm sets it back to false.
 * Whenever the view is destroyed with a model set, the skin is added to BallSkinManager's unlocked
 * names, whether or not the player confirmed.
 */
using BSKCore;
using RenveVel;
using UnityEngine;
using UnityEngine.UI;

public class SkinUnlockView : BaseDialog
{
    [SerializeField]
    private GameObject _ContentView;
    [SerializeField]
    private Image skinImage; //解锁的皮肤精灵  
    [SerializeField]
    private Text descText;
    
    /// <summary>
    /// Set only by Show when given a non-null model; while it is null, confirm skips equipping and
    /// OnDestroy skips registering an unlock.
    /// </summary>
    private BallSkinModel BallSkinModel;
    /// <summary>
    /// When false, both the skin-changed and skin-unlocked notifications are skipped, but the equip
    /// and the unlock still happen.
    /// </summary>
    private bool needNotify;
    
    public void Show(BallSkinModel ballSkinModel, bool needNotify = true)
    {
        this.needNotify = needNotify;
        if (ballSkinModel != null)
        {
            BallSkinModel = ballSkinModel;
            skinImage.sprite = ballSkinModel.BallSprite;
            descText.text = ballSkinModel.Description;
            // Content starts at zero scale; the view's open animation grows it back.
            _ContentView.transform.localScale = Vector3.zero;
            Singleton<CommonDataManager>.Instance.HasNewSkin = true;
            gameObject.SetActive(true);
        }
        else {
            // A null model never activates the view; it closes straight away.
            CloseDialog();
        }
    }

    protected override void OnClickConfirm()
    {
        if (BallSkinModel != null) {
            base.OnClickConfirm();
            Singleton<BallSkinManager>.Instance.CurrentBallSkinName = BallSkinModel.Name;
            if (needNotify) {
                Singleton<NotificationController>.Instance.SendNotification((uint)NOTIFICATION_ENUM.BALLSKIN_CHANGED);
            }
        }
        Singleton<CommonDataManager>.Instance.HasNewSkin = false;
        CloseDialog();
    }

    protected override void OnDestroy()
    {
        // Registering the unlock here rather than in OnClickConfirm ties it to the view's
        // destruction, so closing by any path still unlocks the skin that was shown.
        NextUnlockSkin();
        base.OnDestroy();
    }
    
    private void NextUnlockSkin()
    {
        if (BallSkinModel != null) {
            Singleton<BallSkinManager>.Instance.AddUnlockedSkinName(BallSkinModel.Name);
            if (needNotify) {
                Singleton<NotificationController>.Instance.SendNotification((uint)NOTIFICATION_ENUM.BALLSKIN_UNLOCKED);
            }
        }
    }
}
