// Stands in for the app's API server: answers the paths the app's scripts call, on 127.0.0.1,
// computing each answer from the sample catalogue in data/catalogue.json and serving data/files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ApiServer : IDisposable
{
    /// <summary>One PUT /videos/{video_id}/view as received.</summary>
    public class ViewReport
    {
        public int VideoId;
        public string FromType;
        public string FromId;
    }

    /// <summary>The data folder copied beside the program (and beside any assembly that references it).</summary>
    public static string DefaultDataDir { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

    /// <summary>Base address without a trailing slash, e.g. http://127.0.0.1:5080; append "/videos" etc.</summary>
    public string Url { get; private set; }
    public int Port { get; private set; }
    public string DataDir { get; private set; }

    readonly HttpListener listener = new HttpListener();
    readonly object gate = new object();
    readonly List<JObject> videos;
    readonly Dictionary<int, JObject> videoById, categoryById, userById, playlistById;
    readonly Dictionary<int, JObject> tagById = new Dictionary<int, JObject>();
    readonly JObject catalogue;
    readonly Dictionary<int, long> viewCounts = new Dictionary<int, long>();
    readonly List<ViewReport> views = new List<ViewReport>();
    readonly List<string> requests = new List<string>();

    static readonly Dictionary<string, string> Routes = new Dictionary<string, string> {
        { "videos", "GET" }, { "playlists/*", "GET" }, { "videos/*/more", "GET" }, { "videos/*/view", "PUT" },
        { "explorations", "GET" }, { "client_configs", "GET" }, { "cross_promotions", "GET" }, { "files/*", "GET" },
    };

    ApiServer(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        catalogue = JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "catalogue.json")));
        videos = catalogue["videos"].Children<JObject>().ToList();
        videoById = videos.ToDictionary(v => (int)v["video_id"]);
        categoryById = catalogue["categories"].Children<JObject>().ToDictionary(c => (int)c["uid"]);
        userById = catalogue["users"].Children<JObject>().ToDictionary(u => (int)u["uid"]);
        playlistById = catalogue["playlists"].Children<JObject>().ToDictionary(p => (int)p["uid"]);
        foreach (JObject c in categoryById.Values)
            foreach (JObject t in c["tags"]) tagById[(int)t["uid"]] = t;
        foreach (JObject v in videos) viewCounts[(int)v["video_id"]] = (long?)v["view_count"] ?? 0;
    }

    /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port) with the given data folder (null: DefaultDataDir).</summary>
    public static ApiServer Start(int port = 5080, string dataDir = null)
    {
        if (port == 0) {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var server = new ApiServer(dataDir ?? DefaultDataDir);
        server.Port = port;
        server.Url = "http://127.0.0.1:" + port;
        server.listener.Prefixes.Add(server.Url + "/");
        server.listener.Start();
        Task.Run(server.Loop);
        return server;
    }

    public void Stop()
    {
        if (listener.IsListening) listener.Stop();
        listener.Close();
    }

    public void Dispose() { Stop(); }

    /// <summary>Copy of the view reports received so far, oldest first.</summary>
    public List<ViewReport> Views { get { lock (gate) return views.ToList(); } }
    /// <summary>Copy of the requests received so far as "METHOD /path?query", oldest first.</summary>
    public List<string> Requests { get { lock (gate) return requests.ToList(); } }

    async Task Loop()
    {
        while (listener.IsListening) {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { break; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        try {
            string raw = ctx.Request.RawUrl ?? "/";
            int scheme = raw.IndexOf("://");
            if (scheme > 0 && scheme < (raw + "?").IndexOf('?')) {   // absolute-form target: keep path and query
                int slash = raw.IndexOf('/', scheme + 3);
                raw = slash < 0 ? "/" : raw.Substring(slash);
            }
            lock (gate) requests.Add(ctx.Request.HttpMethod + " " + raw);
            int q = raw.IndexOf('?');
            var query = ParseForm(q < 0 ? "" : raw.Substring(q + 1));
            // Empty segments are dropped, so "//videos", "/videos/" and "/videos" are the same path.
            string[] seg = (q < 0 ? raw : raw.Substring(0, q)).Split('/', StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            string route = seg.Length == 1 ? seg[0]
                : seg.Length == 2 ? seg[0] + "/*"
                : seg.Length == 3 && seg[0] == "videos" ? "videos/*/" + seg[2] : "";
            string method = ctx.Request.HttpMethod;
            if (!Routes.TryGetValue(route, out string want)) { SendJson(ctx, Error(404, "not found")); return; }
            if (method != want && !(route == "files/*" && method == "HEAD")) { SendJson(ctx, Error(405, "method not allowed")); return; }
            if (route == "files/*") { SendFile(ctx, seg[1]); return; }
            int id = 0;
            if (seg.Length > 1 && !int.TryParse(seg[1], out id)) { SendJson(ctx, Error(404, "unknown id")); return; }
            JObject answer;
            switch (route) {
                case "videos": answer = VideoList(query); break;
                case "playlists/*": answer = PlaylistAnswer(id, query); break;
                case "videos/*/more": answer = More(id, query); break;
                case "videos/*/view": answer = View(id, ctx.Request, query); break;
                case "explorations": answer = Ok(new JArray(categoryById.Values.Select(c => new JObject {
                    ["uid"] = c["uid"], ["name"] = c["name"], ["thumbnail"] = c["thumbnail"], ["alt_thumbnail"] = c["thumbnail"],
                    ["tags"] = Tags(c["tags"].Select(t => (int)t["uid"])) }))); break;
                case "client_configs": answer = Ok(catalogue["client_config"].DeepClone()); break;
                default: answer = Ok(catalogue["cross_promotions"].DeepClone()); break;
            }
            SendJson(ctx, answer);
        }
        catch (Exception e) {
            try { SendJson(ctx, Error(500, e.Message)); } catch (Exception) { }
        }
    }

    // GET /videos: category (uid) and t (tag name) narrow the catalogue; page/per page it.
    JObject VideoList(Dictionary<string, string> query)
    {
        IEnumerable<JObject> list = videos;
        if (query.TryGetValue("category", out string cat)) {
            if (!int.TryParse(cat, out int c) || !categoryById.ContainsKey(c)) return Error(404, "unknown category");
            list = list.Where(v => v["categories"].Values<int>().Contains(c));
        }
        if (query.TryGetValue("t", out string name) && name != "")
            list = list.Where(v => v["tags"].Values<int>().Any(t => string.Equals((string)tagById[t]["name"], name, StringComparison.OrdinalIgnoreCase)));
        return Paged(list.Select(Video).ToList(), query, items => items);
    }

    // GET /playlists/{uid}: the Playlist shape (uid, header, videos), videos paged if page is given.
    JObject PlaylistAnswer(int uid, Dictionary<string, string> query)
    {
        if (!playlistById.TryGetValue(uid, out JObject p)) return Error(404, "unknown playlist");
        var header = (JObject)p["header"].DeepClone();
        header["tags"] = Tags(p["header"]["tags"].Values<int>());
        header["user"] = User((int)p["header"]["user"]);
        var list = p["videos"].Values<int>().Where(videoById.ContainsKey).Select(i => Video(videoById[i])).ToList();
        return Paged(list, query, items => new JObject { ["uid"] = uid, ["header"] = header, ["videos"] = items });
    }

    // GET /videos/{video_id}/more: the other videos sharing a category, in catalogue order starting after this one.
    JObject More(int id, Dictionary<string, string> query)
    {
        if (!videoById.TryGetValue(id, out JObject v)) return Error(404, "unknown video");
        var cats = v["categories"].Values<int>().ToList();
        int at = videos.IndexOf(v);
        var list = Enumerable.Range(1, videos.Count - 1).Select(k => videos[(at + k) % videos.Count])
            .Where(o => o["categories"].Values<int>().Any(cats.Contains)).Select(Video).ToList();
        return Paged(list, query, items => items);
    }

    // PUT /videos/{video_id}/view with form fields from_type, from_id: counts the view.
    JObject View(int id, HttpListenerRequest request, Dictionary<string, string> query)
    {
        if (!videoById.ContainsKey(id)) return Error(404, "unknown video");
        string body;
        using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8)) body = reader.ReadToEnd();
        string type = request.ContentType ?? "";
        var form = type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) ? ParseMultipart(body, type) : ParseForm(body);
        foreach (var kv in query) if (!form.ContainsKey(kv.Key)) form[kv.Key] = kv.Value;
        long count;
        lock (gate) {
            count = ++viewCounts[id];
            views.Add(new ViewReport { VideoId = id, FromType = form.GetValueOrDefault("from_type"), FromId = form.GetValueOrDefault("from_id") });
        }
        return Ok(new JObject { ["video_id"] = id, ["view_count"] = count });
    }

    // A catalogue video in the VideoInfo shape: categories with this video's tags, the creator, the
    // thumbnail under both keys the cards read, media with the real file sizes.
    JObject Video(JObject v)
    {
        int id = (int)v["video_id"];
        var tags = v["tags"].Values<int>().ToList();
        var thumb = new JObject { ["url_normal"] = v["thumbnail"], ["url_normal_medium"] = v["thumbnail"] };
        var media = new JArray();
        var urls = new JObject();
        foreach (JObject m in v["media"]) {
            var e = (JObject)m.DeepClone();
            e["size"] = FileSize((string)m["url"]);
            urls[(string)m["name_short"] ?? m["resolution"].ToString()] = m["url"];
            media.Add(e);
        }
        var cats = new JArray(v["categories"].Values<int>().Where(categoryById.ContainsKey).Select(c => new JObject {
            ["uid"] = c, ["name"] = categoryById[c]["name"], ["thumbnail"] = categoryById[c]["thumbnail"],
            ["tags"] = Tags(categoryById[c]["tags"].Select(t => (int)t["uid"]).Where(tags.Contains)) }));
        long views;
        lock (gate) views = viewCounts[id];
        var r = new JObject { ["uid"] = v["uid"], ["video_id"] = id };
        foreach (string k in new[] { "title", "info", "duration", "like_count", "comment_count", "share_count", "time_delta_created_at" })
            r[k] = v[k] ?? (k == "title" || k == "info" ? (JToken)"" : 0);
        r["urls"] = urls;
        r["media"] = media;
        r["thumbnail"] = thumb;
        r["thumbnail_resized"] = thumb.DeepClone();   // resize is ignored: the same images
        r["is_stereo"] = (bool?)v["is_stereo"] ?? false;
        r["stereo_type"] = (string)v["stereo_type"] ?? "";
        r["have_i_liked"] = false;
        r["view_count"] = views;
        r["categories"] = cats;
        r["user"] = User((int)v["user"]);
        return r;
    }

    JToken User(int uid) { return userById.TryGetValue(uid, out JObject u) ? u.DeepClone() : JValue.CreateNull(); }

    JArray Tags(IEnumerable<int> ids)
    {
        return new JArray(ids.Where(tagById.ContainsKey).Select(t => new JObject { ["uid"] = t, ["name"] = tagById[t]["name"] }));
    }

    long FileSize(string url)
    {
        string path = FilePath(url.StartsWith("/files/") ? url.Substring(7) : "");
        return path != null ? new FileInfo(path).Length : 0;
    }

    string FilePath(string name)
    {
        if (name == "" || name != Path.GetFileName(name) || name == "..") return null;
        string path = Path.Combine(DataDir, "files", name);
        return File.Exists(path) ? path : null;
    }

    // No page: the whole list. page (from 1) with per (default 10): that slice. wrap builds data from the items.
    JObject Paged(List<JObject> all, Dictionary<string, string> query, Func<JArray, JToken> wrap)
    {
        int page = 1, per = Math.Max(all.Count, 1);
        bool paged = query.ContainsKey("page");
        if (paged) {
            per = 10;
            if (!int.TryParse(query["page"], out page) || page < 1) return Error(400, "bad page");
            if (query.TryGetValue("per", out string s) && (!int.TryParse(s, out per) || per < 1)) return Error(400, "bad per");
        }
        var items = all.Skip((int)Math.Min((long)(page - 1) * per, all.Count)).Take(per);
        var answer = Ok(wrap(new JArray(items)));
        answer["pagination"] = new JObject {
            ["current_page"] = page, ["total_pages"] = (int)((all.Count + (long)per - 1) / per),
            ["total_count"] = all.Count, ["size"] = paged ? per : all.Count };
        return answer;
    }

    static JObject Ok(JToken data) { return new JObject { ["code"] = 200, ["message"] = "ok", ["data"] = data }; }
    static JObject Error(int code, string message) { return new JObject { ["code"] = code, ["message"] = message, ["data"] = null }; }

    // Every "/files/..." string in an answer becomes an absolute URL on this server.
    JToken Absolute(JToken t)
    {
        if (t is JValue v && v.Type == JTokenType.String && ((string)v).StartsWith("/files/")) v.Value = Url + (string)v;
        foreach (JToken child in t.Children().ToList()) Absolute(child is JProperty p ? p.Value : child);
        return t;
    }

    void SendJson(HttpListenerContext ctx, JObject answer)
    {
        byte[] bytes = new UTF8Encoding(false).GetBytes(Absolute(answer).ToString(Formatting.None));
        Send(ctx, (int)answer["code"], "application/json; charset=utf-8", bytes);
    }

    void SendFile(HttpListenerContext ctx, string name)
    {
        string path = FilePath(name);
        if (path == null) { SendJson(ctx, Error(404, "no such file")); return; }
        string ext = Path.GetExtension(path).ToLowerInvariant();
        string type = ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : ext == ".mp4" ? "video/mp4" : "application/octet-stream";
        Send(ctx, 200, type, File.ReadAllBytes(path));
    }

    static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
    {
        var res = ctx.Response;
        res.StatusCode = status;
        res.ContentType = type;
        res.ContentLength64 = body.Length;
        if (ctx.Request.HttpMethod != "HEAD") res.OutputStream.Write(body, 0, body.Length);
        res.Close();
    }

    static Dictionary<string, string> ParseForm(string text)
    {
        var form = new Dictionary<string, string>();
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
            int eq = pair.IndexOf('=');
            string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
            form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
        }
        return form;
    }

    static Dictionary<string, string> ParseMultipart(string body, string contentType)
    {
        var form = new Dictionary<string, string>();
        string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"', ' ');
        foreach (string part in body.Split(boundary)) {
            int split = part.IndexOf("\r\n\r\n");
            Match name = Regex.Match(part.Substring(0, Math.Max(split, 0)), "(?<![A-Za-z])name=\"?([^\";\r\n]*)");
            if (split < 0 || !name.Success) continue;
            string value = part.Substring(split + 4);
            form[name.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
        }
        return form;
    }

    /// <summary>ApiServer [--port N] [--data DIR]: serves until standard input closes or Ctrl-C.</summary>
    public static int Main(string[] args)
    {
        int port = 5080;
        string data = null;
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port)) i++;
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else { Console.Error.WriteLine("usage: ApiServer [--port N] [--data DIR]"); return 2; }
        }
        using (ApiServer server = Start(port, data)) {
            Console.WriteLine(server.Url);
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
        }
        return 0;
    }
}
