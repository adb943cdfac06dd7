using System;
using UnityEngine;

/// <summary>
/// Downloads one config file from the server's base URL. The callback gets the file text and the
/// file name.
/// </summary>
public class FileRequest : ARequest
{
    private string url;
    private string fileName;
    private Action<string, string> onFileLoaded;

    public FileRequest(string baseUrl, string fileName, Action<string, string> onFileLoaded)
    {
        url = baseUrl + fileName;
        this.fileName = fileName;
        this.onFileLoaded = onFileLoaded;
    }

    public override void Build()
    {
        WWW = new WWW(url);
    }

    public override void ProcessResponce()
    {
        onFileLoaded(WWW.text, fileName);
    }
}
