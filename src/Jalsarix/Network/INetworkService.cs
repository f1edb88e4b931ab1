namespace Jalsarix.Network
{
    /// <summary>
    /// The game server's event calls. Each returns the tag of its request; a request with the same
    /// tag replaces the one still in flight.
    /// </summary>
    public interface INetworkService
    {
        string GameEvent(string userId, OnSuccess onSuccess, OnFail onFail = null);

        string Leaderboard(string userId, string eventId, OnSuccess onSuccess, OnFail onFail = null);

        string PostEventData(string userId, string eventId, int score, GoalTimeModel scoreSequence, OnSuccess onSuccess, OnFail onFail = null);
    }
}
