// The host example's part of DNN's work: the request that a module's code runs in, and the page that holds its controls.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using DotNetNuke.Entities.Portals;

namespace Example
{
    public static class Host
    {
        static Host()
        {
            // The site's folder and virtual root, as ASP.NET's hosting sets them for the site's application.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(Page).Assembly.Location));
        }

        /// <summary>A request to the site with its query, on a portal (its settings kept where DNN keeps them; null for none).</summary>
        public static HttpContext BeginRequest(string query, PortalSettings portalSettings)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx", query), new HttpResponse(new StringWriter()))
            {
                ApplicationInstance = new HttpApplication()
            };
            HttpContext.Current.Items["PortalSettings"] = portalSettings;
            return HttpContext.Current;
        }

        /// <summary>Serves the current request with a page that holds the control, and runs the action on it while the page loads.</summary>
        public static void Show(Control control, Action action)
        {
            new ModulePage(control, action).ProcessRequest(HttpContext.Current);
        }

        private class ModulePage : Page
        {
            private readonly Control control;
            private readonly Action action;

            public ModulePage(Control control, Action action)
            {
                this.control = control;
                this.action = action;
            }

            protected override void OnLoad(EventArgs e)
            {
                Controls.Add(control);
                action();
                base.OnLoad(e);
            }
        }
    }
}
