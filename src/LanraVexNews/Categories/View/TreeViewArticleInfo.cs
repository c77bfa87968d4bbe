using System;

namespace EvriRen.Modules.LanraVexnews.Categories.View
{
    /// <summary>
    /// An article or event under its category in a tree view.
    /// </summary>
    [Serializable]
    public class TreeViewArticleInfo
    {
        public int ArticleID { get; set; }
        public int CategoryID { get; set; }
        public string Title { get; set; }
        public int RecurringID { get; set; }
        public string TitleLink { get; set; }
        public string DetailType { get; set; }
        public string DetailTypeData { get; set; }
        public int Count { get; set; }
        public int NewsModuleID { get; set; }
        public int TabID { get; set; }
    }
}
