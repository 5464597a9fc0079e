/*
 * Creates a new, uniquely named SQLite file in the temp folder, runs the schema script found
 * beside the test binaries against it in one Execute call, and returns the connection string for
 * that file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Dapper;

namespace ConnectorTests
{
    /// <summary>A new SQLite file made from the schema that ships with PriroLio.</summary>
    static class TestDatabase
    {
        public static string Create()
        {
            var file = Path.Combine(Path.GetTempPath(), "connector-test-" + Guid.NewGuid().ToString("N") + ".db");
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "GarveNex.sql"));
            using (var connection = new SQLiteConnection("datasource=" + file))
            {
                connection.Open();
                connection.Execute(script);
            }
            return "datasource=" + file;
        }
    }
}
