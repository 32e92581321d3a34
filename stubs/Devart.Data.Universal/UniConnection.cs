// Stands in for Devart.Data.Universal.UniConnection (Devart dotConnect Universal, commercial, not available here):
// "Provider=MySQL|PostgreSQL|SQLite|SQL Server|ODBC;" plus connection keys, handed on to MySqlConnector, Npgsql,
// Microsoft.Data.Sqlite, System.Data.SqlClient or System.Data.Odbc; Oracle is not available. GetSchema answers
// Columns, Indexes and IndexColumns itself for MySQL, PostgreSQL and SQLite (the rows MetaData reads).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using Npgsql;

namespace Devart.Data.Universal
{
    public class UniConnection : IDisposable
    {
        internal DbConnection Inner;
        internal string Provider;

        public UniConnection(string connectionString)
        {
            var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Provider = Take(b, "Provider");
            DbConnectionStringBuilder native;
            if (Provider == "ODBC") {
                native = new OdbcConnectionStringBuilder();
            } else {
                string host = Take(b, "Server"), user = Take(b, "User ID"), password = Take(b, "Password"), database = Take(b, "Database"), schema = Take(b, "Schema");
                int.TryParse(Take(b, "Port"), out int port);
                if (Provider == "MySQL") {
                    var my = new MySqlConnectionStringBuilder { Server = host, UserID = user, Password = password, Database = database,
                        TreatTinyAsBoolean = false, GuidFormat = MySqlGuidFormat.None, AllowZeroDateTime = true };
                    if (port > 0) my.Port = (uint)port;
                    native = my;
                } else if (Provider == "PostgreSQL") {
                    var pg = new NpgsqlConnectionStringBuilder { Host = host, Username = user, Password = password, Database = database != "" ? database : "postgres" };
                    if (port > 0) pg.Port = port;
                    if (schema != "") pg.SearchPath = schema;
                    native = pg;
                } else if (Provider == "SQLite") {
                    native = new SqliteConnectionStringBuilder { DataSource = host };
                } else if (Provider == "SQL Server") {
                    var ms = new SqlConnectionStringBuilder { DataSource = port > 0 ? host + "," + port : host, InitialCatalog = database };
                    if (user != "") { ms.UserID = user; ms.Password = password; } else ms.IntegratedSecurity = true;
                    native = ms;
                } else {
                    throw new NotSupportedException("The " + Provider + " provider is not available here.");
                }
            }
            foreach (string key in b.Keys) { // Options the provider knows
                try { native[key] = b[key]; } catch (ArgumentException) { }
            }
            if (Provider == "MySQL") Inner = new MySqlConnection(native.ConnectionString);
            else if (Provider == "PostgreSQL") Inner = new NpgsqlConnection(native.ConnectionString);
            else if (Provider == "SQLite") Inner = new SqliteConnection(native.ConnectionString);
            else if (Provider == "SQL Server") Inner = new SqlConnection(native.ConnectionString);
            else Inner = new OdbcConnection(native.ConnectionString);
        }
        static string Take(DbConnectionStringBuilder b, string key)
        {
            var value = b.ContainsKey(key) ? Convert.ToString(b[key]) : "";
            b.Remove(key);
            return value;
        }

        public void Open()
        {
            Inner.Open();
        }
        public string ServerVersion => Inner.ServerVersion;

        public DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        // restrictions: { database or schema, table }
        public DataTable GetSchema(string collectionName, string[] restrictions)
        {
            string sql = null;
            if (Provider == "MySQL") {
                if (collectionName == "Columns")
                    sql = "SELECT COLUMN_NAME AS Name, DATA_TYPE AS DataType, COLUMN_TYPE LIKE '%unsigned%' AS IsUnsigned FROM information_schema.COLUMNS " +
                        "WHERE TABLE_SCHEMA = @p0 AND TABLE_NAME = @p1 ORDER BY ORDINAL_POSITION";
                else if (collectionName == "Indexes")
                    sql = "SELECT DISTINCT INDEX_NAME AS `Index`, NON_UNIQUE = 0 AS IsUnique FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = @p0 AND TABLE_NAME = @p1";
                else if (collectionName == "IndexColumns")
                    sql = "SELECT INDEX_NAME AS `Index`, COLUMN_NAME AS Name FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = @p0 AND TABLE_NAME = @p1 " +
                        "ORDER BY INDEX_NAME, SEQ_IN_INDEX";
            } else if (Provider == "PostgreSQL") {
                const string index = "FROM pg_index i JOIN pg_class ic ON ic.oid = i.indexrelid JOIN pg_class c ON c.oid = i.indrelid " +
                    "JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = @p0 AND c.relname = @p1";
                if (collectionName == "Columns")
                    sql = "SELECT a.attname::varchar AS name, t.typname::varchar AS typename, pg_get_expr(d.adbin, d.adrelid) AS defaultvalue, " +
                        "pg_get_serial_sequence(quote_ident(n.nspname) || '.' || quote_ident(c.relname), a.attname) AS sername, NOT a.attnotnull AS nullable " +
                        "FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace JOIN pg_type t ON t.oid = a.atttypid " +
                        "LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum " +
                        "WHERE n.nspname = @p0 AND c.relname = @p1 AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum";
                else if (collectionName == "Indexes")
                    sql = "SELECT ic.relname::varchar AS indexname, i.indisunique AS isunique, i.indisprimary AS isprimary, i.indnatts AS columncount " + index;
                else if (collectionName == "IndexColumns")
                    sql = "SELECT ic.relname::varchar AS \"Index\", a.attname::varchar AS \"Name\" " +
                        index.Replace(" WHERE", " JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum = ANY(i.indkey) WHERE");
            } else if (Provider == "SQLite") {
                if (collectionName == "Indexes")
                    sql = "SELECT name AS Name, \"unique\" AS \"Unique\", origin = 'pk' AS PrimaryKey FROM pragma_index_list(@p1)";
                else if (collectionName == "IndexColumns")
                    sql = "SELECT il.name AS \"Index\", ii.name AS Name FROM pragma_index_list(@p1) il, pragma_index_info(il.name) ii ORDER BY il.name, ii.seqno";
            }
            // Every other collection, and all collections for SQL Server and ODBC, come from the
            // wrapped ADO.NET provider's own GetSchema, so their columns follow that provider
            // rather than dotConnect Universal.
            if (sql == null)
                return restrictions == null ? Inner.GetSchema(collectionName) : Inner.GetSchema(collectionName, restrictions);
            using (var cmd = Inner.CreateCommand()) {
                cmd.CommandText = sql;
                for (int i = 0; i < restrictions.Length; i++) {
                    var p = cmd.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = (object)restrictions[i] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                using (var rs = cmd.ExecuteReader()) {
                    var dt = new DataTable(collectionName);
                    for (int i = 0; i < rs.FieldCount; i++)
                        dt.Columns.Add(rs.GetName(i), Flags.Contains(rs.GetName(i)) ? typeof(bool) : rs.GetFieldType(i));
                    while (rs.Read()) {
                        var row = dt.NewRow();
                        for (int i = 0; i < rs.FieldCount; i++)
                            row[i] = rs.IsDBNull(i) ? DBNull.Value : Flags.Contains(rs.GetName(i)) ? Convert.ToBoolean(rs.GetValue(i)) : rs.GetValue(i);
                        dt.Rows.Add(row);
                    }
                    return dt;
                }
            }
        }
        static readonly HashSet<string> Flags = new HashSet<string> { "IsUnsigned", "IsUnique", "Unique", "PrimaryKey" };

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
