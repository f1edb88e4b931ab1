using System.Collections.Generic;

/// <summary>
/// Body of the user name update. The field names are the server's JSON keys.
/// </summary>
public class UserInfoPostData
{
    public string user_name;

    public UserInfoPostData(string userName)
    {
        user_name = userName;
    }
}

/// <summary>
/// Body of the SNS account binding.
/// </summary>
public class SnsBindPostData
{
    public string auth_token;
    public string sns_platform;

    public SnsBindPostData(string authToken, string snsPlatform)
    {
        auth_token = authToken;
        sns_platform = snsPlatform;
    }
}

/// <summary>
/// Body of an event score upload, with the goal times of the round.
/// </summary>
public class EventScorePostData
{
    public string event_id;
    public int score;
    public List<GoalTimeRecord> score_sequence;

    public EventScorePostData(string eventId, int score)
    {
        event_id = eventId;
        this.score = score;
    }
}

/// <summary>
/// Body of a classic best score upload, with the goal times of the round.
/// </summary>
public class ClassicScorePostData
{
    public int score;
    public List<GoalTimeRecord> score_sequence;

    public ClassicScorePostData(int score)
    {
        this.score = score;
    }
}
