/*
 * Plain data models for events and their leaderboards: event info with a config and start and
 * deadline timestamps, plus top and nearby ranking lists.
 */
using System;
using System.Collections.Generic;
using RenveVel;
using LitJson;
using UnityEngine;

public sealed class EventConfigModel
{
    public int eventType { get; set; }
    public String eventMsg { get; set; }
}
public sealed class EventInfoModel
{
    public String event_id;
    public String title;
    public String desc;
    public String status;
    public EventConfigModel config;
    public long start_timestamp;
    public long deadline_timestamp;

    public override string ToString()
    {
        return string.Format("event_id:{0} desc:{1} title:{2} status{3}", event_id, desc, title, status);
    }

    public bool isOpen
    {
        get
        {
            // Both differences use integer division by 1000, which truncates toward zero. For
            // example, 500 units before the start gives -500/1000 = 0, so the event already reads
            // as open.
            long startDiff = (TimeUtils.GetCurrentUTCMilliSeconds() - start_timestamp) / 1000;
            long deadlineDiff = (deadline_timestamp - TimeUtils.GetCurrentUTCMilliSeconds()) / 1000;
            // Open means the current time lies between the start and the deadline, with both ends
            // included.
            return startDiff >= 0 && deadlineDiff >= 0;
        }
    }
}
public sealed class EventLeaderboard
{
    public List<EventLeaderboardItem> top_list;
    public List<EventLeaderboardItem> nearby_list;

    public long totalPlayCount = 0;
    public long lastUpdateTime = 0;
}
public sealed class EventLeaderboardItem
{
    public String user_id;
    public String user_name;
    public int rank;
    public int score;
}
