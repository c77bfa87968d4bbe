namespace EvriRen.Modules.LanraVexNews
{
    public class Constants
    {
        /// <summary>
        /// The widget procedures: each name is the procedure's name.
        /// </summary>
        public enum ProcedureEnumeration
        {
            GetWidgetSettings,
            CreateOrUpdateWidgetSettings
        }

        // cache key parts
        public const string glbCacheKey_PortalModule = "LanraVexNews_PortalModule_";
        public const string glbCacheKey_Module = "Module";
        public const string glbCache_TreeView = "TreeView";

        // words looked for in a widget's ArticlesOrderBy
        public const string sSortByDate = "Date";
        public const string sSortByView = "View";

        // columns the content procedures order by
        public const string sDatePie_ActiveStartDate = "ActiveStartDate";
        public const string sArticleViews = "ArticleViews";

        public const string sOrderByAsc = "ASC";
    }
}
