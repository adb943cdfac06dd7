// Stand-in for the Google Play Games plugin: sign-in is not rebuilt; its local user's Authenticate signs in the user named by the
// PLAY_GAMES_USER_ID setting (PLAY_GAMES_USER_NAME its name), and fails without it; SignOut signs out.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        readonly PlayGamesUser user = new PlayGamesUser();

        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser { get { return user; } }

        public static void Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Social.Active = Instance;
        }

        public void SignOut()
        {
            user.id = user.userName = "";
        }

        class PlayGamesUser : ILocalUser
        {
            public string id { get; set; } = "";
            public string userName { get; set; } = "";
            public bool authenticated { get { return id != ""; } }

            public void Authenticate(Action<bool> callback)
            {
                string signedIn = Environment.GetEnvironmentVariable("PLAY_GAMES_USER_ID");
                if (!string.IsNullOrEmpty(signedIn))
                {
                    id = signedIn;
                    userName = Environment.GetEnvironmentVariable("PLAY_GAMES_USER_NAME") ?? "Player " + signedIn;
                }
                callback(authenticated);
            }
        }
    }
}
