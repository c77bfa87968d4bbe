/*
 * Settings row of the recent comments widget; SaveObjectToTable writes each settable property,
 * with ModuleId as the row key.
 */
using System;

namespace EvriRen.Modules.LanraVexNews.Widgets.RecentComments
{
    [Serializable]
    public class RecentCommentsSettings
    {
        public int ModuleId { get; set; }
        public bool DisplayAllAuthors { get; set; }
        public bool AutoAddChildCategories { get; set; }
        public bool ShowAllCategories { get; set; }
        public bool Imported { get; set; }
    }
}
