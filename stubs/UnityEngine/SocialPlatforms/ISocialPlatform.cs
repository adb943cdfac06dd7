// Stand-in for the Unity engine's ISocialPlatform: a sign-in service that Social forwards to.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
