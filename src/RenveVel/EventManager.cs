/*
 * Keeps the client's view of the current game event and its leaderboard. Both are loaded through
 * NetworkManager.Instance and cached in CommonDataManager, so the last known data is there at
 * startup. FetchEventInfo replaces CurrentEvent only on first load or when the server reports a
 * new event id. FetchLeaderboard stores the board and works out the user's rank, the next score to
 * beat and the top list's cutoff. UploadEventRecord posts a score, records the local best and
 * refetches the board on success, and listeners hear of changes through the three events.
 */
using UnityEngine;
using LitJson;
using Jalsarix.Network;
using System;


namespace RenveVel
{
    public class EventManager : Singleton<EventManager>
    {
        public event EventHandler<EventArgs> OnEventLoaded;
        public event EventHandler<EventArgs> OnEventLeaderboardLoaded;
        public event EventHandler<EventArgs> OnEventRankUpdate;

        public const int EVENT_TYPE_CRAZY_HOOPS = 0;
        public const int EVENT_TYPE_CLASSIC = 1;
        public const int EVENT_TYPE_STAREATER = 2;
        public const int EVENT_TYPE_COMMBO = 3;

        /// <summary>
        /// Bound to the real network service when the object is built, so
        /// NetworkManager.Instance.Init must have run before any fetch or upload here.
        /// </summary>
        private readonly INetworkService networkService = NetworkManager.Instance;
        private EventSetting eventSetting;

        public EventManager()
        {
            // A value of -1 marks the nearest score and rank as unknown. RefreshPLayScore ignores
            // live scores until FetchLeaderboard has set them.
            NearestScoreLimit = -1;
            NearestRank = -1;
            LoadCacheEventData();//读取保存的本地ace
            // CurrentEventIcon reads this setting, so the Configs/EventConfig asset must be
            // loadable from Resources.
            eventSetting = (Resources.Load("Configs/EventConfig") as EventSetting);
        }

        /// <summary>
        /// Becomes true once the rank-up event has fired. OnEventRankUpdate fires only while it is
        /// false, and this class never resets it.
        /// </summary>
        public bool HasShow;

        public int NearestScoreLimit { get; private set; }

        public int NearestRank { get; private set; }

        public int LeardboardLimtScore { get; private set; }

        public bool BreakLeardboardLimt { get; private set; }

        public EventLeaderboardItem UserRankInfo { get; private set; }

        public int EventRequestTime { get; set; }

        public bool UserMaxScoreUpdate { get; set; }

        public bool EventButtonShowSuccess;

        public EventInfoModel CurrentEvent { get; private set; }

        public EventLeaderboard CurrentLeaderboard { get; private set; }

        public EventGameRecord CurrentGameRecord { get; set; }

        public string UserName
        {
            get
            {
                string name = Singleton<CommonDataManager>.Instance.UserName;
                if (string.IsNullOrEmpty(name))
                {
                    name = Singleton<CommonDataManager>.Instance.UserId;
                    // With no saved name, the user id is shown instead. An id longer than 9
                    // characters becomes "User_" plus its last 9 characters; for example, a
                    // 12-character id keeps characters 3 through 11.
                    if (name.Length > 9)
                    {
                        name = "User_" + name.Substring(Math.Max(0, name.Length - 9), 9);
                    }
                }
                return name;
            }
            set
            {
                Singleton<CommonDataManager>.Instance.UserName = value;
            }
        }

        /// <summary>
        /// Current eventinfo的icon，没有则返回默认的classicicon
        /// </summary>
        public Sprite CurrentEventIcon
        {
            get
            {
                if (CurrentEvent != null && CurrentEvent.config != null)
                {
                    return eventSetting.CurrentEventIcon(CurrentEvent.config.eventType);
                }
                else
                {
                    return eventSetting.ClassicEventIcon;
                }
            }
        }


        private static Jalsarix.Network.OnFail nm;

        /// <summary>
        /// 读取本地保存的event数据
        /// </summary>
        private void LoadCacheEventData()
        {
            string cacheEvent = Singleton<CommonDataManager>.Instance.CacheEvent;
            string cacheLeaderbord = Singleton<CommonDataManager>.Instance.CacheLeaderboard;
            // A cache that does not read back (corrupt, or of an older model) is skipped; the
            // next fetch replaces it.
            try
            {
                if (!string.IsNullOrEmpty(cacheEvent))
                {
                    CurrentEvent = JsonMapper.ToObject<EventInfoModel>(cacheEvent);
                }
                if (!string.IsNullOrEmpty(cacheLeaderbord))
                {
                    CurrentLeaderboard = JsonMapper.ToObject<EventLeaderboard>(cacheLeaderbord);
                }
            }
            catch (JsonException)
            {
            }
        }

        /// <summary>
        /// 缓存event比如下次启动不用再次等待
        /// </summary>
        private void CacheEventData()
        {
            // Each part is written only when present, so a null CurrentEvent leaves the earlier
            // cached event in place.
            if (CurrentEvent != null)
            {
                Singleton<CommonDataManager>.Instance.CacheEvent = JsonMapper.ToJson(CurrentEvent);
            }
            if (CurrentLeaderboard != null)
            {
                Singleton<CommonDataManager>.Instance.CacheLeaderboard = JsonMapper.ToJson(CurrentLeaderboard);
            }
        }

        public void FetchEventInfo()
        {
            String userId = Singleton<CommonDataManager>.Instance.UserId;
            networkService.GameEvent(userId, (resp) =>
            {


                EventInfoModel eventInfo = NetworkParser.ParseEventInfo(resp);

                if (eventInfo != null)
                {
                    if (eventInfo.isOpen)
                    {
                        bool firstload = (CurrentEvent == null);
                        // The event is replaced only on first load or when the reply's non-empty
                        // event_id differs from the current one. An event restored from cache
                        // counts as loaded, so repeating the same event leaves the cache untouched
                        // and fires no OnEventLoaded.
                        bool eventUpdate = !string.IsNullOrEmpty(eventInfo.event_id) && CurrentEvent != null && !String.Equals(eventInfo.event_id, CurrentEvent.event_id);
                        if (firstload || eventUpdate)
                        {
                            CurrentEvent = eventInfo;
                            CacheEventData();
                            if (OnEventLoaded != null)
                            {
                                OnEventLoaded(this, EventArgs.Empty);
                            }
                        }

                    }
                    else
                    {
                        // A closed event is only logged; CurrentEvent keeps whatever it held
                        // before.
                        Singleton<EventLogger>.Instance.LogEvent("event_button_fail", "action", "event_noexist");
                    }
                }
            },
            (state, msg) =>
            {
                // NetworkManager ends msg with the request URI, so the logged action includes it.
                Singleton<EventLogger>.Instance.LogEvent("event_button_fail", "action", "request_fail_" + msg);
            });
            // Counts calls rather than replies. It rises as soon as the request is made, even when
            // an empty userId means nothing is sent.
            EventRequestTime++;
        }


        /// <summary>
        /// 默认只返回30个高分玩家，可能还要请求玩家位置的玩家
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        public void FetchLeaderboard(string eventId)
        {
            string userId = Singleton<CommonDataManager>.Instance.UserId;
            // No onFail is passed, so a failed fetch leaves the board and all derived values as
            // they were, with the failure logged only by NetworkManager.
            networkService.Leaderboard(userId, eventId, (resp) =>
            {
                // The parser never returns null: a reply it cannot read gives a leaderboard
                // without lists.
                EventLeaderboard leaderboard = NetworkParser.ParseLeaderboardData(resp);

                // Every reply replaces the board and the cache, even one that carried no lists.
                CurrentLeaderboard = leaderboard;
                CacheEventData();//只要请求到data就保存


                if (leaderboard.nearby_list != null)
                {
                    //获取用户的排名
                    int userIndex = -1;
                    // Finds the user's own entry by user id. UserRankInfo keeps its earlier value
                    // when the user is not in the list.
                    for (int i = 0; i < leaderboard.nearby_list.Count; i++)
                    {
                        EventLeaderboardItem item = leaderboard.nearby_list[i];
                        if (Singleton<CommonDataManager>.Instance.UserId.Equals(item.user_id))
                        {
                            userIndex = i;
                            UserRankInfo = leaderboard.nearby_list[i];
                            break;
                        }

                    }


                    // The entry just before the user's gives the next rank to reach: with the user
                    // at index 3, NearestScoreLimit and NearestRank come from index 2. At index 0,
                    // or when the user is absent, the old values stay.
                    if (userIndex > 0)
                    {
                        int target = userIndex - 1;
                        if (target >= 0 && target < leaderboard.nearby_list.Count)
                        {
                            NearestScoreLimit = leaderboard.nearby_list[target].score;
                            NearestRank = leaderboard.nearby_list[target].rank;
                        }
                    }
                }

                if (leaderboard.top_list != null && leaderboard.top_list.Count > 0)
                {
                    if (AppConfig.Debug)
                    {//调整分数方便测试
                        // The board has already been cached, so only CurrentLeaderboard carries
                        // this 5; the cache keeps the server's value.
                        leaderboard.top_list[leaderboard.top_list.Count - 1].score = 5;
                    }

                    // The last top_list entry's score becomes the cutoff that UploadEventRecord
                    // compares new bests against.
                    LeardboardLimtScore = leaderboard.top_list[leaderboard.top_list.Count - 1].score;
                    Logger.I("LeardboardLimtScore: " + LeardboardLimtScore, "Logger");
                }

                // Fires after the user's rank and the limits above are worked out.
                if (OnEventLeaderboardLoaded != null)
                {
                    OnEventLeaderboardLoaded(this, EventArgs.Empty);
                }

            },
            null);
        }

        /// <summary>
        /// 上传event数据
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="score">Score.</param>
        public void UploadEventRecord(string eventId, int score, GoalTimeModel scoreSequence)
        {

            string userId = Singleton<CommonDataManager>.Instance.UserId;
            // A failed upload goes only to NetworkManager's default logging, and the board is not
            // refetched.
            networkService.PostEventData(userId, eventId, score, scoreSequence, (resp) =>
            {
                Logger.I("UploadEventRecord Success", "Logger");
                FetchLeaderboard(eventId);
            }, null);

            //记录玩家在该次Event中的最高收集数据，并保存
            int maxIn = Singleton<CommonDataManager>.Instance.getMaxEventScore(eventId);
            if (score > maxIn)
            {
                Singleton<CommonDataManager>.Instance.setMaxEventScore(eventId, score);
                UserMaxScoreUpdate = true;

                // LeardboardLimtScore stays 0 until a board with a top list has loaded, so before
                // then any new best above 0 sets BreakLeardboardLimt.
                if (score > LeardboardLimtScore)
                {
                    BreakLeardboardLimt = true;
                    Logger.I("BreakLeaderboard Success", "Logger");
                }
            }
        }

        public int MaxScoreInEvent(string eventId)
        {
            return Singleton<CommonDataManager>.Instance.getMaxEventScore(eventId);
        }

        /// <summary>
        /// 实时记分数据刷新显示,play界面显示排名上升特效
        /// </summary>
        /// <param name="score"></param>
        public void RefreshPLayScore(int score)
        {
            // Fires OnEventRankUpdate the first time a live score reaches NearestScoreLimit. For
            // example, with a limit of 120, a score of 120 fires it and later scores do not,
            // because HasShow is then true; the log line still runs each time.
            if (NearestScoreLimit >= 0 && score >= NearestScoreLimit)
            {
                if (OnEventRankUpdate != null && !HasShow)
                {
                    HasShow = true;
                    OnEventRankUpdate(this, EventArgs.Empty);
                }
                Logger.I("记录刷新 begin " + UserRankInfo.rank + " : " + NearestRank, "Logger");
            }
        }
    }
}
