/*
 * Decides when to open the free chest popup at two moments, after a game ends and when the player
 * returns home, and runs a caller's callback once that popup reports it has finished. Both checks
 * share a minimum gap between shows and a daily cap stored in CommonDataManager. After that, the
 * game-over path looks at recent video watching and ad availability, and the home path at a count
 * of home returns. showFreeChest records the show time, rolls the daily count over on a new day
 * and hands the callback to a notification listener that is registered once.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using UnityEngine;


public class FreeChestManager : Singleton<FreeChestManager>
{
    private const uint NotificationFinishedFreeChest = (uint)NCMSG.RewardBoxFreeFinished;

    /// <summary>
    /// Seconds, set by didFinishWatchingVideo and read only by the game-over check.
    /// </summary>
    private long lastFinishWatchingVideoTimestamp = 0;
    /// <summary>
    /// Raised by didBackingHomeAfterFinishGame and set back to 0 after a home-path show.
    /// </summary>
    private int continousTimeOfBackingHome = 0;
    /// <summary>
    /// Pending callback, invoked at most once by didFinishedFreeChest; a later show replaces one
    /// that is still pending.
    /// </summary>
    private FreeChestDidFinished showFreeChestCallback = null;
    /// <summary>
    /// Seconds; starting at 0 lets the first show pass the minimum-gap check. It is held only in
    /// memory, so the gap starts over with each run.
    /// </summary>
    private long lastShowFreeChestTimestamp = 0;
    private bool hasRegisterFreeChestFinishedNotification = false;

    /// <summary>
    /// False until enableFreeChest is called, and while false both should-methods return false at
    /// once.
    /// </summary>
    private bool enable;
    /// <summary>
    /// Turns the free chest on (remote free_chest.enable).
    /// </summary>
    public void enableFreeChest()
    {
        enable = true;
    }

    public bool shouldShowFreeChestAfterGameOver()
    {
        if (!enable) { return false; }
        Debug.Log("check whether should show free chest after game over");
        long currentTimestamp = TimeUtils.GetCurrentUTCMilliSeconds() / 1000;
        Debug.Log("lastShowFreeChestTimestamp:" + lastShowFreeChestTimestamp);
        Debug.Log("currentTimestamp:" + currentTimestamp);
		Debug.Log("FreeChestOpeningMinInterval:" + CommonDataManager.Instance.FreeChestOpeningMinInterval);
        // With a minimum interval of 300, a last show at 1000 and a current time of 1200, 200 <
        // 300 rejects the show.
        if (currentTimestamp - lastShowFreeChestTimestamp < CommonDataManager.Instance.FreeChestOpeningMinInterval)
        {
            Debug.Log("open free chest too frequently");
            return false;
        }

		Debug.Log("FreeChestOpeningTimeInDay:" + CommonDataManager.Instance.FreeChestOpeningTimeInDay);
		Debug.Log("FreeChestMaxTimesPerDay:" + CommonDataManager.Instance.FreeChestMaxTimesPerDay);
        // The daily cap applies only on the same day. A new day bypasses it even
        // before the counter is reset in showFreeChest.
        if (CommonDataManager.Instance.FreeChestOpeningTimeInDay >= CommonDataManager.Instance.FreeChestMaxTimesPerDay && !isNewDay())
        {
            Debug.Log("free chest has been opened too much times in day ");
            return false;
        }
		
		Debug.Log("FreeChestTriggerMinVideoInterval:"+CommonDataManager.Instance.FreeChestTriggerMinVideoInterval );
        
		// condition to show free chest, ensure user will get chance continous watching video 
        if (currentTimestamp - lastFinishWatchingVideoTimestamp  < CommonDataManager.Instance.FreeChestTriggerMinVideoInterval)
        {
            Debug.Log("show free chest condition:  video interval ok");
            return true;
        }

        // Otherwise the chest appears only when no rewarded video is ready.
        if (!RewardAdsManager.Instance.IsCanShow())
        {
            Debug.Log("show free chest condition: no video");
            return true;
        }

        Debug.Log("video is ready, no free chest");

        return false;
    }

    public void tryToShowFreeChestAfterGameOver(FreeChestDidFinished callback = null)
    {
        if (shouldShowFreeChestAfterGameOver())
        {
            Debug.Log("will show free chest when backing home ");
            showFreeChest(callback);
        }
        else if (callback != null)
        {
            // No chest shows: the caller goes on at once.
            callback();
        }
    }

    public void didFinishWatchingVideo()
    {
        lastFinishWatchingVideoTimestamp = TimeUtils.GetCurrentUTCMilliSeconds() / 1000;
    }

    private bool isNewDay(){
        // The day is counted from the start of the calendar, so the same date a year later is a
        // new day.
        int currentDay = (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerDay);
        Debug.Log("currentYearDay " + currentDay);
        Debug.Log("FreeChestTriggerDay "+ CommonDataManager.Instance.FreeChestTriggerDay);
        
        return currentDay != CommonDataManager.Instance.FreeChestTriggerDay;
    }

    public bool shouldShowFreeChestWhenBackingHome()
    {
        if (!enable) { return false; }
        Debug.Log("check whether should show free chest when backing home");
		Debug.Log("lastShowFreeChestTimestamp:" + lastShowFreeChestTimestamp);
		Debug.Log("FreeChestOpeningMinInterval:" + CommonDataManager.Instance.FreeChestOpeningMinInterval);
        long currentTimestamp = TimeUtils.GetCurrentUTCMilliSeconds() / 1000;
        Debug.Log( "currentTimestamp:" + currentTimestamp);
        if (currentTimestamp - lastShowFreeChestTimestamp < CommonDataManager.Instance.FreeChestOpeningMinInterval)
        {
            Debug.Log("open free chest too frequently");
            return false;
        }
        
        Debug.Log("FreeChestOpeningTimeInDay:" + CommonDataManager.Instance.FreeChestOpeningTimeInDay);
		Debug.Log("FreeChestMaxTimesPerDay:" + CommonDataManager.Instance.FreeChestMaxTimesPerDay);
        if (CommonDataManager.Instance.FreeChestOpeningTimeInDay >= CommonDataManager.Instance.FreeChestMaxTimesPerDay && !isNewDay())
        {
            Debug.Log("free chest has been opened too much times in day ");
            return false;
        }
        
        Debug.Log("check whether should show free chest when backing home");
        Debug.Log("ccontinousTimeOfBackingHome " + continousTimeOfBackingHome);
        Debug.Log("FreeChestTriggerBackHomeTimes "+ CommonDataManager.Instance.FreeChestTriggerBackHomeTimes);
        
        // With FreeChestTriggerBackHomeTimes set to 3, the third counted return home passes, once
        // the gap and daily checks have also passed.
        return continousTimeOfBackingHome >= CommonDataManager.Instance.FreeChestTriggerBackHomeTimes;
    }

    public void didBackingHomeAfterFinishGame()
    {
        continousTimeOfBackingHome ++;
    }

    public void tryToShowFreeChestWhenBackingHome(FreeChestDidFinished callback = null)
    {  
        if (shouldShowFreeChestWhenBackingHome())
        {
            Debug.Log("will show free chest when backing home ");
            showFreeChest(callback);
            // Resetting after the show restarts the count of home returns toward the next chest.
            continousTimeOfBackingHome = 0;
        }
    }
    /// <summary>
    /// Per instance, so the first-show event below is logged at most once while this manager lives.
    /// </summary>
    private bool showBeforeInThisSession = false;

    /// <summary>
    /// Registers the finished-chest listener once.
    /// </summary>
    private void registerNotification()
    {
        if (!hasRegisterFreeChestFinishedNotification)
        {
            NotificationController.Instance.AddNotificationListener(NotificationFinishedFreeChest, didFinishedFreeChest);
            hasRegisterFreeChestFinishedNotification = true;
        }
    }

    private void didFinishedFreeChest(Notification notification)
    {
        // The callback is cleared after one call, so finished notifications that arrive without a
        // new show do nothing.
        if (showFreeChestCallback != null)
        {
            showFreeChestCallback();
            showFreeChestCallback = null;
        }
    }

    private void showFreeChest(FreeChestDidFinished callback = null)
    {
        Debug.Log("will show free chest");
        registerNotification();
        showFreeChestCallback = callback;
        WindowUtil.ShowPopUpWindow("BigWinView");
        lastShowFreeChestTimestamp = TimeUtils.GetCurrentUTCMilliSeconds() / 1000;
        // Same day number that isNewDay compares against.
        int currentDay = (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerDay);
        if (isNewDay()){
            Debug.Log("free chest : a new day arrived");
            // The count restarts before it is raised, so the first show of a new day leaves it at
            // 1, and the stored day makes isNewDay false for the rest of that day.
            CommonDataManager.Instance.FreeChestOpeningTimeInDay = 0;
            CommonDataManager.Instance.FreeChestTriggerDay =currentDay;
        }
        CommonDataManager.Instance.FreeChestOpeningTimeInDay += 1;

        if (!showBeforeInThisSession)
        {
            showBeforeInThisSession = true;
            // Seconds between EveryStartTimestamp and this first show.
            long timeInteraval = TimeUtils.GetCurrentUTSeconds() - CommonDataManager.Instance.EveryStartTimestamp;
            EventLogger.Instance.LogEvent("chest_first_showtime", "time_interval", timeInteraval.ToString());
        }
    }
}
