// Stand-in for the Facebook Audience Network Unity SDK: a native ad record and the AdChoices badge that shows it.
using UnityEngine;

namespace AudienceNetwork
{
    public class NativeAd
    {
        public NativeAd(string placementId)
        {
            PlacementId = placementId;
        }

        public string PlacementId { get; }
    }

    public class AdChoices : MonoBehaviour
    {
        public NativeAd nativeAd { get; private set; }

        public void SetNativeAd(NativeAd nativeAd)
        {
            this.nativeAd = nativeAd;
        }
    }
}
