// Stand-in for the Welririx platform (not the real product): database provider and user info.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
    /// <summary>Opens the SQLite database named by ServerApplication.DatabasePath.</summary>
    public class Provider
    {
        private static readonly Provider s_default = new Provider();

        public static Provider Default { get { return s_default; } }

        public int GetInt(object value)
        {
            return Converter.CastToInt(value);
        }

        public SqliteConnection Open()
        {
            string path = ServerApplication.DatabasePath;
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("ServerApplication.DatabasePath is not set.");
            }
            SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Version=3;Default Timeout=30");
            connection.Open();
            return connection;
        }

        /// <summary>Creates a command whose parameters are @p0, @p1 ... in order.</summary>
        internal static SqliteCommand Command(SqliteConnection connection, string sql, IList<object> parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    command.Parameters.Add(new SqliteParameter("@p" + i, parameters[i] ?? DBNull.Value));
                }
            }
            return command;
        }

        public int ExecuteNonQuery(string sql, params object[] parameters)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, DbValues.ToParameters(parameters)))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>The rows of a select; parameters are used as given.</summary>
        internal List<object[]> Read(string sql, IList<object> parameters)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, parameters))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }

        public object ExecuteScalar(string sql, params object[] parameters)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, DbValues.ToParameters(parameters)))
            {
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }
    }
}

namespace Welririx.Core
{
    using Welririx.Core.Data;

    /// <summary>Who a component works for; gives the provider.</summary>
    public class UserInfo
    {
        public UserInfo() : this(null) { }

        public UserInfo(string employeeId)
        {
            EmployeeID = employeeId;
        }

        public string EmployeeID { get; private set; }

        public Provider UsersDefaultProvider { get { return Provider.Default; } }
    }
}
