// Stands in for Devart.Data.Universal.UniDataReader (Devart dotConnect Universal, commercial, not available here):
// reads rows from the provider's reader; GetSchemaTable gives the same columns for every provider (ProviderType an Int32,
// flags never DBNull, IsEnum/IsSet for MySQL, the type OID and DefaultValue for PostgreSQL, DefaultValue for SQLite).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Npgsql;

namespace Devart.Data.Universal
{
    public class UniDataReader : IDisposable
    {
        readonly UniConnection _connection;
        readonly DbDataReader _reader;

        internal UniDataReader(UniConnection connection, DbDataReader reader)
        {
            _connection = connection;
            _reader = reader;
        }

        public bool Read() => _reader.Read();
        public int FieldCount => _reader.FieldCount;
        public string GetName(int i) => _reader.GetName(i);
        public object GetValue(int i) => _reader.GetValue(i);
        public bool IsDBNull(int i) => _reader.IsDBNull(i);
        public void Close() => _reader.Close();
        public void Dispose() => _reader.Dispose();

        static readonly Dictionary<string, Type> Columns = new Dictionary<string, Type> {
            { "ColumnName", typeof(string) }, { "ColumnSize", typeof(long) }, { "ProviderType", typeof(int) }, { "DataType", typeof(Type) },
            { "DataTypeName", typeof(string) }, { "BaseTableName", typeof(string) }, { "BaseColumnName", typeof(string) }, { "DefaultValue", typeof(object) },
            { "AllowDBNull", typeof(bool) }, { "IsKey", typeof(bool) }, { "IsUnique", typeof(bool) }, { "IsAutoIncrement", typeof(bool) }, { "IsIdentity", typeof(bool) },
            { "IsReadOnly", typeof(bool) }, { "IsLong", typeof(bool) }, { "IsEnum", typeof(bool) }, { "IsSet", typeof(bool) } };

        public DataTable GetSchemaTable()
        {
            var src = _reader.GetSchemaTable();
            var pgColumns = (_reader as NpgsqlDataReader)?.GetColumnSchema();
            var dt = new DataTable("SchemaTable");
            foreach (DataColumn c in src.Columns)
                if (!Columns.ContainsKey(c.ColumnName)) dt.Columns.Add(c.ColumnName, c.DataType);
            foreach (var c in Columns)
                dt.Columns.Add(c.Key, c.Value);
            for (int i = 0; i < src.Rows.Count; i++) {
                var s = src.Rows[i];
                var row = dt.NewRow();
                foreach (DataColumn c in src.Columns)
                    if (!Columns.ContainsKey(c.ColumnName)) row[c.ColumnName] = s[c];
                object get(string name) => src.Columns.Contains(name) && !s.IsNull(name) ? s[name] : null;
                foreach (var c in Columns)
                    row[c.Key] = c.Value == typeof(bool) ? (object)Convert.ToBoolean(get(c.Key) ?? c.Key == "AllowDBNull") : get(c.Key) ?? (c.Value == typeof(string) ? "" : (object)DBNull.Value);
                row["ColumnSize"] = Convert.ToInt64(get("ColumnSize") ?? 0);
                row["ProviderType"] = Convert.ToInt32(get("ProviderType") ?? 0);
                if (_connection.Provider == "MySQL") { // MySqlConnector types ENUM and SET columns 247 and 248
                    row["IsEnum"] = (int)row["ProviderType"] == 247;
                    row["IsSet"] = (int)row["ProviderType"] == 248;
                } else if (pgColumns != null) { // the type OID, not NpgsqlDbType
                    row["ProviderType"] = (int)pgColumns[i].TypeOID;
                    row["DefaultValue"] = (object)pgColumns[i].DefaultValue ?? DBNull.Value;
                    row["IsAutoIncrement"] = pgColumns[i].IsAutoIncrement == true || pgColumns[i].IsIdentity == true;
                } else if (_connection.Provider == "SQLite") {
                    row["ProviderType"] = (int)SqliteTypeOf((Type)get("DataType"));
                    row["DefaultValue"] = SqliteDefault((string)row["BaseTableName"], (string)row["BaseColumnName"]);
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        static SqliteType SqliteTypeOf(Type type)
        {
            return type == typeof(long) ? SqliteType.Integer : type == typeof(double) ? SqliteType.Real : type == typeof(byte[]) ? SqliteType.Blob : SqliteType.Text;
        }
        object SqliteDefault(string table, string column)
        {
            if (table == "") return DBNull.Value;
            using (var cmd = _connection.Inner.CreateCommand()) {
                cmd.CommandText = "SELECT dflt_value FROM pragma_table_info(@t) WHERE name = @c";
                cmd.Parameters.Add(new SqliteParameter("@t", table));
                cmd.Parameters.Add(new SqliteParameter("@c", column));
                return cmd.ExecuteScalar() ?? DBNull.Value;
            }
        }
    }
}
