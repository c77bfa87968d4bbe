/*
 * Round-trips widget modules through the module controller's ExportModule and ImportModule on the
 * shared site database, then checks what the target module ends up with. ExportTreeView seeds the
 * Modules, filter and settings rows for a source and a target module and returns the export
 * string, which each tree view test passes straight to ImportModule for the target. Same-portal
 * imports are expected to copy every setting and filter row. Imports into another portal reset the
 * filters and permission fields and record the module mapping. The theory compares a re-export of
 * the target with the source export, and the last two tests cover modules and content that import
 * must skip.
 */
using EvriRen.Modules.LanraVexNews.Widgets.ContentBlocks;
using EvriRen.Modules.LanraVexNews.Widgets.FilterMenu;
using EvriRen.Modules.LanraVexNews.Widgets.LatestArticles;
using EvriRen.Modules.LanraVexNews.Widgets.RecentComments;
using EvriRen.Modules.LanraVexNews.Widgets.SocialEvents;
using EvriRen.Modules.LanraVexNews.Widgets.TreeView;
using Xunit;

namespace EvriRen.Modules.LanraVexNews.Widgets.Tests
{
    /// <summary>
    /// The Site fixture's database lives for the whole collection, so every test here uses its own
    /// module IDs and rows left by one test never meet another.
    /// </summary>
    [Collection("Site")]
    public class ImportExportTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so each test gets its own
        /// controller for its export and import calls.
        /// </summary>
        private readonly LanraVexnewsWidgetsController controller = new LanraVexnewsWidgetsController();

        /// <summary>
        /// Exports a tree view widget on a module of portal 0, with two category filter rows and an author filter row;
        /// the target module, on its portal, has a filter row of its own.
        /// </summary>
        private string ExportTreeView(int module, int target, int targetPortal)
        {
            // The portals these rows give the two modules are what separate the same-portal import
            // from the cross-portal one.
            Site.Sql("INSERT INTO {objectQualifier}Modules ([ModuleID], [PortalID]) VALUES (" + module + ", 0), (" + target + ", " + targetPortal + ")");
            // The target's own row for category 13 lets the tests check that import leaves no
            // earlier filter rows on the target: neither tree view test expects 13 afterwards.
            Site.Sql("INSERT INTO {objectQualifier}LanraVexNews_Widget_CategoryFilter ([ModuleID], [CategoryID]) VALUES (" + module + ", 11), (" + module + ", 12), (" + target + ", 13)");
            Site.Sql("INSERT INTO {objectQualifier}LanraVexNews_Widget_AuthorFilter ([ModuleID], [UserID]) VALUES (" + module + ", 21)");
            new WidgetsController().SaveSettings(new WidgetSettings { ModuleID = module, PortalID = 0, ControlType = ControlType.TreeViewMenu });
            new TreeViewController().SaveSettings(0, Source(module));
            return controller.ExportModule(module);
        }

        /// <summary>
        /// Builds fresh settings on each call, so a test can take its own copy to compare against
        /// without touching the one that was saved.
        /// </summary>
        private static TreeViewController.TreeViewSettings Source(int module)
        {
            return new TreeViewController.TreeViewSettings
            {
                ModuleID = module, ShowAllCategories = false, AutoAddChildCategories = true, DisplayAllAuthors = false, PermissionSource = 2,
                PermissionSourceID = 8, FilterByEvents = true, FilterByEventsLimitByDays = 5, Theme = "Dark", HtmlTemplate = "tree.html"
            };
        }

        [Fact]
        public void TreeView_ImportedIntoTheSamePortal_KeepsItsSettingsAndEveryFilterRow()
        {
            // Source 301 and target 302 are both on portal 0, so this takes the same-portal path.
            controller.ImportModule(302, ExportTreeView(301, 302, 0), "01.00.00", -1);

            Assert.Equal(ControlType.TreeViewMenu, new WidgetsController().GetSettings(302).ControlType);
            TreeViewController.TreeViewSettings source = Source(301), imported = new TreeViewController().GetSettings(0, 302);
            Assert.True(imported.Imported);
            // The expected copy differs from the source only in its module ID and the Imported
            // flag that import sets; every other public property must then match exactly.
            source.ModuleID = 302;
            source.Imported = true;
            foreach (var property in typeof(TreeViewController.TreeViewSettings).GetProperties())
                Assert.Equal(property.GetValue(source), property.GetValue(imported));
            // Only 11 and 12 come back and the target's own row for 13 is gone, so import replaces
            // the target's filter rows instead of adding to them.
            Assert.Equal(new[] { "302,11", "302,12" }, Site.Rows("SELECT [ModuleID], [CategoryID] FROM LanraVexNews_Widget_CategoryFilter WHERE [ModuleID] = 302 ORDER BY [CategoryID]"));
            Assert.Equal(new[] { "302,21" }, Site.Rows("SELECT [ModuleID], [UserID] FROM LanraVexNews_Widget_AuthorFilter WHERE [ModuleID] = 302"));
        }

        [Fact]
        public void TreeView_ImportedIntoAnotherPortal_ShowsAllWithoutFilterRows_AndMapsTheModule()
        {
            // Source 305 is on portal 0 and target 303 is on portal 1, which takes the
            // cross-portal path.
            controller.ImportModule(303, ExportTreeView(305, 303, 1), "01.00.00", -1);

            TreeViewController.TreeViewSettings imported = new TreeViewController().GetSettings(1, 303);
            // Filters from another portal are dropped, so the widget falls back to showing every
            // category and author, and adding child categories is turned off.
            Assert.True(imported.ShowAllCategories && imported.DisplayAllAuthors && imported.Imported);
            Assert.False(imported.AutoAddChildCategories);
            // The permission source fields are reset to zero, while Theme and the day limit for
            // events carry over unchanged.
            Assert.Equal(0, imported.PermissionSource);
            Assert.Equal(0, imported.PermissionSourceID);
            Assert.Equal("Dark", imported.Theme);
            Assert.Equal(5, imported.FilterByEventsLimitByDays);
            // Neither the exported rows for 11, 12 and 21 nor the target's own row for 13 remain.
            Assert.Empty(Site.Rows("SELECT [CategoryID] FROM LanraVexNews_Widget_CategoryFilter WHERE [ModuleID] = 303"));
            Assert.Empty(Site.Rows("SELECT [UserID] FROM LanraVexNews_Widget_AuthorFilter WHERE [ModuleID] = 303"));
            // The mapper row holds the target portal, the old module and the new one, here
            // 1,305,303.
            Assert.Equal(new[] { "1,305,303" }, Site.Rows("SELECT [PortalID], [OldModuleID], [NewModuleID] FROM LanraVexNews_NewsModuleIDMapper WHERE [NewModuleID] = 303"));
        }

        [Theory]
        [InlineData(ControlType.FilterMenu, "<filter_menu>")]
        [InlineData(ControlType.SocialEvents, "<social_events>")]
        [InlineData(ControlType.ContentBlocks, "<content_blocks>")]
        [InlineData(ControlType.LatestArticles, "<latest_articles>")]
        [InlineData(ControlType.RecentComments, "<recent_comments>")]
        [InlineData(ControlType.MyEvents, "<widget>")]
        public void EachWidgetType_RoundTripsThroughItsOwnSettings(ControlType type, string element)
        {
            // Offsetting by the enum value gives each inline case its own source and target
            // modules in the shared database, source 310+n and target 320+n.
            int source = 310 + (int)type, target = 320 + (int)type;
            Site.Sql("INSERT INTO {objectQualifier}Modules ([ModuleID], [PortalID]) VALUES (" + source + ", 0), (" + target + ", 0)");
            // Gives the source filter data as well as settings when it is exported.
            Site.Sql("INSERT INTO {objectQualifier}LanraVexNews_Widget_CategoryFilter ([ModuleID], [CategoryID]) VALUES (" + source + ", 14)");
            new WidgetsController().SaveSettings(new WidgetSettings { ModuleID = source, PortalID = 0, ControlType = type });
            // MyEvents has no case, so only its widget row is saved, and its expected element is
            // the generic widget element.
            switch (type)
            {
                case ControlType.FilterMenu:
                    FilterMenuController.SaveFilterMenuSettings(new FilterMenuController.FilterMenuSettings { ModuleID = source, AutoAddChildCategories = true });
                    break;
                case ControlType.SocialEvents:
                    SocialEventsDB.SaveSocialEventsSettings(new SocialEventsSettings { ModuleID = source });
                    break;
                case ControlType.ContentBlocks:
                    new ContentBlocksController().SaveSettings(0, new ContentBlockSettings { ModuleId = source, DisplayAllAuthors = true });
                    break;
                case ControlType.LatestArticles:
                    new LatestArticlesController().SaveSettings(0, new LatestArticlesSettings { ModuleId = source, ShowAllCategories = true });
                    break;
                case ControlType.RecentComments:
                    new RecentCommentsController().SaveSettings(0, new RecentCommentsSettings { ModuleId = source, AutoAddChildCategories = true });
                    break;
            }

            string exported = controller.ExportModule(source);
            controller.ImportModule(target, exported, "01.00.00", -1);

            // Each type's export must hold the element for its own kind of settings.
            Assert.Contains(element, exported);
            // Every element whose whole text is the source ID must now show the target ID, and
            // Imported flips from 0 to 1. Apart from that, the re-export of the target must match
            // character for character.
            string expected = exported.Replace(">" + source + "<", ">" + target + "<").Replace("<Imported>0</Imported>", "<Imported>1</Imported>");
            Assert.Equal(expected, controller.ExportModule(target));
        }

        [Fact]
        public void AModuleTheHostDoesNotKnow_ExportsNothing_AndImportsNothing()
        {
            // Module 399 has no Modules row, so export gives an empty string, and importing a
            // well-formed widget element creates no settings.
            Assert.Equal("", controller.ExportModule(399));
            controller.ImportModule(399, "<data><widget><ControlType>7</ControlType></widget></data>", "01.00.00", -1);
            Assert.Null(new WidgetsController().GetSettings(399));
        }

        [Fact]
        public void Import_TakesTheControlTypeByNumberOrName_AndIgnoresContentWithoutAWidget()
        {
            // Module 304 exists on portal 0, so the next three imports are skipped because of
            // their content, not because the module is unknown.
            Site.Sql("INSERT INTO {objectQualifier}Modules ([ModuleID], [PortalID]) VALUES (304, 0)");
            // Content that holds only portal 0's key and no widget element.
            controller.ImportModule(304, "<data><portal_key>" + Site.PortalKey + "</portal_key></data>", "01.00.00", -1);
            // A document with neither a data nor a widget element.
            controller.ImportModule(304, "<other />", "01.00.00", -1);
            // A number the import does not accept as a control type, so nothing is saved.
            controller.ImportModule(304, "<data><widget><ControlType>99</ControlType></widget></data>", "01.00.00", -1);
            Assert.Null(new WidgetsController().GetSettings(304));

            // The control type can also be given by its enum name.
            controller.ImportModule(304, "<data><widget><ControlType>MyEvents</ControlType></widget></data>", "01.00.00", -1);
            Assert.Equal(ControlType.MyEvents, new WidgetsController().GetSettings(304).ControlType);
        }
    }
}
