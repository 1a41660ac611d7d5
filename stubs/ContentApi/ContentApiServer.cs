// Stand-in for the app's content web API: the real API named in the app's configuration cannot be had here.
// It serves the same routes on a 127.0.0.1 address from the JSON files in its Data folder, with real paging and
// path filtering, so the app, the device and the tests can run against it.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ContentApi
{
    /// <summary>
    /// Local stand-in of the content web API (topics, sponsorships, news, people, learning, newsletters, collection
    /// URLs and newsletter subscribers), listening on a 127.0.0.1 prefix.
    /// </summary>
    public sealed class ContentApiServer : IDisposable
    {
        private const int PageSize = 10;

        // A 1x1 PNG of one Azure-blue pixel, answered for every /images/{name}.
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgqLgCAAHIAU3MyLxFAAAAAElFTkSuQmCC");

        private static readonly Regex PageRoute = new Regex(@"^/(news|people|learning)/(?:(.*)/)?page/(-?\d{1,9})/$");

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly List<ReceivedRequest> requests = new List<ReceivedRequest>();
        private readonly List<string> subscriberEmails = new List<string>();
        private readonly object gate = new object();
        private readonly DateTime startTime;
        private Task acceptLoop;

        public ContentApiServer(string prefix, string? dataFolder = null)
        {
            if (!Uri.TryCreate(prefix, UriKind.Absolute, out var uri) || uri.Scheme != "http" || uri.Host != "127.0.0.1")
            {
                throw new ArgumentException("The prefix must be an http://127.0.0.1:PORT/ address.", nameof(prefix));
            }

            this.Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            this.BaseUrl = this.Prefix.TrimEnd('/');
            this.DataFolder = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Data");
            var now = DateTime.UtcNow;
            this.startTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Utc);
            this.listener.Prefixes.Add(this.Prefix);
        }

        /// <summary>The listen prefix, with a trailing slash.</summary>
        public string Prefix { get; }

        /// <summary>The prefix without its trailing slash; it replaces every literal <c>{base}</c> in the data.</summary>
        public string BaseUrl { get; }

        public string DataFolder { get; }

        /// <summary>The max-age of the Cache-Control header on every JSON answer.</summary>
        public int MaxAgeSeconds { get; set; } = 60;

        /// <summary>Where one line a request is written (method, path, status, subscriber email); null for none.</summary>
        public TextWriter? Log { get; set; }

        /// <summary>The requests received so far, oldest first.</summary>
        public IReadOnlyList<ReceivedRequest> Requests
        {
            get
            {
                lock (this.gate)
                {
                    return this.requests.ToArray();
                }
            }
        }

        /// <summary>The emails stored by POST /subscribers/, oldest first.</summary>
        public IReadOnlyList<string> SubscriberEmails
        {
            get
            {
                lock (this.gate)
                {
                    return this.subscriberEmails.ToArray();
                }
            }
        }

        public void Start()
        {
            this.listener.Start();
            this.acceptLoop = Task.Run(this.AcceptLoopAsync);
        }

        public void Stop()
        {
            if (this.listener.IsListening)
            {
                this.listener.Stop();
            }

            try
            {
                this.acceptLoop?.Wait();
            }
            catch (AggregateException)
            {
            }
        }

        public void Dispose()
        {
            this.Stop();
            this.listener.Close();
        }

        private async Task AcceptLoopAsync()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await this.listener.GetContextAsync();
                }
                catch (Exception) when (!this.listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                _ = Task.Run(() => this.Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var rawUrl = request.RawUrl ?? "/";
            lock (this.gate)
            {
                this.requests.Add(new ReceivedRequest(request.HttpMethod, rawUrl));
            }

            string? note = null;
            int status;
            try
            {
                status = this.Route(context, out note);
            }
            catch (Exception ex)
            {
                status = 500;
                note = ex.GetType().Name + ": " + ex.Message;
                try
                {
                    this.SendEmpty(context, status);
                }
                catch (Exception)
                {
                }
            }

            lock (this.gate)
            {
                this.Log?.WriteLine(request.HttpMethod + " " + rawUrl + " " + status + (string.IsNullOrEmpty(note) ? "" : " " + note));
            }
        }

        private int Route(HttpListenerContext context, out string? note)
        {
            note = null;
            var rawUrl = context.Request.RawUrl ?? "/";
            var queryStart = rawUrl.IndexOf('?');
            var path = queryStart >= 0 ? rawUrl.Substring(0, queryStart) : rawUrl;
            var slashed = path.EndsWith("/") ? path : path + "/";
            var method = context.Request.HttpMethod;

            if (method == "POST" && slashed == "/subscribers/")
            {
                return this.AddSubscriber(context, out note);
            }

            if (method != "GET")
            {
                return this.SendEmpty(context, 404);
            }

            if (path.StartsWith("/url/"))
            {
                return this.SendCollection(context, Uri.UnescapeDataString(path.Substring("/url/".Length)));
            }

            if (path.StartsWith("/images/") && path.Length > "/images/".Length)
            {
                return this.Send(context, 200, "image/png", Png, null);
            }

            switch (slashed)
            {
                case "/topics/":
                    return this.SendFile(context, "topics.json");
                case "/sponsorships/today/":
                    return this.SendFile(context, "sponsorships.json");
                case "/newsletters/":
                    var (newsletters, lastModified) = this.Load("newsletters.json");
                    return this.SendEnvelope(context, Items(newsletters), (string)newsletters["title"], (string)newsletters["path"], 1, false, lastModified);
            }

            var match = PageRoute.Match(slashed);
            if (match.Success)
            {
                return this.SendPage(context, match.Groups[1].Value, Uri.UnescapeDataString(match.Groups[2].Value), int.Parse(match.Groups[3].Value));
            }

            return this.SendEmpty(context, 404);
        }

        private int SendPage(HttpListenerContext context, string kind, string filter, int page)
        {
            var (root, lastModified) = this.Load(kind + ".json");
            var items = Items(root);
            var title = (string)root["title"];
            var path = (string)root["path"];

            if (kind == "news")
            {
                this.ShiftNewsDates(items);
            }

            if (filter == "")
            {
                items = kind == "news" ? items : items.Where(item => !IsCollection(item)).ToList();
            }
            else if (filter == "collections" && kind != "news")
            {
                items = items.Where(IsCollection).ToList();
                title = title + " collections";
                path = path + "/collections";
            }
            else
            {
                var (topics, _) = this.Load("topics.json");
                var topic = ((JsonArray)topics["value"]).FirstOrDefault(t => (string)t["id"] == filter || (string)t["name"] == filter);
                if (topic == null)
                {
                    return this.SendEmpty(context, 404);
                }

                var names = new[] { (string)topic["id"], (string)topic["name"] };
                items = items.Where(item => item["topics"] is JsonArray tags && tags.Any(tag => names.Contains((string)tag))).ToList();
                title = (string)topic["name"];
                path = path + "/" + (string)topic["id"];
            }

            return this.SendEnvelope(context, items, title, path, Math.Max(page, 1), true, lastModified);
        }

        private int SendCollection(HttpListenerContext context, string url)
        {
            url = url.TrimEnd('?', '/');
            foreach (var file in new[] { "people.json", "learning.json" })
            {
                var (root, lastModified) = this.Load(file);
                var items = Items(root);
                var collection = items.FirstOrDefault(item => IsCollection(item) && ((string)item["sourceUrl"])?.TrimEnd('/') == url);
                if (collection != null)
                {
                    return this.SendEnvelope(context, Members(collection, items), (string)collection["title"], (string)collection["path"], 1, false, lastModified);
                }
            }

            return this.SendEmpty(context, 404);
        }

        private int AddSubscriber(HttpListenerContext context, out string? note)
        {
            string? email = null;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                try
                {
                    email = JsonNode.Parse(reader.ReadToEnd())?["email_address"]?.GetValue<string>();
                }
                catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException || ex is FormatException)
                {
                }
            }

            note = email;
            if (string.IsNullOrWhiteSpace(email))
            {
                return this.SendJson(context, 400, "{\"error\":\"email_address is required\"}", this.startTime);
            }

            int id;
            lock (this.gate)
            {
                this.subscriberEmails.Add(email);
                id = this.subscriberEmails.Count;
            }

            var answer = new JsonObject { ["id"] = id, ["email_address"] = email, ["status"] = "subscribed" };
            return this.SendJson(context, 201, answer.ToJsonString(JsonOptions), this.startTime);
        }

        // Moves the news dates so that the newest entry is published at the server's start: the app shows only the
        // last day's news on its Today tab, and fixed dates would age out of it.
        private void ShiftNewsDates(List<JsonObject> items)
        {
            DateTimeOffset Published(JsonObject item) => DateTimeOffset.Parse((string)item["publishedDateTime"], CultureInfo.InvariantCulture);

            items.Sort((a, b) => Published(b).CompareTo(Published(a)));
            if (items.Count == 0)
            {
                return;
            }

            var shift = new DateTimeOffset(this.startTime) - Published(items[0]);
            foreach (var item in items)
            {
                foreach (var key in new[] { "publishedDateTime", "updatedDateTime" })
                {
                    if (item[key] != null)
                    {
                        var moved = DateTimeOffset.Parse((string)item[key], CultureInfo.InvariantCulture) + shift;
                        item[key] = moved.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        private static List<JsonObject> Items(JsonObject root)
        {
            return ((JsonArray)root["value"]).Select(item => (JsonObject)item).ToList();
        }

        private static bool IsCollection(JsonObject item)
        {
            return (string)item["type"] == "collection";
        }

        // The items a collection lists by path in its "members" field, in that order.
        private static List<JsonObject> Members(JsonObject collection, List<JsonObject> items)
        {
            var paths = collection["members"] is JsonArray members ? members.Select(member => (string)member).ToList() : new List<string>();
            return paths.Select(path => items.FirstOrDefault(item => (string)item["path"] == path)).Where(item => item != null).ToList();
        }

        // Reads a data file with {base} replaced by this server's address. Collections get "size" and "topItems"
        // (their first three members) from their "members" list.
        private (JsonObject Root, DateTime LastModified) Load(string file)
        {
            var fullPath = Path.Combine(this.DataFolder, file);
            var root = (JsonObject)JsonNode.Parse(File.ReadAllText(fullPath).Replace("{base}", this.BaseUrl));
            if (file == "people.json" || file == "learning.json")
            {
                var items = Items(root);
                foreach (var collection in items.Where(item => IsCollection(item) && item["members"] != null))
                {
                    var members = Members(collection, items);
                    collection["size"] ??= members.Count;
                    collection["topItems"] ??= new JsonArray(members.Take(3).Select(member => member.DeepClone()).ToArray());
                }
            }

            return (root, this.LastModified(fullPath));
        }

        private DateTime LastModified(string fullPath)
        {
            var written = File.GetLastWriteTimeUtc(fullPath);
            written = new DateTime(written.Year, written.Month, written.Day, written.Hour, written.Minute, written.Second, DateTimeKind.Utc);
            return written > this.startTime ? written : this.startTime;
        }

        private int SendFile(HttpListenerContext context, string file)
        {
            var fullPath = Path.Combine(this.DataFolder, file);
            return this.SendJson(context, 200, File.ReadAllText(fullPath).Replace("{base}", this.BaseUrl), this.LastModified(fullPath));
        }

        private int SendEnvelope(HttpListenerContext context, List<JsonObject> items, string title, string path, int page, bool paged, DateTime lastModified)
        {
            var shown = paged ? items.Skip((page - 1) * PageSize).Take(PageSize) : items;
            var envelope = new JsonObject
            {
                ["title"] = title,
                ["path"] = path,
                ["page"] = page,
                ["value"] = new JsonArray(shown.Select(item => item.DeepClone()).ToArray()),
                ["nextPage"] = paged && page * PageSize < items.Count ? page + 1 : null
            };
            return this.SendJson(context, 200, envelope.ToJsonString(JsonOptions), lastModified);
        }

        private int SendJson(HttpListenerContext context, int status, string json, DateTime lastModified)
        {
            return this.Send(context, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json), lastModified);
        }

        private int SendEmpty(HttpListenerContext context, int status)
        {
            return this.Send(context, status, null, Array.Empty<byte>(), null);
        }

        private int Send(HttpListenerContext context, int status, string? contentType, byte[] body, DateTime? lastModified)
        {
            var response = context.Response;
            if (lastModified.HasValue)
            {
                response.Headers["Last-Modified"] = lastModified.Value.ToString("r", CultureInfo.InvariantCulture);
                response.Headers["Cache-Control"] = "max-age=" + this.MaxAgeSeconds.ToString(CultureInfo.InvariantCulture);
                var since = context.Request.Headers["If-Modified-Since"];
                if (status == 200 && since != null
                    && DateTime.TryParse(since, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var sinceTime)
                    && lastModified.Value <= sinceTime)
                {
                    status = 304;
                    body = Array.Empty<byte>();
                    contentType = null;
                }
            }

            response.StatusCode = status;
            if (contentType != null)
            {
                response.ContentType = contentType;
            }

            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
            return status;
        }
    }
}
