/*
 * Stands in for the network service by answering every call locally instead of sending anything.
 * The read calls pass the raw text of a bundled resource to onSuccess, and the write calls pass
 * the string "success". These callbacks run synchronously, before the method returns, and onFail
 * is never called. Each method returns its own name as the request tag.
 */
using Jalsarix.Network;
using UnityEngine;

public class DebugNetworkManager : Singleton<DebugNetworkManager>, INetworkService
{
    #region dependencies
    #endregion

    public DebugNetworkManager()
    {
    }

    #region INetworkService implementation

    public string BindSNSService (string userId, string snsplatform, string authToken, OnSuccess onSuccess, OnFail onFail = null)
    {
        onSuccess("success");
        return "BindSNSService";
    }

    public string GameEvent (string userId, OnSuccess onSuccess, OnFail onFail = null)
    {
        // Resources.Load returns null when the asset is absent, so this reply needs
        // Configs/EventInfoTest in a Resources folder; the text goes to onSuccess unparsed.
        TextAsset resource = Resources.Load("Configs/EventInfoTest") as TextAsset;
        onSuccess(resource.text);
        return "GameEvent";
    }

    public string Leaderboard (string userId, string eventId, OnSuccess onSuccess, OnFail onFail = null)
    {
        TextAsset resource = Resources.Load("Configs/EventLeaderboardTest") as TextAsset;
        onSuccess(resource.text);
        return "Leaderboard";
    }

    public string PostEventData(string userId, string eventId, int score, GoalTimeModel scoreSequence, OnSuccess onSuccess, OnFail onFail = null)
    {
        onSuccess("success");
        return "PostEventData";
    }

    public string PostClassicScore (string userId, int score, GoalTimeModel scoreSequence, OnSuccess onSuccess, OnFail onFail = null)
    {
        return "PostClassicScore";
    }

    public string ClassicLeaderboard (string userId, OnSuccess onSuccess, OnFail onFail = null)
    {
        return "ClassicLeaderboard";
    }
    
    public string RemoteConfig(string config_name, string config_type, OnSuccess onSuccess, OnFail onFail = null)
    {
        // The same data/json asset answers whatever config_name and config_type ask for.
        TextAsset resource = Resources.Load("data/json") as TextAsset;
        onSuccess(resource.text);
        return "RemoteConfig";
    }

    public string UploadUserName(string userId, string newName, OnSuccess onSuccess, OnFail onFail = null)
    {
        onSuccess("success");
        return "UploadUserName";
    }

    #endregion

}
