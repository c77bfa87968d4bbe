/*
 * Loads and saves widget settings per module, checking a cache keyed by module ID before a
 * repository shared by all instances; saving clears that module's cache entry so the next read
 * reloads it.
 */
using System.Linq;
using DotNetNuke.Common.Utilities;

namespace EvriRen.Modules.LanraVexNews.Widgets
{
    public class WidgetsController
    {
        private static readonly IWidgetsRepository WidgetsRepository;
        static WidgetsController()
        {
            WidgetsRepository = new WidgetsDB();
        }
        public WidgetSettings GetSettings(int moduleId)
        {
            object cachedObjectValue = DataCache.GetCache(GetCacheKey(moduleId));

            if (cachedObjectValue == null)
            {
                var widgetSettings = WidgetsRepository.Get(moduleId);
                // A null result is not cached, so a module with no stored settings reaches the
                // repository on every call.
                if(widgetSettings != null)
                    edsCacheManager.SetCache(GetCacheKey(moduleId), widgetSettings);
                return widgetSettings;
            }
            else
            {
                // A cached value of another type yields null here rather than throwing.
                return (cachedObjectValue as WidgetSettings);
            }
        }
        /// <summary>
        /// Returns whether the settings were saved.
        /// </summary>
        public bool SaveSettings(WidgetSettings widgetSettings)
        {            
            bool saved = WidgetsRepository.CreateOrUpdate(widgetSettings);
            // remove cache from memory to be updated on next get
            var cacheKey = GetCacheKey(widgetSettings.ModuleID);
            // The entry is cleared even when the save reports failure.
            edsCacheManager.ClearCache(cacheKey);
            return saved;
        }
        private static string GetCacheKey(int moduleId)
        {
            return (CacheDependencyKeys.Widgets + moduleId);
        }
    }
}
