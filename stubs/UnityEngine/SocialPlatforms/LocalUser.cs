// Stand-in for the Unity engine's default local user: Authenticate answers false (not signed in).
using System;

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser : ILocalUser
    {
        public string id { get { return ""; } }
        public string userName { get { return ""; } }
        public bool authenticated { get { return false; } }

        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }
    }
}
