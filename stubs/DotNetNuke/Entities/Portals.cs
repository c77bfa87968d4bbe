// Stand-in for DNN (DotNetNuke), the host program: the portal settings of the current request.
using System.Web;

namespace DotNetNuke.Entities.Portals
{
    public class PortalSettings
    {
        public int PortalId { get; set; }
        public string DefaultLanguage { get; set; } = "en-US";
        public string AdministratorRoleName { get; set; } = "Administrators";
    }

    public class PortalController
    {
        /// <summary>The settings the host stored for the current request, as DNN keeps them; null outside a request.</summary>
        public static PortalSettings GetCurrentPortalSettings()
        {
            return HttpContext.Current == null ? null : HttpContext.Current.Items["PortalSettings"] as PortalSettings;
        }
    }
}
