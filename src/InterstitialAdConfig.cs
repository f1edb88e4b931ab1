using System.Collections.Generic;
using RenveVel;

/// <summary>
/// Interstitial networks, built from CommonDataManager.InterstitialSDKConfig (remote
/// "interstitial_ads_config"), or from the bundled Resources text "Configs/interstitial_ads_config"
/// when nothing is stored.
/// </summary>
public class InterstitialAdConfig
{
    private const string DEFAULT_CONFIG_PATH = "Configs/interstitial_ads_config";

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

    /// <summary>
    /// One adapter per enabled entry, in "order" order. Entries with an unknown name are skipped.
    /// </summary>
    public List<AdBase> GetList()
    {
        placements.Clear();
        List<AdBase> ads = new List<AdBase>();
        var entries = AdConfigReader.ReadEnabledEntries(CommonDataManager.Instance.InterstitialSDKConfig, DEFAULT_CONFIG_PATH);
        foreach (var entry in entries)
        {
            AdBase ad = CreateAd(entry.name);
            if (ad == null)
            {
                Logger.I("InterstitialAdConfig unknown interstitial ad network: " + entry.name);
                continue;
            }
            PlacementConfig placement = new PlacementConfig(entry.placement_id, PLAY_COUNT);
            ad.SetPlacementConfig(placement);
            placements.Add(placement);
            ads.Add(ad);
        }
        return ads;
    }

    public int GetPlaceMentCount(string placementId)
    {
        return AdConfigReader.CountOf(placements, placementId);
    }

    /// <summary>
    /// Network names (case-insensitive): "ironsource_interstitial", or "ironsource" in this list.
    /// </summary>
    private static AdBase CreateAd(string name)
    {
        switch ((name ?? string.Empty).ToLowerInvariant())
        {
            case "ironsource_interstitial":
            case "ironsource":
                return new IronSourceInterstitialAd();
            default:
                return null;
        }
    }
}
