/*
 * Tracks one pending video impression opportunity in a static location string and turns its
 * outcome into analytics events. ReportVideoImpresstionChance opens an opportunity, and
 * ReportVideoAdImpresstionSuccess or ReportVideoAdImpresstionFail closes it. Each close appends
 * RewardAdsManager's per-provider state to the event. VideoAdConst holds the location and
 * failure-reason strings used in those events.
 */
using BSKCore;
using RenveVel;
using UnityEngine;
public class VideoAdConst
{
    public static readonly string Impresstion_Double = "double";
    public static readonly string Impresstion_Timeout = "timeout";
    public static readonly string Impresstion_Score = "scoreview";
    public static readonly string Impresstion_END = "application_over";
    public static readonly string Impresstion_Urge = "BuyCoinsView";
    public static readonly string Impresstion_FreeBall = "Freeball";

    public static readonly string FAIL_Cancel = "giveup";
    public static readonly string FAIL_NativeAd = "nativead";
    public static readonly string FAIL_Interstitial = "Interstitial";
    public static readonly string FAIL_NotReady = "noadReady";
    public static readonly string FAIL_NotINTERNET = "noInternet";
    public static readonly string FAIL_IAP = "iap";
    public static readonly string FAIL_Unknown = "unknown";

    public static readonly string AD_Location_Double = "doublecoins";

    public static readonly string AD_Location_Timeout = "saveme";
    public static readonly string AD_Location_SCORE = "scoreview";
    public static readonly string AD_Location_URGE = "addcoins";
}

public class VideoAdReportHelper
{

    /// <summary>
    /// Empty means no opportunity is open. Success and fail reports are dropped while it is empty,
    /// so each opportunity yields at most one outcome event.
    /// </summary>
    static string _CurrentImpresstionLocation = string.Empty;

    public static void ReportVideoImpresstionChance(string _ImpresstionChance)
    {
        // An opportunity still open when a new one arrives is first closed as an "unknown"
        // failure.
        if (!string.IsNullOrEmpty(_CurrentImpresstionLocation))
        {
            ReportVideoAdImpresstionFail(VideoAdConst.FAIL_Unknown);
            _CurrentImpresstionLocation = string.Empty;
        }
        _CurrentImpresstionLocation = _ImpresstionChance;
        // The application-over location is stored and can still be closed, but is not logged as a
        // chance.
        if (!VideoAdConst.Impresstion_END.Equals(_CurrentImpresstionLocation))
        {
            Singleton<EventLogger>.Instance.LogEvent("video_imp_chance", "action", _CurrentImpresstionLocation);
        }
    }

    public static void ReportVideoAdImpresstionFail(string failReason)
    {
        if (!string.IsNullOrEmpty(_CurrentImpresstionLocation))
        {
            string reasonState = Singleton<RewardAdsManager>.Instance.AdImpresstionState;
            string reason = AdFailReastion(failReason);
            // For location "saveme" and reason "noadReady" with a network, the value is
            // "saveme_noadReady" followed by provider state such as "_UNITY_VIDEO_Loading".
            Singleton<EventLogger>.Instance.LogEvent("video_imp_fail", "action", _CurrentImpresstionLocation + "_" + reason + reasonState);
            _CurrentImpresstionLocation = string.Empty;
        }
    }

    public static void ReportVideoAdImpresstionSuccess(string _SuccessAdName)
    {
        if (!string.IsNullOrEmpty(_CurrentImpresstionLocation))
        {
            string reasonState = Singleton<RewardAdsManager>.Instance.AdImpresstionState;
            Singleton<EventLogger>.Instance.LogEvent("video_imp_success", "action", _CurrentImpresstionLocation + "_" + _SuccessAdName + reasonState);
            _CurrentImpresstionLocation = string.Empty;
        }
    }

    /// <summary>
    /// Only "noadReady" is rewritten: it becomes "noInternet" when reachability is NotReachable.
    /// Other reasons pass through unchanged.
    /// </summary>
    static string AdFailReastion(string failReason)
    {
        // 无广告可播是，判断无网络
        if (VideoAdConst.FAIL_NotReady.Equals(failReason))
        {
            bool hasNetwork = Application.internetReachability != NetworkReachability.NotReachable;
            return hasNetwork? VideoAdConst.FAIL_NotReady: VideoAdConst.FAIL_NotINTERNET;
        }
        return failReason;
    }
}
