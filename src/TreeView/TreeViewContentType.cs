/*
 * Selects which content a tree view shows, with implicit values running from 0 to 2.
 */
namespace EvriRen.Modules.LanraVexNews.Widgets.TreeView
{
    public enum TreeViewContentType
    {
        Articles,
        Events,
        AllContent
    }
}
