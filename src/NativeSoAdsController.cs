using SSNativeAdsManagerNameSpace;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Native ad slot of the home screen (placement "so_home"): shows the preloaded ad's title and
/// icon, or hides the slot when no ad is preloaded.
/// </summary>
public class NativeSoAdsController : MonoBehaviour
{
    private const string PLACEMENT_KEY = "so_home";

    public GameObject content;
    public Text titleLab;
    public Image iconImg;

    public void RenderAdsWithPlacement()
    {
        SSReformedNativeAd nativeAd = MonoSingleton<SSNativeAdsManager>.Instance.FetchPreloadAdAtPlacement(PLACEMENT_KEY);
        if (content != null)
        {
            content.SetActive(nativeAd != null);
        }
        if (nativeAd == null)
        {
            return;
        }
        if (titleLab != null)
        {
            titleLab.text = nativeAd.title;
        }
        if (iconImg != null)
        {
            iconImg.sprite = nativeAd.iconImage;
        }
        MonoSingleton<SSNativeAdsManager>.Instance.RegisterNativeAd(nativeAd, gameObject, gameObject.GetComponentsInChildren<Button>());
    }
}
