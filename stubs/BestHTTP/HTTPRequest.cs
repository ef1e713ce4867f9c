// Stand-in for the BestHTTP library: HTTP requests over one shared HttpClient (file:// read from disk),
// run off the main thread, with callbacks posted back to the engine's main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    // Order matters: callers compare with `<`.
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public sealed class HTTPRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public Uri Uri { get; private set; }
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; } = 4096;
        public OnRequestFinishedDelegate Callback { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        readonly HTTPMethods method;
        readonly bool disableCache;
        HTTPResponse response;
        List<KeyValuePair<string, string>> fields;
        CancellationTokenSource cts;
        int generation; // bumped by Send and Abort; posts of an older run are dropped
        SynchronizationContext main;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }
        public HTTPRequest(Uri uri, bool isKeepAlive, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, isKeepAlive, false, callback) { }
        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, isKeepAlive, disableCache, callback) { }
        /// <summary>
        /// isKeepAlive is ignored in this stub, and every request goes through one shared
        /// HttpClient; in BestHTTP the flag decides whether the connection stays open after the
        /// response.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods method, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri; this.method = method; this.disableCache = disableCache; Callback = callback;
        }

        public void AddField(string name, string value)
        {
            if (fields == null) fields = new List<KeyValuePair<string, string>>();
            fields.Add(new KeyValuePair<string, string>(name, value));
        }

        bool InFlight { get { return State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing; } }

        /// <summary>Starts the request (again, if it has already ended). Ignored while in flight.</summary>
        public HTTPRequest Send()
        {
            if (InFlight) return this;
            main = EngineHost.MainContext;
            State = HTTPRequestStates.Queued;
            Exception = null;
            response = null;
            int gen = ++generation;
            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            Task.Run(() => Run(gen, token));
            return this;
        }

        /// <summary>Ends a request in flight as Aborted and calls its callback once, at once.</summary>
        public void Abort()
        {
            if (!InFlight) return;
            generation++;
            if (cts != null) cts.Cancel();
            State = HTTPRequestStates.Aborted;
            Exception = null;
            response = null;
            if (Callback != null) Callback(this, null);
        }

        public void Dispose()
        {
            if (response != null) response.Dispose();
        }

        async Task Run(int gen, CancellationToken token)
        {
            HTTPResponse res = null;
            try
            {
                Stream body;
                HttpResponseMessage message = null;
                if (Uri.IsFile)
                {
                    body = File.OpenRead(Uri.LocalPath);
                    res = new HTTPResponse(200);
                    res.AddHeader("Content-Length", body.Length.ToString());
                }
                else
                {
                    var msg = new HttpRequestMessage(ToHttpMethod(method), Uri);
                    if (fields != null) msg.Content = new FormUrlEncodedContent(fields);
                    // In this stub, disableCache only sends a no-cache Cache-Control header; in
                    // BestHTTP it keeps the request away from the library's own local response
                    // cache.
                    if (disableCache) msg.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
                    message = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token);
                    res = new HTTPResponse((int)message.StatusCode);
                    foreach (var h in message.Headers) foreach (var v in h.Value) res.AddHeader(h.Key, v);
                    foreach (var h in message.Content.Headers) foreach (var v in h.Value) res.AddHeader(h.Key, v);
                    body = await message.Content.ReadAsStreamAsync(token);
                }
                using (message)
                using (body)
                {
                    long total = body.CanSeek ? body.Length : (message != null && message.Content.Headers.ContentLength.HasValue ? message.Content.Headers.ContentLength.Value : -1);
                    if (UseStreaming) await Stream(gen, token, body, res, total);
                    else
                    {
                        var ms = new MemoryStream();
                        await body.CopyToAsync(ms, token);
                        res.Data = ms.ToArray();
                    }
                }
                Post(gen, () => Finish(HTTPRequestStates.Finished, res, null));
            }
            catch (OperationCanceledException e)
            {
                // Our own abort has already ended the request; anything else is HttpClient's timeout.
                if (!token.IsCancellationRequested) Post(gen, () => Finish(HTTPRequestStates.TimedOut, null, e));
            }
            catch (Exception e)
            {
                Post(gen, () => Finish(HTTPRequestStates.Error, null, e));
            }
        }

        async Task Stream(int gen, CancellationToken token, Stream body, HTTPResponse res, long total)
        {
            int size = StreamFragmentSize > 0 ? StreamFragmentSize : 4096;
            long received = 0;
            while (true)
            {
                byte[] buffer = new byte[size];
                int filled = 0;
                while (filled < size)
                {
                    int n = await body.ReadAsync(buffer, filled, size - filled, token);
                    if (n == 0) break;
                    filled += n;
                }
                if (filled == 0) break;
                if (filled < size) Array.Resize(ref buffer, filled);
                received += filled;
                if (res.AddFragment(buffer))
                {
                    long got = received;
                    Post(gen, () => Progress(res, got, total));
                }
                if (filled < size) break;
            }
        }

        void Post(int gen, Action action)
        {
            SynchronizationContext ctx = main;
            if (ctx == null) return;
            ctx.Post(_ => { if (gen == generation && InFlight) action(); }, null);
        }

        void Progress(HTTPResponse res, long received, long total)
        {
            State = HTTPRequestStates.Processing;
            response = res;
            if (OnProgress != null) OnProgress(this, received, total);
            if (res.HasFragments && Callback != null) Callback(this, res);
        }

        void Finish(HTTPRequestStates state, HTTPResponse res, Exception e)
        {
            State = state;
            response = res;
            Exception = e;
            if (Callback != null) Callback(this, res);
        }

        static HttpMethod ToHttpMethod(HTTPMethods m)
        {
            switch (m)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                default: return HttpMethod.Get;
            }
        }
    }
}
