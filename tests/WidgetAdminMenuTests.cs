/*
 * Checks the widget admin's type menu HTML and its redirect handling. Each test starts a request
 * with a query string, creates a WidgetsAdminBase, and reads or acts on it inside a Host.Show
 * callback.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DotNetNuke.Common;
using Example;
using Xunit;

namespace EvriRen.Modules.LanraVexNews.Widgets.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters because one test changes
    /// the static Globals.ApplicationPath.
    /// </summary>
    [Collection("Site")]
    public class WidgetAdminMenuTests
    {
        /// <summary>
        /// Uses tab 5 and module 10, which are the ids expected in the edit links.
        /// </summary>
        private static string Menu(string query)
        {
            Host.BeginRequest(query, null);
            var admin = new WidgetsAdminBase { TabId = 5, ModuleId = 10 };
            string html = null;
            Host.Show(admin, () => html = admin.WidgetTypeMenuHtml);
            return html;
        }

        [Fact]
        public void TypeMenu_MarksTheRequestedType_WithTheResourceFilesLabelsAndEditLinks()
        {
            string html = Menu("controltype=FilterMenu");

            // Captures each list item's class attribute, so the order and the single active item
            // are checked together.
            string[] items = Regex.Matches(html, "<li class='([\\w ]+)'>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "LatestArticles", "ContentBlocks", "FilterMenu active", "TreeViewMenu", "RecentComments", "SocialEvents", "MyEvents" }, items);
            Assert.Contains("<li class='FilterMenu active'><a href='/Default.aspx?tabid=5&ctl=edit&mid=10&controltype=FilterMenu'>" +
                            "<i class='fa fa-filter' aria-hidden='true'></i><span>Filter Menu</span></a ></li>", html);
            Assert.Contains("<i class='fa fa-calendar-check-o' aria-hidden='true'></i><span>My Events</span>", html);
        }

        [Fact]
        public void TypeMenu_WithoutAControlType_MarksNoType()
        {
            // An empty query has no controltype, so no item may be marked active.
            Assert.DoesNotContain("active", Menu(""));
        }

        [Fact]
        public void Redirect_AndClientRoots_FollowTheSitesApplicationPath()
        {
            var context = Host.BeginRequest("", null);
            var admin = new WidgetsAdminBase();
            Globals.ApplicationPath = "/site";
            try
            {
                Host.Show(admin, () => admin.Redirect(admin.moduleClientRoot + "edit"));
            }
            finally
            {
                // Restores the empty path so later tests in the collection do not see "/site".
                Globals.ApplicationPath = "";
            }

            Assert.Equal("/site/", admin.websiteClientRoot);
            Assert.Equal(302, context.Response.StatusCode);
            Assert.Equal("/site/DesktopModules/LanraVexnewsWidgets/edit", context.Response.RedirectLocation);
        }
    }
}
