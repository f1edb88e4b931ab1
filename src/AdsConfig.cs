using System.Collections.Generic;
using System.Linq;
using LitJson;
using RenveVel;
using UnityEngine;

/// <summary>
/// Rewarded video networks, built from CommonDataManager.VideoSDKConfig (remote "video_config"),
/// or from the bundled Resources text "Configs/video_config" when nothing is stored. The list is a
/// JSON array of entries shaped as RemoteConfig.VideoAds: {"name", "placement_id", "order",
/// "enable", "need_reload"}.
/// </summary>
public class AdsConfig
{
    /// <summary>
    /// The config entries carry no cap, so every network may show this many times per session.
    /// </summary>
    private const int PLAY_COUNT = 10;

    private const float QUEUE_RESET_INTERVAL = 60f;

    private List<PlacementConfig> placements = new List<PlacementConfig>();

    /// <summary>
    /// Seconds from startup during which the queue counts as just reset (used in the ad traces).
    /// </summary>
    public float QueueResetInterval
    {
        get
        {
            return QUEUE_RESET_INTERVAL;
        }
    }

    protected virtual string StoredConfig
    {
        get { return CommonDataManager.Instance.VideoSDKConfig; }
    }

    protected virtual string DefaultConfigPath
    {
        get { return "Configs/video_config"; }
    }

    /// <summary>
    /// One adapter per enabled entry, in "order" order (entries with the same order keep their
    /// place). Entries with an unknown name are skipped.
    /// </summary>
    public List<AdBase> GetList()
    {
        placements.Clear();
        List<AdBase> ads = new List<AdBase>();
        foreach (var entry in ReadEntries().Where(entry => entry.enable).OrderBy(entry => entry.order))
        {
            AdBase ad = CreateAd(entry.name.ToLowerInvariant());
            if (ad == null)
            {
                Logger.I(GetType().Name + " unknown ad network: " + entry.name);
                continue;
            }
            PlacementConfig placement = new PlacementConfig(entry.placement_id, PLAY_COUNT);
            ad.SetPlacementConfig(placement);
            placements.Add(placement);
            ads.Add(ad);
        }
        return ads;
    }

    /// <summary>
    /// The play cap of a placement. The managers pass the adapter's PlacementId, which for the
    /// "placement:appid" networks is only the part before the ':', so both forms match.
    /// Unknown placements have no plays.
    /// </summary>
    public int GetPlacementCount(string placementId)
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

    /// <summary>
    /// Network names (lower case): "admob", "applovin", "chartboost", "facebook", "ironsource",
    /// "unity", "vungle".
    /// </summary>
    protected virtual AdBase CreateAd(string name)
    {
        switch (name)
        {
            case "admob":
                return new AdmobAds();
            case "applovin":
                return new AppLovinAds();
            case "chartboost":
                return new ChartboostAd();
            case "facebook":
                return new FacebookAds();
            case "ironsource":
                return new IronSourceAds();
            case "unity":
                return new UnityAds();
            case "vungle":
                return new VungleAds();
            default:
                return null;
        }
    }

    /// <summary>
    /// The stored remote list when it is set, else the bundled one.
    /// </summary>
    private List<RemoteConfig.VideoAds> ReadEntries()
    {
        string json = string.IsNullOrEmpty(StoredConfig) ? Resources.Load<TextAsset>(DefaultConfigPath).text : StoredConfig;
        return JsonMapper.ToObject<List<RemoteConfig.VideoAds>>(json);
    }
}
