using UnityEngine;

/// <summary>
/// A call of an API method through "api.php": the method name, the auth key from the last login
/// when the method needs one, and the JSON payload as "data". The key is read when the request is
/// built, so requests queued before the login get it.
/// </summary>
public class ApiPostRequest : ARequest
{
    private const string API_SCRIPT = "api.php";

    private string method;
    private string json;
    private bool withAuthKey;

    public static ARequest Create(string method, OnResponse callback)
    {
        return Create(method, null, callback);
    }

    public static ARequest Create(string method, string json, OnResponse callback, bool withAuthKey = true)
    {
        return new ApiPostRequest { method = method, json = json, callback = callback, withAuthKey = withAuthKey };
    }

    public static string GetGameVersion()
    {
        return Application.version;
    }

    public override void Build()
    {
        WWWForm form = new WWWForm();
        form.AddField("method", method);
        if (withAuthKey)
        {
            form.AddField("auth_key", AManager<ServerManager>.Instance.CurretnAuthKey ?? string.Empty);
        }
        if (json != null)
        {
            form.AddField("data", json);
        }
        WWW = new WWW(ScriptUrl(API_SCRIPT), form);
    }
}
