/// <summary>
/// What an ad show ended with, as passed to the callers' result callbacks.
/// </summary>
public enum AdResult
{
    AD_VIDEO_SUCCESS,
    AD_VIDEO_FAILED,
    AD_VIDEO_CANCEL,
    AD_Interstitial_SUCCESS,
    AD_NATIVE_SUCCESS,
    AD_CHEST_SUCCESS,
    AD_CLOSE
}

/// <summary>
/// Why a network can or cannot show an ad now.
/// </summary>
public enum AdResultReason
{
    eReady,
    eIsloading,
    eNocap_incap
}

/// <summary>
/// The ad networks, one id per adapter.
/// </summary>
public enum AdId
{
    INVAILD_ID,
    ADMOB,
    APPLOVING,
    CHARTBOOST_VIDEO,
    FACEBOOK_ADS,
    IRONSOURCE,
    IRONSOURCE_INTERSTITIAL,
    UNITY_VIDEO,
    VUNGLE
}

/// <summary>
/// Ready state broadcast by the ad managers to their listeners.
/// </summary>
public enum ADState
{
    VIDEO_READY,
    VIDEO_LOADING,
    Interstitial_READY,
    Interstitial_LOADING
}
