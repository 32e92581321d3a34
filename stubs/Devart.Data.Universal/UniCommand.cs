// Stands in for Devart.Data.Universal.UniCommand (Devart dotConnect Universal, commercial, not available here):
// runs SQL on the provider connection inside a UniConnection.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Npgsql;

namespace Devart.Data.Universal
{
    public class UniCommand : IDisposable
    {
        readonly UniConnection _connection;
        readonly DbCommand _command;

        public UniCommand(string sql, UniConnection connection)
        {
            _connection = connection;
            _command = connection.Inner.CreateCommand();
            _command.CommandText = sql;
        }

        public UniDataReader ExecuteReader()
        {
            // Npgsql and SqlClient tell keys, identity and base tables only with KeyInfo
            var behavior = _connection.Inner is NpgsqlConnection || _connection.Inner is SqlConnection ? CommandBehavior.KeyInfo : CommandBehavior.Default;
            try {
                return new UniDataReader(_connection, _command.ExecuteReader(behavior));
            } catch (SqliteException ex) when (ex.Message.Contains("no such table: sqlite_sequence")) { // No AUTOINCREMENT table yet: no rows
                _command.CommandText = "SELECT NULL AS name, NULL AS seq WHERE 0";
                return new UniDataReader(_connection, _command.ExecuteReader());
            }
        }

        public int ExecuteNonQuery()
        {
            return _command.ExecuteNonQuery();
        }

        public void Dispose() => _command.Dispose();
    }
}
