/*
 * Lists the widget kinds, and the DefaultValue attribute on the enum names TreeViewMenu.
 */
using System.ComponentModel;

namespace EvriRen.Modules.LanraVexNews.Widgets
{
    [DefaultValueAttribute(ControlType.TreeViewMenu)]
    public enum ControlType
    {
        TreeViewMenu = 1,
        FilterMenu,
        /// <summary>
        /// This member jumps to 4, so 3 is left unassigned and the members after it take 5 to 8.
        /// </summary>
        SocialEvents =4,
        ContentBlocks,
        LatestArticles,
        RecentComments,
        MyEvents
    }

    
}
