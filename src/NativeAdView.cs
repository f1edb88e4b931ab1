using BSKUtil;
using SSNativeAdsManagerNameSpace;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full pop-up for a native ad: shows its title, icon and cover (where the view has one) and
/// registers the view's buttons as the ad's clickable area.
/// </summary>
public class NativeAdView : MonoBehaviour
{
    public Text titleLab;
    public Image iconImg;
    public Image coverImg;

    public void LoadAd(SSReformedNativeAd nativeAd)
    {
        if (nativeAd == null)
        {
            return;
        }
        titleLab.text = nativeAd.title;
        iconImg.sprite = nativeAd.iconImage;
        if (coverImg != null)
        {
            coverImg.sprite = nativeAd.coverImage;
        }
        MonoSingleton<SSNativeAdsManager>.Instance.RegisterNativeAd(nativeAd, gameObject, gameObject.GetComponentsInChildren<Button>());
    }

    /// <summary>
    /// Close button: this view stands in for the chest (BigwinComponent), so its close hands on
    /// as the chest's does.
    /// </summary>
    public void OnClickClose()
    {
        Singleton<BSKCore.NotificationController>.Instance.SendNotification(40u);
        WindowUtil.CloseWindow(gameObject);
    }
}
