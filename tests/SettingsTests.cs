/*
 * Saves widget and tree view settings through their controllers and reads them back from the
 * shared site database. The tests check defaults, full round trips, cache behaviour and the false
 * result of a save the database refuses. Each test uses its own module IDs. GetSettings is
 * expected to return cached objects until a save or ClearSettingsCache replaces them.
 */
using EvriRen.Modules.LanraVexNews.Widgets.TreeView;
using Xunit;

namespace EvriRen.Modules.LanraVexNews.Widgets.Tests
{
    [Collection("Site")]
    public class SettingsTests
    {
        [Fact]
        public void WidgetSettings_AreSavedAndReadBack_FromTheCacheUntilTheNextSave()
        {
            var controller = new WidgetsController();
            Assert.True(controller.SaveSettings(new WidgetSettings { ModuleID = 101, PortalID = 1, ControlType = ControlType.SocialEvents }));

            WidgetSettings first = controller.GetSettings(101);
            Assert.Equal(1, first.PortalID);
            Assert.Equal(ControlType.SocialEvents, first.ControlType);
            // The second read returns the same instance, because the first GetSettings cached the
            // object.
            Assert.Same(first, controller.GetSettings(101));

            // Saving again must replace the cached object; otherwise the read below would still
            // show SocialEvents.
            controller.SaveSettings(new WidgetSettings { ModuleID = 101, PortalID = 1, ControlType = ControlType.MyEvents });
            Assert.Equal(ControlType.MyEvents, controller.GetSettings(101).ControlType);
        }

        [Fact]
        public void WidgetSettings_OfAModuleNeverSaved_AreNull()
        {
            Assert.Null(new WidgetsController().GetSettings(199));
        }

        [Fact]
        public void TreeViewSettings_AreSavedAndReadBack_NullableFieldsSharedPortalsAndEventsFilterType()
        {
            var controller = new TreeViewController();
            controller.SaveSettings(0, new TreeViewController.TreeViewSettings { ModuleID = 201 });
            TreeViewController.TreeViewSettings defaults = controller.GetSettings(0, 201);
            Assert.Null(defaults.FilterByEventsLimitByDays);
            Assert.Null(defaults.OrderByCustomFieldID);
            Assert.Null(defaults.NodeExpandLevel);
            // A module saved without portals gets an empty sharing list rather than null, and the
            // sort direction defaults to ASC.
            Assert.Empty(defaults.PortalSharingIdList);
            Assert.Equal("ASC", defaults.ArticlesOrderByDirection);

            var saved = new TreeViewController.TreeViewSettings
            {
                ModuleID = 201, Theme = "Dark", ShowAllCategories = false, AutoAddChildCategories = true, PermissionSource = 2, PermissionSourceID = 9,
                FilterByEvents = true, FilterByEventsLimitByDays = 30, OrderByCustomFieldID = 4, NodeExpandLevel = 2, ArticlesOrderByDirection = "DESC",
                HtmlTemplate = "tree.html", EventsFilterType = EventsFilterType.LimitByDaysBetweenNowAndActiveEndDate
            };
            // The list is filled after construction, which relies on the settings class creating
            // PortalSharingIdList itself.
            saved.PortalSharingIdList.AddRange(new[] { 3, 4 });
            Assert.True(controller.SaveSettings(0, saved));

            TreeViewController.TreeViewSettings read = controller.GetSettings(0, 201);
            // The read builds a new object from the stored row rather than returning the one
            // passed to SaveSettings. xUnit's Assert.Equal compares the list properties item by
            // item.
            Assert.NotSame(saved, read);
            foreach (var property in typeof(TreeViewController.TreeViewSettings).GetProperties())
                Assert.Equal(property.GetValue(saved), property.GetValue(read));
        }

        [Fact]
        public void Saves_ThatTheDatabaseRefuses_ReportFalse()
        {
            var sharedTwice = new TreeViewController.TreeViewSettings { ModuleID = 203 };
            // Portal 3 listed twice makes the save fail, and SaveSettings reports false instead of
            // throwing.
            sharedTwice.PortalSharingIdList.AddRange(new[] { 3, 3 });
            Assert.False(new TreeViewController().SaveSettings(0, sharedTwice));

            // With the widget table dropped, any widget save must fail.
            Site.Sql("DROP TABLE {objectQualifier}LanraVexNews_Widgets");
            try
            {
                Assert.False(new WidgetsController().SaveSettings(new WidgetSettings { ModuleID = 102, PortalID = 1, ControlType = ControlType.MyEvents }));
            }
            finally
            {
                // Recreates the table, empty and with its three columns, even when the assertion
                // fails, so later tests in the collection still have it.
                Site.Sql("CREATE TABLE {objectQualifier}LanraVexNews_Widgets ([ModuleID] INT NOT NULL PRIMARY KEY, [PortalID] INT NOT NULL, [ControlType] INT NOT NULL)");
            }
        }

        [Fact]
        public void TreeViewSettings_ComeFromTheCache_UntilClearSettingsCache()
        {
            var controller = new TreeViewController();
            controller.SaveSettings(0, new TreeViewController.TreeViewSettings { ModuleID = 202, Theme = "Light" });
            Assert.Equal("Light", controller.GetSettings(0, 202).Theme);
            Assert.Null(controller.GetSettings(0, 299));

            // Changes the row without going through the controller, so only the cache can explain
            // why the old value is still returned.
            Site.Sql("UPDATE {objectQualifier}LanraVexnews_Modules_Widget_TreeView_Settings SET [Theme] = 'Dark' WHERE [ModuleID] = 202");
            Assert.Equal("Light", controller.GetSettings(0, 202).Theme);

            // Dropping the cache entry for portal 0, module 202 makes the next read go back to the
            // table.
            TreeViewController.ClearSettingsCache(0, 202);
            Assert.Equal("Dark", controller.GetSettings(0, 202).Theme);
        }
    }
}
