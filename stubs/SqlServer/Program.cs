// Stand-in for SQL Server: starts the server on 127.0.0.1 at the port given, on a SQLite file or in memory.
using System;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string database = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--db")
                    database = args[i + 1];
            }
            if (port == 0)
            {
                Console.Error.WriteLine("usage: SqlServer.exe --port N [--db FILE]");
                return 2;
            }
            TdsServer.Start(port, database);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + (database == null ? " (in memory)" : " (" + database + ")"));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
