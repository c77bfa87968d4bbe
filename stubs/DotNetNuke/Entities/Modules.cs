// Stand-in for DNN (DotNetNuke), the host program: the module types that the widgets module uses.
using System.Data;
using System.Data.SqlClient;
using DotNetNuke.Data;

namespace DotNetNuke.Entities.Modules
{
    /// <summary>What DNN calls on a module's business controller to export and import its content.</summary>
    public interface IPortable
    {
        string ExportModule(int moduleId);
        void ImportModule(int moduleId, string content, string version, int userId);
    }

    public class ModuleInfo
    {
        public int ModuleID { get; set; }
        public int PortalID { get; set; }
    }

    public class ModuleController
    {
        /// <summary>The module as the host's Modules table holds it, or null for a module the host doesn't know.</summary>
        public ModuleInfo GetModule(int moduleId, int tabId)
        {
            var provider = DataProvider.Instance();
            using (var connection = provider.OpenConnection())
            using (var command = new SqlCommand("SELECT [PortalID] FROM " + provider.DatabaseOwner + "[" + provider.ObjectQualifier + "Modules] WHERE [ModuleID] = @ModuleID", connection))
            {
                command.Parameters.Add("@ModuleID", SqlDbType.Int).Value = moduleId;
                object portalId = command.ExecuteScalar();
                return portalId == null ? null : new ModuleInfo { ModuleID = moduleId, PortalID = (int)portalId };
            }
        }
    }

    /// <summary>The base of a module's controls: the page (tab) and the module instance it is shown for.</summary>
    public class PortalModuleBase : System.Web.UI.UserControl
    {
        public int TabId { get; set; }
        public int ModuleId { get; set; }
    }
}
