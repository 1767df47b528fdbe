// Stand-in for the BestHTTP client: a request sent through System.Net.Http.HttpClient whose
// callback runs on the game's main thread (it is queued and run from the engine's frame loop,
// UnityEngine.EngineLoop.Ticked, as the library runs callbacks from its own Update). The end state
// is the library's: Finished (any HTTP answer), ConnectionTimedOut (no connection within
// HTTPManager.ConnectTimeout), TimedOut (no answer within HTTPManager.RequestTimeout), Error (e.g.
// the connection refused). While requests are out, a frame lasts at least its simulated length in
// real time, so the network's time and the simulated clock go together as in the engine.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    /// <summary>Stand-in settings (the library's defaults): the connect and request time limits.</summary>
    public static class HTTPManager
    {
        public static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string DataAsText { get; internal set; }
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectCallback = Connect }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static readonly ConcurrentQueue<HTTPRequest> finished = new ConcurrentQueue<HTTPRequest>();
        static readonly AutoResetEvent arrived = new AutoResetEvent(false);
        static int outstanding; // requests sent and not yet finished

        static readonly HttpRequestOptionsKey<HTTPRequest> Key = new HttpRequestOptionsKey<HTTPRequest>("BestHTTP.request");

        CancellationTokenSource limit;
        volatile bool connectTimedOut;

        readonly Uri uri;
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Interlocked.Increment(ref outstanding);
            // Subscribed again on every send, as a reset of the engine loop may have cleared it.
            UnityEngine.EngineLoop.Ticked -= RunFinished;
            UnityEngine.EngineLoop.Ticked += RunFinished;
            Task.Run(Fetch);
            return this;
        }

        // Opens the connection within HTTPManager.ConnectTimeout; past it the request that asked for the
        // connection ends ConnectionTimedOut.
        static async ValueTask<Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
        {
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using (var limit = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                limit.CancelAfter(HTTPManager.ConnectTimeout);
                try { await socket.ConnectAsync(context.DnsEndPoint, limit.Token); }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    socket.Dispose();
                    if (context.InitialRequestMessage.Options.TryGetValue(Key, out HTTPRequest request))
                    {
                        request.connectTimedOut = true;
                        request.limit.Cancel();
                    }
                    throw;
                }
                catch { socket.Dispose(); throw; }
            }
            return new NetworkStream(socket, true);
        }

        async Task Fetch()
        {
            using (limit = new CancellationTokenSource(HTTPManager.RequestTimeout))
            {
                try
                {
                    var message = new HttpRequestMessage(HttpMethod.Get, uri);
                    message.Options.Set(Key, this);
                    using (var answer = await client.SendAsync(message, limit.Token))
                    {
                        Response = new HTTPResponse
                        {
                            StatusCode = (int)answer.StatusCode,
                            DataAsText = await answer.Content.ReadAsStringAsync(limit.Token)
                        };
                    }
                    State = HTTPRequestStates.Finished;
                }
                catch (Exception e)
                {
                    Exception = e;
                    State = connectTimedOut ? HTTPRequestStates.ConnectionTimedOut
                        : limit.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
                }
            }
            finished.Enqueue(this);
            Interlocked.Decrement(ref outstanding);
            arrived.Set();
        }

        static void RunFinished()
        {
            // Nothing to hand over yet but requests out: this frame lasts its real length or until one ends.
            if (finished.IsEmpty && Volatile.Read(ref outstanding) > 0)
                arrived.WaitOne(TimeSpan.FromSeconds(UnityEngine.EngineLoop.FrameStep));
            while (finished.TryDequeue(out var request))
            {
                try
                {
                    if (request.callback != null)
                        request.callback(request, request.Response);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
