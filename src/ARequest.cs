using SimpleJSON;
using UnityEngine;

/// <summary>
/// One server request: Build creates the WWW when ServerManager dequeues it, ParseResponse runs on a
/// worker task, and ProcessResponce hands the parsed root node to the callback.
/// </summary>
public abstract class ARequest
{
    protected OnResponse callback;

    public WWW WWW { get; protected set; }

    public JSONNode responceNode { get; protected set; }

    public abstract void Build();

    protected static string ScriptUrl(string script)
    {
        return APIManager.DEFAULT_SERVER_URL.TrimEnd('/') + "/" + script;
    }

    public void ParseResponse(string text)
    {
        responceNode = JSON.Parse(text);
    }

    public virtual void ProcessResponce()
    {
        if (callback != null)
        {
            callback(responceNode, null);
        }
    }
}
