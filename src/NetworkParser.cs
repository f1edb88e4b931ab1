/*
 * Static helpers that turn JSON strings from the server into leaderboard and event models with
 * LitJson. Each reads only the keys that are present, catches and logs exceptions with Logger.E,
 * and returns whatever it filled before a failure. Leaderboard lists go through
 * ParseEventLeaderboardList, which builds each entry with ParseLeaderboardItem.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// @Class Name : NetworkParser
/// @Description : network parser
/// @Description : 解析器类
/// </summary>
public sealed class NetworkParser
{
    public static int ParseClassicLeaderboard(string json)
    {
        // Stays 0 when score_info or score is missing or the cast throws.
        int ret = 0;
        try
        {
            JsonData jsonData = JsonMapper.ToObject(json);
            if (jsonData.ContainsKey("score_info"))
            {
                if (jsonData["score_info"].ContainsKey("score"))
                {
                    ret = (int)jsonData["score_info"]["score"];
                }
            }
        }
        catch (Exception e)
        {
            Logger.E("leaderBoardError ", e, "Logger");
        }
        return ret;
    }

    public static EventInfoModel ParseEventInfo(string json)
    {
        EventInfoModel eventInfo = new EventInfoModel();
        try
        {
            JsonData jsonData = JsonMapper.ToObject(json);
            // Only a missing current_event gives null; an exception later on returns the partly
            // filled model instead.
            if (jsonData.ContainsKey("current_event"))
            {
                JsonData currentEvent = jsonData["current_event"];
                if (currentEvent.ContainsKey("event_id"))
                {
                    eventInfo.event_id = (string)currentEvent["event_id"];
                }
                if (currentEvent.ContainsKey("title"))
                {
                    eventInfo.title = (string)currentEvent["title"];
                }
                if (currentEvent.ContainsKey("desc"))
                {
                    eventInfo.desc = (string)currentEvent["desc"];
                }
                if (currentEvent.ContainsKey("status"))
                {
                    eventInfo.status = (string)currentEvent["status"];
                }
                if (currentEvent.ContainsKey("config"))
                {
                    JsonData config = currentEvent["config"];
                    if (config.ContainsKey("rule"))
                    {
                        // config is assigned only when a rule exists; otherwise this method leaves
                        // it untouched.
                        JsonData rule = currentEvent["config"]["rule"];
                        eventInfo.config = new EventConfigModel();
                        if (rule.ContainsKey("type"))
                        {
                            eventInfo.config.eventType = (int)rule["type"];
                        }
                        if (rule.ContainsKey("message"))
                        {
                            eventInfo.config.eventMsg = (string)rule["message"];
                        }
                    }
                }

                if (currentEvent.ContainsKey("start_timestamp"))
                {
                    eventInfo.start_timestamp = (long)currentEvent["start_timestamp"];
                }

                if (currentEvent.ContainsKey("deadline_timestamp"))
                {
                    eventInfo.deadline_timestamp = (long)currentEvent["deadline_timestamp"];
                }
            }
            else
            {
                return null;
            }
        }
        catch (Exception e)
        {
            Logger.E("EventInfoModel", e, "Logger");
        }
        return eventInfo;
    }

    public static EventLeaderboard ParseLeaderboardData(string json)
    {
        EventLeaderboard leaderboard = new EventLeaderboard();
        try
        {
            JsonData jsonData = JsonMapper.ToObject(json);
            if (jsonData.ContainsKey("top_list"))
            {
                JsonData topList = jsonData["top_list"];
                leaderboard.top_list = ParseEventLeaderboardList(topList);
            }
            if (jsonData.ContainsKey("nearby_list"))
            {
                JsonData nearbyList = jsonData["nearby_list"];
                leaderboard.nearby_list = ParseEventLeaderboardList(nearbyList);
            }
            if (jsonData.ContainsKey("total_player_count"))
            {
                // Going through ToString and long.Parse accepts the number whether LitJson stored
                // it as an int or a long.
                long totalPlayerCount = long.Parse(jsonData["total_player_count"].ToString());
                leaderboard.totalPlayCount = totalPlayerCount;
            }
            if (jsonData.ContainsKey("last_update_timestamp"))
            {
                leaderboard.lastUpdateTime = long.Parse(jsonData["last_update_timestamp"].ToString());
            }
        }
        catch (Exception e)
        {
            Logger.E("EventInfoModel", e, "Logger");
        }
        return leaderboard;
    }

    private static List<EventLeaderboardItem> ParseEventLeaderboardList(JsonData jsonData)
    {
        // The capacity is only a starting size; a non-array input gives an empty list, never null.
        List<EventLeaderboardItem> ret = new List<EventLeaderboardItem>(10);

        if (jsonData.IsArray)
        {
            int count = jsonData.Count;
            for (int i = 0; i < count; ++i)
            {
                JsonData json = jsonData[i];
                ret.Add(ParseLeaderboardItem(json));
            }
        }

        return ret;
    }

    /// <summary>
    /// Builds one entry; fields absent from the JSON stay unset. Exceptions are not caught here and
    /// reach ParseLeaderboardData's catch, which keeps the fields it had already filled.
    /// </summary>
    private static EventLeaderboardItem ParseLeaderboardItem(JsonData json)
    {
        EventLeaderboardItem leaderboardItem = new EventLeaderboardItem();
        if (json.ContainsKey("user_id"))
        {
            leaderboardItem.user_id = (string)json["user_id"];
        }

        string userName = string.Empty;
        if (json.ContainsKey("user_name"))
        {
            userName = (string)json["user_name"];
        }
        else
        {
            userName = leaderboardItem.user_id;
            // Unnamed users get a name from the last nine characters of their id, so
            // "abcdefghijkl" becomes "User_defghijkl", while ids of nine or fewer characters are
            // used unchanged.
            if (userName.Length > 9)
            {
                userName = "User_" + userName.Substring(Math.Max(0, userName.Length - 9), 9);
            }
        }
        leaderboardItem.user_name = userName;

        if (json.ContainsKey("rank"))
        {
            leaderboardItem.rank = (int)json["rank"];
        }
        if (json.ContainsKey("score_number_part"))
        {
            String score = (string)json["score_number_part"];
            // The score arrives as a string and is parsed with the invariant culture, so a dot is
            // the decimal separator on any device; the int cast truncates, so "1234.9" gives 1234.
            double result = double.Parse(score, CultureInfo.InvariantCulture);
            leaderboardItem.score = (int)result;
        }
        return leaderboardItem;
    }
}
