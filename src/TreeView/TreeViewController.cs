/*
 * Builds and caches per-module tree view settings and turns them into query parameters for
 * category and article menu lookups. GetSettings reads through the DNN data cache and falls back
 * to TreeViewDB. SaveSettings writes through TreeViewDB and then drops the cached entry, so the
 * next read reloads it. Both Get…TreeView methods copy a TreeViewSettings instance, the current
 * portal, the user and the page locale into a Params_MenuCategories object, then hand it to a
 * database call. The nested TreeViewSettings and Params_MenuCategories classes carry the data
 * between these steps.
 */
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvriRen.Modules.LanraVexNews.Widgets.TreeView
{
    public class TreeViewController
    {
        #region " Methods "
        #region " Private Methods "
        /// <summary>
        /// Key for one module's settings: portal 0 and module 5 give glbCacheKey_PortalModule
        /// followed by "0_5". GetSettings, the cache write and ClearSettingsCache must all use this
        /// same key.
        /// </summary>
        private static string GetPortalModuleCacheKey(int portalId, int moduleId)
        {
            return Constants.glbCacheKey_PortalModule + portalId + "_" + moduleId;
        }

        #endregion

        #region " Public Methods "

        /// <summary>
        /// Unlike the settings key, this inserts glbCacheKey_Module before the module id and ends
        /// with glbCache_TreeView. Portal 0 and module 5 yield glbCacheKey_PortalModule + "0_" +
        /// glbCacheKey_Module + "5_" + glbCache_TreeView.
        /// </summary>
        public static string GetTreeViewPrefixCacheKey(int portalId, int moduleId)
        {
            return Constants.glbCacheKey_PortalModule + portalId + "_" + Constants.glbCacheKey_Module + moduleId + "_" + Constants.glbCache_TreeView;
        }

        /// <summary>
        /// Get the cache key for a specific tree view
        /// </summary>
        /// <param name="portalId"></param>
        /// <param name="moduleId"></param>
        /// <param name="localeCode"></param>
        /// <returns></returns>
        public static string GetTreeViewCacheKey(int portalId, int moduleId, string localeCode)
        {
            // The locale code is appended with no separator, so each locale gets its own key under
            // the shared prefix.
            return GetTreeViewPrefixCacheKey(portalId, moduleId) + localeCode ;
        }

        public TreeViewSettings GetSettings(int portalId, int moduleId)
        {
            // On a cache hit the stored object is cast with as, which gives null if anything other
            // than a TreeViewSettings sits under the key.
            object settings = DataCache.GetCache(GetPortalModuleCacheKey(portalId, moduleId));
            if (settings == null)
            {
                TreeViewSettings tvs = TreeViewDB.GetTreeViewSettings(moduleId);
                // A null result from the database is not cached, so a module with no saved
                // settings queries TreeViewDB on every call.
                if (tvs != null)
                    edsCacheManager.SetCache(GetPortalModuleCacheKey(portalId, moduleId), tvs);

                return tvs;
            }
            else
            {
                return settings as TreeViewSettings;
            }
        }

        /// <summary>
        /// Returns whether the settings were saved.
        /// </summary>
        public bool SaveSettings(int portalId, TreeViewSettings treeViewSettings)
        {
            bool saved = TreeViewDB.SaveTreeViewSettings(treeViewSettings);
            // The cache entry is cleared whether or not the save succeeded, so the next
            // GetSettings reads from the database either way.
            ClearSettingsCache(portalId, treeViewSettings.ModuleID);
            return saved;
        }

        /// <summary>
        /// Clear the cached tree view settings for the portal and module
        /// </summary>
        /// <param name="portalId"></param>
        /// <param name="moduleId"></param>
        public static void ClearSettingsCache(int portalId, int moduleId)
        {
            edsCacheManager.ClearCache(GetPortalModuleCacheKey(portalId, moduleId));
        }

        /// <summary>
        /// Get a category list with article counts and user permissions injected from the database using the params listed
        /// </summary>
        /// <param name="portalSettings"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public List<Categories.Category> GetCategoriesTreeView(PortalSettings portalSettings,
            UserInfo userInfo, TreeViewSettings settings, int tabIdToOpenResult, int moduleIdToOpenResult, bool countItems,  int dnnUserId, int dnnGroupId)
        {
            // The constructor sets the portal, user and admin flag, plus defaults that later steps
            // only partly overwrite: CountItems true, empty LocaleCode, Articles content,
            // ascending active start date order and the All event range.
            Params_MenuCategories parameters = new Params_MenuCategories(portalSettings, userInfo);
            parameters.MenuModuleID = settings.ModuleID;
            parameters.DefaultTabID = tabIdToOpenResult;
            parameters.DefaultModuleID = moduleIdToOpenResult;
            parameters.CountItems = countItems;
            parameters.IsSocialInstance = settings.IsSocialInstance;
            parameters.FilterByDNNUserID = dnnUserId;
            parameters.FilterByDNNGroupID = dnnGroupId;
            // A locale code is set only when the portal has more than one locale and the page
            // locale differs from the default language. With en-US as default and a de-DE page,
            // LocaleCode becomes "de-DE"; otherwise it stays empty.
            if (new LocaleController().GetLocales(portalSettings.PortalId).Count > 1)
            {
                CultureInfo ci = Localization.GetPageLocale(portalSettings);
                if (ci != null && ci.Name != portalSettings.DefaultLanguage)
                    parameters.LocaleCode = ci.Name;
            }

            if (parameters.CountItems)
            {
                // When neither filter is on, articles are counted by default; this writes back
                // into the settings object the caller passed in.
                if (!settings.FilterByArticles && !settings.FilterByEvents)
                    settings.FilterByArticles = true;

                parameters.CountArticles = settings.FilterByArticles;
                parameters.CountEvents = settings.FilterByEvents;
                if (settings.FilterByEvents)
                {
                    // Only these two filter types change the date range, and the day limit is
                    // passed only for the first; any other value leaves EventsDateRangeType at
                    // All.
                    if (settings.EventsFilterType == EventsFilterType.LimitByDaysBetweenNowAndFilter)
                    {
                        parameters.EventsDateRangeType = EventsDateRangeType.LimitByDaysBetweenEventDateAndNow;
                        parameters.CountEventsLimitByDays = settings.FilterByEventsLimitByDays;
                    }
                    else if (settings.EventsFilterType == EventsFilterType.LimitByDaysBetweenNowAndActiveEndDate)
                        parameters.EventsDateRangeType = EventsDateRangeType.LimitByDaysBetweenEventDateAndEventActiveEndDate;
                }
            }
            // A PermissionSource value outside 0 to 2 matches no case and leaves
            // PermissionSettingsSource at its int default of 0.
            switch (settings.PermissionSource)
            {
                case 0:
                    parameters.PermissionSettingsSource = 0;
                    break;
                case 1:
                    parameters.PermissionSettingsSource = Categories.PermissionSettingsSourceType.OwnModuleSettings;
                    break;
                case 2:
                    parameters.PermissionSettingsSource = 2;
                    // Case 2 takes the permissions module from PermissionSourceID. A zero id falls
                    // back to the module's own settings instead and leaves PermissionsModuleID at
                    // 0.
                    if (settings.PermissionSourceID != 0)
                        parameters.PermissionsModuleID = settings.PermissionSourceID;
                    else
                        parameters.PermissionSettingsSource = Categories.PermissionSettingsSourceType.OwnModuleSettings;
                    break;
            }

            parameters.ShowAllAuthors = settings.DisplayAllAuthors;
            // ShowAllCategories takes precedence over AutoAddChildCategories; only when both are
            // false does the filter type become 1.
            if (settings.ShowAllCategories)
                parameters.CategoryFilterType = Categories.CategoryFilterTypes.None;
            else if (settings.AutoAddChildCategories)
                parameters.CategoryFilterType = 2;
            else
                parameters.CategoryFilterType = 1;

            // Hiding unlocalized items applies only when a non-default page locale was found
            // above, so a single-locale portal never hides items even with the setting on.
            parameters.HideUnlocalizedItems = !string.IsNullOrEmpty(parameters.LocaleCode) && settings.HideUnlocalizedItems;
            parameters.IsPortalSharing = settings.IsPortalSharing;
            // CountItems chooses between the counting and non-counting category queries; both
            // receive the same parameter object.
            if (parameters.CountItems)
                return Categories.CategoryDB.CategoryMenuWithFilterAndCount(parameters);
            return Categories.CategoryDB.CategoryMenuWithFilter_NoCount(parameters);
        }

        public TreeViewWithArticles GetCategoriesAndArticlesTreeView(PortalSettings portalSettings,
            UserInfo userInfo, TreeViewSettings settings, int tabIdToOpenResult, int moduleIdToOpenResult, int dnnUserId, int dnnGroupId)
        {
            // Builds the same parameters as GetCategoriesTreeView, adds content type and article
            // ordering, and returns categories together with articles from TreeViewDB.
            Params_MenuCategories pmc = new Params_MenuCategories(portalSettings, userInfo);
            pmc.MenuModuleID = settings.ModuleID;
            pmc.DefaultTabID = tabIdToOpenResult;
            pmc.DefaultModuleID = moduleIdToOpenResult;
            pmc.IsSocialInstance = settings.IsSocialInstance;
            pmc.FilterByDNNUserID = dnnUserId;
            pmc.FilterByDNNGroupID = dnnGroupId;
            if (new LocaleController().GetLocales(portalSettings.PortalId).Count > 1)
            {
                CultureInfo ci = Localization.GetPageLocale(portalSettings);
                if (ci != null && ci.Name != portalSettings.DefaultLanguage)
                    pmc.LocaleCode = ci.Name;
            }
            // CountItems is not changed in this method, so it keeps the constructor's true and
            // this block runs. Unlike GetCategoriesTreeView, it does not turn FilterByArticles on
            // when both filters are off.
            if (pmc.CountItems)
            {
                pmc.CountArticles = settings.FilterByArticles;
                pmc.CountEvents = settings.FilterByEvents;
                if (settings.FilterByEvents)
                {
                    if (settings.EventsFilterType == EventsFilterType.LimitByDaysBetweenNowAndFilter)
                    {
                        pmc.EventsDateRangeType = EventsDateRangeType.LimitByDaysBetweenEventDateAndNow;
                        pmc.CountEventsLimitByDays = settings.FilterByEventsLimitByDays;
                    }
                    else if (settings.EventsFilterType == EventsFilterType.LimitByDaysBetweenNowAndActiveEndDate)
                        pmc.EventsDateRangeType = EventsDateRangeType.LimitByDaysBetweenEventDateAndEventActiveEndDate;                    
                }
            }
            // Both filters give AllContent and events alone give Events; any other combination
            // keeps the constructor's Articles content type.
            if (settings.FilterByArticles && settings.FilterByEvents)
                pmc.TreeViewContentType = TreeViewContentType.AllContent;
            else if (settings.FilterByEvents)
                pmc.TreeViewContentType = TreeViewContentType.Events;

            switch (settings.PermissionSource)
            {
                case 0:
                    pmc.PermissionSettingsSource = 0;
                    break;
                case 1:
                    pmc.PermissionSettingsSource = Categories.PermissionSettingsSourceType.OwnModuleSettings;
                    break;
                case 2:
                    pmc.PermissionSettingsSource = 2;
                    if (settings.PermissionSourceID != 0)
                        pmc.PermissionsModuleID = settings.PermissionSourceID;
                    else
                        pmc.PermissionSettingsSource = Categories.PermissionSettingsSourceType.OwnModuleSettings;
                    break;
            }
            pmc.ShowAllAuthors = settings.DisplayAllAuthors;

            if (settings.ShowAllCategories)
                pmc.CategoryFilterType = Categories.CategoryFilterTypes.None;
            else if (settings.AutoAddChildCategories)
                pmc.CategoryFilterType = 2;
            else
                pmc.CategoryFilterType = 1;

            pmc.HideUnlocalizedItems = !string.IsNullOrEmpty(pmc.LocaleCode) && settings.HideUnlocalizedItems;
            // A custom field order takes precedence over ArticlesOrderBy, and the column name is
            // cleared so only the field id drives the ordering.
            if (settings.OrderByCustomFieldID.HasValue)
            {
                pmc.OrderByCustomFieldID = settings.OrderByCustomFieldID;
                pmc.OrderByColumnName = string.Empty;
                pmc.OrderByDirection = settings.ArticlesOrderByDirection;
            }
            else
            {
                // ArticlesOrderBy must not be null here, because Contains runs before the empty
                // check; the settings constructor sets it to sDatePie_ActiveStartDate. When events
                // are filtered, a date sort skips this branch and falls to the later ones.
                if (settings.ArticlesOrderBy.Contains(Constants.sSortByDate) && !settings.FilterByEvents)
                {
                    pmc.OrderByColumnName = Constants.sDatePie_ActiveStartDate;
                    pmc.OrderByDirection = settings.ArticlesOrderByDirection;
                }
                else if (settings.ArticlesOrderBy.Contains(Constants.sSortByView))
                {
                    pmc.OrderByColumnName = Constants.sArticleViews;
                    // View-count ordering sends an empty direction, so the configured
                    // ArticlesOrderByDirection is not used for it.
                    pmc.OrderByDirection = string.Empty;
                }
                else if (string.IsNullOrEmpty(settings.ArticlesOrderBy))
                {
                    pmc.OrderByColumnName = Constants.sDatePie_ActiveStartDate;
                    pmc.OrderByDirection = settings.ArticlesOrderByDirection;
                }
                else
                {
                    // Any other value is passed through unchanged as the column name, together
                    // with the configured direction.
                    pmc.OrderByColumnName = settings.ArticlesOrderBy;
                    pmc.OrderByDirection = settings.ArticlesOrderByDirection;
                }
            }
            pmc.IsPortalSharing = settings.IsPortalSharing;
            return TreeViewDB.GetCategoriesAndArticlesForTreeView(pmc);
        }

        #endregion

        #endregion

        #region " Internal Classes "
        /// <summary>
        /// Serializable settings for one tree view module instance, loaded by TreeViewDB and held
        /// in the cache by GetSettings.
        /// </summary>
        [Serializable]
        public class TreeViewSettings
        {
            #region Constructor
            /// <summary>
            /// The defaults show all categories and authors, count articles, and order by ascending
            /// active start date. PortalSharingIdList starts empty, so IsPortalSharing starts
            /// false.
            /// </summary>
            public TreeViewSettings()
            {
                Theme = string.Empty;
                ThemeStyle = string.Empty;
                ShowAllCategories = true;
                DisplayAllAuthors = true;
                DisplayHeader = true;
                FilterByArticles = true;
                ArticlesOrderBy = Constants.sDatePie_ActiveStartDate;
                ArticlesOrderByDirection = Constants.sOrderByAsc;
                PortalSharingIdList = new List<int>();
                EventsFilterType = EventsFilterType.LimitByDaysBetweenNowAndFilter;
            }
            #endregion

            #region Properties

            public int ModuleID { get; set; }
            public string Theme { get; set; }
            public string ThemeStyle { get; set; }
            public bool ShowRssLink { get; set; }
            public bool ShowAllCategories { get; set; }
            public bool ExpandAllCategories { get; set; }
            public bool AutoAddChildCategories { get; set; }
            public int OpenInModuleID { get; set; }
            public int PermissionSource { get; set; }
            public int PermissionSourceID { get; set; }
            public bool DisplayAllAuthors { get; set; }
            public bool DisplayHeader { get; set; }
            public bool IsSocialInstance { get; set; }
            public bool PassAuthorUserID { get; set; }
            public bool HideUnlocalizedItems { get; set; }
            public bool ShowArticles { get; set; }
            public bool Imported { get; set; }
            public bool FilterByArticles { get; set; }
            public bool FilterByEvents { get; set; }
            /// <summary>
            /// Nullable; passed on as the events day limit only for the
            /// LimitByDaysBetweenNowAndFilter type.
            /// </summary>
            public int? FilterByEventsLimitByDays { get; set; }
            public int? OrderByCustomFieldID { get; set; }
            public string ArticlesOrderBy { get; set; }
            public string ArticlesOrderByDirection { get; set; }
            public int? NodeExpandLevel { get; set; }
            public List<int> PortalSharingIdList { get; set; }
            public string HtmlTemplate { get; set; }
            public Widgets.EventsFilterType EventsFilterType { get; set; }    
            /// <summary>
            /// Derived from the list count, so setting PortalSharingIdList to null makes this
            /// getter throw.
            /// </summary>
            public bool IsPortalSharing
            {
                get
                {
                    return PortalSharingIdList.Count > 0;
                }
            }

            #endregion
        }

        /// <summary>
        /// Query parameters filled by the controller methods. Portal, user and admin flag are fixed
        /// at construction; everything else is set afterwards.
        /// </summary>
        public class Params_MenuCategories
        {
            #region Public Properties
            public int PortalID { get; private set; }
            public int UserID { get; private set; }
            public int MenuModuleID { get; set; }
            public int DefaultTabID { get; set; }
            public int DefaultModuleID { get; set; }
            public bool AdminOrSuperUser { get; private set; }
            public bool CountItems { get; set; }
            public bool IsSocialInstance { get; set; }
            public int FilterByDNNUserID { get; set; }
            public int FilterByDNNGroupID { get; set; }
            public string LocaleCode { get; set; }
            public bool ShowAllAuthors { get; set; }
            public int CategoryFilterType { get; set; }
            public bool HideUnlocalizedItems { get; set; }
            public int PermissionSettingsSource { get; set; }
            public int PermissionsModuleID { get; set; }
            public bool CountArticles { get; set; }
            public bool CountEvents { get; set; }
            public int? CountEventsLimitByDays { get; set; }    
            public TreeViewContentType TreeViewContentType { get; set; }            
            public string OrderByColumnName { get; set; }
            public string OrderByDirection { get; set; }
            public int? OrderByCustomFieldID { get; set; }            
            public bool IsPortalSharing { get; set; }
            public EventsDateRangeType EventsDateRangeType { get; set; }
            #endregion

            public Params_MenuCategories(PortalSettings portalSettings, UserInfo userInfo)
            {
                this.PortalID = portalSettings.PortalId;
                this.UserID = userInfo.UserID;
                // A user counts as admin when they are a superuser or in the portal's
                // administrator role.
                this.AdminOrSuperUser = userInfo.IsSuperUser || userInfo.IsInRole(portalSettings.AdministratorRoleName);
                this.CountItems = true;
                this.LocaleCode = string.Empty;
                this.TreeViewContentType = TreeViewContentType.Articles;
                this.OrderByColumnName = Constants.sDatePie_ActiveStartDate;
                this.OrderByDirection = Constants.sOrderByAsc;
                this.EventsDateRangeType = EventsDateRangeType.All;
            }
        }
        #endregion

    }
}
