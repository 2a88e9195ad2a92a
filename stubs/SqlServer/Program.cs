// Stand-in for SQL Server, which can't be had on these machines: listens on 127.0.0.1 and answers
// System.Data.SqlClient over TDS, running the project's own db/schema.sql on SQLite in memory.
// Usage: SqlServer [port (1433)] [schema file (the schema.sql beside the program)]
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            string schema = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "schema.sql");
            port = new TdsServer(schema).Start(port);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
