// Stand-in for the SSNativeAdsManager native-ads plugin: a pool of blank native ads per placement, filled after a delay.
using System.Collections.Generic;
using AudienceNetwork;
using SdkStandIns;
using UnityEngine;
using UnityEngine.UI;

namespace SSNativeAdsManagerNameSpace
{
    public enum SSNativeAdsPlatform
    {
        Facebook = 0
    }

    public enum SSNativeAdsLoadImageOption
    {
        All = 3
    }

    public delegate void NativeAdDidClick(string placementId, SSNativeAdsPlatform platform);

    public class SSPlacementModel
    {
        public SSPlacementModel(string placementKey, List<string> placementIds, SSNativeAdsLoadImageOption loadImageOption,
            SSNativeAdsPlatform platform)
        {
            this.placementKey = placementKey;
            this.placementIds = placementIds;
            this.platform = platform;
        }

        public string placementKey { get; }

        public List<string> placementIds { get; }

        public SSNativeAdsPlatform platform { get; }
    }

    public class SSReformedNativeAd
    {
        public Sprite iconImage { get; set; }

        public Sprite coverImage { get; set; }

        public string title { get; set; }

        public NativeAd fbNativeAd { get; set; }

        public SSNativeAdsPlatform platform { get; set; }

        public string placementId { get; set; }

        public string placementKey { get; set; }
    }

    /// <summary>
    /// PreloadNativeAds(key, count) fills the key's pool up to count, each ad arriving 0.5 s after the request;
    /// a fetch takes one ad from the pool (or null) and refills it the same way. Only placements configured with
    /// ids on a platform in the priority list (when one is set) load. No ad is ever clicked.
    /// </summary>
    public class SSNativeAdsManager : MonoBehaviour
    {
        private const float LoadDelay = 0.5f;

        private readonly Dictionary<string, SSPlacementModel> models = new Dictionary<string, SSPlacementModel>();
        private readonly Dictionary<string, List<SSReformedNativeAd>> pools = new Dictionary<string, List<SSReformedNativeAd>>();
        private readonly Dictionary<string, int> wanted = new Dictionary<string, int>();
        private readonly Dictionary<string, int> pending = new Dictionary<string, int>();
        private List<SSNativeAdsPlatform> priority = new List<SSNativeAdsPlatform>();
        private int served;

        public NativeAdDidClick NativeAdDidClickCallBack { get; set; }

        public void ConfigurePlacementModels(List<SSPlacementModel> placementModels)
        {
            foreach (SSPlacementModel model in placementModels)
            {
                models[model.placementKey] = model;
            }
        }

        public void SetPriority(List<SSNativeAdsPlatform> priority)
        {
            this.priority = new List<SSNativeAdsPlatform>(priority);
        }

        public void PreloadNativeAds(string placementKey, int count)
        {
            wanted[placementKey] = count;
            Fill(placementKey);
        }

        public SSReformedNativeAd FetchPreloadAdAtPlacement(string placementKey)
        {
            List<SSReformedNativeAd> pool;
            if (!pools.TryGetValue(placementKey, out pool) || pool.Count == 0)
            {
                return null;
            }

            SSReformedNativeAd ad = pool[0];
            pool.RemoveAt(0);
            Fill(placementKey);
            return ad;
        }

        public void RegisterNativeAd(SSReformedNativeAd nativeAd, GameObject view, Button[] clickableButtons)
        {
        }

        private void Fill(string placementKey)
        {
            SSPlacementModel model;
            int count;
            if (!models.TryGetValue(placementKey, out model) || !wanted.TryGetValue(placementKey, out count)
                || model.placementIds == null || model.placementIds.Count == 0
                || (priority.Count > 0 && !priority.Contains(model.platform)))
            {
                return;
            }

            List<SSReformedNativeAd> pool;
            if (!pools.TryGetValue(placementKey, out pool))
            {
                pool = new List<SSReformedNativeAd>();
                pools[placementKey] = pool;
            }

            int loading;
            pending.TryGetValue(placementKey, out loading);
            for (int i = pool.Count + loading; i < count; i++)
            {
                pending[placementKey] = ++loading;
                SdkClock.After(LoadDelay, () =>
                {
                    pending[placementKey]--;
                    pool.Add(NewAd(model));
                });
            }
        }

        private SSReformedNativeAd NewAd(SSPlacementModel model)
        {
            string placementId = model.placementIds[served % model.placementIds.Count];
            served++;
            return new SSReformedNativeAd
            {
                iconImage = BlankSprite("native_ad_icon"),
                coverImage = BlankSprite("native_ad_cover"),
                title = "Sponsored " + placementId,
                fbNativeAd = model.platform == SSNativeAdsPlatform.Facebook ? new NativeAd(placementId) : null,
                platform = model.platform,
                placementId = placementId,
                placementKey = model.placementKey
            };
        }

        private static Sprite BlankSprite(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }
    }
}
