using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A form POST of the given fields to a server script, e.g. "api.php" or "pay.php".
/// </summary>
public class PostRequest : ARequest
{
    private string script;
    private Dictionary<string, string> fields;

    public static ARequest Create(string script, Dictionary<string, string> fields, OnResponse callback)
    {
        return new PostRequest { script = script, fields = fields, callback = callback };
    }

    public override void Build()
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> field in fields)
        {
            form.AddField(field.Key, field.Value);
        }
        WWW = new WWW(ScriptUrl(script), form);
    }
}
