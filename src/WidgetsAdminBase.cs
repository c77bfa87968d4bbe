/*
 * Serves as the base class for the widget module's admin controls and supplies lazily cached
 * client URL roots plus the admin navigation menu. The path properties build on each other: the
 * application path, then the module folder, then the widget admin folder, then its types folder.
 * That types folder is the localization resource path the menu uses for icon and label text.
 * Redirect ends the request without aborting the thread.
 */
#region Using Statements

using DotNetNuke.Entities.Modules;
using DotNetNuke.Common;
using System.Collections.Generic;
using DotNetNuke.Services.Localization;
using EvriRen.Modules.LanraVexNews.LinkManager;

#endregion

namespace EvriRen.Modules.LanraVexNews.Widgets
{
    public class WidgetsAdminBase : PortalModuleBase
    {
        /// <summary>
        /// Null until the matching property is first read. A subclass that assigns a value before
        /// that read replaces the computed root.
        /// </summary>
        protected string _websiteClientRoot;
        protected string _moduleClientRoot;

        /// <summary>
        /// Passing false avoids the thread abort that ending the response would raise.
        /// CompleteRequest then skips the remaining pipeline events. Code after a Redirect call in
        /// the same method still runs, so callers should return right after it.
        /// </summary>
        public void Redirect(string link)
        {
            Response.Redirect(link, false);
            Context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// The setter is empty, so assignments are ignored; subclasses change the folder only by
        /// overriding the getter.
        /// </summary>
        protected virtual string _moduleDirectoryName { get { return "LanraVexnewsWidgets"; } set { } }

        public string websiteClientRoot
        {
            get
            {
                // For example, an application path of "/site" gives "/site/".
                if (_websiteClientRoot == null) {
                    _websiteClientRoot = Globals.ApplicationPath + "/";
                }
                return _websiteClientRoot;
            }
        }

        /// <summary>
        /// Built from websiteClientRoot, so it always ends in "/". For example, an application path
        /// of "/site" gives "/site/DesktopModules/LanraVexnewsWidgets/". It is cached the same way,
        /// so an override of _moduleDirectoryName must not change after the first read.
        /// </summary>
        public string moduleClientRoot
        {
            get
            {
                if (_moduleClientRoot == null) {
                    _moduleClientRoot = websiteClientRoot + "DesktopModules/" + _moduleDirectoryName + "/";
                }
                return _moduleClientRoot;
            }
        }

        /// <summary>
        /// Not cached, but cheap. With the default folder and "/site" this is
        /// "/site/DesktopModules/LanraVexnewsWidgets/_widgetAdmin/".
        /// </summary>
        private string _widgetAdminClientPath { get { return moduleClientRoot + "_widgetAdmin/"; } }

        /// <summary>
        /// Passed to Localization.GetString as the resource location, so icon and label keys must
        /// exist in the resources found under this folder.
        /// </summary>
        private string _widgetAdminTypeClientPath { get { return _widgetAdminClientPath + "types/"; } }

        /// <summary>
        /// Builds the admin navigation as raw HTML, one list item per widget type, in a fixed
        /// order. Each item links to the module's "edit" control with controltype set to that
        /// type's name. The item whose name equals the controltype query value gets activeClass
        /// as a second class.
        /// </summary>
        public string WidgetTypeMenuHtml {
            get {
                var rt = new System.Text.StringBuilder();
                // The leading space lets it be appended after the type name as a second class,
                // e.g. "LatestArticles active".
                var activeClass = " active";
                // Null when the query key is absent, and then no item matches, so none is marked
                // active. The match uses string ==, so it is case-sensitive: "latestarticles"
                // would not activate LatestArticles.
                var controlType = Request.QueryString["controltype"];
                var path = _widgetAdminTypeClientPath;
                rt.AppendLine("<nav><ul>");
                // Every item follows one pattern. The class and the controltype link parameter are
                // the enum name. The "<Name>.Icon" resource supplies the icon class appended after
                // "fa", and "<Name>.ActionText" supplies the visible label.
                rt.AppendLine(
                    "<li class='" + ControlType.LatestArticles.ToString() + (controlType == ControlType.LatestArticles.ToString() ? activeClass : "") + "'>" +
                        "<a href='" + UrlResolve.GetUrl(TabId, ModuleId, "edit", true, new List<string>{"controltype="+ControlType.LatestArticles.ToString()}) + "'>" +
                        "<i class='fa " + Localization.GetString("LatestArticles.Icon", path) + "' aria-hidden='true'></i>" +
                        "<span>" + Localization.GetString("LatestArticles.ActionText", path) + "</span>" +
                        "</a >" + 
                    "</li>");
                // The order of these AppendLine calls is the order the menu shows.
                rt.AppendLine(
                    "<li class='" + ControlType.ContentBlocks.ToString() + (controlType == ControlType.ContentBlocks.ToString() ? activeClass : "") + "'>" +
                        "<a href='" + UrlResolve.GetUrl(TabId, ModuleId, "edit", true, new List<string>{"controltype="+ControlType.ContentBlocks.ToString()}) + "'>" +
                        "<i class='fa " + Localization.GetString("ContentBlocks.Icon", path) + "' aria-hidden='true'></i>" +
                        "<span>" + Localization.GetString("ContentBlocks.ActionText", path) + "</span>" + 
                        "</a >" + 
                    "</li>");
                rt.AppendLine(
                    "<li class='" + ControlType.FilterMenu.ToString() + (controlType == ControlType.FilterMenu.ToString() ? activeClass : "") + "'>" +
                        "<a href='" + UrlResolve.GetUrl(TabId, ModuleId, "edit", true, new List<string>{"controltype="+ControlType.FilterMenu.ToString()}) + "'>" +
                        "<i class='fa " + Localization.GetString("FilterMenu.Icon", path) + "' aria-hidden='true'></i>" +
                        "<span>" + Localization.GetString("FilterMenu.ActionText", path) + "</span>" + 
                        "</a >" + 
                    "</li>");
                rt.AppendLine(
                    "<li class='" + ControlType.TreeViewMenu.ToString() + (controlType == ControlType.TreeViewMenu.ToString() ? activeClass : "") + "'>" +
                        "<a href='" + UrlResolve.GetUrl(TabId, ModuleId, "edit", true, new List<string>{"controltype="+ControlType.TreeViewMenu.ToString()}) + "'>" +
                        "<i class='fa " + Localization.GetString("TreeViewMenu.Icon", path) + "' aria-hidden='true'></i>" +
                        "<span>" + Localization.GetString("TreeViewMenu.ActionText", path) + "</span>" + 
                        "</a >" + 
                    "</li>");
                rt.AppendLine(
                    "<li class='" + ControlType.RecentComments.ToString() + (controlType == ControlType.RecentComments.ToString() ? activeClass : "") + "'>" +
                        "<a href='" + UrlResolve.GetUrl(TabId, ModuleId, "edit", true, new List<string>{"controltype="+ControlType.RecentComments.ToString()}) + "'>" +
                        "<i class='fa " + Localization.GetString("RecentComments.Icon", path) + "' aria-hidden='true'></i>" +
                        "<span>" + Localization.GetString("RecentComments.ActionText", path) + "</span>" + 
                        "</a >" + 
                    "</li>");
                // To add a widget type, copy one block, change all five enum and key references to
                // the new name, and add both resource keys.
                rt.AppendLine(
                    "<li class='" + ControlType.SocialEvents.ToString() + (controlType == ControlType.SocialEvents.ToString() ? activeClass : "") + "'>" +
                        "<a href='" + UrlResolve.GetUrl(TabId, ModuleId, "edit", true, new List<string>{"controltype="+ControlType.SocialEvents.ToString()}) + "'>" +
                        "<i class='fa " + Localization.GetString("SocialEvents.Icon", path) + "' aria-hidden='true'></i>" +
                        "<span>" + Localization.GetString("SocialEvents.ActionText", path) + "</span>" + 
                        "</a >" + 
                    "</li>");
                rt.AppendLine(
                    "<li class='" + ControlType.MyEvents.ToString() + (controlType == ControlType.MyEvents.ToString() ? activeClass : "") + "'>" +
                        "<a href='" + UrlResolve.GetUrl(TabId, ModuleId, "edit", true, new List<string>{"controltype="+ControlType.MyEvents.ToString()}) + "'>" +
                        "<i class='fa " + Localization.GetString("MyEvents.Icon", path) + "' aria-hidden='true'></i>" +
                        "<span>" + Localization.GetString("MyEvents.ActionText", path) + "</span>" + 
                        "</a >" + 
                    "</li>");
                // Closes the nav and list opened before the first item, so items must stay between
                // these two calls.
                rt.AppendLine("</ul></nav>");
                return rt.ToString();
            }
        }
    }
}
