// Stand-in for the Facebook SDK: sign-in is not rebuilt; FB.Login signs in the user named by the FB_USER_ID setting, and the Graph calls answer from that user's own small in-memory graph.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;

// In the global namespace: FriendGiftsEntriesBuilder reads FB.UserId without importing Facebook.
public static class FB
{
    static readonly HashSet<string> granted = new HashSet<string>();
    static int lastId;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get { return UserId != null; } }
    public static string UserId { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
    {
        IsInitialized = true;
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
        UserId = id;
        granted.UnionWith(scope.Split(','));
        Answer(callback, new Dictionary<string, object> { { "user_id", id }, { "granted_scopes", string.Join(",", granted) } });
    }

    public static void Logout()
    {
        UserId = null;
        granted.Clear();
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        if (!IsLoggedIn)
        {
            Answer(callback, null, "not logged in");
            return;
        }
        string path = query.Trim('/');
        if (method == HttpMethod.POST)
            Answer(callback, new Dictionary<string, object> { { "id", NewId() } });
        else if (method == HttpMethod.DELETE)
            Answer(callback, new Dictionary<string, object> { { "success", true } });
        else if (path == "me")
            Answer(callback, new Dictionary<string, object> { { "id", UserId }, { "name", Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "FB user " + UserId } });
        else if (path == "me/permissions")
            Answer(callback, Data(granted.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList()));
        else if (path == "me/friends" || path == "me/apprequests" || path == "me/likes")
            Answer(callback, Data(new List<object>()));
        else if (path.EndsWith("/picture?redirect=false"))
            Answer(callback, Data(new Dictionary<string, object> { { "url", "" }, { "is_silhouette", true } }));
        else
            Answer(callback, null, "unknown Graph path: " + query);
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
    {
        if (!IsLoggedIn) Answer(callback, null, "not logged in");
        else Answer(callback, new Dictionary<string, object> { { "id", UserId + "_" + NewId() } });
    }

    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        Request(to, callback);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
    {
        Request(to, callback);
    }

    static void Request(string[] to, FacebookDelegate callback)
    {
        if (!IsLoggedIn) Answer(callback, null, "not logged in");
        else Answer(callback, new Dictionary<string, object> { { "request", NewId() }, { "to", to ?? new string[0] } });
    }

    static Dictionary<string, object> Data(object data)
    {
        return new Dictionary<string, object> { { "data", data } };
    }

    static string NewId()
    {
        return (++lastId).ToString();
    }

    static void Answer(FacebookDelegate callback, object answer, string error = null)
    {
        if (callback != null) callback(new FBResult(answer == null ? null : Json.Serialize(answer), error));
    }
}
