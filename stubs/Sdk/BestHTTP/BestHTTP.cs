// Stand-in for BestHTTP (the Unity HTTP plugin): the members the game calls, over System.Net.Http.HttpClient, with callbacks posted to the engine's main thread; while Application.internetReachability reports no network a request ends in Error unsent.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        Get,
        Post
    }

    public enum HTTPRequestStates
    {
        // Made, not sent yet.
        Initial,
        // Sent, no answer yet.
        Processing,
        // An answer arrived, whatever its status code; Response is set.
        Finished,
        // The request failed (for example the connection was refused); Exception is set.
        Error,
        // Abort() was called before an answer arrived.
        Aborted,
        // Connecting took longer than HTTPManager.ConnectTimeout.
        ConnectionTimedOut,
        // The whole request took longer than HTTPManager.RequestTimeout.
        TimedOut
    }

    /// <summary>
    /// Global settings; the connection pool is built on the next request after one of them changes.
    /// </summary>
    public static class HTTPManager
    {
        private static readonly object sync = new object();
        private static HttpClient client;
        private static byte clientMaxConnections;
        private static TimeSpan clientConnectTimeout;

        public static byte MaxConnectionPerServer { get; set; } = 4;

        public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);

        public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Nothing to prepare: the pool is built lazily with the settings in effect at send time.
        /// </summary>
        public static void Setup()
        {
        }

        internal static HttpClient Client
        {
            get
            {
                lock (sync)
                {
                    if (client == null || clientMaxConnections != MaxConnectionPerServer || clientConnectTimeout != ConnectTimeout)
                    {
                        // The old client is left to its requests still in flight.
                        clientMaxConnections = MaxConnectionPerServer;
                        clientConnectTimeout = ConnectTimeout;
                        SocketsHttpHandler handler = new SocketsHttpHandler
                        {
                            UseProxy = false,
                            UseCookies = false,
                            MaxConnectionsPerServer = clientMaxConnections == 0 ? int.MaxValue : clientMaxConnections,
                            ConnectTimeout = clientConnectTimeout > TimeSpan.Zero ? clientConnectTimeout : Timeout.InfiniteTimeSpan
                        };
                        client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
                    }
                    return client;
                }
            }
        }
    }

    /// <summary>
    /// One request. Send() runs it in the background; the callback runs once, on the engine's main
    /// thread, with the final State. With no network it is not sent and ends in Error.
    /// </summary>
    public class HTTPRequest
    {
        private readonly object sync = new object();
        private readonly HTTPMethods method;
        private readonly OnRequestFinishedDelegate callback;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private readonly CancellationTokenSource abortSource = new CancellationTokenSource();
        private HTTPRequestStates state = HTTPRequestStates.Initial;
        private HTTPResponse response;
        private Exception exception;
        private Uri currentUri;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            currentUri = uri;
            method = methodType;
            this.callback = callback;
        }

        public HTTPRequestStates State
        {
            get
            {
                lock (sync)
                {
                    return state;
                }
            }
        }

        public Exception Exception
        {
            get
            {
                lock (sync)
                {
                    return exception;
                }
            }
        }

        /// <summary>
        /// The request URI; after redirects, the last one followed.
        /// </summary>
        public Uri CurrentUri
        {
            get
            {
                lock (sync)
                {
                    return currentUri;
                }
            }
        }

        /// <summary>
        /// The body sent as is.
        /// </summary>
        public byte[] RawData { get; set; }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            lock (sync)
            {
                if (state != HTTPRequestStates.Initial)
                {
                    return this;
                }
                state = HTTPRequestStates.Processing;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Finish(HTTPRequestStates.Error, null, new HttpRequestException("Network is unreachable"), null);
                return this;
            }
            HttpClient client = HTTPManager.Client;
            TimeSpan timeout = HTTPManager.RequestTimeout;
            HttpRequestMessage message = BuildMessage();
            Task.Run(() => RunAsync(client, message, timeout));
            return this;
        }

        /// <summary>
        /// Stops a request that has not finished; its callback then runs once with state Aborted and
        /// no response. Does nothing once the request has finished.
        /// </summary>
        public void Abort()
        {
            lock (sync)
            {
                if (state != HTTPRequestStates.Initial && state != HTTPRequestStates.Processing)
                {
                    return;
                }
                state = HTTPRequestStates.Aborted;
            }
            abortSource.Cancel();
            Engine.Post(Deliver);
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, currentUri);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent((byte[])RawData.Clone());
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Content headers such as Content-Type are refused on the request and go to the body.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        private async Task RunAsync(HttpClient client, HttpRequestMessage message, TimeSpan timeout)
        {
            using (CancellationTokenSource timeoutSource = new CancellationTokenSource())
            using (CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(abortSource.Token, timeoutSource.Token))
            using (message)
            {
                if (timeout > TimeSpan.Zero)
                {
                    timeoutSource.CancelAfter(timeout);
                }
                try
                {
                    using (HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, linked.Token).ConfigureAwait(false))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync(linked.Token).ConfigureAwait(false);
                        Uri finalUri = answer.RequestMessage != null ? answer.RequestMessage.RequestUri : null;
                        Finish(HTTPRequestStates.Finished, new HTTPResponse((int)answer.StatusCode, data), null, finalUri);
                    }
                }
                catch (Exception e)
                {
                    HTTPRequestStates failState;
                    if (timeoutSource.IsCancellationRequested)
                    {
                        failState = HTTPRequestStates.TimedOut;
                    }
                    else if (IsConnectTimeout(e))
                    {
                        failState = HTTPRequestStates.ConnectionTimedOut;
                    }
                    else
                    {
                        failState = HTTPRequestStates.Error;
                    }
                    Finish(failState, null, e, null);
                }
            }
        }

        /// <summary>
        /// SocketsHttpHandler reports its ConnectTimeout as a cancellation wrapping a TimeoutException.
        /// </summary>
        private static bool IsConnectTimeout(Exception e)
        {
            if (!(e is OperationCanceledException))
            {
                return false;
            }
            for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                if (inner is TimeoutException)
                {
                    return true;
                }
            }
            return false;
        }

        private void Finish(HTTPRequestStates finalState, HTTPResponse finalResponse, Exception error, Uri finalUri)
        {
            lock (sync)
            {
                // An Abort() that came first has already set the state and posted the callback.
                if (state != HTTPRequestStates.Processing)
                {
                    return;
                }
                state = finalState;
                response = finalResponse;
                exception = error;
                if (finalUri != null)
                {
                    currentUri = finalUri;
                }
            }
            Engine.Post(Deliver);
        }

        private void Deliver()
        {
            if (callback != null)
            {
                HTTPResponse finalResponse;
                lock (sync)
                {
                    finalResponse = response;
                }
                callback(this, finalResponse);
            }
        }
    }

    /// <summary>
    /// The answer of a finished request; the body has been read in full.
    /// </summary>
    public class HTTPResponse : IDisposable
    {
        private readonly byte[] data;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            this.data = data;
        }

        public int StatusCode { get; }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public string DataAsText
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
        }

        /// <summary>
        /// Nothing to release: no stream stays open once the body is read.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
