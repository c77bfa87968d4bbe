/*
 * Writes exceptions to the host's event log, and deletes a module's rows from the category, author
 * and group filter tables. Each delete opens its own connection, runs one DELETE on the table name
 * prefixed by the object qualifier with the module id as an int parameter, and disposes the
 * connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Log.EventLog;

namespace EvriRen.Modules.LanraVexNews
{
    public class DataAccess
    {
        /// <summary>
        /// Writes the exception to the host's event log under the log type of the key. The portal settings may be
        /// null outside a request.
        /// </summary>
        public static void LogException(Exception exception, string message, int logTypeKey, PortalSettings portalSettings)
        {
            // The int key is cast to LogTypeKey and its name is used, so 1 gives
            // "ERROR_EXCEPTION"; a number that names no member gives its digits.
            new EventLogController().AddLog(message, exception.ToString(), portalSettings, Null.NullInteger, ((LanraVexLogInfo.LogTypeKey)logTypeKey).ToString());
        }

        public static void DeleteModuleCategories(int moduleId)
        {
            DeleteModuleRows("LanraVexNews_Widget_CategoryFilter", moduleId);
        }

        public static void DeleteModuleAuthorItems(int moduleId)
        {
            DeleteModuleRows("LanraVexNews_Widget_AuthorFilter", moduleId);
        }

        public static void DeleteModuleGroupItems(int moduleId)
        {
            DeleteModuleRows("LanraVexNews_Widget_GroupFilter", moduleId);
        }

        private static void DeleteModuleRows(string table, int moduleId)
        {
            using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
            using (SqlCommand command = new SqlCommand("DELETE FROM [" + EDNNewsConnectionManager.GetOwnerAndQualifier() + table + "] WHERE [ModuleID] = @ModuleID", connection))
            {
                command.Parameters.Add("@ModuleID", SqlDbType.Int).Value = moduleId;
                command.ExecuteNonQuery();
            }
        }
    }
}
