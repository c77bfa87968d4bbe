/*
 * Loads and saves the stored settings of a tree view widget, and fetches the categories, and
 * optionally articles or events, that the widget shows. All three static methods take a connection
 * from EDNNewsConnectionManager, put its owner-and-qualifier string in front of each table or
 * procedure name, and pass values as typed SqlParameters. Settings are read from a batch of SELECT
 * statements into a TreeViewController.TreeViewSettings. They are saved by a MERGE upsert, and
 * then the module's shared-portal rows are deleted and written again. The tree query picks one of
 * three stored procedures by content type and fills a TreeViewWithArticles from up to two result
 * sets. Each method catches every exception, logs it with the current portal settings, and returns
 * null, false or a possibly partly filled result instead of throwing.
 */
#region app usings
using DotNetNuke.Entities.Portals;
using EvriRen.Modules.LanraVexNews.Categories;
using EvriRen.Modules.LanraVexnews.Categories.View;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
#endregion app usings

namespace EvriRen.Modules.LanraVexNews.Widgets.TreeView
{
    /// <summary>
    /// data accessor for the tree view widget, for treeview data
    /// </summary>
    public class TreeViewDB
    {
        /// <summary>
        /// get the settings for a widget instance, including the list of shared portals
        /// </summary>
        /// <param name="ModuleID">module key</param>
        /// <returns>settings, or null if none are stored or loading failed</returns>
        public static TreeViewController.TreeViewSettings GetTreeViewSettings(int ModuleID)
        {
            // Stays null when the batch returns no settings row or when any step fails, so callers
            // cannot tell a missing configuration from a failed load by the return value alone.
            TreeViewController.TreeViewSettings settings = null;

            // One try covers opening the connection, running the batch and every conversion, so a
            // failure anywhere ends in the same catch.
            try
            {
                // The batch runs four SELECTs filtered by the same module: the main settings row,
                // the shared portal IDs, an indexed key/value list ordered by [Index], and the
                // display tab IDs. The reader below walks the first two result sets in that order.
                using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
                using (SqlCommand oCommand = new SqlCommand("SELECT [ModuleID]" +
                                                                 ",[Theme]" +
                                                                 ",[ThemeStyle]" +
                                                                 ",[ShowRssLink]" +
                                                                 ",[ShowAllCategories]" +
                                                                 ",[ExpandAllCategories]" +
                                                                 ",[AutoAddChildCategories]" +
                                                                 ",[OpenInModuleID]" +
                                                                 ",[PermissionSource]" +
                                                                 ",[PermissionSourceID]" +
                                                                 ",[DisplayAllAuthors]" +
                                                                 ",[DisplayHeader]" +
                                                                 ",[IsSocialInstance]" +
                                                                 ",[PassAuthorUserID]" +
                                                                 ",[HideUnlocalizedItems]" +
                                                                 ",[ShowArticles]" +
                                                                 ",[Imported]" +
                                                                 ",[FilterByArticles]" +
                                                                 ",[FilterByEvents]" +
                                                                 ",[FilterByEventsLimitByDays]" +
                                                                 ",[OrderByCustomFieldID]" +
                                                                 ",[ArticlesOrderBy]" +
                                                                 ",[ArticlesOrderByDirection]" +
                                                                 ",[NodeExpandLevel]" +
                                                                 ",[HtmlTemplate]" +
                                                                 ",[EventsFilterType]" +
                                                             " FROM [" + EDNNewsConnectionManager.GetOwnerAndQualifier() + "LanraVexnews_Modules_Widget_TreeView_Settings] " +
                                                             " WHERE ModuleID = @ModuleID; " +
                                                            "SELECT [PortalID] " +
                                                                 " FROM " + EDNNewsConnectionManager.GetOwnerAndQualifier() + "LanraVexnews_Modules_Widget_TreeView_Settings_Portals " +
                                                                 " WHERE ModuleID = @ModuleID; " +
                                                             "SELECT [Index],[Key],[Value] " +
                                                                 " FROM " + EDNNewsConnectionManager.GetOwnerAndQualifier() + "LanraVexnews_Modules_Widget_TreeView_Settings_Settings " +
                                                                 " WHERE ModuleID = @ModuleID " +
                                                                 " ORDER BY [Index]; " +
                                                             "SELECT [DisplayTabID] " +
                                                                 " FROM " + EDNNewsConnectionManager.GetOwnerAndQualifier() + "LanraVexnews_Modules_Widget_TreeView_Settings_DisplayTabIDs " +
                                                                 " WHERE ModuleID = @ModuleID ", connection))
                {
                    // One @ModuleID parameter is shared by every SELECT in the batch, so all
                    // result sets describe the same module.
                    oCommand.Parameters.Add("@ModuleID", SqlDbType.Int).Value = ModuleID;

                    using (var reader = oCommand.ExecuteReader())
                    {
                        // HasRows refers only to the first result set. With no settings row the
                        // method returns null, even if portal rows exist for the module.
                        if (reader.HasRows)
                        {
                            settings = new TreeViewController.TreeViewSettings();

                            // Only the first row of the settings result set is read. Any further
                            // rows for the same module are ignored.
                            reader.Read();//get single row to first row

                            // Convert.ToInt32, Convert.ToInt16 and Convert.ToBoolean throw on
                            // DBNull, so these columns must hold values. A throw is caught below
                            // and turns the whole result into null.
                            settings.ModuleID = Convert.ToInt32(reader["ModuleID"]);

                            settings.Theme = reader["Theme"].ToString();

                            settings.ThemeStyle = reader["ThemeStyle"].ToString();

                            settings.ShowRssLink = Convert.ToBoolean(reader["ShowRssLink"]);

                            settings.ShowAllCategories = Convert.ToBoolean(reader["ShowAllCategories"]);

                            settings.ExpandAllCategories = Convert.ToBoolean(reader["ExpandAllCategories"]);

                            settings.AutoAddChildCategories = Convert.ToBoolean(reader["AutoAddChildCategories"]);

                            settings.OpenInModuleID = Convert.ToInt32(reader["OpenInModuleID"]);

                            // PermissionSource is narrowed to 16 bits here, while the save method
                            // sends it as SqlDbType.Int.
                            settings.PermissionSource = Convert.ToInt16(reader["PermissionSource"]);
                            settings.PermissionSourceID = Convert.ToInt32(reader["PermissionSourceID"]);
                            settings.DisplayAllAuthors = Convert.ToBoolean(reader["DisplayAllAuthors"]);
                            settings.DisplayHeader = Convert.ToBoolean(reader["DisplayHeader"]);
                            settings.IsSocialInstance = Convert.ToBoolean(reader["IsSocialInstance"]);
                            settings.PassAuthorUserID = Convert.ToBoolean(reader["PassAuthorUserID"]);
                            settings.HideUnlocalizedItems = Convert.ToBoolean(reader["HideUnlocalizedItems"]);
                            settings.ShowArticles = Convert.ToBoolean(reader["ShowArticles"]);
                            settings.Imported = Convert.ToBoolean(reader["Imported"]);

                            settings.FilterByArticles = Convert.ToBoolean(reader["FilterByArticles"]);
                            settings.FilterByEvents = Convert.ToBoolean(reader["FilterByEvents"]);
                            // These three columns may be NULL. A DBNull skips the assignment and
                            // leaves the property as the TreeViewSettings object had it, and the
                            // save method writes an empty value back as NULL.
                            if (reader["FilterByEventsLimitByDays"] != DBNull.Value)
                            {
                                settings.FilterByEventsLimitByDays = Convert.ToInt32(reader["FilterByEventsLimitByDays"]);
                            }

                            if (reader["OrderByCustomFieldID"] != DBNull.Value)
                            {
                                settings.OrderByCustomFieldID = Convert.ToInt32(reader["OrderByCustomFieldID"]);
                            }
                            // ToString on a DBNull value gives an empty string, so NULL text
                            // columns arrive as "" rather than null.
                            settings.ArticlesOrderBy = reader["ArticlesOrderBy"].ToString();
                            settings.ArticlesOrderByDirection = reader["ArticlesOrderByDirection"].ToString();

                            if (reader["NodeExpandLevel"] != DBNull.Value)
                            {
                                settings.NodeExpandLevel = Convert.ToInt32(reader["NodeExpandLevel"]);
                            }

                            // HtmlTemplate also arrives as "" when the column is NULL.
                            settings.HtmlTemplate = reader["HtmlTemplate"].ToString();

                            // Unboxing straight to byte needs the column to come back as a SQL
                            // tinyint. Any other stored type throws InvalidCastException, which
                            // the catch turns into a null result. The byte is then cast to
                            // EventsFilterType without checking it against the enum's named
                            // members.
                            settings.EventsFilterType = (EventsFilterType)(byte)reader["EventsFilterType"];

                            // Advances to the second result set, the module's shared portal IDs.
                            // This must come after the settings row is read, because a data reader
                            // only moves forward.
                            reader.NextResult();
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // The (int) unbox needs PortalID to be an int column. IDs are
                                    // appended to the list the settings object already holds, in
                                    // whatever order the server returns them, since this SELECT
                                    // has no ORDER BY.
                                    settings.PortalSharingIdList.Add((int)reader["PortalID"]);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception Exc)
            {
                // Discards a partly filled object, so a failure never hands back settings that are
                // half loaded.
                settings = null;
                // Logged as an error exception against the current portal. The caller sees only
                // the null return.
                DataAccess.LogException(Exc, "getting treeview widget settings", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, DotNetNuke.Entities.Portals.PortalController.GetCurrentPortalSettings());
            }

            return settings;
        }

        /// <summary>
        /// saves the settings for a widget instance
        /// </summary>
        /// <param name="tvs">settings to save</param>
        /// <returns>whether the settings were saved; failures are logged</returns>
        public static Boolean SaveTreeViewSettings(TreeViewController.TreeViewSettings tvs)
        {
            try
            {
                // Fetched once and reused for each per-portal INSERT below. The batch's DELETE
                // calls GetOwnerAndQualifier again when the SQL text is built.
                string ownerAndQualifier = EDNNewsConnectionManager.GetOwnerAndQualifier();
                // The batch first upserts the settings row. The MERGE matches on ModuleID and
                // updates every column when a row exists, or inserts a full row when none does, so
                // saving twice for the same module still leaves one row. It then deletes all
                // shared-portal rows for the module, and the loop below fills them again.
                using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
                using (SqlCommand oCommand = new SqlCommand("MERGE [" + ownerAndQualifier + "LanraVexnews_Modules_Widget_TreeView_Settings] AS TARGET" +
                                                                " USING (SELECT @ModuleID AS ModuleID) AS SOURCE" +
                                                                " ON (TARGET.[ModuleID] = SOURCE.[ModuleID])" +
                                                                " WHEN MATCHED THEN" +
                                                                " UPDATE SET [Theme] = @Theme" +
                                                                "           ,[ThemeStyle] = @ThemeStyle" +
                                                                "           ,[ShowRssLink] = @ShowRssLink" +
                                                                "           ,[ShowAllCategories] = @ShowAllCategories" +
                                                                "           ,[ExpandAllCategories] = @ExpandAllCategories" +
                                                                "           ,[AutoAddChildCategories] = @AutoAddChildCategories" +
                                                                "           ,[OpenInModuleID] = @OpenInModuleID" +
                                                                "           ,[PermissionSource] = @PermissionSource" +
                                                                "           ,[PermissionSourceID] = @PermissionSourceID" +
                                                                "           ,[DisplayAllAuthors] = @DisplayAllAuthors" +
                                                                "           ,[DisplayHeader] = @DisplayHeader" +
                                                                "           ,[IsSocialInstance] = @IsSocialInstance" +
                                                                "           ,[PassAuthorUserID] = @PassAuthorUserID" +
                                                                "           ,[HideUnlocalizedItems] = @HideUnlocalizedItems" +
                                                                "           ,[ShowArticles] = @ShowArticles" +
                                                                "           ,[Imported] = @Imported" +
                                                                "           ,[FilterByArticles] = @FilterByArticles" +
                                                                "           ,[FilterByEvents] = @FilterByEvents" +
                                                                "           ,[FilterByEventsLimitByDays] = @FilterByEventsLimitByDays" +
                                                                "           ,[OrderByCustomFieldID] = @OrderByCustomFieldID" +
                                                                "           ,[ArticlesOrderBy] = @ArticlesOrderBy" +
                                                                "           ,[ArticlesOrderByDirection] = @ArticlesOrderByDirection" +
                                                                "           ,[NodeExpandLevel] = @NodeExpandLevel" +
                                                                "           ,[HtmlTemplate] = @HtmlTemplate" +
                                                                "           ,[EventsFilterType] = @EventsFilterType" +
                                                            " WHEN NOT MATCHED THEN" +
                                                                " INSERT ([ModuleID], [Theme], [ThemeStyle], [ShowRssLink], [ShowAllCategories], [ExpandAllCategories], [AutoAddChildCategories], [OpenInModuleID], " +
                                                                        "[PermissionSource], [PermissionSourceID], [DisplayAllAuthors], [DisplayHeader], [IsSocialInstance], [PassAuthorUserID], [HideUnlocalizedItems], [ShowArticles], [Imported], " +
                                                                        "[FilterByArticles],[FilterByEvents],[FilterByEventsLimitByDays],[OrderByCustomFieldID],[ArticlesOrderBy],[ArticlesOrderByDirection],[NodeExpandLevel],[HtmlTemplate],[EventsFilterType])" +
                                                                " VALUES (@ModuleID, @Theme, @ThemeStyle, @ShowRssLink, @ShowAllCategories, @ExpandAllCategories, @AutoAddChildCategories, @OpenInModuleID, @PermissionSource, @PermissionSourceID, @DisplayAllAuthors, " +
                                                                            "@DisplayHeader, @IsSocialInstance, @PassAuthorUserID, @HideUnlocalizedItems, @ShowArticles, @Imported,  @FilterByArticles,@FilterByEvents,@FilterByEventsLimitByDays,@OrderByCustomFieldID,@ArticlesOrderBy,@ArticlesOrderByDirection,@NodeExpandLevel,@HtmlTemplate,@EventsFilterType); " +
                                                             "DELETE y " +
                                                                " FROM [" + EDNNewsConnectionManager.GetOwnerAndQualifier() + "LanraVexnews_Modules_Widget_TreeView_Settings_Portals] y " +
                                                            " WHERE y.ModuleID = @ModuleID; ", connection))
                {
                    // Every @name that the MERGE refers to must be added here. A missing one makes
                    // ExecuteNonQuery throw, and the method then returns false.
                    oCommand.Parameters.Add("@ModuleID", SqlDbType.Int).Value = tvs.ModuleID;
                    oCommand.Parameters.Add("@WidgetID", SqlDbType.Int).Value = DBNull.Value;
                    oCommand.Parameters.Add("@Theme", SqlDbType.NVarChar, 250).Value = tvs.Theme;
                    oCommand.Parameters.Add("@ThemeStyle", SqlDbType.NVarChar, 250).Value = tvs.ThemeStyle;
                    // Booleans go to SQL bit columns, matching the Convert.ToBoolean reads in
                    // GetTreeViewSettings.
                    oCommand.Parameters.Add("@ShowRssLink", SqlDbType.Bit).Value = tvs.ShowRssLink;
                    oCommand.Parameters.Add("@ShowAllCategories", SqlDbType.Bit).Value = tvs.ShowAllCategories;
                    oCommand.Parameters.Add("@ExpandAllCategories", SqlDbType.Bit).Value = tvs.ExpandAllCategories;
                    oCommand.Parameters.Add("@AutoAddChildCategories", SqlDbType.Bit).Value = tvs.AutoAddChildCategories;
                    // OpenInModuleID and PermissionSourceID are plain ints and are always sent,
                    // unlike the nullable fields further down.
                    oCommand.Parameters.Add("@OpenInModuleID", SqlDbType.Int).Value = tvs.OpenInModuleID;
                    oCommand.Parameters.Add("@PermissionSource", SqlDbType.Int).Value = tvs.PermissionSource;
                    oCommand.Parameters.Add("@PermissionSourceID", SqlDbType.Int).Value = tvs.PermissionSourceID;
                    oCommand.Parameters.Add("@DisplayAllAuthors", SqlDbType.Bit).Value = tvs.DisplayAllAuthors;
                    oCommand.Parameters.Add("@DisplayHeader", SqlDbType.Bit).Value = tvs.DisplayHeader;
                    oCommand.Parameters.Add("@IsSocialInstance", SqlDbType.Bit).Value = tvs.IsSocialInstance;
                    oCommand.Parameters.Add("@PassAuthorUserID", SqlDbType.Bit).Value = tvs.PassAuthorUserID;
                    oCommand.Parameters.Add("@HideUnlocalizedItems", SqlDbType.Bit).Value = tvs.HideUnlocalizedItems;
                    oCommand.Parameters.Add("@ShowArticles", SqlDbType.Bit).Value = tvs.ShowArticles;
                    oCommand.Parameters.Add("@Imported", SqlDbType.Bit).Value = tvs.Imported;

                    oCommand.Parameters.Add("@FilterByArticles", SqlDbType.Bit).Value = tvs.FilterByArticles;
                    oCommand.Parameters.Add("@FilterByEvents", SqlDbType.Bit).Value = tvs.FilterByEvents;
                    // An empty nullable int is mapped to DBNull.Value, because a C# null in Value
                    // is not sent as SQL NULL. The (object) cast gives both branches of the
                    // conditional one type. Example: a limit of 30 sends 30, and no limit sends
                    // NULL, which GetTreeViewSettings reads back as no value.
                    oCommand.Parameters.Add("@FilterByEventsLimitByDays", SqlDbType.Int).Value = tvs.FilterByEventsLimitByDays.HasValue ? (object)tvs.FilterByEventsLimitByDays : DBNull.Value;

                    // OrderByCustomFieldID and NodeExpandLevel follow the same pattern: a present
                    // value is sent as an int, an absent one as NULL.
                    oCommand.Parameters.Add("@OrderByCustomFieldID", SqlDbType.Int).Value = tvs.OrderByCustomFieldID.HasValue ? (object)tvs.OrderByCustomFieldID : DBNull.Value;

                    // The order-by column name and direction are stored as the widget's setting.
                    // GetTreeViewSettings reads them back through ToString.
                    oCommand.Parameters.Add("@ArticlesOrderBy", SqlDbType.NVarChar, 50).Value = tvs.ArticlesOrderBy;
                    oCommand.Parameters.Add("@ArticlesOrderByDirection", SqlDbType.VarChar, 4).Value = tvs.ArticlesOrderByDirection;
                    oCommand.Parameters.Add("@NodeExpandLevel", SqlDbType.Int).Value = tvs.NodeExpandLevel.HasValue ? (object)tvs.NodeExpandLevel : DBNull.Value;

                    oCommand.Parameters.Add("@HtmlTemplate", SqlDbType.NVarChar, 250).Value = tvs.HtmlTemplate;

                    // The enum is sent as TinyInt, matching the byte unboxing used when loading
                    // it.
                    oCommand.Parameters.Add("@EventsFilterType", SqlDbType.TinyInt).Value = tvs.EventsFilterType;

                    // Runs the MERGE and the DELETE as one batch. Afterwards the module has one
                    // settings row and no shared-portal rows until the loop below runs.
                    oCommand.ExecuteNonQuery();

                    // The shared portals are written back after the delete above.
                    foreach (int portalId in tvs.PortalSharingIdList)
                    {
                        // Each shared portal gets its own INSERT on the same connection. An empty
                        // PortalSharingIdList leaves the module with no shared portals. A
                        // duplicate ID in the list is inserted twice unless the table forbids it.
                        using (SqlCommand portalCommand = new SqlCommand("INSERT INTO [" + ownerAndQualifier + "LanraVexnews_Modules_Widget_TreeView_Settings_Portals] ([ModuleID], [PortalID]) VALUES (@ModuleID, @PortalID)", connection))
                        {
                            portalCommand.Parameters.Add("@ModuleID", SqlDbType.Int).Value = tvs.ModuleID;
                            portalCommand.Parameters.Add("@PortalID", SqlDbType.Int).Value = portalId;
                            portalCommand.ExecuteNonQuery();
                        }
                    }
                }

            }
            catch (Exception Exc)
            {
                // Errors are logged, and false tells the caller that the save failed.
                DataAccess.LogException(Exc, "saving treeview widget settings", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, DotNetNuke.Entities.Portals.PortalController.GetCurrentPortalSettings());
                // Every failure, from opening the connection to the last portal insert, ends here
                // with false.
                return false;
            }

            // Reached only after the upsert and every portal insert have run without throwing.
            return true;
        }

        /// <summary>
        /// returns a list of categories for a treeview widget
        /// </summary>
        /// <param name="p_mc">menu params</param>
        /// <returns>list of categories for this treeview widget</returns>
        public static TreeViewWithArticles GetCategoriesAndArticlesForTreeView(TreeViewController.Params_MenuCategories p_mc)
        {
            // Created before the query, so the method always returns a non-null object. It is
            // empty when nothing matches or when the first read fails.
            TreeViewWithArticles treeViewWithArticles = new TreeViewWithArticles();

            try
            {
                using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
                {
                    // The category-only procedure is the default. AllContent and Events switch to
                    // their own procedures, and any other content type keeps this one.
                    string cmd = @"LanraVexnews_Categories_ByPermissions";

                    if (p_mc.TreeViewContentType == TreeViewContentType.AllContent)
                    {
                        cmd = @"LanraVexnews_Categories_ByPermissions_with_ContentItems";
                    }
                    else if (p_mc.TreeViewContentType == TreeViewContentType.Events)
                    {
                        cmd = @"LanraVexnews_Categories_ByPermissions_Events";
                    }

                    // The procedure name gets the same owner-and-qualifier prefix as the table
                    // names in the other methods.
                    using (SqlCommand oCommand = new SqlCommand(EDNNewsConnectionManager.GetOwnerAndQualifier() + cmd, connection))
                    {

                        // Because the command is a stored procedure, parameters are matched by
                        // name, so optional ones can be left out entirely.
                        oCommand.CommandType = CommandType.StoredProcedure;
                        oCommand.Parameters.Add("@PortalID", SqlDbType.Int).Value = p_mc.PortalID;
                        oCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = p_mc.UserID;

                        // The order-by column and direction are always sent. The custom field to
                        // order by is sent only when one is set.
                        oCommand.Parameters.Add("@OrderByColumnName", SqlDbType.NVarChar, 30).Value = p_mc.OrderByColumnName;
                        oCommand.Parameters.Add("@OrderByDirection", SqlDbType.NVarChar, 4).Value = p_mc.OrderByDirection;
                        if (p_mc.OrderByCustomFieldID.HasValue)
                        {
                            oCommand.Parameters.Add("@OrderByCustomFieldID", SqlDbType.Int).Value = p_mc.OrderByCustomFieldID;
                        }

                        // The menu module, default tab and default module IDs are always sent,
                        // whatever their values.
                        oCommand.Parameters.Add("@MenuModuleID", SqlDbType.Int).Value = p_mc.MenuModuleID;
                        oCommand.Parameters.Add("@DefaultTabID", SqlDbType.Int).Value = p_mc.DefaultTabID;
                        oCommand.Parameters.Add("@DefaultModuleID", SqlDbType.Int).Value = p_mc.DefaultModuleID;

                        // Optional parameters are added only when they differ from their default.
                        // AdminOrSuperUser, IsSocialInstance and HideUnlocalizedItems are sent
                        // only when true, so the procedure receives no value for them otherwise.
                        if (p_mc.AdminOrSuperUser)
                        {
                            oCommand.Parameters.Add("@AdminOrSuperUser", SqlDbType.Bit).Value = p_mc.AdminOrSuperUser;
                        }

                        // Event date-range parameters are built only for the AllContent and Events
                        // procedures. The category-only procedure never receives them.
                        if ((p_mc.TreeViewContentType == TreeViewContentType.AllContent) || (p_mc.TreeViewContentType == TreeViewContentType.Events))
                        {
                            // Upcoming with a day limit is sent as Upcoming with
                            // @EventsLimitByDays. Upcoming without a limit is sent as All, with no
                            // limit. For example, Upcoming with 14 days sends (Upcoming, 14),
                            // while Upcoming with no days sends only (All).
                            if (p_mc.EventsDateRangeType == EventsDateRangeType.Upcoming)
                            {
                                if (p_mc.CountEventsLimitByDays.HasValue)
                                {
                                    oCommand.Parameters.Add("@EventsDateRangeType", SqlDbType.TinyInt).Value = EventsDateRangeType.Upcoming;
                                    oCommand.Parameters.Add("@EventsLimitByDays", SqlDbType.Int).Value = p_mc.CountEventsLimitByDays;
                                }
                                else
                                {
                                    oCommand.Parameters.Add("@EventsDateRangeType", SqlDbType.TinyInt).Value = EventsDateRangeType.All;
                                }
                            }
                            else if (p_mc.EventsDateRangeType == EventsDateRangeType.Past)
                            {
                                // Past never sends a day limit, even when CountEventsLimitByDays
                                // has a value.
                                oCommand.Parameters.Add("@EventsDateRangeType", SqlDbType.TinyInt).Value = EventsDateRangeType.Past;
                            }
                            else
                            {
                                // Any range other than Upcoming or Past is passed through
                                // unchanged, with its day limit when it has one.
                                oCommand.Parameters.Add("@EventsDateRangeType", SqlDbType.TinyInt).Value = p_mc.EventsDateRangeType;
                                if (p_mc.CountEventsLimitByDays.HasValue)
                                    oCommand.Parameters.Add("@EventsLimitByDays", SqlDbType.Int).Value = p_mc.CountEventsLimitByDays;
                            }
                        }

                        // Sent only when this is a social instance. Otherwise the parameter is
                        // left out.
                        if (p_mc.IsSocialInstance)
                        {
                            oCommand.Parameters.Add("@IsSocialInstance", SqlDbType.Bit).Value = p_mc.IsSocialInstance;
                        }

                        // A user or group ID of zero sends no filter parameter at all, so zero
                        // means "no filter" rather than a real ID.
                        if (p_mc.FilterByDNNUserID != 0)
                        {
                            oCommand.Parameters.Add("@FilterByDNNUserID", SqlDbType.Int).Value = p_mc.FilterByDNNUserID;
                        }

                        if (p_mc.FilterByDNNGroupID != 0)
                        {
                            oCommand.Parameters.Add("@FilterByDNNGroupID", SqlDbType.Int).Value = p_mc.FilterByDNNGroupID;
                        }

                        // A null or empty locale sends no @LocaleCode.
                        if (!String.IsNullOrEmpty(p_mc.LocaleCode))
                        {
                            oCommand.Parameters.Add("@LocaleCode", SqlDbType.NVarChar, 20).Value = p_mc.LocaleCode;
                        }

                        // ShowAllAuthors works the other way round from the other flags: the
                        // parameter is added only when it is false.
                        if (!p_mc.ShowAllAuthors)
                        {
                            oCommand.Parameters.Add("@ShowAllAuthors", SqlDbType.Bit).Value = p_mc.ShowAllAuthors;
                        }

                        // The category filter type is sent only when it is something other than
                        // None.
                        if (p_mc.CategoryFilterType != CategoryFilterTypes.None)
                        {
                            oCommand.Parameters.Add("@CategoryFilterType", SqlDbType.TinyInt).Value = p_mc.CategoryFilterType;
                        }

                        if (p_mc.HideUnlocalizedItems)
                        {
                            oCommand.Parameters.Add("@HideUnlocalizedItems", SqlDbType.Bit).Value = p_mc.HideUnlocalizedItems;
                        }

                        // The permission source and its module ID are sent together, and only when
                        // permissions come from somewhere other than this widget's own module
                        // settings.
                        if (p_mc.PermissionSettingsSource != PermissionSettingsSourceType.OwnModuleSettings)
                        {
                            oCommand.Parameters.Add("@PermissionSettingsSource", SqlDbType.TinyInt).Value = p_mc.PermissionSettingsSource;
                            oCommand.Parameters.Add("@PermissionsModuleID", SqlDbType.Int).Value = p_mc.PermissionsModuleID;
                        }

                        // Portal sharing is flagged only when it is on.
                        if (p_mc.IsPortalSharing)
                        {
                            oCommand.Parameters.Add("@IsPortalSharing", SqlDbType.Int).Value = p_mc.IsPortalSharing;
                        }


                        // The first result set holds categories. A second one, when the procedure
                        // returns it, holds articles or events.
                        using (var reader = oCommand.ExecuteReader())
                        {
                            // Articles are read only when the category result set has rows. An
                            // empty category set leaves both lists empty, even if the procedure
                            // returned more.
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    Category category = new Category();
                                    // The direct (int) and (bool) casts unbox the values, so these
                                    // columns must be non-null and of exactly those SQL types. A
                                    // mismatch throws, is logged, and the categories already added
                                    // are still returned.
                                    category.CategoryID = (int)reader["CategoryID"];
                                    // PortalID is taken from the request rather than from the row.
                                    // CategoryImage and CategoryText are set empty rather than
                                    // read.
                                    category.PortalID = p_mc.PortalID;
                                    category.CategoryName = reader["CategoryName"].ToString();
                                    category.Position = (int)reader["Position"];
                                    category.ParentCategoryID = (int)reader["ParentCategoryID"];
                                    category.Level = (int)reader["Level"];
                                    category.CategoryURL = reader["CategoryURL"].ToString();
                                    category.CategoryImage = String.Empty;
                                    category.CategoryText = String.Empty;
                                    category.Show = (bool)reader["Show"];
                                    category.NewsModuleID = (int)reader["NewsModuleID"];
                                    category.TabID = (int)reader["TabID"];
                                    category.Count = (int)reader["Count"];

                                    // Categories keep the order in which the procedure returns
                                    // them. No sorting or nesting by ParentCategoryID or Level
                                    // happens here.
                                    treeViewWithArticles.categoryList.Add(category);
                                }
                                // NextResult returns false when the procedure produced only one
                                // result set. In that case only the category list is filled.
                                if (reader.NextResult())
                                {
                                    while (reader.Read())
                                    {
                                        var tvai = new TreeViewArticleInfo();
                                        tvai.ArticleID = (int)reader["ArticleID"];
                                        tvai.CategoryID = (int)reader["CategoryID"];
                                        tvai.Title = reader["Title"].ToString();
                                        // RecurringID is the only article column checked for NULL.
                                        // A NULL leaves it unset, while NULL in the other int
                                        // columns would make the cast throw.
                                        if (reader["RecurringID"] != DBNull.Value)
                                        {
                                            tvai.RecurringID = (int)reader["RecurringID"];
                                        }
                                        // Text columns use ToString, so a NULL becomes "" instead
                                        // of throwing.
                                        tvai.TitleLink = reader["TitleLink"].ToString();
                                        tvai.DetailType = reader["DetailType"].ToString();
                                        tvai.DetailTypeData = reader["DetailTypeData"].ToString();
                                        tvai.Count = (int)reader["Count"];
                                        tvai.NewsModuleID = (int)reader["NewsModuleID"];
                                        tvai.TabID = (int)reader["TabID"];

                                        // Articles are kept in a flat list that carries their
                                        // CategoryID. This method does not attach them to the
                                        // Category objects.
                                        treeViewWithArticles.articlesList.Add(tvai);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                // The exception is logged and swallowed. The return below then hands back whatever
                // categories and articles were added before the failure.
                DataAccess.LogException(Exc, "Getting treeview information", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, DotNetNuke.Entities.Portals.PortalController.GetCurrentPortalSettings());
            }
            // The result is never null, but after a logged failure it can be empty or partly
            // filled.
            return treeViewWithArticles;
        }
    }
}
