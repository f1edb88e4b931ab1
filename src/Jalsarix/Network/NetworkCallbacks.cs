namespace Jalsarix.Network
{
    /// <summary>
    /// Called with the response body of a request the server answered with a 2xx status.
    /// </summary>
    public delegate void OnSuccess(string response);

    /// <summary>
    /// Called when a request did not succeed; msg ends with the request URI.
    /// </summary>
    public delegate void OnFail(ErrorState state, string msg);

    /// <summary>
    /// Why a request failed: the transport states first, then the game server's own codes, which
    /// it sends as the HTTP status (955, 956, 957).
    /// </summary>
    public enum ErrorState
    {
        Unknown,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut,
        // 955: a request parameter is missing or wrong, or the signature does not match the body.
        RequestParamError,
        // 956: the bonus was already taken.
        BonusAlreadyGotError,
        // 957: the user may not take part (for example an event that is not open).
        NotQualifiedError
    }
}
