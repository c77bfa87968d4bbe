using DotNetNuke.Common.Utilities;

namespace EvriRen.Modules.LanraVexNews
{
    /// <summary>
    /// Writes the module's entries to the host's cache.
    /// </summary>
    public class edsCacheManager
    {
        public static void SetCache(string cacheKey, object value)
        {
            DataCache.SetCache(cacheKey, value);
        }

        public static void ClearCache(string cacheKey)
        {
            DataCache.RemoveCache(cacheKey);
        }
    }

    public class CacheDependencyKeys
    {
        /// <summary>
        /// Prefix of the widget settings' cache keys, followed by the module id.
        /// </summary>
        public const string Widgets = "LanraVexNews_Widgets_";
    }
}
