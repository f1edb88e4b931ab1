/// <summary>
/// Ad impression and click reports; each is one analytics event through EventLogger.
/// </summary>
public static class AdReportUtil
{
    /// <summary>
    /// Every report is logged under this one category; only the action and label differ.
    /// </summary>
    private const string CATEGORY = "ad_report";

    public static void InitGiftFireTrack()
    {
        EventLogger.Instance.LogEvent(CATEGORY, "init", "gift_fire_track");
    }

    /// <summary>
    /// The label is places, then the adapter name and placement id, joined by underscores: places
    /// "home", name "unity", id "v1" gives "home_unity_v1".
    /// </summary>
    public static void ReportRewardGift(AdBase ad, string places)
    {
        EventLogger.Instance.LogEvent(CATEGORY, "reward", places + "_" + AdLabel(ad));
    }

    public static void ReportInterstitalGift(AdBase ad, string places)
    {
        EventLogger.Instance.LogEvent(CATEGORY, "interstitial", places + "_" + AdLabel(ad));
    }

    /// <summary>
    /// Native reports take the location and placement id as given, so no network name is in the
    /// label.
    /// </summary>
    public static void ReportNativeGift(string location, string placementId)
    {
        EventLogger.Instance.LogEvent(CATEGORY, "native", location + "_" + placementId);
    }

    public static void ReportNativeGiftClicked(string location, string placementId)
    {
        EventLogger.Instance.LogEvent(CATEGORY, "native_click", location + "_" + placementId);
    }

    /// <summary>
    /// Needs a non-null adapter, since its GetName and PlacementId are read.
    /// </summary>
    private static string AdLabel(AdBase ad)
    {
        return ad.GetName() + "_" + ad.PlacementId;
    }
}
