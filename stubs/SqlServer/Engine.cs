// Part of the SQL Server stand-in: runs the schema's tables and stored procedures on SQLite, with
// one in-memory database for each database name, built on first use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    class Result
    {
        public readonly List<string> Names;
        public readonly List<object[]> Rows = new List<object[]>();

        public Result(List<string> names) { Names = names; }
    }

    class Engine
    {
        static readonly Regex Procedure = new Regex(@"\bCREATE\s+PROC(?:EDURE)?\s+(\w+).*?\bAS\b(.*)$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex Identity = new Regex(@"\w+\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+PRIMARY\s+KEY)?", RegexOptions.IgnoreCase);

        readonly List<string> tables = new List<string>();
        readonly Dictionary<string, string> procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, SqliteConnection> databases = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);

        public Engine(string schemaPath)
        {
            foreach (string batch in Regex.Split(File.ReadAllText(schemaPath), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                Match procedure = Procedure.Match(batch);
                if (procedure.Success)
                    procedures[procedure.Groups[1].Value] = procedure.Groups[2].Value;
                else if (batch.Trim().Length > 0)
                    tables.Add(Identity.Replace(batch, "INTEGER PRIMARY KEY"));
            }
        }

        /// <summary>The body of the stored procedure, or null when there is none of that name.</summary>
        public string ProcedureBody(string name)
        {
            return procedures.TryGetValue(name, out string body) ? body : null;
        }

        /// <summary>
        /// Runs the SQL with the parameters bound by name; returns its result sets, and in changed the
        /// rows that it inserted, updated or deleted (-1 when it changed no data).
        /// </summary>
        public List<Result> Execute(string database, string sql, List<KeyValuePair<string, object>> parameters, out int changed)
        {
            SqliteConnection db = Database(database);
            lock (db)
            {
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    // Batches and procedure bodies run as written on SQLite, so T-SQL that SQLite
                    // does not parse, such as DECLARE, fails here where SQL Server would run it.
                    cmd.CommandText = sql;
                    foreach (KeyValuePair<string, object> parameter in parameters)
                        cmd.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                    List<Result> results = new List<Result>();
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0) continue;
                            Result result = new Result(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList());
                            while (reader.Read())
                                result.Rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => Value(reader, i)).ToArray());
                            results.Add(result);
                        } while (reader.NextResult());
                        changed = reader.RecordsAffected;
                    }
                    return results;
                }
            }
        }

        /// <summary>A long, a DateTime for a column declared DATETIME, text, or null.</summary>
        static object Value(SqliteDataReader reader, int i)
        {
            if (reader.IsDBNull(i)) return null;
            if (reader.GetDataTypeName(i).Contains("DATE", StringComparison.OrdinalIgnoreCase)) return reader.GetDateTime(i);
            object value = reader.GetValue(i);
            return value is long ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        SqliteConnection Database(string name)
        {
            lock (databases)
            {
                if (!databases.TryGetValue(name, out SqliteConnection db))
                {
                    db = new SqliteConnection("Data Source=:memory:");
                    db.Open();
                    foreach (string sql in tables)
                    {
                        using (SqliteCommand cmd = db.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    databases[name] = db;
                }
                return db;
            }
        }
    }
}
