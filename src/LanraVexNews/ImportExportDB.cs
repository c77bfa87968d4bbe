/*
 * Reads a portal's GUID from the host's Portals table, and records in the mapper table which old
 * module id an imported module took over on a portal. Each method opens and disposes its own
 * connection and passes the ids as int parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EvriRen.Modules.LanraVexNews
{
    public class ImportExportDB
    {
        public class DnnPortalSetting
        {
            public Guid GUID { get; set; }
        }

        /// <summary>
        /// The portal's GUID from the host's Portals table, or null for a portal the host doesn't know.
        /// </summary>
        public static DnnPortalSetting getDnnPortalSettings(int portalId)
        {
            using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
            using (SqlCommand command = new SqlCommand("SELECT [GUID] FROM [" + EDNNewsConnectionManager.GetOwnerAndQualifier() + "Portals] WHERE [PortalID] = @PortalID", connection))
            {
                command.Parameters.Add("@PortalID", SqlDbType.Int).Value = portalId;
                object guid = command.ExecuteScalar();
                // ExecuteScalar gives null when no row matches, so an unknown portal yields null;
                // a found value is parsed through its string form.
                return guid == null ? null : new DnnPortalSetting { GUID = new Guid(guid.ToString()) };
            }
        }

        /// <summary>
        /// Records which module of the portal an imported module's content came from.
        /// </summary>
        public static void InsertNewsModuleIDMapper(int portalId, int oldModuleId, int newModuleId)
        {
            using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
            using (SqlCommand command = new SqlCommand("INSERT INTO [" + EDNNewsConnectionManager.GetOwnerAndQualifier() + "LanraVexNews_NewsModuleIDMapper] ([PortalID], [OldModuleID], [NewModuleID]) VALUES (@PortalID, @OldModuleID, @NewModuleID)", connection))
            {
                command.Parameters.Add("@PortalID", SqlDbType.Int).Value = portalId;
                command.Parameters.Add("@OldModuleID", SqlDbType.Int).Value = oldModuleId;
                command.Parameters.Add("@NewModuleID", SqlDbType.Int).Value = newModuleId;
                command.ExecuteNonQuery();
            }
        }
    }
}
