/*
 * Settings row of the latest articles widget; SaveObjectToTable writes each settable property,
 * with ModuleId as the row key.
 */
using System;

namespace EvriRen.Modules.LanraVexNews.Widgets.LatestArticles
{
    [Serializable]
    public class LatestArticlesSettings
    {
        public int ModuleId { get; set; }
        public bool DisplayAllAuthors { get; set; }
        public bool AutoAddChildCategories { get; set; }
        public bool ShowAllCategories { get; set; }
        public bool Imported { get; set; }
    }
}
