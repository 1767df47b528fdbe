// Stand-in for the BestHTTP client: a request sent through System.Net.Http.HttpClient whose
// callback runs on the game's main thread (it is queued and run from the engine's frame loop,
// UnityEngine.EngineLoop.Ticked, as the library runs callbacks from its own Update).
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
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

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public string DataAsText { get; internal set; }
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        static readonly ConcurrentQueue<HTTPRequest> finished = new ConcurrentQueue<HTTPRequest>();

        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            this.callback = callback;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        /// <summary>Body sent with a Post.</summary>
        public byte[] RawData { get; set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            // Subscribed again on every send, as a reset of the engine loop may have cleared it.
            UnityEngine.EngineLoop.Ticked -= RunFinished;
            UnityEngine.EngineLoop.Ticked += RunFinished;
            Task.Run(Fetch);
            return this;
        }

        async Task Fetch()
        {
            try
            {
                var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
                if (RawData != null)
                    message.Content = new ByteArrayContent(RawData);
                using (var answer = await client.SendAsync(message))
                {
                    Response = new HTTPResponse
                    {
                        StatusCode = (int)answer.StatusCode,
                        DataAsText = await answer.Content.ReadAsStringAsync()
                    };
                }
                State = HTTPRequestStates.Finished;
            }
            catch (TaskCanceledException e)
            {
                Exception = e;
                State = HTTPRequestStates.TimedOut;
            }
            catch (Exception e)
            {
                Exception = e;
                State = HTTPRequestStates.Error;
            }
            finished.Enqueue(this);
        }

        static void RunFinished()
        {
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
