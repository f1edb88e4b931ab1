namespace Jalsarix.Network
{
    /// <summary>
    /// The game server calls. Each returns the tag of its request; a request with the same tag
    /// replaces the one still in flight.
    /// </summary>
    public interface INetworkService
    {
        string BindSNSService(string userId, string snsplatform, string authToken, OnSuccess onSuccess, OnFail onFail = null);

        string GameEvent(string userId, OnSuccess onSuccess, OnFail onFail = null);

        string Leaderboard(string userId, string eventId, OnSuccess onSuccess, OnFail onFail = null);

        string PostEventData(string userId, string eventId, int score, GoalTimeModel scoreSequence, OnSuccess onSuccess, OnFail onFail = null);

        string PostClassicScore(string userId, int score, GoalTimeModel scoreSequence, OnSuccess onSuccess, OnFail onFail = null);

        string ClassicLeaderboard(string userId, OnSuccess onSuccess, OnFail onFail = null);

        string RemoteConfig(string config_name, string config_type, OnSuccess onSuccess, OnFail onFail = null);

        string UploadUserName(string userId, string newName, OnSuccess onSuccess, OnFail onFail = null);
    }
}
