/*
 * Gets a widget's category menu from the tree view query, choosing the content type to count from
 * the flags. Both methods set TreeViewContentType on the parameters object they are given, so the
 * caller's object is changed as well.
 */
using System.Collections.Generic;
using EvriRen.Modules.LanraVexNews.Widgets.TreeView;

namespace EvriRen.Modules.LanraVexNews.Categories
{
    public class CategoryDB
    {
        /// <summary>
        /// The widget's categories, each with the count of the content that CountArticles and CountEvents ask for.
        /// </summary>
        public static List<Category> CategoryMenuWithFilterAndCount(TreeViewController.Params_MenuCategories parameters)
        {
            // With both flags the type is AllContent, with only CountEvents it is Events, and
            // otherwise, including when neither flag is set, it is Articles.
            if (parameters.CountArticles && parameters.CountEvents)
                parameters.TreeViewContentType = TreeViewContentType.AllContent;
            else if (parameters.CountEvents)
                parameters.TreeViewContentType = TreeViewContentType.Events;
            else
                parameters.TreeViewContentType = TreeViewContentType.Articles;
            return TreeViewDB.GetCategoriesAndArticlesForTreeView(parameters).categoryList;
        }

        /// <summary>
        /// The same categories, without counts.
        /// </summary>
        public static List<Category> CategoryMenuWithFilter_NoCount(TreeViewController.Params_MenuCategories parameters)
        {
            parameters.TreeViewContentType = TreeViewContentType.Articles;
            List<Category> categories = TreeViewDB.GetCategoriesAndArticlesForTreeView(parameters).categoryList;
            // The counts are zeroed on the returned list, whatever the query computed for
            // Articles.
            categories.ForEach(category => category.Count = 0);
            return categories;
        }
    }
}
