/*
 * Saves the filter menu widget's settings: each settable property of the nested class becomes a
 * column of the module's row, inserted or updated by module id.
 */
using System;

namespace EvriRen.Modules.LanraVexNews.Widgets.FilterMenu
{
    public class FilterMenuController
    {
        /// <summary>
        /// Writes the filter menu widget's row for its module.
        /// </summary>
        public static void SaveFilterMenuSettings(FilterMenuSettings settings)
        {
            SettingsController.SaveObjectToTable("LanraVexNews_Widget_FilterMenu", settings);
        }

        [Serializable]
        public class FilterMenuSettings
        {
            /// <summary>
            /// The row key that SaveObjectToTable finds by name, ignoring case.
            /// </summary>
            public int ModuleID { get; set; }
            public bool DisplayAllAuthors { get; set; }
            public bool AutoAddChildCategories { get; set; }
            public bool ShowAllCategories { get; set; }
            public bool Imported { get; set; }
        }
    }
}
