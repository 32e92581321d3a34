/*
 * Opens a database connection by provider name and answers metadata queries: table and view lists,
 * database names and schema names for MySQL, PostgreSQL, SQLite and SQL Server. Open must succeed
 * before any query returns data. Each query builds provider-specific SQL, reads every row into
 * case-insensitive dictionaries and joins the names with commas. Query errors are kept in Error
 * and give empty or partial results, while Open throws. The provider set by Open selects the SQL,
 * and the Schema property narrows the PostgreSQL and SQL Server table lists.
 */
using Devart.Data.Universal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace DORLERO
{
    // Connection to a database server for MetaData: opens it and lists its databases, schemas, tables and views
    [ComVisible(false)]
    public class DbConnection : IDisposable
    {
        public const string TABLE_TYPE_CUSTOM_VIEW = "CUSTOMVIEW";
        public UniConnection Connection { get; set; }
        public List<SqlTable> TblList { get; set; } = new List<SqlTable>();
        public string Error { get; set; } = "";
        public string URL { get; set; } = "";
        public string Schema { get; set; } = "";
        /// <summary>
        /// AddOption writes into OptionsBuilder, and Options reads the collected entries back as
        /// one connection string.
        /// </summary>
        public System.Data.Common.DbConnectionStringBuilder OptionsBuilder { get; } = new Devart.Common.DbConnectionStringBuilder();
        public string Options => OptionsBuilder.ConnectionString;
        protected string _provider = "";

        public void AddOption(string key, string value)
        {
            OptionsBuilder[key] = value;
        }

        // Open the connection (throws on failure)
        public void Open(string provider, string host, string port, string user, string password, string database, string schema, string options)
        {
            // Any previous connection is disposed first, so one instance holds at most one
            // connection.
            Dispose();
            _provider = provider;
            var builder = new Devart.Common.DbConnectionStringBuilder();
            // For ODBC the host argument is the whole connection string, and the port, user,
            // password, database and schema arguments are not used.
            if (provider == "ODBC") { // host is the connection string
                builder.ConnectionString = host;
            } else {
                builder["Server"] = host;
                builder["Port"] = port;
                builder["User ID"] = user;
                builder["Password"] = password;
                builder["Database"] = database;
                builder["Schema"] = schema;
            }
            var opts = new Devart.Common.DbConnectionStringBuilder();
            opts.ConnectionString = options;
            // Entries in the options string override keys with the same name set above; for
            // example, a "Port" option replaces the port argument.
            foreach (string key in opts.Keys)
                builder[key] = opts[key];
            // Provider is set after the options are copied in, so it takes the provider argument
            // even when the options name one.
            builder["Provider"] = provider;
            var conn = new UniConnection(builder.ConnectionString);
            try {
                conn.Open();
            } catch {
                conn.Dispose();
                throw;
            }
            Connection = conn;
        }

        /// <summary>
        /// Empty when there is no connection.
        /// </summary>
        public string ServerVersion => Connection?.ServerVersion ?? "";

        // Load the tables and views into TblList, return the names
        public string GetTableNames()
        {
            // TblList is cleared even when there is no connection, so a failed call never leaves
            // an older list behind.
            TblList.Clear();
            if (Connection == null)
                return "";
            try {
                string sql;
                // Each query returns name, type and schema columns, with the type mapped to TABLE
                // or VIEW. MySQL lists only the current database. PostgreSQL reports foreign
                // tables as TABLE and materialized views as VIEW. SQLite leaves out its own
                // sqlite_ tables.
                if (_provider == "MySQL")
                    sql = "SELECT TABLE_NAME AS name, CASE WHEN TABLE_TYPE = 'BASE TABLE' THEN 'TABLE' ELSE 'VIEW' END AS type, '' AS `schema` FROM information_schema.TABLES " +
                        "WHERE TABLE_SCHEMA = DATABASE() AND (TABLE_TYPE = 'BASE TABLE' OR TABLE_TYPE LIKE '%VIEW') ORDER BY TABLE_NAME";
                else if (_provider == "PostgreSQL")
                    sql = "SELECT table_name::varchar AS name, CASE WHEN table_type = 'VIEW' THEN 'VIEW' ELSE 'TABLE' END AS type, table_schema::varchar AS schema FROM information_schema.tables " +
                        "WHERE table_type IN ('BASE TABLE', 'VIEW', 'FOREIGN') AND " + SchemaFilter("table_schema") +
                        " UNION ALL SELECT matviewname::varchar, 'VIEW', schemaname::varchar FROM pg_matviews WHERE " + SchemaFilter("schemaname") + " ORDER BY 1";
                else if (_provider == "SQLite")
                    sql = "SELECT name, upper(type) AS type, '' AS schema FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite_%' ORDER BY name";
                else if (_provider == "SQL Server")
                    sql = "SELECT TABLE_NAME AS name, CASE WHEN TABLE_TYPE = 'VIEW' THEN 'VIEW' ELSE 'TABLE' END AS type, TABLE_SCHEMA AS [schema] FROM INFORMATION_SCHEMA.TABLES" +
                        (Schema != "" ? " WHERE TABLE_SCHEMA = '" + Schema.Replace("'", "''") + "'" : "") + " ORDER BY TABLE_NAME";
                else
                    return "";
                // If a query or a cast fails, the message goes to Error and the names of rows
                // added before the failure are still returned.
                foreach (var row in ReadAll(sql))
                    TblList.Add(new SqlTable { Name = (string)row["name"], Type = (string)row["type"], Schema = (string)row["schema"] });
            } catch (Exception ex) {
                Error = ex.Message;
            }
            return String.Join(",", TblList.Select(t => t.Name));
        }
        protected string SchemaFilter(string column)
        {
            // With no schema set, PostgreSQL is limited to the session's search-path schemas
            // through current_schemas(false). A set schema has its quotes doubled; for example,
            // "sales" gives "table_schema = 'sales'".
            return column + (Schema != "" ? " = '" + Schema.Replace("'", "''") + "'" : " = ANY(current_schemas(false))");
        }

        public string GetDatabaseNames()
        {
            if (_provider == "MySQL")
                return GetNames("SHOW DATABASES");
            else if (_provider == "PostgreSQL")
                return GetNames("SELECT datname FROM pg_database WHERE NOT datistemplate AND datallowconn ORDER BY datname");
            else if (_provider == "SQL Server")
                return GetNames("SELECT name FROM sys.databases ORDER BY name");
            // SQLite and unknown providers return no database list.
            return "";
        }

        public string GetSchemaNames()
        {
            // For MySQL the only schema reported is the current database.
            if (_provider == "MySQL")
                return GetNames("SELECT DATABASE()");
            else if (_provider == "PostgreSQL")
                return GetNames("SELECT nspname FROM pg_namespace WHERE nspname NOT LIKE 'pg\\_%' AND nspname <> 'information_schema' ORDER BY nspname");
            else if (_provider == "SQL Server")
                return GetNames("SELECT name FROM sys.schemas ORDER BY name");
            return "";
        }

        // Names in the first column, joined by ","
        protected string GetNames(string sql)
        {
            if (Connection == null)
                return "";
            try {
                // The first column of each row is converted to text, and null or empty values are
                // dropped.
                return String.Join(",", ReadAll(sql).Select(row => Convert.ToString(row.Values.First())).Where(s => s != ""));
            } catch (Exception ex) {
                Error = ex.Message;
                return "";
            }
        }
        protected List<Dictionary<string, object>> ReadAll(string sql)
        {
            // The command and reader are disposed once the rows are copied out, so the returned
            // lists outlive them.
            using (var cmd = new UniCommand(sql, Connection))
            using (var rs = cmd.ExecuteReader())
                return DataReaderToDictionary(rs);
        }

        // Rows with case-insensitive column names, DBNull as null
        public List<Dictionary<string, object>> DataReaderToDictionary(UniDataReader rs)
        {
            var list = new List<Dictionary<string, object>>();
            while (rs.Read()) {
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < rs.FieldCount; i++)
                    row[rs.GetName(i)] = rs.IsDBNull(i) ? null : rs.GetValue(i);
                list.Add(row);
            }
            return list;
        }
        public List<Dictionary<string, object>> DataTableToDictionary(DataTable dt)
        {
            var list = new List<Dictionary<string, object>>();
            foreach (DataRow dr in dt.Rows) {
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (DataColumn col in dt.Columns)
                    row[col.ColumnName] = dr.IsNull(col) ? null : dr[col];
                list.Add(row);
            }
            return list;
        }

        public static bool SameText(string s1, string s2)
        {
            return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsTable(string typ)
        {
            // Only the exact, case-sensitive "TABLE" matches, so "VIEW" and "table" both give
            // false.
            return typ == "TABLE";
        }

        public void Dispose()
        {
            // A second call does nothing further, because Connection is already null after the
            // first.
            Connection?.Dispose();
            Connection = null;
        }
    }
}
