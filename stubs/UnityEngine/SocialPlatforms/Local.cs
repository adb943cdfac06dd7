// Stand-in for the Unity engine's default social platform: sign-in services are not rebuilt, so its user never signs in.
namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        private readonly ILocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }
    }
}
