// Stand-in for the Google Play Games plugin: sign-in is not rebuilt, so its local user is never signed in.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        readonly ILocalUser user = new LocalUser();

        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser { get { return user; } }

        public static void Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Social.Active = Instance;
        }

        public void SignOut()
        {
        }
    }
}
