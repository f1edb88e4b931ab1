/*
 * Runs the single-player shooting mode on top of the shared base controller. Starting a game
 * switches the global game state to play before the base start logic runs. The record and logging
 * hooks extend the base versions only when the current pattern is Classic. RefreshRecord bumps the
 * lifetime and daily counters, and LogEvent reads those same counters, so the logged numbers
 * include the current game only if RefreshRecord has run first.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using BSKCore;
using RenveVel;

namespace Controller
{
    public class SingleShootController : BaseShootController
    {
        public SingleShootController()
        {
        }

        /// <summary>
        /// The play state is set before the base start, so base start logic already sees the game
        /// in play.
        /// </summary>
        protected override void StartGame()
        {
            GameController.Instance.ChangeStateToPlay();
            base.StartGame();
        }

        protected override void WithGoal(Notification notific)
        {
        }

        /// <summary>
        /// The base refresh runs first. Only the Classic pattern touches the counters: the lifetime
        /// solo count always increments, while the total counters here are only the daily ones.
        /// </summary>
        protected override void RefreshRecord()
        {
            base.RefreshRecord();


            if (Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Classic)
            {
                Singleton<CommonDataManager>.Instance.SoloPlayCount++;
                // The current time is turned into a long so it can be compared with the stored
                // daily enter time, to decide whether the daily counters still belong to today.
                long nowTime = TimeUtils.ConvertDateTimeToUTC(DateTime.Now);
                long lastTime = Singleton<CommonDataManager>.Instance.DailyEnterTime;

                if (TimeUtils.isSameDay(lastTime, nowTime))
                {
                    Singleton<CommonDataManager>.Instance.DailySoloPlayCount++;
                    Singleton<CommonDataManager>.Instance.DailyTotalPlayCount++;
                }
                else
                {
                    // On a new day the daily data is cleared and this game becomes the first of
                    // the day, so both daily counters start at 1 rather than 0.
                    Singleton<CommonDataManager>.Instance.ResetDailyData();
                    Singleton<CommonDataManager>.Instance.DailySoloPlayCount = 1;
                    Singleton<CommonDataManager>.Instance.DailyTotalPlayCount = 1;
                }
            }
        }

        /// <summary>
        /// Each count event is sent only when the filter returns the count unchanged, so the filter
        /// decides which counts get reported. For example, with a solo lifetime count of 7,
        /// lifetime_play_solo is sent only if LifeTimeEventCount(7) returns 7.
        /// </summary>
        protected override void LogEvent()
        {
            base.LogEvent();

            if (Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Classic)
            {
                // The mode event goes both to the event logger and to the attribution tracker,
                // while the count events below go only to the event logger.
                Singleton<EventLogger>.Instance.LogEvent("play_game_mode", "action", "solo");
                AppsFlyerLogger.trackEvent("play_game_mode", "action", "solo");

                int PlaySoloLifetimeTimes = Singleton<CommonDataManager>.Instance.SoloPlayCount;
                int PlayTotalLifetimeTimes = Singleton<CommonDataManager>.Instance.TotalPlayCount;

                if (EventCountFilter.LifeTimeEventCount(PlaySoloLifetimeTimes) == PlaySoloLifetimeTimes)
                {
                    Singleton<EventLogger>.Instance.LogEvent("lifetime_play_solo", "action", PlaySoloLifetimeTimes.ToString());
                }
                if (EventCountFilter.LifeTimeEventCount(PlayTotalLifetimeTimes) == PlayTotalLifetimeTimes)
                {
                    Singleton<EventLogger>.Instance.LogEvent("lifetime_play_games", "action", PlayTotalLifetimeTimes.ToString());
                }

                int PlaySoloDailyTimes = Singleton<CommonDataManager>.Instance.DailySoloPlayCount;
                int PlayTotalDailyTimes = Singleton<CommonDataManager>.Instance.DailyTotalPlayCount;

                if (EventCountFilter.DailyEventCount(PlaySoloDailyTimes) == PlaySoloDailyTimes)
                {
                    Singleton<EventLogger>.Instance.LogEvent("daily_play_solo", "action", PlaySoloDailyTimes.ToString());
                }
                if (EventCountFilter.DailyEventCount(PlayTotalDailyTimes) == PlayTotalDailyTimes)
                {
                    Singleton<EventLogger>.Instance.LogEvent("daily_play_games", "action", PlayTotalDailyTimes.ToString());
                }
            }
        }
    }
}
