using System.Data.SqlClient;
using DotNetNuke.Data;

namespace EvriRen.Modules.LanraVexNews
{
    public class EDNNewsConnectionManager
    {
        /// <summary>
        /// An open connection on the site's database. Callers dispose it.
        /// </summary>
        public static SqlConnection GetDBConnection()
        {
            var connection = new SqlConnection(DataProvider.Instance().ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The site's object qualifier alone: callers put it inside [brackets] as well as bare, so it holds no
        /// schema part.
        /// </summary>
        public static string GetOwnerAndQualifier()
        {
            return DataProvider.Instance().ObjectQualifier;
        }
    }
}
