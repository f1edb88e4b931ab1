/*
 * Fills a native ad card with the ad's icon, title and cover image, and attaches the ad to the
 * AdChoices element. showAd toggles the card's animator, and closeAd destroys the card.
 */
using AudienceNetwork;
using SSNativeAdsManagerNameSpace;
using UnityEngine;
using UnityEngine.UI;

public class BigwinAdComponent : MonoBehaviour {
    public GameObject titleBg;
    public Image titleImg;
    public Text titleLab;
    public Image contentImage;
    public Animator animator;
    public AdChoices adChoices;

    public void loadNativeAd(SSReformedNativeAd nativeAd) {
        titleImg.sprite = nativeAd.iconImage;
        titleLab.text = nativeAd.title;
        contentImage.sprite = nativeAd.coverImage;
        
        adChoices.SetNativeAd(nativeAd.fbNativeAd);
    }

    public void showAd(bool animation) {
        animator.enabled = animation;
    }

    public void hideAd(bool animation) {
        
    }

    public void closeAd() {
        Destroy(this.gameObject);
    }
}
