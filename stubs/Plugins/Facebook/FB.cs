// Stand-in for the Facebook SDK: sign-in is not rebuilt; FB.Login signs in the user named by the FB_USER_ID setting, and the Graph calls answer, on the next frame,
// from a small graph: the users who logged in are each other's friends, and app requests wait for their recipient. The graph is in memory, or in the file
// the FB_GRAPH_FILE setting names (read when used, written on change), so that starts on one machine share it. The login is kept, as the SDK keeps its
// token, in a file in the game's data folder: FB.Init finds it at the next start, FB.Logout ends it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;

// In the global namespace: FriendGiftsEntriesBuilder reads FB.UserId without importing Facebook.
public static class FB
{
    static readonly HashSet<string> granted = new HashSet<string>();
    static readonly Dictionary<string, string> users = new Dictionary<string, string>();
    static readonly List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();
    static int lastId;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get { return UserId != null; } }
    public static string UserId { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
    {
        IsInitialized = true;
        if (File.Exists(TokenFile))
        {
            Dictionary<string, object> token = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(TokenFile));
            SignIn((string)token["user_id"], (string)token["name"], (string)token["granted_scopes"]);
        }
        if (onInitComplete != null) onInitComplete();
    }

    public static void ActivateApp()
    {
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        string id = Environment.GetEnvironmentVariable("FB_USER_ID");
        if (string.IsNullOrEmpty(id))
        {
            Answer(callback, null, "not logged in: FB_USER_ID is not set");
            return;
        }
        SignIn(id, Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "FB user " + id, scope);
        string token = Json.Serialize(new Dictionary<string, object> { { "user_id", id }, { "name", users[id] }, { "granted_scopes", string.Join(",", granted) } });
        File.WriteAllText(TokenFile, token);
        // The login dialog's answer comes at once.
        if (callback != null) callback(new FBResult(token));
    }

    static void SignIn(string id, string name, string scope)
    {
        Load();
        UserId = id;
        users[id] = name;
        granted.UnionWith(scope.Split(','));
        Save();
    }

    public static void Logout()
    {
        UserId = null;
        granted.Clear();
        File.Delete(TokenFile);
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        if (!IsLoggedIn)
        {
            Answer(callback, null, "not logged in");
            return;
        }
        string path = query.Trim('/');
        Load();
        if (method == HttpMethod.POST)
            Answer(callback, new Dictionary<string, object> { { "id", NewId() } });
        else if (method == HttpMethod.DELETE)
            Answer(callback, new Dictionary<string, object> { { "success", requests.RemoveAll(r => (string)r["id"] == path) > 0 } });
        else if (path == "me")
            Answer(callback, new Dictionary<string, object> { { "id", UserId }, { "name", users[UserId] } });
        else if (path == "me/permissions")
            Answer(callback, Data(granted.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList()));
        else if (path == "me/friends")
            Answer(callback, Data(users.Where(u => u.Key != UserId).Select(u => (object)new Dictionary<string, object> { { "id", u.Key }, { "name", u.Value } }).ToList()));
        else if (path == "me/apprequests")
            Answer(callback, Data(requests.Where(r => (string)r["to"] == UserId).Cast<object>().ToList()));
        else if (path == "me/likes")
            Answer(callback, Data(new List<object>()));
        else if (path.EndsWith("/picture?redirect=false"))
            Answer(callback, Data(new Dictionary<string, object> { { "url", "" }, { "is_silhouette", true } }));
        else
            Answer(callback, null, "unknown Graph path: " + query);
        if (method != HttpMethod.GET) Save();
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
    {
        if (!IsLoggedIn) Answer(callback, null, "not logged in");
        else Answer(callback, new Dictionary<string, object> { { "id", UserId + "_" + NewId() } });
    }

    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        Request(message, to, callback);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
    {
        Request(message, to, callback);
    }

    // Each recipient gets the request as "<request id>_<recipient id>", as the Graph names it.
    static void Request(string message, string[] to, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            Answer(callback, null, "not logged in");
            return;
        }
        Load();
        string request = NewId();
        foreach (string recipient in to ?? new string[0])
            requests.Add(new Dictionary<string, object> { { "id", request + "_" + recipient }, { "to", recipient }, { "message", message },
                { "from", new Dictionary<string, object> { { "id", UserId }, { "name", users[UserId] } } } });
        Save();
        Answer(callback, new Dictionary<string, object> { { "request", request }, { "to", to ?? new string[0] } });
    }

    static Dictionary<string, object> Data(object data)
    {
        return new Dictionary<string, object> { { "data", data } };
    }

    static string NewId()
    {
        return (++lastId).ToString();
    }

    static string TokenFile { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "facebook_token.json"); } }

    static string GraphFile { get { return Environment.GetEnvironmentVariable("FB_GRAPH_FILE"); } }

    // With a graph file, the graph is the file's: read before each use (another start may have changed it), written after each change.
    static void Load()
    {
        if (string.IsNullOrEmpty(GraphFile) || !File.Exists(GraphFile)) return;
        Dictionary<string, object> graph = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(GraphFile));
        users.Clear();
        foreach (KeyValuePair<string, object> user in (Dictionary<string, object>)graph["users"])
            users[user.Key] = (string)user.Value;
        requests.Clear();
        requests.AddRange(((List<object>)graph["requests"]).Cast<Dictionary<string, object>>());
        lastId = (int)(long)graph["last_id"];
    }

    static void Save()
    {
        if (!string.IsNullOrEmpty(GraphFile))
            File.WriteAllText(GraphFile, Json.Serialize(new Dictionary<string, object> { { "users", users }, { "requests", requests }, { "last_id", lastId } }));
    }

    // As the SDK does, Graph calls answer later (on the next frame), not inside the call.
    static void Answer(FacebookDelegate callback, object answer, string error = null)
    {
        if (callback == null) return;
        FBResult result = new FBResult(answer == null ? null : Json.Serialize(answer), error);
        if (!dispatcher) dispatcher = new UnityEngine.GameObject("FB").AddComponent<Dispatcher>();
        dispatcher.answers.Enqueue(() => callback(result));
    }

    static Dispatcher dispatcher;

    class Dispatcher : UnityEngine.MonoBehaviour
    {
        public readonly Queue<Action> answers = new Queue<Action>();

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            for (int n = answers.Count; n > 0; n--)
                answers.Dequeue()();
        }
    }
}
