// Part of the engine stand-in (stubs/UnityEngine): AssetBundle (a downloaded bundle; its contents can't be read here) and Caching (nothing is cached).
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle()
        {
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            Destroy(this);
        }
    }

    /// <summary>The bundle download cache: always ready, never holds anything.</summary>
    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }

        public static bool IsVersionCached(string url, int version)
        {
            return false;
        }

        public static bool CleanCache()
        {
            return true;
        }
    }
}
