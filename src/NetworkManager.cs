/*
 * Sends the game's HTTP requests through BestHTTP to one of two server addresses, chosen by
 * AppConfig.Debug. Each request method first checks the user id, then builds a body and URI. It
 * creates a request whose completion callback runs HandleTextCallback and then removeRequest,
 * registers that request under a string tag with AddRequest, and sends it. The tag is returned so
 * a caller can later pass it to AbortRequest, and the tag map allows one live request per tag.
 * Init must run before any request method, since they use the logger and JSON encoder that only
 * Init assigns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using JetBrains.Annotations;
using Jalsarix.Logger;
using Jalsarix.Network;
using LitJson;

public class NetworkManager : INetworkService
{
    private static object syncRoot = new object();

    /// <summary>
    /// Marked volatile for the double-checked lock in Instance, so a thread that reads a non-null
    /// value outside the lock sees a fully built object.
    /// </summary>
    private static volatile NetworkManager instance;

    #region dependencies

    private ILogger logger;
    private IJsonEncoder jsonEncoder;
    /// <summary>
    /// Read once, when the singleton is built. BaseUriBuilder uses it to pick Debug_ServerAddress
    /// over Offcial_ServerAddress, so changing AppConfig.Debug later has no effect here.
    /// </summary>
    private bool isDebug = AppConfig.Debug;


    /// <summary>
    /// Maps a request tag to its in-flight HTTPRequest. AddRequest adds entries; AbortRequest,
    /// AbortAll, or removeRequest after completion drops them.
    /// </summary>
    private Dictionary<string, HTTPRequest> _HttpRequests = new Dictionary<string, HTTPRequest>();

    #endregion

    private NetworkManager()
    {
    }

    /// <summary>
    /// Built lazily with double-checked locking. The unlocked test skips the lock once the instance
    /// exists, and the test inside the lock stops two threads that both saw null from creating two
    /// instances.
    /// </summary>
    public static NetworkManager Instance
    {
        get
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new NetworkManager();
                    }
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Sets BestHTTP's global connection limit and timeouts from NetworkConst, then creates the
    /// logger at Debug level and the LitJson encoder. Calling it again replaces both objects and
    /// repeats HTTPManager.Setup.
    /// </summary>
    public void Init()
    {
        HTTPManager.Setup();
        HTTPManager.MaxConnectionPerServer = NetworkConst.MaxConnectionPerServer;
        HTTPManager.RequestTimeout = NetworkConst.RequestTimeout;
        HTTPManager.ConnectTimeout = NetworkConst.ConnectionTimeout;

        logger = new DefaultLogger();
        logger.Level = Loglevels.Debug;
        jsonEncoder = new LitJsonEncoder();
    }

    /// <summary>
    /// Aborts each tracked request and then empties the map, so afterwards no tag is registered and
    /// AbortRequest on any old tag does nothing.
    /// </summary>
    public void AbortAll()
    {
        foreach (var httpRequest in _HttpRequests.Values)
        {
            httpRequest.Abort();
        }
        _HttpRequests.Clear();
    }

    public void AbortRequest(string tag)
    {
        HTTPRequest httpRequest;
        // An unknown tag leaves httpRequest null, so aborting a tag that already finished or was
        // never used is a no-op.
        _HttpRequests.TryGetValue(tag, out httpRequest);
        if (httpRequest != null)
        {
            httpRequest.Abort();
            _HttpRequests.Remove(tag);
        }
    }

    /// <summary>
    /// Keeps at most one request per tag. If the tag is already present, the older request is
    /// aborted and removed first, so Dictionary.Add never meets a duplicate key. For example, two
    /// quick UploadUserName calls leave only the second one tracked and running.
    /// </summary>
    private void AddRequest(string tag, HTTPRequest request)
    {
        if (_HttpRequests.ContainsKey(tag))
        {
            AbortRequest(tag);
        }
        _HttpRequests.Add(tag, request);
    }
    private void HandleTextCallback(HTTPRequest request, HTTPResponse response, OnSuccess successCallback, OnFail failCallback)
    {
        // The response is disposed on every path out of this block. A using statement also accepts
        // a null response, and HandleFailRequest checks for one.
        using (response)
        {
            // Success needs both the Finished state and a successful status. A Finished request
            // with, say, status 956 goes to the else branch and is classified by
            // HandleFailRequest.
            if (request.State == HTTPRequestStates.Finished && response.IsSuccess)
            {
                var responseText = response.DataAsText;
                logger.I("Network Response", responseText);
                if (successCallback != null)
                {
                    successCallback(responseText);
                }
                return;
            }
            else
            {
                // A failure is always logged through DefaultFailHander first. The caller's onFail,
                // if given, then gets its own classification of the same request.
                HandleFailRequest(request, response, DefaultFailHander);
                if (failCallback != null)
                {
                    HandleFailRequest(request, response, failCallback);
                }
            }
        }
    }

    /// <summary>
    /// Turns the request state into an ErrorState and a message. When the state gives no answer,
    /// the HTTP status code is checked as well. Both results are then handed to failCallback.
    /// </summary>
    private void HandleFailRequest(HTTPRequest request, HTTPResponse response, OnFail failCallback)
    {
        var errorMsg = string.Empty;
        var errorState = ErrorState.Unknown;

        switch (request.State)
        {
            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                errorState = ErrorState.Error;
                errorMsg = "Request Finished with Error! " + (request.Exception != null ? request.Exception.Message : "No Exception");
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                errorState = ErrorState.Aborted;
                errorMsg = "Request Aborted!";
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                errorState = ErrorState.ConnectionTimedOut;
                errorMsg = "Connection Timed Out!";
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                errorState = ErrorState.TimedOut;
                errorMsg = "Processing the request Timed Out!";
                break;

            default:
                errorState = ErrorState.Unknown;
                errorMsg = "Unknown Error";
                break;
        }
        // Reached only when the state matched none of the cases above, such as a Finished request
        // whose status was not a success. A null response leaves the result as Unknown.
        if (errorState == ErrorState.Unknown && response != null)
        {//response处理
            switch (response.StatusCode)
            {
                // Statuses 955, 956 and 957 each map to their own ErrorState and message. Any
                // other code is written to the static Logger and stays Unknown.
                case 955:
                    errorState = ErrorState.RequestParamError;
                    errorMsg = "game event request param error!";
                    break;
                case 956:
                    errorState = ErrorState.BonusAlreadyGotError;
                    errorMsg = "You can't get same bonus again!";
                    break;
                case 957:
                    errorState = ErrorState.NotQualifiedError;
                    errorMsg = "You are not qualified to get this bonus!";
                    break;
                default:
                    Logger.E("response error: " + response.StatusCode, "Logger");
                    errorState = ErrorState.Unknown;
                    errorMsg = "Unknown Error";
                    break;
            }
        }
        if (failCallback != null)
        {
            // The request URI is appended with no separator, so the message reads "Request
            // Aborted!" followed directly by the URI.
            errorMsg = errorMsg + request.CurrentUri;
            failCallback(errorState, errorMsg);
        }
    }

    private void DefaultFailHander(ErrorState state, string failMsg)
    {
        logger.E("Network Error", failMsg);
    }

    /// <summary>
    /// Runs after the callbacks; removes the tag's entry only once its request has ended, so a
    /// newer live request with the same tag stays abortable.
    /// </summary>
    private void removeRequest(string tag)
    {
        HTTPRequest httpRequest;
        _HttpRequests.TryGetValue(tag, out httpRequest);
        if (httpRequest != null && httpRequest.State >= HTTPRequestStates.Finished)
        {
            _HttpRequests.Remove(tag);
        }
    }

    private UriBuilder BaseUriBuilder
    {
        get
        {
            // Returns a new UriBuilder on each read, so every request starts from the bare server
            // address and chained Path, Query or Encrpt calls never carry over to the next
            // request.
            return new UriBuilder(isDebug ? NetworkConst.Debug_ServerAddress : NetworkConst.Offcial_ServerAddress);
        }
    }

    #region INetworkService implementation

    public string RemoteConfig(string config_name, string config_type, OnSuccess onSuccess, OnFail onFail = null)
    {
        return "RemoteConfig";
    }


    public string UploadUserName(string userId, string newName, OnSuccess onSuccess, OnFail onFail = null)
    {
        var tag = "UploadUserName";
        // With a null or empty userId the method returns its tag at once: nothing is sent, nothing
        // is registered, and neither callback is ever called. Every request method below follows
        // the same rule.
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        var parms = new UserInfoPostData(newName);
        // The body is encoded once and used twice, for Encrpt on the URI and as the raw POST
        // bytes, so both are built from the same text.
        string postBody = jsonEncoder.Encode(parms);
        logger.I("Network body", postBody);
        Uri uri = BaseUriBuilder.Path("/user/" + userId).Encrpt(postBody).Uri;
        logger.I("Network url:", uri.ToString());

        // The callback classifies the reply before calling removeRequest, so onSuccess or onFail
        // runs while the tag is still registered.
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, resp) =>
        {
            HandleTextCallback(req, resp, onSuccess, onFail);
            removeRequest(tag);
        });
        request.RawData = Encoding.UTF8.GetBytes(postBody);
        request.AddHeader("Content-Type", "application/json");
        // Registered before Send, so the tag is already in the map when the completion callback
        // calls removeRequest.
        AddRequest(tag, request);
        request.Send();
        return tag;
    }

    public string BindSNSService(string userId, string snsplatform, string authToken, OnSuccess onSuccess, OnFail onFail = null)
    {
        var tag = "BindSNSService";
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        // The auth token and platform go only in the body. The URI uses the same /user/{userId}
        // path as UploadUserName, PostAppFlyerInfo and UpdateUserInfo, which differ only in their
        // bodies.
        var parms = new SnsBindPostData(authToken, snsplatform);
        string postBody = jsonEncoder.Encode(parms);
        // The body holds the auth token, so only the platform is logged.
        logger.I("Network body", "sns_platform: " + snsplatform);
        Uri uri = BaseUriBuilder.Path("/user/" + userId).Encrpt(postBody).Uri;
        logger.I("Network url:", uri.ToString());

        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, resp) =>
        {
            HandleTextCallback(req, resp, onSuccess, onFail);
            removeRequest(tag);
        });
        request.RawData = Encoding.UTF8.GetBytes(postBody);
        request.AddHeader("Content-Type", "application/json");
        AddRequest(tag, request);
        request.Send();
        return tag;
    }

    public string GameEvent(string userId, [NotNull] OnSuccess onSuccess, OnFail onFail = null)
    {
        // Unlike the other methods, this one throws on a missing onSuccess. The check runs before
        // the userId test, so it throws even when no request would be sent.
        if (onSuccess == null)
        {
            throw new ArgumentNullException("onSuccess");
        }
        var tag = "GameEvent";
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        Uri uri = BaseUriBuilder.Path("/tbc/game_event/event_feeds/" + userId).Uri;
        logger.I("Network url:", uri.ToString());

        // No HTTP method is given, so this is a GET request with no body. Only the client name and
        // version headers are added.
        HTTPRequest request = new HTTPRequest(uri, (req, resp) =>
        {
            HandleTextCallback(req, resp, (responseText) =>
            {
                if (onSuccess != null)
                {
                    onSuccess(responseText);
                }
            }, onFail);
            removeRequest(tag);
        });
        request.AddHeader(NetworkConst.KEY_CLIENT_NAME, NetworkConst.ClientName);
        request.AddHeader(NetworkConst.KEY_CLIENT_VERSION, NetworkConst.ClientVersion);
        AddRequest(tag, request);
        request.Send();
        return tag;
    }

    public string Leaderboard(string userId, string eventId, OnSuccess onSuccess, OnFail onFail = null)
    {
        // The event id is part of the tag, so leaderboards for different events can load side by
        // side, while a repeat request for the same event aborts the earlier one. For example,
        // eventId "e1" gives the tag "Leaderboarde1".
        var tag = "Leaderboard" + eventId;
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        // The user id goes in the path and the event id in the event_id query parameter.
        Uri uri = BaseUriBuilder
            .Path("/tbc/game_event/leader_board/" + userId)
            .Query("event_id", eventId)
            .Uri;
        logger.I("Network url:", uri.ToString());

        HTTPRequest request = new HTTPRequest(uri, (req, resp) =>
        {
            HandleTextCallback(req, resp, onSuccess, onFail);
            removeRequest(tag); 
        });
        request.AddHeader(NetworkConst.KEY_CLIENT_NAME, NetworkConst.ClientName);
        request.AddHeader(NetworkConst.KEY_CLIENT_VERSION, NetworkConst.ClientVersion);
        AddRequest(tag, request);
        request.Send();
        return tag;
    }

    public string PostEventData(string userId, string eventId, int score, GoalTimeModel scoreSequence, OnSuccess onSuccess, OnFail onFail = null)
    {
        // As with Leaderboard, the tag includes eventId, so a second upload for the same event
        // cancels the first one if it is still in flight.
        var tag = "PostEventData" + eventId;
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        EventScorePostData parms = new EventScorePostData(eventId, score);
        // scoreSequence must not be null, because its recordList is copied into the body before
        // anything is sent.
        parms.score_sequence = scoreSequence.recordList;
        string postBody = jsonEncoder.Encode(parms);
        logger.I("Network body", postBody);
        Uri uri = BaseUriBuilder.Path("/tbc/game_event/update_score/" + userId).Encrpt(postBody).Uri;
        logger.I("Network url:", uri.ToString());

        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, resp) =>
        {
            HandleTextCallback(req, resp, onSuccess, onFail);
            removeRequest(tag);
        });
        request.RawData = Encoding.UTF8.GetBytes(postBody);
        request.AddHeader("Content-Type", "application/json");
        AddRequest(tag, request);
        request.Send();
        return tag;
    }

    public string PostClassicScore(string userId, int score, GoalTimeModel scoreSequence, OnSuccess onSuccess, OnFail onFail = null)
    {
        // The tag is fixed, so a new classic score upload aborts any earlier one still in flight.
        // As in PostEventData, scoreSequence must not be null.
        var tag = "PostClassicScore";
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        ClassicScorePostData parms = new ClassicScorePostData(score);
        parms.score_sequence = scoreSequence.recordList;
        string postBody = jsonEncoder.Encode(parms);
        logger.I("Network body", postBody);
        Uri uri = BaseUriBuilder.Path("/tbc/leader_board/update_highest_score/" + userId).Encrpt(postBody).Uri;
        logger.I("Network url:", uri.ToString());

        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, resp) =>
        {
            HandleTextCallback(req, resp, onSuccess, onFail);
            removeRequest(tag);
        });
        request.RawData = Encoding.UTF8.GetBytes(postBody);
        request.AddHeader("Content-Type", "application/json");
        AddRequest(tag, request);
        request.Send();
        return tag;
    }


    public string PostAppFlyerInfo (string userId, JsonData appFlyerData, OnSuccess onSuccess, OnFail onFail = null)
    {
        var tag = "PostAppFlyerInfo";
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        // This body is built directly as LitJson JsonData rather than through jsonEncoder. Beside
        // the supplied data it carries the client name, client version, a UTC millisecond
        // timestamp and an action name.
        JsonData parms = new JsonData();
        parms["client_name"] = NetworkConst.ClientName;
        parms["client_version"] = NetworkConst.ClientVersion;
        parms["timestamp"] = TimeUtils.GetCurrentUTCMilliSeconds();
        parms["appsflyer_info"] = appFlyerData;
        parms["action"] = "update_appsflyer_info";

        string postBody = parms.ToJson();

        logger.I("Network body", postBody);
        Uri uri = BaseUriBuilder.Path("/user/" + userId).Encrpt(postBody).Uri;
        logger.I("Network url:", uri.ToString());

        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, resp) =>
            {
                HandleTextCallback(req, resp, onSuccess, onFail);
                removeRequest(tag);
            });
        request.RawData = Encoding.UTF8.GetBytes(postBody);
        request.AddHeader("Content-Type", "application/json");
        AddRequest(tag, request);
        request.Send();
        return tag;
    }
 //用户数据更新统一接口：目前是用于用户ABtest
    public string UpdateUserInfo (string userId, string category, OnSuccess onSuccess, OnFail onFail = null)
    {
        var tag = "UpdateUserInfo";
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        // Builds a body of the form
        // {"client_name":…,"client_version":…,"timestamp":…,"action":"update_user","user":{"category":category}}
        // and posts it to /user/{userId}.
        JsonData parms = new JsonData();
        parms["client_name"] = NetworkConst.ClientName;
        parms["client_version"] = NetworkConst.ClientVersion;
        parms["timestamp"] = TimeUtils.GetCurrentUTCMilliSeconds();
        parms["action"] = "update_user";
        // The nested user object must exist before its category key can be assigned on the next
        // line.
        parms["user"] = new JsonData();
        parms["user"]["category"] = category;


        string postBody = parms.ToJson();

        logger.I("UpdateUserInfo Network body ", postBody);
        Uri uri = BaseUriBuilder.Path("/user/" + userId).Encrpt(postBody).Uri;
        logger.I("UpdateUserInfo Network url:", uri.ToString());

        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Post, (req, resp) =>
            {
                HandleTextCallback(req, resp, onSuccess, onFail);
                removeRequest(tag);
            });
        request.RawData = Encoding.UTF8.GetBytes(postBody);
        request.AddHeader("Content-Type", "application/json");
        AddRequest(tag, request);
        request.Send();
        return tag;

    }

    public string ClassicLeaderboard (string userId, OnSuccess onSuccess, OnFail onFail = null)
    {
        // Like GameEvent, this is a GET request with client headers. A null onSuccess is tolerated
        // here because the wrapper below checks it.
        var tag = "ClassicLeaderboard";
        if (string.IsNullOrEmpty(userId))
        {
            return tag;
        }
        Uri uri = BaseUriBuilder
            .Path("/tbc/leader_board/highest_score/" + userId)
            .Uri;
        logger.I("Network url:", uri.ToString());

        HTTPRequest request = new HTTPRequest(uri, (req, resp) =>
            {
                HandleTextCallback(req, resp, (responseText) =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess(responseText);
                    }
                }, onFail);
                removeRequest(tag); 
            });
        request.AddHeader(NetworkConst.KEY_CLIENT_NAME, NetworkConst.ClientName);
        request.AddHeader(NetworkConst.KEY_CLIENT_VERSION, NetworkConst.ClientVersion);
        AddRequest(tag, request);
        request.Send();
        return tag;
    }

    #endregion

}
