/*
 * Offers a set of random locked skins from FreeBallManager, unlocked together by watching an ad.
 * Start fills the image slots and the name list; confirm shows a rewarded ad, or an interstitial
 * if the rewarded one can't show. The ad callback unlocks every listed skin only on a video or
 * interstitial success, and closes the dialog in every case. Exit records the refusal in
 * CommonDataManager.
 */
using BSKCore;
using RenveVel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SpecialSkinUnlockDialog : BaseDialog {

    [Header("SpecialSkinDialog")]
    [SerializeField]
    private List<Image> BallSkins;

    /// <summary>
    /// Names whose sprites were found in InitData; the ad callback unlocks exactly these.
    /// </summary>
    private List<string> unlockSkinList;

    protected override void Start() {
        base.Start();
        InitData();
        VideoAdReportHelper.ReportVideoImpresstionChance(VideoAdConst.Impresstion_FreeBall);
        Singleton<EventLogger>.Instance.LogEvent("unlock_skin_special", "action", "show");
    }

    private void InitData() {
        List<BallSkinModel> randomList = Singleton<FreeBallManager>.Instance.SpecialRandomLockedSkin;
        int i = 0;
        Dictionary<string, Sprite> ballSkinSpriteDic = Singleton<BallSkinManager>.Instance.BallSkinSpriteDic;
        unlockSkinList = new List<string>();
        foreach (BallSkinModel _ballSkinModel in randomList) {
            string _ballSkinModelName = _ballSkinModel.Name;
            // TryGetValue leaves sprite null for a missing name, and that null is still written to
            // the current slot.
            bool exist = ballSkinSpriteDic.TryGetValue(_ballSkinModelName, out Sprite sprite);
            BallSkins[i].sprite = sprite;
            if (exist) {
                unlockSkinList.Add(_ballSkinModelName);
                // The slot index moves only on a found sprite, so a missing skin's null slot is
                // overwritten by the next found one; e.g. A found, B missing, C found gives slot 0
                // = A, slot 1 = C.
                i++;
            }
        }
    }
    protected override void OnClickConfirm()
    {
        base.OnClickConfirm();
        Singleton<EventLogger>.Instance.LogEvent("unlock_skin_special", "action", "click");
        // If neither ad can show, the dialog stays open and nothing is unlocked.
        if (Singleton<RewardAdsManager>.Instance.IsCanShow())
        {
			Singleton<RewardAdsManager>.Instance.ShowAd("unlockskin", AdResultCallBack);
        }
        else if (Singleton<InterstitialAdsManager>.Instance.IsCanShow())
        {
			Singleton<InterstitialAdsManager>.Instance.ShowAd("unlockskin", AdResultCallBack);
        }
    }

    protected override void OnClickExit() {
        VideoAdReportHelper.ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Cancel);
        // Exit marks the player as having refused this free-skin offer.
        Singleton<CommonDataManager>.Instance.MoneyUserFreeBallRefuse = true;
        base.OnClickExit();
    }

    private void AdResultCallBack(AdResult adResult, string name)
    {
        if (adResult == AdResult.AD_VIDEO_SUCCESS|| adResult== AdResult.AD_Interstitial_SUCCESS)
        {
            Singleton<CommonDataManager>.Instance.MoneyUserFreeBallConfirm = true;
            if(unlockSkinList != null) {
                foreach (string skinName in unlockSkinList)
                {
                    Singleton<BallSkinManager>.Instance.AddUnlockedSkinName(skinName, true);
                }
            }
            Singleton<EventLogger>.Instance.LogEvent("unlock_skin_special", "action", "unlock");
        }
        CloseDialog();
    }
}
