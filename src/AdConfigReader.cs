using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// Reads an ad network list for AdsConfig and InterstitialAdConfig. The list is a JSON array of
/// entries shaped as RemoteConfig.VideoAds: {"name", "placement_id", "order", "enable",
/// "need_reload"}. The stored remote string is used when set; when it is empty or not such an
/// array, the bundled text asset at the given Resources path is used instead.
/// </summary>
public static class AdConfigReader
{
    /// <summary>
    /// Returns the enabled entries sorted by "order" (entries with the same order keep their
    /// place).
    /// </summary>
    public static List<RemoteConfig.VideoAds> ReadEnabledEntries(string remoteConfig, string defaultResourcePath)
    {
        List<RemoteConfig.VideoAds> entries = null;
        if (!string.IsNullOrEmpty(remoteConfig))
        {
            entries = Parse(remoteConfig);
        }
        if (entries == null)
        {
            TextAsset asset = Resources.Load(defaultResourcePath) as TextAsset;
            if (asset != null)
            {
                entries = Parse(asset.text);
            }
        }
        if (entries == null)
        {
            return new List<RemoteConfig.VideoAds>();
        }
        return entries.Where(entry => entry != null && entry.enable).OrderBy(entry => entry.order).ToList();
    }

    /// <summary>
    /// The play cap of a placement. The managers pass the adapter's PlacementId, which for the
    /// "placement:appid" networks is only the part before the ':', so both forms match.
    /// Unknown placements have no plays.
    /// </summary>
    public static int CountOf(List<PlacementConfig> placements, string placementId)
    {
        foreach (PlacementConfig placement in placements)
        {
            if (placement.PlacementId == placementId || placement.PlacementId.Split(':')[0] == placementId)
            {
                return placement.Count;
            }
        }
        return 0;
    }

    private static List<RemoteConfig.VideoAds> Parse(string json)
    {
        try
        {
            JsonData data = JsonMapper.ToObject(json);
            if (data == null || !data.IsArray)
            {
                Logger.I("ad config is not a list of ad networks: " + json);
                return null;
            }
            return JsonMapper.ToObject<List<RemoteConfig.VideoAds>>(json);
        }
        catch (Exception e)
        {
            Logger.E("ad config is not a list of ad networks: " + json, e);
            return null;
        }
    }
}
