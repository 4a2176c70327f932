/*
 * Creates a uniquely named SQLite file in the temp folder, runs platform.sql and then schema.sql
 * on it, and makes it the platform's database. Exec and Scalar each open and close their own
 * connection, and Dispose clears the connection pools before deleting the file.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using Welririx.Core;

// The platform's database path is process-wide, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.Building.Tests
{
    /// <summary>A fresh SQLite file made from platform.sql + schema.sql, set as the platform's database.</summary>
    public sealed class TestDb : IDisposable
    {
        public string Path { get; private set; }

        public TestDb()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "bldgtest-" + Guid.NewGuid().ToString("N") + ".db");
            string root = Root;
            Exec(File.ReadAllText(System.IO.Path.Combine(root, "stubs/Welririx.Platform/platform.sql")));
            Exec(File.ReadAllText(System.IO.Path.Combine(root, "src/Database/schema.sql")));
            ServerApplication.DatabasePath = Path;
        }

        /// <summary>The repository's root folder.</summary>
        public static string Root
        {
            get
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                // The search climbs parent folders from the test binaries until schema.sql is
                // found; if none has it, GetParent eventually returns null and this throws.
                while (!File.Exists(System.IO.Path.Combine(root, "src/Database/schema.sql")))
                    root = Directory.GetParent(root).FullName;
                return root;
            }
        }

        public void Exec(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public object Scalar(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                object value = command.ExecuteScalar();
                // SQL NULL comes back as null rather than DBNull.
                return value is DBNull ? null : value;
            }
        }

        public void Dispose()
        {
            // Pools are cleared first so that no pooled connection keeps the file open for the
            // delete.
            SqliteConnection.ClearAllPools();
            File.Delete(Path);
        }
    }
}
