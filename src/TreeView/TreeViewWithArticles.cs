/*
 * Serializable result pairing categories with tree view articles; the constructor starts both
 * lists empty, so a fresh instance has no null list.
 */
using EvriRen.Modules.LanraVexNews.Categories;
using EvriRen.Modules.LanraVexnews.Categories.View;
using System;
using System.Collections.Generic;

namespace EvriRen.Modules.LanraVexNews.Widgets.TreeView
{
    [Serializable]
    public class TreeViewWithArticles
    {
        public List<Category> categoryList;
        public List<TreeViewArticleInfo> articlesList;

        public TreeViewWithArticles()
        {
            categoryList = new List<Category>();
            articlesList = new List<TreeViewArticleInfo>();
        }
    }
}
