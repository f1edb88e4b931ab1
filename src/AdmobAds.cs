/*
 * Wraps the Google Mobile Ads rewarded video singleton as one AdBase provider for the rewarded ad
 * manager. Init builds a request, starts the first load and subscribes the SDK events once. A
 * successful load registers this provider with RewardAdsManager as ready, and ShowAds stores the
 * caller's callbacks before showing. SDK events that report results or trigger retries are moved
 * onto the Unity main thread through UnityMainThreadDispatcher. Failed loads are retried after
 * ReloadInterval by the StartLoadAd coroutine, bounded by retrytime and maxRetryTime.
 */
using System;
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using BSKCore;

public sealed class AdmobAds : AdBase
{
    public const string Name = "ADMOB_MEDIATION";


    /// <summary>
    /// The SDK's shared rewarded video instance; every load, show and event subscription in this
    /// class goes through it.
    /// </summary>
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Guards the subscription in Init, so a second Init call does not attach each handler again
    /// and report every event twice.
    /// </summary>
    private bool rewardBasedEventHandlersSet;
    /// <summary>
    /// Result callback for the ad on screen; ShowAds sets it and HandleShowResult clears it after
    /// first use, so each show reports one result.
    /// </summary>
    private AdBase.HandleResult mResult;
    private AdBase.OnAdStarted onAdStarted;
    /// <summary>
    /// When true, the requests built in Init and StartLoadAd also carry this device's test id.
    /// </summary>
    private bool isDebug = AppConfig.Debug;
    private int maxRetryTime = 3;
    private float loadTime = 0f;
    private int retrytime = 0;



    public override AdId GetId()
    {
        return AdId.ADMOB;
    }

    public override string GetName()
    {
        return Name;
    }


    public override void Init()
    {
        PlacementId = mPlacementConfig.PlacementId;
        PlayCount = mPlacementConfig.Count;


        rewardBasedVideo = RewardBasedVideoAd.Instance;

        AdRequest request;
        // Only debug builds mark the request with the test device id; both branches add the same
        // keyword.
        if (isDebug)
        {
            request = new  AdRequest.Builder()
             .AddKeyword("game")
             .AddTestDevice(GetTestDevice())
             .Build();

        }
        else{
            request = new  AdRequest.Builder()
            .AddKeyword("game")
            .Build();
            
        }
        
        // The load is asynchronous, so starting it before the handlers are attached below still
        // lets them receive its events.
        rewardBasedVideo.LoadAd(request, PlacementId);
        loadTime = Time.time;

        if (!rewardBasedEventHandlersSet)
        {
            // Called when an ad request has successfully loaded.
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
            rewardBasedEventHandlersSet = true;
        }

        // Drops any callback left from an earlier show, so a late event cannot report to it.
        mResult = null;
    }

    /// <summary>
    /// Reads the Android secure settings id through the Unity JNI bridge classes, so this works
    /// only on an Android player; it returns the upper-case MD5 hex of that id for use as the test
    /// device id.
    /// </summary>
    public static string GetTestDevice()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaObject secure = new AndroidJavaObject("android.provider.Settings$Secure");
        string android_id = secure.CallStatic<string>("getString", contentResolver, "android_id");
        return Md5Sum(android_id).ToUpper();
    }

    /// <summary>
    /// Hashes the UTF-8 bytes with MD5 and writes each byte as two lower-case hex digits; a byte of
    /// 10 becomes "a", padded to "0a". MD5 yields 16 bytes, so the string is already 32 characters
    /// and the final PadLeft adds nothing.
    /// </summary>
    private static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);
        
        // encrypt bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        
        // Convert the encrypted bytes back to a string (base 16)
        string hashString = string.Empty;

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }


    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Logger.I("Admob OnAdLoaded !!!!");
        retrytime = 0;
        // Each successful load marks this provider ready in the rewarded ad manager; ShowAds
        // removes it again.
        RewardAdsManager.Instance.AddReadyAd(this);
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Logger.I("Admob OnAdFailedToLoad!!!!  " + args.Message);

        // This event may arrive off the Unity main thread, so the retry coroutine is queued to the
        // dispatcher instead of being started here.
        UnityMainThreadDispatcher.Instance().Enqueue(StartLoadAd());
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Logger.I("admob OnAdOpening!!!!");
    }
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Logger.I("admob OnAdStarted!!!!");

        // onAdStarted is null unless ShowAds received one.
        if(onAdStarted != null)
        {
            onAdStarted();
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Logger.I("admob OnAdRewarded!!!!");

        // Reported through the dispatcher so the caller's callback runs on the Unity main thread.
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            HandleShowResult(AdResult.AD_VIDEO_SUCCESS);
        });

    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Logger.I("admob OnAdClosed!!!!");

        // This reload never carries the test device id, even in debug builds.
        AdRequest request = new AdRequest.Builder()
            .AddKeyword("game")
            .Build();

        // Starts the next load at once; HandleShowResult may also schedule StartLoadAd, which
        // sends another request only if this load has not finished.
        rewardBasedVideo.LoadAd(request, PlacementId);
        loadTime = Time.time;

        // Closing without a reward counts as a cancel. Because mResult is cleared after its first
        // call, a reward followed by a close reports only once.
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            HandleShowResult(AdResult.AD_VIDEO_CANCEL);
        });
    }

    IEnumerator StartLoadAd()
    {
        yield return new WaitForSeconds(ReloadInterval);

        // The counter goes up before the check and is reset when an ad loads, so two delayed
        // retries follow each load.
        retrytime ++;

        // Skips the request when an ad finished loading during the wait.
        if (!rewardBasedVideo.IsLoaded() && retrytime < maxRetryTime)
        {
            
            AdRequest request;
            if (isDebug)
            {
                request = new  AdRequest.Builder()
                    .AddKeyword("game")
                    .AddTestDevice(GetTestDevice())
                    .Build();
            }
            else{
                request = new  AdRequest.Builder()
                    .AddKeyword("game")
                    .Build();
            }

            rewardBasedVideo.LoadAd(request, PlacementId);
            loadTime = Time.time;
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        EventLogger.Instance.LogEvent("play_video_platform_result", "leave",
            string.Format("Show_{0}_{1}", GetName(), PlacementId));
    }

    public override AdResultReason CanShow()
    {
        // Ready only after a load has completed; before Init the instance is null and this reports
        // loading.
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            return AdResultReason.eReady;
        }

        return AdResultReason.eIsloading;
    }

    public override void ShowAds(AdBase.HandleResult result, AdBase.OnAdStarted onAdStarted = null)
    {
        mResult = result;
        this.onAdStarted = onAdStarted;


        rewardBasedVideo.Show();

        // Undoes the AddReadyAd from the load now being shown; the next successful load adds it
        // again.
        RewardAdsManager.Instance.RemoveReadyAd();

        // Uses up a play; HandleShowResult schedules reloads only while PlayCount stays above
        // zero.
        ReducePlayCount();
    }

    private void HandleShowResult(AdResult adResult)
    {
        if (mResult != null)
        {
            mResult(adResult, GetName(), PlacementId);
            mResult = null;
        }

        Logger.I("reload ad count: " + PlayCount);
        // Once PlayCount reaches zero no reload is scheduled here, though closing the ad still
        // starts one load.
        if (PlayCount > 0)
        {
            GameController.Instance.StartCoroutine(StartLoadAd());
        }
    }
}
