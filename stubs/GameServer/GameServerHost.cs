// Stand-in for the game's server: not the real server, a plain HttpListener on 127.0.0.1 that answers each
// request ServerManager sends, in the envelope the client reads, from what earlier requests stored in memory
// (the users, profiles and fights also in a state file, if one is given).
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public class GameServerHost : IDisposable
{
    class Profile
    {
        public int uid;
        public string nick, team64 = "", data64 = "", soc_id = "FAKE", platform_id = "FAKE", device_id;
        public int rating;
        public int lastOpponent;
    }

    /// <summary>What the state file holds.</summary>
    class State
    {
        public List<Profile> profiles = new List<Profile>();
        public List<JsonObject> fights = new List<JsonObject>();
    }

    readonly HttpListener listener = new HttpListener();
    readonly string configDir;
    readonly string stateFile;
    static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true };
    readonly Dictionary<int, Profile> profiles = new Dictionary<int, Profile>();
    readonly List<JsonObject> fights = new List<JsonObject>();
    int nextUid = 1;

    public string Url { get; }

    /// <summary>Maintenance that get_tw announces, in seconds from now; end_in 0 is none.</summary>
    public int TechWorksStartIn, TechWorksEndIn;

    /// <summary>stateFile, if given, keeps the users, profiles and fights between runs.</summary>
    public GameServerHost(int port, string configDir, string stateFile = null)
    {
        this.configDir = configDir;
        this.stateFile = stateFile;
        if (stateFile != null && File.Exists(stateFile))
        {
            State state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), StateJson);
            foreach (Profile p in state.profiles)
                profiles[p.uid] = p;
            fights.AddRange(state.fights);
        }
        nextUid = profiles.Count == 0 ? 1 : profiles.Keys.Max() + 1;
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
    }

    public void Start()
    {
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { Console.Error.WriteLine("[server] " + e); context.Response.StatusCode = 500; context.Response.Close(); }
            }
        });
    }

    /// <summary>Stops once a request being answered is written; the state file is not written after this.</summary>
    public void Dispose()
    {
        lock (profiles)
            if (listener.IsListening) listener.Stop();
        listener.Close();
    }

    void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url.AbsolutePath.Trim('/');
        if (path.StartsWith("files/"))
        {
            string name = Path.GetFileNameWithoutExtension(path.Substring(6));
            string file = Path.Combine(configDir, name + ".xml");
            if (!File.Exists(file)) { Write(context, 404, "not found"); return; }
            Write(context, 200, ReadText(file));
            return;
        }

        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        JsonObject args = ReadArgs(body);
        string api = (string)args["method"] ?? Path.GetFileNameWithoutExtension(path);
        lock (profiles)
        {
            Console.WriteLine("[server] " + api);
            Write(context, 200, Answer(api, args).ToJsonString());
            if (stateFile != null && listener.IsListening)
                File.WriteAllText(stateFile, JsonSerializer.Serialize(new State { profiles = profiles.Values.ToList(), fights = fights }, StateJson));
        }
    }

    // The arguments come as form fields; a field that holds JSON (such as "data") gives its members.
    static JsonObject ReadArgs(string body)
    {
        var args = new JsonObject();
        foreach (string pair in body.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq < 0) continue;
            string key = WebUtility.UrlDecode(pair.Substring(0, eq)), value = WebUtility.UrlDecode(pair.Substring(eq + 1));
            if (value.TrimStart().StartsWith("{") && Merge(args, value)) continue;
            args[key] = value;
        }
        return args;
    }

    static bool Merge(JsonObject args, string json)
    {
        try
        {
            foreach (var pair in JsonNode.Parse(json).AsObject()) args[pair.Key] = pair.Value?.DeepClone();
            return true;
        }
        catch (Exception) { return false; }
    }

    static string Str(JsonObject args, string key) => args[key]?.ToString();
    static int Int(JsonObject args, string key) => int.TryParse(Str(args, key), out int n) ? n : 0;

    JsonObject Answer(string api, JsonObject args)
    {
        // JSON data that did not parse is left as text: the server cannot read the request.
        if (Str(args, "data")?.TrimStart().StartsWith("{") == true)
            return Error("bad_data");
        Profile me;
        profiles.TryGetValue(Int(args, "uid"), out me);
        switch (api)
        {
            case "u_add":
                me = new Profile { uid = nextUid++, device_id = Str(args, "device_id") };
                profiles[me.uid] = me;
                return Envelope(new JsonObject { ["uid"] = me.uid });
            case "login":
                if (me == null) return Error("key_false");
                var login = Envelope(new JsonObject { ["uid"] = me.uid });
                login["login_info"] = new JsonObject
                {
                    ["auth_key"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
                    ["server_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["est"] = "+00:00"
                };
                return login;
            case "get_version":
                return Envelope(new JsonObject { ["version"] = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "" });
            case "get_tw":
                return Envelope(new JsonObject { ["start_in"] = TechWorksStartIn, ["end_in"] = TechWorksEndIn });
            case "get_files":
                var md5 = new JsonObject();
                foreach (string file in Directory.GetFiles(configDir, "*.xml").OrderBy(f => f))
                    md5[Path.GetFileNameWithoutExtension(file)] =
                        Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(ReadText(file)))).ToLowerInvariant();
                return Envelope(new JsonObject { ["base_url"] = Url + "files/", ["files_md5"] = md5.ToJsonString() });
            case "get_pr":
                if (me == null) return Error("no_user");
                return Envelope(ProfileNode(me));
            case "u_edit":
                if (me == null) return Error("no_user");
                me.nick = Str(args, "nick");
                me.rating = Int(args, "rating");
                me.team64 = Str(args, "team64") ?? "";
                me.data64 = Str(args, "data64") ?? "";
                me.soc_id = Str(args, "soc_id") ?? "FAKE";
                me.platform_id = Str(args, "platform_id") ?? "FAKE";
                return Envelope(new JsonObject { ["uid"] = me.uid });
            case "u_delete":
                profiles.Remove(Int(args, "uid"));
                return Envelope(new JsonObject());
            case "get_u":
                return profiles.TryGetValue(Int(args, "uid"), out Profile user) ? Envelope(ProfileNode(user)) : Error("no_user");
            case "get_op":
                if (args["spec_enemies"] is JsonArray campUnits)
                {
                    // A camp's fight: its units, at level and rank 1, as the team (XMLLoader<UnitData>'s XML, base64).
                    if (me != null) me.lastOpponent = 0;
                    string team = string.Concat(campUnits.Select(u => "<UnitData><id>" + u + "</id><uid>" + Guid.NewGuid() + "</uid><level>1</level><rank>1</rank></UnitData>"));
                    return Envelope(new JsonObject { ["uid"] = 0, ["nick"] = "Camp", ["rating"] = Int(args, "rating"),
                        ["team64"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("<ArrayOfUnitData>" + team + "</ArrayOfUnitData>")) });
                }
                // Another stored profile with a team, nearest in rating.
                var opponent = profiles.Values
                    .Where(p => p != me && p.team64.Length > 20)
                    .OrderBy(p => Math.Abs(p.rating - Int(args, "rating")))
                    .FirstOrDefault();
                if (opponent == null) return Error("no_opponent");
                if (me != null) me.lastOpponent = opponent.uid;
                return Envelope(ProfileNode(opponent));
            case "rat_edit":
                if (me == null) return Error("no_user");
                int newRating = Int(args, "rating");
                if (me.lastOpponent != 0 && profiles.TryGetValue(me.lastOpponent, out Profile defender))
                {
                    // As the defender reads it: result 1 when the defence held, the medals' change unsigned.
                    fights.Add(new JsonObject
                    {
                        ["id"] = fights.Count + 1, ["id_us_def"] = defender.uid, ["id_us_at"] = me.uid,
                        ["result"] = newRating > me.rating ? 0 : 1, ["rating"] = Math.Abs(newRating - me.rating), ["replay"] = "",
                        ["nick"] = me.nick, ["at_rating"] = newRating, ["team64"] = me.team64,
                        ["date_time"] = DateTime.Now.ToString()
                    });
                    me.lastOpponent = 0;
                }
                me.rating = newRating;
                return Envelope(new JsonObject { ["rating"] = me.rating });
            case "get_def":
                var defences = new JsonArray(fights.Where(f => (int)f["id_us_def"] == Int(args, "id_us_def"))
                    .Reverse().Take(Math.Max(1, Int(args, "def_count"))).Select(f => (JsonNode)f.DeepClone()).ToArray());
                // Looked at: no longer new.
                foreach (JsonObject fight in fights.Where(f => (int)f["id_us_def"] == Int(args, "id_us_def"))) fight["seen"] = true;
                return new JsonObject { ["response"] = defences };
            case "new_def":
                int count = fights.Count(f => (int)f["id_us_def"] == Int(args, "id_us_def") && f["seen"] == null);
                return Envelope(new JsonObject { ["count"] = count });
            case "get_wr":
                return new JsonObject
                {
                    ["response"] = new JsonArray(profiles.Values.OrderByDescending(p => p.rating)
                        .Take(Math.Max(1, Int(args, "wr_count"))).Select(p => (JsonNode)RatingNode(p)).ToArray())
                };
            case "get_fr":
                var ids = (Str(args, "friends_socid") ?? "").Split(',');
                return new JsonObject
                {
                    ["response"] = new JsonArray(profiles.Values.Where(p => ids.Contains(p.soc_id))
                        .OrderByDescending(p => p.rating).Select(p => (JsonNode)RatingNode(p)).ToArray())
                };
            case "migration":
                string type = Str(args, "type"), str = Str(args, "str");
                var linked = profiles.Values.FirstOrDefault(p => str != null && str != "FAKE" &&
                    (type == "device_id" ? p.device_id : type == "platform_id" ? p.platform_id : p.soc_id) == str);
                return linked == null ? new JsonObject { ["uid"] = 0 }
                    : new JsonObject { ["uid"] = linked.uid, ["nick"] = linked.nick, ["rating"] = linked.rating };
            case "feedback":
                return Envelope(new JsonObject { ["report"] = true });
            case "get_fb_og_object":
                return Envelope(new JsonObject { ["report"] = new JsonObject { ["id"] = "og" + DateTime.UtcNow.Ticks }.ToJsonString() });
            case "get_last_pay_data":
                // No payment ever completes here, so no earlier payment is reported.
                return Envelope(new JsonObject { ["report"] = false });
            case "get_xurl":
                // The web shop's page for this player; paying there stays unpaid (check_xpay).
                return Envelope(new JsonObject { ["url"] = Url + "shop?uid=" + Int(args, "uid") });
            case "pay":
            case "check_xpay":
            case "update_xpay":
                return Error("unpaid");
            case "check_gifts":
                return Envelope(new JsonObject { ["gifts"] = new JsonArray() });
            case "get_gift":
                return Error("no_gift");
            case "ping":
                return Envelope(new JsonObject());
        }
        return Error("unknown_method");
    }

    static JsonObject Envelope(JsonNode response) => new JsonObject { ["response"] = response };

    static JsonObject Error(string error) => new JsonObject { ["response"] = new JsonObject { ["error"] = error } };

    static JsonObject RatingNode(Profile p) =>
        new JsonObject { ["uid"] = p.uid, ["nick"] = p.nick, ["rating"] = p.rating, ["soc_id"] = p.soc_id };

    static JsonObject ProfileNode(Profile p)
    {
        var node = RatingNode(p);
        node["team64"] = p.team64;
        node["data64"] = p.data64;
        node["platform_id"] = p.platform_id;
        return node;
    }

    static string ReadText(string file) => File.ReadAllText(file, Encoding.UTF8);

    static void Write(HttpListenerContext context, int status, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
