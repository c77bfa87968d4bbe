/*
 * Reads and writes one widget settings row per module through SQL procedures whose names come from
 * Constants.ProcedureEnumeration. Get returns null when no row exists and lets database errors
 * propagate. CreateOrUpdate logs any exception and reports failure as false.
 */
using System;
using System.Data.SqlClient;

namespace EvriRen.Modules.LanraVexNews.Widgets
{
    public partial class WidgetsDB : IWidgetsRepository
    {
        public WidgetSettings Get(int moduleId)
        {
            WidgetSettings widgetSettings = null;

            using (SqlConnection conn = EDNNewsConnectionManager.GetDBConnection())
            using (SqlCommand cmd = new SqlCommand(GetProcedureQualifier(Constants.ProcedureEnumeration.GetWidgetSettings) + EDNNewsConnectionManager.GetOwnerAndQualifier() + Constants.ProcedureEnumeration.GetWidgetSettings.ToString() + " @ModuleID", conn))
            {
                cmd.Parameters.Add("ModuleID", System.Data.SqlDbType.Int).Value = moduleId;

                using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // With no row the method returns null; SingleRow limits the reader to at most
                    // one row.
                    if (reader.HasRows)
                    {
                        reader.Read();

                        widgetSettings = new WidgetSettings()
                        {
                            ModuleID = moduleId,
                            PortalID = (int)reader["PortalID"],
                            ControlType = (ControlType)(int)reader["ControlType"]
                        };
                    }
                }
            }

            return widgetSettings;
        }

        public bool CreateOrUpdate(WidgetSettings ws)
        {
            try
            {
                string qualifier = EDNNewsConnectionManager.GetOwnerAndQualifier();
                using (SqlConnection conn = EDNNewsConnectionManager.GetDBConnection())
                using (SqlCommand cmd = new SqlCommand(GetProcedureQualifier(Constants.ProcedureEnumeration.CreateOrUpdateWidgetSettings) + qualifier + Constants.ProcedureEnumeration.CreateOrUpdateWidgetSettings.ToString() + " @ModuleID, @PortalID, @ControlType", conn))
                {
                    cmd.Parameters.Add("ModuleID", System.Data.SqlDbType.Int).Value = ws.ModuleID;
                    cmd.Parameters.Add("PortalID", System.Data.SqlDbType.Int).Value = ws.PortalID;
                    cmd.Parameters.Add("ControlType", System.Data.SqlDbType.Int).Value = (int) ws.ControlType;

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including connection errors, is logged against the current portal
                // and returned as false instead of being thrown.
                DataAccess.LogException(ex, "WidgetsDB.CreateOrUpdate", (int)LanraVexLogInfo.LogTypeKey.ERROR_EXCEPTION, DotNetNuke.Entities.Portals.PortalController.GetCurrentPortalSettings());
                return false;
            }

            return true;
        }
    }
}
