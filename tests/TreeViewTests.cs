/*
 * Checks the tree view controller's category tree and its combined categories-and-articles listing
 * against a fixed set of portal 7 news rows. The News fixture inserts those rows once for the
 * class, with event dates worked out from the current UTC time. Each test builds settings for
 * module 700 with Settings and reads the result as a compact string through Tree or a local
 * helper. The expected strings pin down which categories appear, at what level, and how many
 * articles or events each one counts under a given mix of filters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using EvriRen.Modules.LanraVexNews.Categories;
using EvriRen.Modules.LanraVexNews.Widgets.TreeView;
using Xunit;

namespace EvriRen.Modules.LanraVexNews.Widgets.Tests
{
    /// <summary>
    /// Portal 7's news: categories A (A1, its child A1a) and B; articles Old and Popular in A1, B news in B; events in A1:
    /// Upcoming fair in five days, Past fair five days ago, Running fair since yesterday until tomorrow. The tree view
    /// widget is module 700, its category filter A1, its author filter user 61.
    /// </summary>
    [Collection("Site")]
    public class TreeViewTests : IClassFixture<TreeViewTests.News>
    {
        /// <summary>
        /// xUnit builds this once for the whole class, so the rows exist before any test runs and
        /// stay in the shared database afterwards.
        /// </summary>
        public class News
        {
            public News()
            {
                // Formats a date n days from now as a quoted SQL literal in the invariant culture,
                // so the event dates stay relative to when the tests run.
                Func<int, string> day = days => "'" + DateTime.UtcNow.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                // Category 703 has Show 0 yet still appears in the expected trees, and category
                // 705 belongs to portal 1, so it never shows in portal 7's tree.
                Site.Sql("INSERT INTO {objectQualifier}LanraVexnews_Categories ([CategoryID], [PortalID], [ParentCategoryID], [CategoryName], [Position], [CategoryURL], [Show]) " +
                         "VALUES (701, 7, 0, 'A', 1, '/a', 1), (702, 7, 701, 'A1', 1, '/a/1', 1), (703, 7, 702, 'A1a', 1, '/a/1/a', 0), (704, 7, 0, 'B', 2, '/b', 1), (705, 1, 0, 'Elsewhere', 1, '/e', 1)");
                // The author filter test counts by author, 61 or 62, and the ordering test sorts
                // by these view counts.
                Site.Sql("INSERT INTO {objectQualifier}LanraVexnews_Articles ([ArticleID], [PortalID], [Title], [AuthorID], [ArticleViews], [ActiveStartDate], [IsEvent], [EventDate], [EventActiveEndDate]) " +
                         "VALUES (71, 7, 'Old', 61, 5, " + day(-20) + ", 0, NULL, NULL), (72, 7, 'Popular', 62, 50, " + day(-10) + ", 0, NULL, NULL), (73, 7, 'B news', 61, 1, " + day(-1) + ", 0, NULL, NULL), " +
                         "(74, 7, 'Upcoming fair', 61, 20, " + day(-2) + ", 1, " + day(5) + ", " + day(6) + "), (75, 7, 'Past fair', 62, 30, " + day(-30) + ", 1, " + day(-5) + ", " + day(-4) + "), " +
                         "(76, 7, 'Running fair', 62, 10, " + day(-3) + ", 1, " + day(-1) + ", " + day(1) + ")");
                Site.Sql("INSERT INTO {objectQualifier}LanraVexnews_ArticleCategories ([ArticleID], [CategoryID]) VALUES (71, 702), (72, 702), (73, 704), (74, 702), (75, 702), (76, 702)");
                // Both filter rows belong to module 700: A1 as its only category filter and user
                // 61 as its only author filter.
                Site.Sql("INSERT INTO {objectQualifier}LanraVexNews_Widget_CategoryFilter ([ModuleID], [CategoryID]) VALUES (700, 702)");
                Site.Sql("INSERT INTO {objectQualifier}LanraVexNews_Widget_AuthorFilter ([ModuleID], [UserID]) VALUES (700, 61)");
            }
        }

        /// <summary>
        /// Starts from module 700 with the constructor's defaults and lets each case change only
        /// what it tests.
        /// </summary>
        private static TreeViewController.TreeViewSettings Settings(Action<TreeViewController.TreeViewSettings> set)
        {
            var settings = new TreeViewController.TreeViewSettings { ModuleID = 700 };
            set(settings);
            return settings;
        }

        /// <summary>The tree as "name:level:count" items.</summary>
        private static string Tree(TreeViewController.TreeViewSettings settings, bool countItems = true)
        {
            // Portal 7 and user 1 are fixed, and 40 and 41 are stamped on every category as TabID
            // and NewsModuleID, which the next line checks.
            List<Category> categories = new TreeViewController().GetCategoriesTreeView(new PortalSettings { PortalId = 7 }, new UserInfo { UserID = 1 }, settings, 40, 41, countItems, 0, 0);
            Assert.All(categories, category => Assert.True(category.TabID == 40 && category.NewsModuleID == 41 && category.PortalID == 7));
            // For example, A1:1:2 is category A1 at level 1 counting two items.
            return string.Join(" ", categories.Select(category => category.CategoryName + ":" + category.Level + ":" + category.Count));
        }

        [Fact]
        public void CategoryTree_TakesAllCategories_TheFilteredOnes_OrThoseWithTheirChildren()
        {
            // With every category shown, the order goes by level: A and B, then A1, then A1a.
            // Counts are not rolled up, so A counts 0 while A1 counts Old and Popular, and none of
            // the three events is counted.
            Assert.Equal("A:0:0 B:0:1 A1:1:2 A1a:2:0", Tree(Settings(s => { })));
            // Only the filtered A1 remains; adding child categories brings in A1a.
            Assert.Equal("A1:1:2", Tree(Settings(s => s.ShowAllCategories = false)));
            Assert.Equal("A1:1:2 A1a:2:0", Tree(Settings(s => { s.ShowAllCategories = false; s.AutoAddChildCategories = true; })));
        }

        [Fact]
        public void CategoryTree_CountsArticlesEventsOrBoth_EventsInTheirDateRange()
        {
            // With events only, the default filter type counts just Upcoming fair, whose event
            // date is still ahead. The active-end-date type also counts Running fair, which ends
            // tomorrow.
            Assert.Equal("A1:1:1", Tree(Settings(s => { s.ShowAllCategories = false; s.FilterByArticles = false; s.FilterByEvents = true; })));
            Assert.Equal("A1:1:2", Tree(Settings(s =>
            {
                s.ShowAllCategories = false; s.FilterByArticles = false; s.FilterByEvents = true;
                s.EventsFilterType = EventsFilterType.LimitByDaysBetweenNowAndActiveEndDate;
            })));
            // With articles and events together, A1 counts Old, Popular and Upcoming fair.
            Assert.Equal("A1:1:3", Tree(Settings(s => { s.ShowAllCategories = false; s.FilterByEvents = true; })));
            // A four-day limit drops Upcoming fair, which is five days away; a six-day limit keeps
            // it.
            Assert.Equal("A1:1:0", Tree(Settings(s => { s.ShowAllCategories = false; s.FilterByArticles = false; s.FilterByEvents = true; s.FilterByEventsLimitByDays = 4; })));
            Assert.Equal("A1:1:1", Tree(Settings(s => { s.ShowAllCategories = false; s.FilterByArticles = false; s.FilterByEvents = true; s.FilterByEventsLimitByDays = 6; })));
        }

        [Fact]
        public void CategoryTree_CountsOnlyTheAuthorFiltersAuthors_WhenNotShowingAll()
        {
            // Only author 61's items count: Old in A1 and B news in B, not Popular by author 62.
            Assert.Equal("A:0:0 B:0:1 A1:1:1 A1a:2:0", Tree(Settings(s => s.DisplayAllAuthors = false)));
        }

        [Fact]
        public void CategoryTree_WithoutCounts_HasTheSameCategories()
        {
            // Without counts every count is 0, but the categories are the same as with them.
            Assert.Equal("A:0:0 B:0:0 A1:1:0 A1a:2:0", Tree(Settings(s => { }), false));
        }

        [Fact]
        public void CategoriesAndContent_ListTheContentInTheSettingsOrder()
        {
            Func<TreeViewController.TreeViewSettings, string> content = settings =>
            {
                // Uses the same fixed portal, user, tab and module numbers as Tree. The four
                // categories are portal 7's, so Elsewhere is not among them.
                TreeViewWithArticles tree = new TreeViewController().GetCategoriesAndArticlesTreeView(new PortalSettings { PortalId = 7 }, new UserInfo { UserID = 1 }, settings, 40, 41, 0, 0);
                Assert.Equal(4, tree.categoryList.Count);
                return string.Join(", ", tree.articlesList.Select(article => article.Title + "@" + article.CategoryID));
            };

            // Ordered by ArticleViews, the most viewed comes first: Popular 50, Upcoming fair 20,
            // Old 5, B news 1. Ordered by Title, the list is alphabetical.
            Assert.Equal("Popular@702, Upcoming fair@702, Old@702, B news@704",
                content(Settings(s => { s.FilterByEvents = true; s.ArticlesOrderBy = Constants.sArticleViews; })));
            Assert.Equal("B news@704, Old@702, Popular@702, Upcoming fair@702",
                content(Settings(s => { s.FilterByEvents = true; s.ArticlesOrderBy = "Title"; })));
            // With events only, just Upcoming fair is listed; Past fair and Running fair fall
            // outside the default event range.
            Assert.Equal("Upcoming fair@702", content(Settings(s => { s.FilterByArticles = false; s.FilterByEvents = true; })));
        }
    }
}
