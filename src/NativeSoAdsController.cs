using SSNativeAdsManagerNameSpace;
using UnityEngine;

/// <summary>
/// Native ad slot of the home screen (placement "so_home"): shows the preloaded ad, or hides the
/// slot when no ad is preloaded.
/// </summary>
public class NativeSoAdsController : NativeAdView
{
    private const string PLACEMENT_KEY = "so_home";

    public GameObject content;

    public void RenderAdsWithPlacement()
    {
        SSReformedNativeAd nativeAd = MonoSingleton<SSNativeAdsManager>.Instance.FetchPreloadAdAtPlacement(PLACEMENT_KEY);
        content.SetActive(nativeAd != null);
        LoadAd(nativeAd);
    }
}
