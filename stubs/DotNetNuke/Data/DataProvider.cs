// Stand-in for DNN (DotNetNuke), the host program: its data provider on the site's SQL Server database.
using System.Configuration;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace DotNetNuke.Data
{
    public class DataProvider
    {
        private static readonly DataProvider Provider = new DataProvider();

        public static DataProvider Instance()
        {
            return Provider;
        }

        /// <summary>The site's connection string, named SiteSqlServer in the config file.</summary>
        public string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString; }
        }

        public string DatabaseOwner
        {
            get { return "dbo."; }
        }

        /// <summary>The prefix of every table and procedure name of the site ("" by default).</summary>
        public string ObjectQualifier
        {
            get { return ConfigurationManager.AppSettings["objectQualifier"] ?? ""; }
        }

        internal SqlConnection OpenConnection()
        {
            var connection = new SqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>Runs a script as DNN runs a module's install script: tokens replaced, one batch between GO lines.</summary>
        public void ExecuteScript(string script)
        {
            script = script.Replace("{databaseOwner}", DatabaseOwner).Replace("{objectQualifier}", ObjectQualifier);
            using (var connection = OpenConnection())
            {
                foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length == 0)
                        continue;
                    using (var command = new SqlCommand(batch, connection))
                        command.ExecuteNonQuery();
                }
            }
        }
    }
}
