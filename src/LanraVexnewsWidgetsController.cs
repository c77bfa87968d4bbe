/*
 * Moves a news widget module's configuration between sites through the DotNetNuke portable-module
 * contract. Export reads three things in order: the module's widget row, the settings row for its
 * control type, and, for five of the types, its category, author and group filter rows. It wraps
 * them, with the source portal's key, inside a single data element. Import parses that element,
 * saves the widget row, deserializes the type's settings and saves them under the destination
 * module id. It then compares the portal key to decide two things: whether filter rows are
 * restored or only cleared, and whether an old-to-new module id mapping is recorded.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Xml.Serialization;
using System.Xml;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Users;
using System.Web.UI.WebControls;

namespace EvriRen.Modules.LanraVexNews.Widgets
{
    /// <summary>
    /// DotNetNuke calls ExportModule to get a module's content as a string and later passes that
    /// string to ImportModule for the target module. The element names written in one method must
    /// therefore match the names read in the other: data, widget, ControlType, tree_view,
    /// filter_menu, social_events, content_blocks, latest_articles, recent_comments,
    /// category_filter, author_filter, group_filter and portal_key.
    /// </summary>
    public class LanraVexnewsWidgetsController

    : IPortable
    {
        /// <summary>
        /// Returns XML rooted at data, or an empty string in several cases: the module or its
        /// portal setting is not found, the module has no widget row, the stored control type does
        /// not parse, or the settings table of a handled type has no row for the module. Exceptions
        /// from the widget and control type queries are not caught here and reach the caller.
        /// Exceptions in the per-type, filter and portal key steps are only logged, so the returned
        /// string can then lack those elements while still being a closed data document.
        /// </summary>
        public string ExportModule(int moduleId)
        {


            // Null.NullInteger is passed for the tab id, so the module is looked up by its id
            // alone.
            ModuleController objModules = new ModuleController();
            ModuleInfo oModule = objModules.GetModule(moduleId, Null.NullInteger);


            // An unknown module id yields an empty export instead of an exception; DotNetNuke then
            // receives nothing to store for this module.
            if (oModule == null)
            {
                return string.Empty;

            }
            // The settings are read for the module's own portal. Their GUID becomes the portal_key
            // element, which ImportModule compares with the destination portal to decide how much
            // to restore.
            ImportExportDB.DnnPortalSetting portalSetting = ImportExportDB.getDnnPortalSettings(oModule.PortalID);

            if (portalSetting == null)
            {
                return string.Empty;
            }

            // begin XML
            var sb = new System.Text.StringBuilder();
            // The owner and qualifier string is placed inside the same square brackets as each
            // table name below. Every query in this method therefore addresses its table through
            // this prefix, and the prefix must form a valid start of that bracketed name.
            var xmlOwnerandQualifier = EDNNewsConnectionManager.GetOwnerAndQualifier();


            // The root element is opened here and closed only just before the return at the end.
            // Each early return drops the builder and returns an empty string, so callers never
            // receive an unclosed document from those paths.
            sb.Append("<data>");
            // Each query takes its own connection from GetDBConnection and disposes it when its
            // using block ends. No Open call appears anywhere in this file, so ExecuteXmlReader
            // and ExecuteScalar depend on GetDBConnection handing back a connection that is
            // already open.
            using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
            {
                // FOR XML RAW names each row element "widget". TYPE makes SQL Server return an xml
                // value, which ExecuteXmlReader needs. ELEMENTS writes each column as the child
                // element that ImportModule reads.
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widgets] WHERE([ModuleID] = @ModuleID) FOR XML RAW('widget'), TYPE, ELEMENTS;", cn))
                {
                    // param
                    cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                    // do it
                    using (var _read = cmd.ExecuteXmlReader())
                    {
                        // MoveToContent skips to the first content node. None means the query
                        // produced no rows, and the whole export is abandoned. ReadOuterXml is
                        // called once, so only the first widget element is appended even if
                        // several rows carry this module id.
                        if (_read.MoveToContent() != XmlNodeType.None)
                        {
                            sb.Append(_read.ReadOuterXml());
                        }
                        else
                        {
                            return string.Empty;
                        }
                    }
                }
            }

            ControlType widgetControlType;
            using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
            {
                // The control type is fetched by a second query rather than read back from the XML
                // just appended. TOP 1 keeps the scalar to one row. With no row ExecuteScalar
                // returns null, which Convert.ToString turns into an empty string before
                // TryParseEnum sees it.
                using (SqlCommand cmd = new SqlCommand(@"SELECT TOP 1 [ControlType] FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widgets] WHERE([ModuleID] = @ModuleID);", cn))
                {
                    cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;
                    // A stored value with no matching ControlType member ends the export here,
                    // after the widget XML was already built, and that XML is discarded.
                    if (!StringHelpers.TryParseEnum<ControlType>(Convert.ToString(cmd.ExecuteScalar()), out widgetControlType))
                    {
                        return string.Empty;
                    }
                }
            }


            // Each handled type reads its own settings table and emits its own element name, and
            // ImportModule selects exactly these names. A control type with no case here adds no
            // settings element. Because the filter switch below lists a subset of these same
            // values, such a type also exports no filters, while the portal key is still written.
            switch (widgetControlType)
            {
                case ControlType.TreeViewMenu:
                    // In every case of this switch, an empty result returns an empty string from
                    // inside the try and abandons the export. An exception is logged instead, and
                    // the method moves on to the filters without this element.
                    try
                    {
                        using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                        {
                            // The row becomes a tree_view element, which ImportModule deserializes
                            // into TreeViewSettings through FillObjectFromXML; the column names
                            // must therefore match that type's properties.
                            using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexnews_Modules_Widget_TreeView_Settings] WHERE([ModuleID] = @ModuleID) FOR XML RAW('tree_view'), TYPE, ELEMENTS;", cn))
                            {
                                // param
                                cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                                // do it
                                using (var _read = cmd.ExecuteXmlReader())
                                {
                                    if (_read.MoveToContent() != XmlNodeType.None)
                                    {
                                        // As with the widget row, ReadOuterXml is called once, so
                                        // only the first settings row for the module is exported.
                                        sb.Append(_read.ReadOuterXml());
                                    }
                                    else
                                    {
                                        return string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // The label names the method and the control type, so a log entry shows
                        // which settings table failed; the portal passed for logging is the
                        // current request's portal.
                        DataAccess.LogException(exc, "ExportModule(TreeViewMenu)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                    }
                    break;
                case ControlType.FilterMenu:
                    try
                    {
                        using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                        {
                            // The row becomes a filter_menu element, read on import into
                            // FilterMenuSettings.
                            using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_FilterMenu] WHERE([ModuleID] = @ModuleID) FOR XML RAW('filter_menu'), TYPE, ELEMENTS;", cn))
                            {
                                // param
                                cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                                // do it
                                using (var _read = cmd.ExecuteXmlReader())
                                {
                                    if (_read.MoveToContent() != XmlNodeType.None)
                                    {
                                        sb.Append(_read.ReadOuterXml());
                                    }
                                    else
                                    {
                                        return string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        DataAccess.LogException(exc, "ExportModule(FilterMenu)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                    }
                    break;
                case ControlType.SocialEvents:
                    try
                    {
                        using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                        {
                            // SocialEvents exports only this element. It is not listed in the
                            // filter switch below, so no filter rows travel with a social events
                            // widget, matching ImportModule, which neither deletes nor restores
                            // filters for it.
                            using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_SocialEvents] WHERE([ModuleID] = @ModuleID) FOR XML RAW('social_events'), TYPE, ELEMENTS;", cn))
                            {
                                // param
                                cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                                // do it
                                using (var _read = cmd.ExecuteXmlReader())
                                {
                                    if (_read.MoveToContent() != XmlNodeType.None)
                                    {
                                        sb.Append(_read.ReadOuterXml());
                                    }
                                    else
                                    {
                                        return string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        DataAccess.LogException(exc, "ExportModule(SocialEvents)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                    }
                    break;
                case ControlType.ContentBlocks:
                    try
                    {
                        using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                        {
                            // The row becomes a content_blocks element, read on import into
                            // ContentBlockSettings.
                            using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_ContentBlocks] WHERE([ModuleID] = @ModuleID) FOR XML RAW('content_blocks'), TYPE, ELEMENTS;", cn))
                            {
                                // param
                                cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                                // do it
                                using (var _read = cmd.ExecuteXmlReader())
                                {
                                    if (_read.MoveToContent() != XmlNodeType.None)
                                    {
                                        sb.Append(_read.ReadOuterXml());
                                    }
                                    else
                                    {
                                        return string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        DataAccess.LogException(exc, "ExportModule(ContentBlocks)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                    }
                    break;
                case ControlType.LatestArticles:
                    try
                    {
                        using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                        {
                            // The row becomes a latest_articles element, read on import into
                            // LatestArticlesSettings.
                            using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_LatestArticles] WHERE([ModuleID] = @ModuleID) FOR XML RAW('latest_articles'), TYPE, ELEMENTS;", cn))
                            {
                                // param
                                cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                                // do it
                                using (var _read = cmd.ExecuteXmlReader())
                                {
                                    if (_read.MoveToContent() != XmlNodeType.None)
                                    {
                                        sb.Append(_read.ReadOuterXml());
                                    }
                                    else
                                    {
                                        return string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        DataAccess.LogException(exc, "ExportModule(LatestArticles)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                    }
                    break;
                case ControlType.RecentComments:
                    try
                    {
                        using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                        {
                            // The row becomes a recent_comments element, read on import into
                            // RecentCommentsSettings.
                            using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_RecentComments] WHERE([ModuleID] = @ModuleID) FOR XML RAW('recent_comments'), TYPE, ELEMENTS;", cn))
                            {
                                // param
                                cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                                // do it
                                using (var _read = cmd.ExecuteXmlReader())
                                {
                                    if (_read.MoveToContent() != XmlNodeType.None)
                                    {
                                        sb.Append(_read.ReadOuterXml());
                                    }
                                    else
                                    {
                                        return string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        DataAccess.LogException(exc, "ExportModule(RecentComments)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                    }
                    break;


            }

            // Filters are exported only for these five types.
            switch (widgetControlType)
            {
                // These five labels share one body, which runs down to the break after the group
                // filter block; the try blocks in between belong to this case group despite their
                // indentation.
                case ControlType.TreeViewMenu:
                case ControlType.FilterMenu:
                case ControlType.ContentBlocks:
                case ControlType.LatestArticles:
                case ControlType.RecentComments:

            // The three filter queries run in separate try blocks, so a failure in one is logged
            // and the next still runs. Unlike the settings queries, an empty filter result does
            // not abandon the export; it just contributes nothing.
            try
            {
                using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                {
                    using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_CategoryFilter] WHERE([ModuleID] = @ModuleID) FOR XML RAW('category_filter'), TYPE, ELEMENTS;", cn))
                    {
                        // param
                        cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                        // do it
                        using (var _read = cmd.ExecuteXmlReader())
                        {
                            // Each row is an element of its own, and every one is appended. A
                            // module with no rows for a filter simply omits that element.
                            // ImportModule then skips that filter.
                            while (_read.MoveToContent() == XmlNodeType.Element)
                            {
                                // ReadOuterXml returns the current element and moves the reader
                                // past it, which is what advances the loop. After the last row
                                // MoveToContent reports None rather than Element, and the loop
                                // stops. For example, three category rows give three
                                // category_filter elements side by side.
                                sb.Append(_read.ReadOuterXml());
                            }

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The enum name is put into the label, so the log tells a LatestArticles category
                // filter failure apart from a TreeViewMenu one.
                DataAccess.LogException(exc, "ExportModule(" + widgetControlType.ToString() +") (Category Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
            }
            try
            {
                using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                {
                    // Author filter rows are gathered the same way, each row as its own
                    // author_filter element.
                    using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_AuthorFilter] WHERE([ModuleID] = @ModuleID) FOR XML RAW('author_filter'), TYPE, ELEMENTS;", cn))
                    {
                        // param
                        cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                        // do it
                        using (var _read = cmd.ExecuteXmlReader())
                        {
                            while (_read.MoveToContent() == XmlNodeType.Element)
                            {
                                sb.Append(_read.ReadOuterXml());
                            }

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                DataAccess.LogException(exc, "ExportModule(" + widgetControlType.ToString() + ") (Author Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
            }
            try
            {
                using (SqlConnection cn = EDNNewsConnectionManager.GetDBConnection())
                {
                    // Group filter rows are gathered the same way, each row as its own
                    // group_filter element.
                    using (SqlCommand cmd = new SqlCommand("SELECT * FROM [" + xmlOwnerandQualifier + "LanraVexNews_Widget_GroupFilter] WHERE([ModuleID] = @ModuleID) FOR XML RAW('group_filter'), TYPE, ELEMENTS;", cn))
                    {
                        // param
                        cmd.Parameters.Add("@ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                        // do it
                        using (var _read = cmd.ExecuteXmlReader())
                        {
                            while (_read.MoveToContent() == XmlNodeType.Element)
                            {
                                sb.Append(_read.ReadOuterXml());
                            }

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                DataAccess.LogException(exc, "ExportModule(" + widgetControlType.ToString() + ") (Group Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
            }
                    // This break ends the five-type case group. Any other control type,
                    // SocialEvents included, jumps straight to the portal key.
                    break;
            }


            try
            {
                // The portal GUID is written last, as plain text. ImportModule compares this text
                // with its own portal's GUID.ToString(), so both sides must format it the same
                // way. A module exported from portal A and imported back into A gets matching
                // texts and its filters restored; imported into portal B, it does not.
                sb.Append("<portal_key>" + portalSetting.GUID.ToString() + "</portal_key>");
            }
            catch (Exception exc)
            {
                DataAccess.LogException(exc, "ExportModule(PortalKey)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
            }

            // The closing tag is appended even when the portal key step failed, so the result
            // stays a single data element.
            sb.Append("</data>");

            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds a widget module from the string ExportModule produced. The whole body sits in
        /// one try, so bad input or an error in a step without its own try is logged under
        /// ImportModule, and the method returns normally without reporting failure. Nothing is
        /// written unless the module and its portal setting are found and the widget element
        /// carries a ControlType that parses.
        /// </summary>
        public void ImportModule(int moduleId, string content, string version, int userId)
        {
            try
            {
                ModuleController objModules = new ModuleController();
                // The destination module is looked up by id alone, with no tab id, as in
                // ExportModule.
                ModuleInfo oModule = objModules.GetModule(moduleId, Null.NullInteger);


                if (oModule == null)
                {
                    return;
                }
                // The destination portal's setting supplies the GUID that is compared with the
                // exported portal_key.
                ImportExportDB.DnnPortalSetting portalSetting = ImportExportDB.getDnnPortalSettings(oModule.PortalID);

                if (portalSetting == null)
                {
                    return;
                }

                // sameport stays false unless portal_key exists, has text, and equals this
                // portal's GUID string. A document without portal_key is therefore handled as if
                // it came from another portal.
                bool sameport = false;
                // GetContent returns the data node of the content string, and every later
                // SelectSingleNode call looks up a direct child of that node by name.
                System.Xml.XmlNode xmlModule = DotNetNuke.Common.Globals.GetContent(content, "data");

                if (xmlModule.SelectSingleNode("portal_key") != null && xmlModule.SelectSingleNode("portal_key").HasChildNodes)
                {
                    if (portalSetting.GUID.ToString() == xmlModule.SelectSingleNode("portal_key").InnerText)
                    {
                        sameport = true;
                    }
                }

                // The widget element must have children, and its ControlType child must parse,
                // before anything is saved. Otherwise the import writes nothing and logs nothing.
                if (xmlModule.SelectSingleNode("widget") != null && xmlModule.SelectSingleNode("widget").HasChildNodes)
                {
                    XmlNode xmlWidget = xmlModule.SelectSingleNode("widget");
                    ControlType WidgetControlType;
                    if (xmlWidget.SelectSingleNode("ControlType") != null && xmlWidget.SelectSingleNode("ControlType").HasChildNodes && StringHelpers.TryParseEnum<ControlType>(xmlWidget.SelectSingleNode("ControlType").InnerText, out WidgetControlType))
                    {
                        // Only the module id, portal id and control type go into the widget row;
                        // other widget columns in the exported XML are not read here.
                        WidgetSettings _WidgetSettings = new WidgetSettings();
                        _WidgetSettings.ModuleID = moduleId;
                        _WidgetSettings.PortalID = oModule.PortalID;
                        _WidgetSettings.ControlType = WidgetControlType;
                        // The widget row is saved before the type-specific settings, so it stays
                        // in place even if every later step fails.
                        new WidgetsController().SaveSettings(_WidgetSettings);

                        // Each case deserializes its element, points it at the destination module,
                        // saves it and, for cross-portal imports, records the old module id. The
                        // cases other than SocialEvents then clear the filter rows and refill them
                        // only for the same portal.
                        switch (WidgetControlType)
                        {
                            case ControlType.TreeViewMenu:
                                EvriRen.Modules.LanraVexNews.Widgets.TreeView.TreeViewController TreeViewController = new EvriRen.Modules.LanraVexNews.Widgets.TreeView.TreeViewController();
                                EvriRen.Modules.LanraVexNews.Widgets.TreeView.TreeViewController.TreeViewSettings _TreeViewSettings = new TreeView.TreeViewController.TreeViewSettings();

                                // OldModuleID starts at 0 and takes the exported module id only
                                // after deserialization succeeds.
                                Int32 OldModuleID = 0;
                                XmlNode xmlTreeView = xmlModule.SelectSingleNode("tree_view");

                                try
                                {
                                    // If FillObjectFromXML throws, the assignment never happens.
                                    // The freshly built default settings are kept, OldModuleID
                                    // stays 0 and ModuleID is not replaced, yet the save step
                                    // below still runs with that object.
                                    _TreeViewSettings = (EvriRen.Modules.LanraVexNews.Widgets.TreeView.TreeViewController.TreeViewSettings)SettingsController.FillObjectFromXML(_TreeViewSettings, xmlTreeView);
                                    OldModuleID = _TreeViewSettings.ModuleID;
                                    // The exported ModuleID identifies the source module.
                                    // Replacing it makes the save target the module being imported
                                    // into. For example, settings exported from module 412 and
                                    // imported into module 57 are saved under 57, and 412 is kept
                                    // in OldModuleID.
                                    _TreeViewSettings.ModuleID = moduleId;
                                    if (!sameport)
                                    {
                                        // On another portal these flags are overwritten to show
                                        // all authors and all categories, add no child categories
                                        // automatically, and use 0 for both permission source
                                        // fields. They pair with the filter step below, where
                                        // cross-portal imports clear the category, author and
                                        // group rows without refilling them.
                                        _TreeViewSettings.DisplayAllAuthors = true;
                                        _TreeViewSettings.PermissionSourceID = 0;
                                        _TreeViewSettings.PermissionSource = 0;
                                        _TreeViewSettings.AutoAddChildCategories = false;
                                        _TreeViewSettings.ShowAllCategories = true;
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(TreeViewMenu)(Deserialization)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                try
                                {
                                    // Imported is set just before saving, so a row saved from this
                                    // path carries the flag whether or not deserialization
                                    // succeeded.
                                    _TreeViewSettings.Imported = true;
                                    TreeViewController.SaveSettings(oModule.PortalID, _TreeViewSettings);
                                    if (!sameport)
                                    {
                                        // Only cross-portal imports record the mapping from the
                                        // exported module id to the new one, for example 412 to 57
                                        // on this portal. It runs after the save returns, so a
                                        // failed save skips it, and a failed deserialization
                                        // records 0 as the old id.
                                        ImportExportDB.InsertNewsModuleIDMapper(oModule.PortalID, OldModuleID, moduleId);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(TreeViewMenu) (Save)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                // The three deletes run for every import of this type, outside any
                                // inner try. An error here goes to the outer catch and skips the
                                // filter restore. On a different portal they leave the module with
                                // no category, author or group rows.
                                DataAccess.DeleteModuleCategories(moduleId);
                                DataAccess.DeleteModuleAuthorItems(moduleId);
                                DataAccess.DeleteModuleGroupItems(moduleId);
                                // Filter rows are restored only for the same portal, each kind in
                                // its own try, so one bad element does not stop the others. An
                                // element that is absent or has no children is skipped, which
                                // leaves that kind empty after the deletes above.
                                if (sameport)
                                {
                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("category_filter") != null && xmlModule.SelectSingleNode("category_filter").HasChildNodes)
                                        {
                                            // FillCategoryFilter receives the category_filter node
                                            // chosen by SelectSingleNode and writes rows for the
                                            // destination module id, not the exported one.
                                            SettingsController.FillCategoryFilter(moduleId, xmlModule.SelectSingleNode("category_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(TreeViewMenu)(Category Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("author_filter") != null && xmlModule.SelectSingleNode("author_filter").HasChildNodes)
                                        {
                                            // FillAuthorFilter is handed the author_filter node in
                                            // the same way and writes under the destination module
                                            // id.
                                            SettingsController.FillAuthorFilter(moduleId, xmlModule.SelectSingleNode("author_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(TreeViewMenu)(Author Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("group_filter") != null && xmlModule.SelectSingleNode("group_filter").HasChildNodes)
                                        {
                                            // FillGroupFilter is handed the group_filter node in
                                            // the same way and writes under the destination module
                                            // id.
                                            SettingsController.FillGroupFilter(moduleId, xmlModule.SelectSingleNode("group_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(TreeViewMenu)(Group Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }
                                }
                                break;


                            case ControlType.FilterMenu:
                                // FilterMenu follows the TreeView pattern. The cross-portal
                                // overrides leave out the permission source fields, and the save
                                // is a static call that takes no portal id.
                                EvriRen.Modules.LanraVexNews.Widgets.FilterMenu.FilterMenuController.FilterMenuSettings _FilterMenuSettings = new EvriRen.Modules.LanraVexNews.Widgets.FilterMenu.FilterMenuController.FilterMenuSettings();
                                Int32 OldFilterMenuModuleID = 0;
                                XmlNode xmlFilterMenu = xmlModule.SelectSingleNode("filter_menu");

                                try
                                {
                                    _FilterMenuSettings = (EvriRen.Modules.LanraVexNews.Widgets.FilterMenu.FilterMenuController.FilterMenuSettings)SettingsController.FillObjectFromXML(_FilterMenuSettings, xmlFilterMenu);
                                    // As in the TreeView case, the exported module id is kept for
                                    // the mapper only if deserialization got this far; otherwise
                                    // OldFilterMenuModuleID stays 0.
                                    OldFilterMenuModuleID = _FilterMenuSettings.ModuleID;
                                    _FilterMenuSettings.ModuleID = moduleId;
                                    if (!sameport)
                                    {
                                        // For another portal the three display flags are forced as
                                        // in the TreeView case, to all authors, all categories and
                                        // no automatic child categories.
                                        _FilterMenuSettings.DisplayAllAuthors = true;
                                        _FilterMenuSettings.AutoAddChildCategories = false;
                                        _FilterMenuSettings.ShowAllCategories = true;
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(FilterMenu)(Deserialization)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                try
                                {
                                    _FilterMenuSettings.Imported = true;
                                    // The static save receives only the settings object, so the
                                    // destination module id set above is what ties the row to this
                                    // module.
                                    EvriRen.Modules.LanraVexNews.Widgets.FilterMenu.FilterMenuController.SaveFilterMenuSettings(_FilterMenuSettings);
                                    if (!sameport)
                                    {
                                        ImportExportDB.InsertNewsModuleIDMapper(oModule.PortalID, OldFilterMenuModuleID, moduleId);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(FilterMenu) (Save)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                // As in the TreeView case, the filter rows are always cleared
                                // first and refilled below only when sameport is true.
                                DataAccess.DeleteModuleCategories(moduleId);
                                DataAccess.DeleteModuleAuthorItems(moduleId);
                                DataAccess.DeleteModuleGroupItems(moduleId);
                                if (sameport)
                                {
                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("category_filter") != null && xmlModule.SelectSingleNode("category_filter").HasChildNodes)
                                        {
                                            SettingsController.FillCategoryFilter(moduleId, xmlModule.SelectSingleNode("category_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(FilterMenu)(Category Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("author_filter") != null && xmlModule.SelectSingleNode("author_filter").HasChildNodes)
                                        {
                                            SettingsController.FillAuthorFilter(moduleId, xmlModule.SelectSingleNode("author_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(FilterMenu)(Author Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("group_filter") != null && xmlModule.SelectSingleNode("group_filter").HasChildNodes)
                                        {
                                            SettingsController.FillGroupFilter(moduleId, xmlModule.SelectSingleNode("group_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(FilterMenu)(Group Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }
                                }
                                break;


                            case ControlType.SocialEvents:
                                // SocialEvents settings are only pointed at the new module. No
                                // display flags are overridden for another portal, and no filter
                                // rows are deleted or restored.
                                EvriRen.Modules.LanraVexNews.Widgets.SocialEvents.SocialEventsSettings _SocialEventsSettings = new EvriRen.Modules.LanraVexNews.Widgets.SocialEvents.SocialEventsSettings();
                                Int32 OldSocialEventsModuleID = 0;
                                XmlNode xmlSocialEvents = xmlModule.SelectSingleNode("social_events");

                                try
                                {
                                    _SocialEventsSettings = (EvriRen.Modules.LanraVexNews.Widgets.SocialEvents.SocialEventsSettings)SettingsController.FillObjectFromXML(_SocialEventsSettings, xmlSocialEvents);
                                    OldSocialEventsModuleID = _SocialEventsSettings.ModuleID;
                                    // After this line the object refers to the destination module,
                                    // and the exported id survives only in OldSocialEventsModuleID
                                    // for the mapper.
                                    _SocialEventsSettings.ModuleID = moduleId;
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(SocialEvents)(Deserialization)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                try
                                {
                                    _SocialEventsSettings.Imported = true;
                                    // The save goes through SocialEventsDB directly, with no
                                    // controller instance or portal id, unlike the other cases.
                                    EvriRen.Modules.LanraVexNews.Widgets.SocialEvents.SocialEventsDB.SaveSocialEventsSettings(_SocialEventsSettings);
                                    if (!sameport)
                                    {
                                        // Cross-portal imports still record the old-to-new module
                                        // id mapping for this type, even though its filters are
                                        // not carried over.
                                        ImportExportDB.InsertNewsModuleIDMapper(oModule.PortalID, OldSocialEventsModuleID, moduleId);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(SocialEvents) (Save)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }
                                break;


                            case ControlType.ContentBlocks:
                                // ContentBlocks follows the TreeView pattern, except that this
                                // settings type names its module property ModuleId and has no
                                // permission source fields to reset.
                                EvriRen.Modules.LanraVexNews.Widgets.ContentBlocks.ContentBlockSettings _ContentBlocksSettings = new EvriRen.Modules.LanraVexNews.Widgets.ContentBlocks.ContentBlockSettings();
                                Int32 OldContentBlocksModuleID = 0;
                                XmlNode xmlContentBlocks = xmlModule.SelectSingleNode("content_blocks");

                                try
                                {
                                    _ContentBlocksSettings = (EvriRen.Modules.LanraVexNews.Widgets.ContentBlocks.ContentBlockSettings)SettingsController.FillObjectFromXML(_ContentBlocksSettings, xmlContentBlocks);
                                    OldContentBlocksModuleID = _ContentBlocksSettings.ModuleId;
                                    _ContentBlocksSettings.ModuleId = moduleId;
                                    if (!sameport)
                                    {
                                        // For another portal the same three display flags are
                                        // forced as in the FilterMenu case.
                                        _ContentBlocksSettings.DisplayAllAuthors = true;
                                        _ContentBlocksSettings.AutoAddChildCategories = false;
                                        _ContentBlocksSettings.ShowAllCategories = true;
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(ContentBlocks)(Deserialization)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                try
                                {
                                    _ContentBlocksSettings.Imported = true;
                                    EvriRen.Modules.LanraVexNews.Widgets.ContentBlocks.ContentBlocksController ContentBlocksController = new EvriRen.Modules.LanraVexNews.Widgets.ContentBlocks.ContentBlocksController();
                                    // Unlike FilterMenu, this save goes through a controller
                                    // instance and receives the destination portal id alongside
                                    // the settings.
                                    ContentBlocksController.SaveSettings(oModule.PortalID, _ContentBlocksSettings);

                                    if (!sameport)
                                    {
                                        ImportExportDB.InsertNewsModuleIDMapper(oModule.PortalID, OldContentBlocksModuleID, moduleId);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(ContentBlocks) (Save)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                // The filter rows of the destination module are cleared whatever
                                // the source portal, and the same-portal block below is the only
                                // place they are refilled.
                                DataAccess.DeleteModuleCategories(moduleId);
                                DataAccess.DeleteModuleAuthorItems(moduleId);
                                DataAccess.DeleteModuleGroupItems(moduleId);
                                if (sameport)
                                {
                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("category_filter") != null && xmlModule.SelectSingleNode("category_filter").HasChildNodes)
                                        {
                                            SettingsController.FillCategoryFilter(moduleId, xmlModule.SelectSingleNode("category_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(ContentBlocks)(Category Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("author_filter") != null && xmlModule.SelectSingleNode("author_filter").HasChildNodes)
                                        {
                                            SettingsController.FillAuthorFilter(moduleId, xmlModule.SelectSingleNode("author_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(ContentBlocks)(Author Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("group_filter") != null && xmlModule.SelectSingleNode("group_filter").HasChildNodes)
                                        {
                                            SettingsController.FillGroupFilter(moduleId, xmlModule.SelectSingleNode("group_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(ContentBlocks)(Group Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }
                                }
                                break;

                            case ControlType.LatestArticles:
                                // LatestArticles follows the ContentBlocks pattern: ModuleId
                                // property, three forced display flags for another portal, and an
                                // instance save with the portal id.
                                EvriRen.Modules.LanraVexNews.Widgets.LatestArticles.LatestArticlesSettings _LatestArticlesSettings = new EvriRen.Modules.LanraVexNews.Widgets.LatestArticles.LatestArticlesSettings();
                                Int32 OldLatestArticlesModuleID = 0;
                                XmlNode xmlLatestArticles = xmlModule.SelectSingleNode("latest_articles");

                                try
                                {
                                    _LatestArticlesSettings = (EvriRen.Modules.LanraVexNews.Widgets.LatestArticles.LatestArticlesSettings)SettingsController.FillObjectFromXML(_LatestArticlesSettings, xmlLatestArticles);
                                    // A failed deserialization leaves OldLatestArticlesModuleID at
                                    // 0, which is the value recorded by the mapper if the save
                                    // still succeeds on another portal.
                                    OldLatestArticlesModuleID = _LatestArticlesSettings.ModuleId;
                                    _LatestArticlesSettings.ModuleId = moduleId;
                                    if (!sameport)
                                    {
                                        _LatestArticlesSettings.DisplayAllAuthors = true;
                                        _LatestArticlesSettings.AutoAddChildCategories = false;
                                        _LatestArticlesSettings.ShowAllCategories = true;
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(LatestArticles)(Deserialization)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                try
                                {
                                    _LatestArticlesSettings.Imported = true;
                                    EvriRen.Modules.LanraVexNews.Widgets.LatestArticles.LatestArticlesController LatestArticlesController = new EvriRen.Modules.LanraVexNews.Widgets.LatestArticles.LatestArticlesController();
                                    // The portal id comes from the destination module, not from
                                    // the exported XML.
                                    LatestArticlesController.SaveSettings(oModule.PortalID, _LatestArticlesSettings);

                                    if (!sameport)
                                    {
                                        ImportExportDB.InsertNewsModuleIDMapper(oModule.PortalID, OldLatestArticlesModuleID, moduleId);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(LatestArticles) (Save)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                // Clearing happens after the settings save and before the restore,
                                // so the restored rows are the only filter rows this module has
                                // afterwards.
                                DataAccess.DeleteModuleCategories(moduleId);
                                DataAccess.DeleteModuleAuthorItems(moduleId);
                                DataAccess.DeleteModuleGroupItems(moduleId);
                                if (sameport)
                                {
                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("category_filter") != null && xmlModule.SelectSingleNode("category_filter").HasChildNodes)
                                        {
                                            SettingsController.FillCategoryFilter(moduleId, xmlModule.SelectSingleNode("category_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(LatestArticles)(Category Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("author_filter") != null && xmlModule.SelectSingleNode("author_filter").HasChildNodes)
                                        {
                                            SettingsController.FillAuthorFilter(moduleId, xmlModule.SelectSingleNode("author_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(LatestArticles)(Author Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("group_filter") != null && xmlModule.SelectSingleNode("group_filter").HasChildNodes)
                                        {
                                            SettingsController.FillGroupFilter(moduleId, xmlModule.SelectSingleNode("group_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(LatestArticles)(Group Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }
                                }
                                break;


                            case ControlType.RecentComments:
                                // RecentComments follows the ContentBlocks pattern in every step:
                                // ModuleId property, forced display flags for another portal, an
                                // instance save and the same filter handling.
                                EvriRen.Modules.LanraVexNews.Widgets.RecentComments.RecentCommentsSettings _RecentCommentsSettings = new EvriRen.Modules.LanraVexNews.Widgets.RecentComments.RecentCommentsSettings();
                                Int32 OldRecentCommentsModuleID = 0;
                                XmlNode xmlRecentComments = xmlModule.SelectSingleNode("recent_comments");

                                try
                                {
                                    _RecentCommentsSettings = (EvriRen.Modules.LanraVexNews.Widgets.RecentComments.RecentCommentsSettings)SettingsController.FillObjectFromXML(_RecentCommentsSettings, xmlRecentComments);
                                    OldRecentCommentsModuleID = _RecentCommentsSettings.ModuleId;
                                    // The destination module id replaces the exported one, which
                                    // is kept in OldRecentCommentsModuleID for the mapper.
                                    _RecentCommentsSettings.ModuleId = moduleId;
                                    if (!sameport)
                                    {
                                        _RecentCommentsSettings.DisplayAllAuthors = true;
                                        _RecentCommentsSettings.AutoAddChildCategories = false;
                                        _RecentCommentsSettings.ShowAllCategories = true;
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(RecentComments)(Deserialization)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                try
                                {
                                    _RecentCommentsSettings.Imported = true;
                                    EvriRen.Modules.LanraVexNews.Widgets.RecentComments.RecentCommentsController RecentCommentsController = new EvriRen.Modules.LanraVexNews.Widgets.RecentComments.RecentCommentsController();
                                    // The controller save receives the destination portal id, as
                                    // in the ContentBlocks and LatestArticles cases.
                                    RecentCommentsController.SaveSettings(oModule.PortalID, _RecentCommentsSettings);

                                    if (!sameport)
                                    {
                                        ImportExportDB.InsertNewsModuleIDMapper(oModule.PortalID, OldRecentCommentsModuleID, moduleId);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    DataAccess.LogException(exc, "ImportModule(RecentComments) (Save)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                }

                                // Filter rows are cleared for the destination module, then
                                // refilled below only when the export came from this same portal.
                                DataAccess.DeleteModuleCategories(moduleId);
                                DataAccess.DeleteModuleAuthorItems(moduleId);
                                DataAccess.DeleteModuleGroupItems(moduleId);
                                if (sameport)
                                {
                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("category_filter") != null && xmlModule.SelectSingleNode("category_filter").HasChildNodes)
                                        {
                                            SettingsController.FillCategoryFilter(moduleId, xmlModule.SelectSingleNode("category_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(RecentComments)(Category Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("author_filter") != null && xmlModule.SelectSingleNode("author_filter").HasChildNodes)
                                        {
                                            SettingsController.FillAuthorFilter(moduleId, xmlModule.SelectSingleNode("author_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(RecentComments)(Author Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }

                                    try
                                    {
                                        if (xmlModule.SelectSingleNode("group_filter") != null && xmlModule.SelectSingleNode("group_filter").HasChildNodes)
                                        {
                                            SettingsController.FillGroupFilter(moduleId, xmlModule.SelectSingleNode("group_filter"));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        DataAccess.LogException(exc, "ImportModule(RecentComments)(Group Filter)", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
                                    }
                                }
                                break;
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                // This catch sees anything not caught by an inner try: a parse failure of the
                // content, a failed module or portal lookup, the widget save, or one of the delete
                // calls. Whatever was saved before that point stays saved, because none of these
                // steps runs in a transaction here.
                DataAccess.LogException(exc, "ImportModule", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, PortalController.GetCurrentPortalSettings());
            }
        }
    }
}
