using System;

public static class APIManager
{
    /// <summary>
    /// The setting GAME_SERVER_URL points the game at another server; without it the URL in Constants
    /// is used.
    /// </summary>
    public static string DEFAULT_SERVER_URL
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            return string.IsNullOrEmpty(url) ? Constants.Server.SERVER_API_URL : url;
        }
    }
}
