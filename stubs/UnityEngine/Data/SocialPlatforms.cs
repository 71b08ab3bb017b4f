// Stand-in for Unity's UnityEngine.SocialPlatforms namespace (engine not available here): src only imports it.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { }
}
