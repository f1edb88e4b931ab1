using RenveVel;

/// <summary>
/// Interstitial networks, built from CommonDataManager.InterstitialSDKConfig (remote
/// "interstitial_ads_config"), or from the bundled Resources text "Configs/interstitial_ads_config"
/// when nothing is stored.
/// </summary>
public class InterstitialAdConfig : AdsConfig
{
    protected override string StoredConfig
    {
        get { return CommonDataManager.Instance.InterstitialSDKConfig; }
    }

    protected override string DefaultConfigPath
    {
        get { return "Configs/interstitial_ads_config"; }
    }

    public int GetPlaceMentCount(string placementId)
    {
        return GetPlacementCount(placementId);
    }

    /// <summary>
    /// Network names (lower case): "ironsource_interstitial", or "ironsource" in this list.
    /// </summary>
    protected override AdBase CreateAd(string name)
    {
        switch (name)
        {
            case "ironsource_interstitial":
            case "ironsource":
                return new IronSourceInterstitialAd();
            default:
                return null;
        }
    }
}
