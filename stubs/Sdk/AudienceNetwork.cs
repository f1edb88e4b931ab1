// Stand-in for the Facebook Audience Network Unity SDK: a native ad and the AdChoices badge that shows it.
using UnityEngine;

namespace AudienceNetwork
{
    public class NativeAd
    {
        public NativeAd(string placementId)
        {
        }
    }

    public class AdChoices : MonoBehaviour
    {
        public void SetNativeAd(NativeAd nativeAd)
        {
        }
    }
}
