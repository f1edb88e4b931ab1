/*
 * Reads the remote native ad config and, if its Facebook section is enabled, builds one placement
 * model for each known placement name it lists. It then configures the native ads manager and
 * preloads one ad for each of the four placement names. Nothing is configured or preloaded when
 * the config is empty, has no "fb" section, disables it or lists none of the placements.
 */
using System.Collections.Generic;
using UnityEngine;
using SSNativeAdsManagerNameSpace;
using LitJson;
using RenveVel;

public class SSNativeAdsInitializer {
    public SSNativeAdsInitializer()
    {
        string nativeAdConfigJson = CommonDataManager.Instance.NativeAdConfig;
        Log("Native ad remote config: " + nativeAdConfigJson);

        List<SSPlacementModel> placementModels = new List<SSPlacementModel>();
        List<string> placementList = new List<string> { "big_win", "so_game_result", "so_in_game", "so_home" };
        if (!string.IsNullOrEmpty(nativeAdConfigJson))
        {
            JsonData config = JsonMapper.ToObject(nativeAdConfigJson);
            if (config.Keys.Contains("fb"))
            {
                JsonData fbConfig = config["fb"];
                // The enable value is cast to bool, so it must be a JSON boolean.
                if ((bool)fbConfig["enable"])
                {
                    SSNativeAdsPlatform platform = SSNativeAdsPlatform.Facebook;
                    JsonData placements = fbConfig["placement"];

                    foreach (string placement in placementList) // For each placement type, find its configuration
                    {
                        if (placements.ContainsKey(placement))
                        {
                            string placementsString = placements[placement].ToString();
                            // Each placement value is a comma-separated id list; "a,b" gives two
                            // ids for that placement.
                            List<string> placementIds = new List<string>(placementsString.Split(','));
                            SSPlacementModel placementModel = new SSPlacementModel(placement,
                                placementIds,
                                SSNativeAdsLoadImageOption.All,
                                platform);
                            placementModels.Add(placementModel);
                        }
                    }
                }
            }
        }
        
        if (placementModels.Count > 0)
        {
            MonoSingleton<SSNativeAdsManager>.Instance.ConfigurePlacementModels(placementModels);
            // Facebook is the only platform in the priority list.
            MonoSingleton<SSNativeAdsManager>.Instance.SetPriority(new List<SSNativeAdsPlatform> { SSNativeAdsPlatform.Facebook });
            // All four names are preloaded, including any with no configured ids.
            foreach (string placement in placementList)
            {
                MonoSingleton<SSNativeAdsManager>.Instance.PreloadNativeAds(placement, 1);
            }
        }
    }

    private void Log(string message)
    {
        Logger.I("【SSNativeAdsInitializer】" + message);
    }
}
