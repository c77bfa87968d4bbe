using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DotNetNuke.Data;
using SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvriRen.Modules.LanraVexNews.Widgets.Tests
{
    /// <summary>
    /// The site the tests run on: the SQL Server stand-in at the port of the config's connection string, with the
    /// module installed by the host example as DNN installs it, and three portals.
    /// </summary>
    public class Site : IDisposable
    {
        public const string PortalKey = "2f1c6a8e-3b4d-4e5f-8a9b-0c1d2e3f4a5b";
        private readonly TdsServer server;

        public Site()
        {
            string dataSource = new SqlConnectionStringBuilder(DataProvider.Instance().ConnectionString).DataSource;
            server = TdsServer.Start(int.Parse(dataSource.Split(',')[1]), null);
            Assert.Equal(0, Example.Program.Main(new[] { "install" }));
            Sql("INSERT INTO {objectQualifier}Portals ([PortalID], [GUID]) VALUES (0, '" + PortalKey + "'), (1, '7d8e9f0a-1b2c-4d3e-9f4a-5b6c7d8e9f0a'), (7, '0a1b2c3d-4e5f-4a6b-8c7d-9e0f1a2b3c4d')");
        }

        public void Dispose()
        {
            server.Stop();
        }

        public static void Sql(string script)
        {
            DataProvider.Instance().ExecuteScript(script);
        }

        /// <summary>Each row of the query, its columns joined by commas.</summary>
        public static List<string> Rows(string query)
        {
            var rows = new List<string>();
            using (var connection = new SqlConnection(DataProvider.Instance().ConnectionString))
            using (var command = new SqlCommand(query, connection))
            {
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join(",", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i])));
            }
            return rows;
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
