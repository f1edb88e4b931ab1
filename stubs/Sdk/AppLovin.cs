// Stand-in for the AppLovin Unity plugin: an incentivised interstitial whose events are string messages sent to
// the listener GameObject's "onAppLovinEventReceived(string)" method, as the native plugin's UnitySendMessage does.
using SdkStandIns;
using UnityEngine;

/// <summary>
/// LoadRewardedInterstitial sends "LOADEDREWARDED" 0.5 s later; ShowRewardedInterstitial sends "DISPLAYEDREWARDED"
/// next frame, then "REWARDAPPROVEDINFO|1|coins" and "HIDDENREWARDED" 1 s later, consuming the ad.
/// </summary>
public static class AppLovin
{
    public const string ListenerMethod = "onAppLovinEventReceived";

    private const float LoadDelay = 0.5f;
    private const float PlayTime = 1f;

    private static string sdkKey;
    private static string listenerName;
    private static bool initialized;
    private static bool loading;
    private static bool ready;

    public static void SetSdkKey(string sdkKey)
    {
        AppLovin.sdkKey = sdkKey;
    }

    public static void InitializeSdk()
    {
        initialized = true;
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        listenerName = gameObjectName;
    }

    public static void LoadRewardedInterstitial()
    {
        if (loading || ready)
        {
            return;
        }

        if (!initialized || string.IsNullOrEmpty(sdkKey))
        {
            Engine.Post(() => Send("LOADREWARDEDFAILED"));
            return;
        }

        loading = true;
        SdkClock.After(LoadDelay, () =>
        {
            loading = false;
            ready = true;
            Send("LOADEDREWARDED");
        });
    }

    public static bool IsIncentInterstitialReady()
    {
        return ready;
    }

    public static void ShowRewardedInterstitial()
    {
        if (!ready)
        {
            Engine.Post(() => Send("DISPLAYFAILEDREWARDED"));
            return;
        }

        ready = false;
        Engine.Post(() => Send("DISPLAYEDREWARDED"));
        SdkClock.After(PlayTime, () =>
        {
            Send("REWARDAPPROVEDINFO|1|coins");
            Send("HIDDENREWARDED");
        });
    }

    private static void Send(string message)
    {
        if (string.IsNullOrEmpty(listenerName))
        {
            return;
        }

        GameObject listener = GameObject.Find(listenerName);
        if (listener != null)
        {
            listener.SendMessage(ListenerMethod, message);
        }
    }
}
