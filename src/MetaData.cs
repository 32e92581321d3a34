/*
 * Describes database tables and ad hoc queries as SqlTable and SqlField objects for several server
 * dialects, on top of a DbConnection base that supplies the open connection. The ServerType setter
 * derives a set of dialect flags, and LoadDb reads those flags to choose a default identifier
 * quote and a connect routine, so ServerType must be assigned before LoadDb. GetTable and GetView
 * use the same flags to dispatch to a per-dialect builder. Each builder runs a zero-row query
 * through GetSchemaTable, merges the column metadata with provider schema collections or catalog
 * queries, and maps native types to OleDbType codes through the conversion helpers. Exceptions
 * caught in these routines are stored in Error and become a null result or a silent return, unless
 * the static Debug switch makes them rethrow.
 */
using Devart.Data.Universal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Devart.Common;

namespace DORLERO
{
    /// <summary>
    /// Excluded from COM type export. Every metadata builder below reads the shared state kept
    /// here: the connection settings, QuoteChr, the dialect flags and TblList, the list of known
    /// tables that all name lookups search.
    /// </summary>
    [ComVisible(false)]
    public class MetaData : DbConnection
    {
        /// <summary>
        /// Static, so it is shared by every instance. When true, each catch block below rethrows
        /// after recording Error instead of returning null or leaving the method quietly.
        /// </summary>
        public static bool Debug = false;
        /// <summary>
        /// Bit added to SqlField.AdoAttributes when a column is writable. It is combined with
        /// FldIsNullable by +=, which gives the same value as OR because the two bits differ and
        /// each builder adds each flag at most once per field.
        /// </summary>
        public const int FldUpdatable = 0x4;
        public const int FldIsNullable = 0x20;
        /// <summary>
        /// Type codes that QuotedValue and FixDefault test with Contains against the int type code
        /// the caller passes in. A code listed here makes QuotedValue wrap the value in double
        /// quotes.
        /// </summary>
        public int[] StringFieldType = new int[] { 8, 72, 129, 130, 200, 200, 201, 202, 203 };
        /// <summary>
        /// Type codes treated as date or time. FixDefault uses them to blank out defaults that call
        /// a current date or time function, and QuotedValue quotes values of these types like
        /// strings.
        /// </summary>
        public int[] DateTimeFieldType = new int[] { 7, 133, 134, 135 };
        public string DatabaseName { get; set; } = "";
        public string User { get; set; } = "";
        public string Password { get; set; } = "";
        public int Port { get; set; }
        public string ConnectionMethod { get; set; } = "";
        public string Encoding { get; set; } = "";
        /// <summary>
        /// '\0' means not set. LoadDb replaces it with a per-dialect default unless a quote
        /// character is passed in, and QuotedName reads it every time a name is quoted.
        /// </summary>
        public char QuoteChr { get; set; } = '\0';
        public string Host { get; set; } = "";
        protected string _serverType = "";
        /// <summary>
        /// Assigning this property recomputes every dialect flag below, so flags that were set
        /// directly are overwritten. A null value throws at ToUpper.
        /// </summary>
        public string ServerType
        {
            get { return _serverType; }
            set
            {
                // "SQL SERVER" and "MYSQL" match as substrings, while the other three need an
                // exact match. For example, "mysql 8" becomes "MYSQL 8" and sets IsMySql, but
                // "PostgreSQL 15" becomes "POSTGRESQL 15", matches none of the five and so sets
                // only IsOdbc.
                _serverType = value.ToUpper();
                IsSqlServer = _serverType.Contains("SQL SERVER");
                IsMySql = _serverType.Contains("MYSQL");
                IsPostgreSql = _serverType == "POSTGRESQL";
                IsOracle = _serverType == "ORACLE";
                IsSqlite = _serverType == "SQLITE";
                // ODBC is the fallback: whenever no other flag is set, IsOdbc is true, so after
                // this setter at least one flag is always true.
                IsOdbc = !IsSqlServer && !IsMySql && !IsPostgreSql && !IsOracle && !IsSqlite;
            }
        }
        /// <summary>
        /// The setter is public, so a caller can change a flag after ServerType has been set.
        /// Dispatch in LoadDb and GetView tests the flags in a fixed order: MySQL, PostgreSQL,
        /// Oracle, SQL Server, SQLite, then ODBC.
        /// </summary>
        public bool IsSqlServer { get; set; }
        public bool IsMySql { get; set; }
        public bool IsPostgreSql { get; set; }
        public bool IsOracle { get; set; }
        public bool IsOdbc { get; set; }
        public bool IsSqlite { get; set; }
        /// <summary>
        /// Each read of these three properties runs its lookup again; nothing is cached between
        /// reads.
        /// </summary>
        public string DatabaseNames
        {
            get
            {
                return GetDatabaseNames();
            }
        }
        public string SchemaNames
        {
            get
            {
                return GetSchemaNames();
            }
        }
        public string TableNames
        {
            get
            {
                return GetTableNames();
            }
        }

        // Quote data string
        public string QuotedStr(string str)
        {
            // The text is trimmed first. Text already wrapped in double quotes is returned as is,
            // and its inner quotes are not escaped again. Text in single quotes is unwrapped and
            // then wrapped in double quotes, so 'it''s' gives "it's". Anything else is wrapped in
            // double quotes, with inner double quotes doubled, so an empty string gives "".
            str = str.Trim();
            if (str.StartsWith("\"") && str.EndsWith("\""))
                return str; // Already quoted
            else if (str.StartsWith("'") && str.EndsWith("'"))
                return QuotedStr(DequotedStr(str, "'"), "\"");
            else
                return QuotedStr(str, "\"");
        }
        public string QuotedStr(string str, string quote)
        {
            // "[" selects bracket quoting: the text is closed with ] and each ] inside is doubled,
            // so a]b gives [a]]b]. Any other quote string is put on both sides and doubled inside,
            // so a`b with ` gives `a``b`.
            return quote == "[" ? quote + str.Replace("]", "]]") + "]" : quote + str.Replace(quote, quote + quote) + quote;
        }
        public string DequotedStr(string str, string quote)
        {
            // The text is unwrapped only when it both starts and ends with the quote string. One
            // character is removed from each end, and then doubled quotes are collapsed, so
            // 'it''s' with ' gives it's. Text that is not wrapped is returned unchanged.
            if (str.StartsWith(quote) && str.EndsWith(quote)) {
                str = str.Substring(1, str.Length - 2);
                return quote == "[" ? str.Replace("]]", "]") : str.Replace(quote + quote, quote);
            } else {
                return str;
            }
        }
        /// <summary>
        /// Turns a multi-line query into one line so that the callers' checks for " UNION " and "
        /// LIMIT " and the appended " LIMIT 0" see single spaces. It also makes the query fit after
        /// CREATE ... AS in the SQLite and Oracle builders.
        /// </summary>
        protected string CleanSql(string sql)
        {
            // Remove \r\n
            sql = sql.Trim().TrimEnd(';').Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ").Replace("\t", " ")
                .Replace("\v", " ").Replace("\f", " ");
            // Each pass halves runs of spaces, so four spaces take two passes to become one. The
            // loop ends once no double space is left.
            while (sql.Contains("  ")) // Remove extra spaces
                sql = sql.Replace("  ", " ");
            return sql;
        }
        /// <summary>
        /// An empty value is returned unchanged whatever its type. For a string or date type code
        /// the value is wrapped in double quotes, and inner double quotes are escaped with a
        /// backslash, so ab"c becomes "ab\"c". Values of any other type code are returned
        /// unchanged.
        /// </summary>
        public string QuotedValue(string value, int typ)
        {
            if (value != "" && (StringFieldType.Contains(typ) || DateTimeFieldType.Contains(typ)))
                return "\"" + value.Replace("\"", "\\\"") + "\"";
            else
                return value;
        }
        /// <summary>
        /// Either bracket character as QuoteChr selects the [name] form. Otherwise QuoteChr is used
        /// on both sides, so with ` the name order becomes `order`.
        /// </summary>
        public string QuotedName(string name)
        {
            if (new[] { '[', ']' }.Contains(QuoteChr))
                return QuotedStr(name, "["); // MS SQL Server or MS Access
            else
                return QuotedStr(name, QuoteChr.ToString());
        }
        /// <summary>
        /// Index-based accessors into TblList. An index outside 0 to TableCount()-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int TableCount()
        {
            return TblList.Count;
        }
        public string TableName(int index)
        {
            return TblList[index].Name;
        }
        public string TableType(int index)
        {
            return TblList[index].Type;
        }
        /// <summary>
        /// The name must match exactly, case included. A name missing from TblList is reported as
        /// TABLE_TYPE_CUSTOM_VIEW; this is how every GetView builder tells an ad hoc query,
        /// described under a free-chosen name, from a real table.
        /// </summary>
        public string TableType(string name)
        {
            var tbl = TblList.FirstOrDefault(t => t.Name == name);
            return tbl?.Type ?? TABLE_TYPE_CUSTOM_VIEW;
        }
        /// <summary>
        /// Returns def when the name is not listed or the listed entry has a null schema.
        /// GetViewPostgreSql passes "public" as that fallback.
        /// </summary>
        public string TableSchema(string name, string def = "")
        {
            var tbl = TblList.FirstOrDefault(t => t.Name == name);
            return tbl?.Schema ?? def;
        }

        /// <summary>
        /// Runs the query on the shared Connection and converts every row while the reader is still
        /// open. The return expression is evaluated before the finally block closes the reader. rs
        /// stays null if ExecuteReader throws, and exceptions are not caught here.
        /// </summary>
        protected List<Dictionary<string, object>> SqlToDictionary(string sql)
        {
            UniDataReader rs = null;
            try {
                var cmd = new UniCommand(sql, Connection);
                rs = cmd.ExecuteReader();
                return DataReaderToDictionary(rs);
            } finally {
                if (rs != null)
                    rs.Close();
            }
        }
        /// <summary>
        /// Returns the reader's column metadata, one dictionary per result column, with keys such
        /// as ColumnName, ProviderType, ColumnSize, IsKey and AllowDBNull. Because only this
        /// metadata is used, the callers add LIMIT 0 or WHERE 1=0 so that no rows are fetched.
        /// </summary>
        protected List<Dictionary<string, object>> GetSchemaTable(string sql)
        {
            UniDataReader rs = null;
            try {
                var cmd = new UniCommand(sql, Connection);
                rs = cmd.ExecuteReader();
                return DataTableToDictionary(rs.GetSchemaTable());
            } finally {
                if (rs != null) rs.Close();
            }
        }

        // Get MySQL type of ADO data type
        public MySqlDbType GetMySqlType(string typeName, bool unsigned)
        {
            // The match ignores case through ToUpperInvariant. unsigned only affects the integer
            // names; for example "int" with unsigned true gives UInt32. BOOL and BOOLEAN both give
            // Byte, SERIAL always gives UInt64, and any unlisted name gives Unknown.
            switch (typeName.ToUpperInvariant()) {
                case "BIGINT":
                    return unsigned ? MySqlDbType.UInt64 : MySqlDbType.Int64;
                case "BINARY":
                    return MySqlDbType.Binary;
                case "BLOB":
                    return MySqlDbType.Blob;
                case "BIT":
                    return MySqlDbType.Bit;
                case "BOOL":
                case "BOOLEAN":
                    return MySqlDbType.Byte;
                case "CHAR":
                    return MySqlDbType.String;
                case "DATE":
                    return MySqlDbType.Date;
                case "DATETIME":
                    return MySqlDbType.DateTime;
                case "DECIMAL":
                case "NUMERIC":
                case "DEC":
                case "FIXED":
                    return MySqlDbType.NewDecimal;
                case "DOUBLE":
                case "REAL":
                    return MySqlDbType.Double;
                case "ENUM":
                    return MySqlDbType.Enum;
                case "FLOAT":
                    return MySqlDbType.Float;
                case "GEOMETRY":
                case "POINT":
                case "LINESTRING":
                case "POLYGON":
                case "MULTIPOINT":
                case "MULTILINESTRING":
                case "MULTIPOLYGON":
                case "GEOMCOLLECTION":
                    return MySqlDbType.Geometry;
                case "INT":
                case "INTEGER":
                    return unsigned ? MySqlDbType.UInt32 : MySqlDbType.Int32;
                case "LONGBLOB":
                    return MySqlDbType.LongBlob;
                case "LONGTEXT":
                    return MySqlDbType.LongText;
                case "MEDIUMBLOB":
                    return MySqlDbType.MediumBlob;
                case "MEDIUMINT":
                    return unsigned ? MySqlDbType.UInt24 : MySqlDbType.Int24;
                case "MEDIUMTEXT":
                    return MySqlDbType.MediumText;
                case "SERIAL":
                    return MySqlDbType.UInt64;
                case "SET":
                    return MySqlDbType.Set;
                case "SMALLINT":
                    return unsigned ? MySqlDbType.UInt16 : MySqlDbType.Int16;
                case "TEXT":
                    return MySqlDbType.Text;
                case "TIME":
                    return MySqlDbType.Time;
                case "TIMESTAMP":
                    return MySqlDbType.Timestamp;
                case "TINYBLOB":
                    return MySqlDbType.TinyBlob;
                case "TINYINT":
                    return unsigned ? MySqlDbType.UByte : MySqlDbType.Byte;
                case "TINYTEXT":
                    return MySqlDbType.TinyText;
                case "VARBINARY":
                    return MySqlDbType.VarBinary;
                case "VARCHAR":
                    return MySqlDbType.VarChar;
                case "YEAR":
                    return MySqlDbType.Year;
                default:
                    return MySqlDbType.Unknown;
            }
        }

        // Get ADO type of MySQL type
        public OleDbType MySqlTypeToAdoType(MySqlDbType dataType)
        {
            // Second step after GetMySqlType in GetViewMySql. Unknown and any other unlisted value
            // fall to Empty. ENUM, SET, BIT and GEOMETRY all become VarChar, YEAR becomes
            // UnsignedSmallInt, and the signed and unsigned 24-bit integers share the 32-bit ADO
            // types.
            switch (dataType) {
                case MySqlDbType.Byte:
                    return OleDbType.TinyInt;
                case MySqlDbType.UByte:
                    return OleDbType.UnsignedTinyInt;
                case MySqlDbType.Int16:
                    return OleDbType.SmallInt;
                case MySqlDbType.UInt16:
                    return OleDbType.UnsignedSmallInt;
                case MySqlDbType.Int24:
                case MySqlDbType.Int32:
                    return OleDbType.Integer;
                case MySqlDbType.UInt24:
                case MySqlDbType.UInt32:
                    return OleDbType.UnsignedInt;
                case MySqlDbType.Int64:
                    return OleDbType.BigInt;
                case MySqlDbType.UInt64:
                    return OleDbType.UnsignedBigInt;
                case MySqlDbType.Decimal:
                case MySqlDbType.NewDecimal:
                    return OleDbType.Numeric;
                case MySqlDbType.Double:
                    return OleDbType.Double;
                case MySqlDbType.Date:
                    return OleDbType.DBDate;
                case MySqlDbType.Time:
                    return OleDbType.DBTime;
                case MySqlDbType.Timestamp:
                case MySqlDbType.DateTime:
                case MySqlDbType.Newdate:
                    return OleDbType.DBTimeStamp;
                case MySqlDbType.Year:
                    return OleDbType.UnsignedSmallInt;
                case MySqlDbType.Enum:
                case MySqlDbType.Set:
                    return OleDbType.VarChar;
                case MySqlDbType.VarString:
                case MySqlDbType.VarChar:
                case MySqlDbType.TinyText:
                case MySqlDbType.Text:
                    return OleDbType.VarChar;
                case MySqlDbType.MediumText:
                case MySqlDbType.LongText:
                    return OleDbType.LongVarChar;
                case MySqlDbType.String:
                    return OleDbType.Char;
                case MySqlDbType.TinyBlob:
                case MySqlDbType.Blob:
                    return OleDbType.VarBinary;
                case MySqlDbType.MediumBlob:
                case MySqlDbType.LongBlob:
                    return OleDbType.LongVarBinary;
                case MySqlDbType.Bit:
                    return OleDbType.VarChar;
                case MySqlDbType.JSON:
                    return OleDbType.LongVarChar;
                case MySqlDbType.Binary:
                    return OleDbType.Binary;
                case MySqlDbType.VarBinary:
                    return OleDbType.VarBinary;
                case MySqlDbType.Float:
                    return OleDbType.Single;
                case MySqlDbType.Guid:
                    return OleDbType.Guid;
                case MySqlDbType.Geometry:
                    return OleDbType.VarChar;
                default:
                    return OleDbType.Empty;
            }
        }

        // Get ADO type of PostgreSQL type
        public OleDbType PostgreSqlTypeToAdoType(string typeName)
        {
            // Names are compared whole after upper-casing, so a parameterised name such as
            // varchar(20) matches nothing and gives Empty. GetViewPostgreSql passes the pg_type
            // typname, so a user-defined enum type name also gives Empty.
            typeName = typeName.ToUpperInvariant();
            if (typeName == "INTERVAL" || typeName == "CHARACTER VARYING" || typeName == "VARCHAR" || typeName == "NAME" || typeName == "BPCHAR" || typeName == "_VARCHAR" || typeName == "INET"
                || typeName == "MACADDR")
                return OleDbType.VarChar;
            else if (typeName == "POINT" || typeName == "LINE" || typeName == "LSEG" || typeName == "BOX" || typeName == "PATH" || typeName == "POLYGON"
                || typeName == "CIRCLE")
                return OleDbType.VarChar;
            else if (typeName == "GEOGRAPHY" || typeName == "GEOMETRY")
                return OleDbType.VarChar;
            else if (typeName == "CHAR" || typeName == "CHARACTER") // no CHAR(n)
                return OleDbType.Char;
            else if (typeName == "TEXT" || typeName == "CITEXT")
                return OleDbType.LongVarChar;
            else if (typeName == "JSON" || typeName == "JSONB")
                return OleDbType.LongVarChar;
            else if (typeName == "BYTEA" || typeName == "IMAGE" || typeName == "BLOB")
                return OleDbType.LongVarBinary;
            else if (typeName == "BIT" || typeName == "VARBIT" || typeName == "BIT VARYING")
                return OleDbType.Integer;
            else if (typeName == "BOOL" || typeName == "BOOLEAN")
                return OleDbType.Boolean;
            else if (typeName == "DATE")
                return OleDbType.DBDate;
            else if (typeName == "TIME" || typeName == "TIME WITHOUT TIME ZONE")
                return OleDbType.DBTime;
            else if (typeName == "DATETIME" || typeName == "TIMESTAMP WITHOUT TIME ZONE" || typeName == "TIMESTAMP")
                return OleDbType.DBTimeStamp;
            else if (typeName == "TIMETZ" || typeName == "TIME WITH TIME ZONE" || typeName == "TIMESTAMP WITH TIME ZONE" || typeName == "TIMESTAMPTZ")
                return OleDbType.DBDateTiemOffset;
            else if (typeName == "INTEGER" || typeName == "INT4" || typeName == "INT" || typeName == "OID" || typeName == "SERIAL" || typeName == "SERIAL4")
                return OleDbType.Integer;
            else if (typeName == "SMALLINT" || typeName == "INT2")
                return OleDbType.SmallInt;
            else if (typeName == "BIGINT" || typeName == "INT8" || typeName == "BIGSERIAL")
                return OleDbType.BigInt;
            else if (typeName == "FLOAT4" || typeName == "REAL")
                return OleDbType.Single;
            else if (typeName == "FLOAT8" || typeName == "DOUBLE PRECISION")
                return OleDbType.Double;
            else if (typeName == "MONEY" || typeName == "NUMERIC" || typeName == "DECIMAL")
                return OleDbType.Decimal;
            else if (typeName == "UUID")
                return OleDbType.Guid;
            else if (typeName == "XML")
                return OleDbType.Xml;
            else
                return OleDbType.Empty;
        }

        // Get ADO data type
        public OleDbType NetTypeToAdoType(string typeName, long size)
        {
            // The parameter is the full CLR type name, such as "System.Int32", taken from the
            // schema table's DataType. Strings up to 255 in size become VarWChar and longer ones
            // LongVarWChar, so 255 gives VarWChar and 256 gives LongVarWChar; a size of 0 or -1
            // also gives VarWChar. SQLite and ODBC both use this mapping.
            switch (typeName) {
                case "System.Boolean":
                    return OleDbType.Boolean;
                case "System.Byte":
                    return OleDbType.TinyInt;
                case "System.String":
                    return size <= 255 ? OleDbType.VarWChar : OleDbType.LongVarWChar;
                case "System.Decimal":
                    return OleDbType.Decimal;
                case "System.Int16":
                    return OleDbType.SmallInt;
                case "System.Int32":
                    return OleDbType.Integer;
                case "System.Int64":
                    return OleDbType.BigInt;
                case "System.UInt16":
                    return OleDbType.UnsignedSmallInt;
                case "System.UInt32":
                    return OleDbType.UnsignedInt;
                case "System.UInt64":
                    return OleDbType.UnsignedBigInt;
                case "System.Single":
                    return OleDbType.Single;
                case "System.Double":
                    return OleDbType.Double;
                case "System.DateTime":
                    return OleDbType.DBTimeStamp;
                case "System.Guid":
                    return OleDbType.Guid;
                case "System.Byte[]":
                    return OleDbType.LongVarBinary;
                default:
                    return OleDbType.Empty;
            }
        }

        // Get ADO type of Oracle type
        public OleDbType OracleTypeToAdoType(string typeName, int? precision, int? scale)
        {
            // Matching ignores case. The StartsWith tests cover names with qualifiers, such as
            // INTERVAL DAY TO SECOND or TIMESTAMP(6) WITH TIME ZONE.
            typeName = typeName.ToUpperInvariant();
            if (typeName == "VARCHAR2" || typeName == "NVARCHAR2" || typeName.StartsWith("INTERVAL"))
                return OleDbType.VarWChar;
            else if (typeName == "NUMBER") { // NUMBER
                // NUMBER with neither precision nor scale gives VarNumeric. With scale 0 the
                // precision picks the integer width: NUMBER(4,0) gives SmallInt, NUMBER(9,0) gives
                // Integer and NUMBER(10,0) gives BigInt. NUMBER(10,2) gives Numeric, and so does a
                // null precision with scale 0, because precision > 0 is false for null.
                if (!precision.HasValue && !scale.HasValue)
                    return OleDbType.VarNumeric;
                else if (scale == 0 && precision > 0) {
                    if (precision < 5)
                        return OleDbType.SmallInt;
                    else if (precision < 10)
                        return OleDbType.Integer;
                    else
                        return OleDbType.BigInt;
                } else {
                    return OleDbType.Numeric;
                }
            } else if (typeName == "DATE" || typeName.StartsWith("TIMESTAMP"))
                return OleDbType.DBTimeStamp;
            else if (typeName == "RAW")
                return OleDbType.VarBinary;
            else if (typeName == "LONG RAW" || typeName == "BLOB" || typeName == "BFILE")
                return OleDbType.LongVarBinary;
            else if (typeName == "CLOB" || typeName == "NCLOB" || typeName == "LONG") // LONG
                return OleDbType.LongVarWChar;
            else if (typeName == "FLOAT" || typeName == "BINARY_DOUBLE")
                return OleDbType.Double;
            else if (typeName == "BINARY_FLOAT")
                return OleDbType.Single;
            else if (typeName == "ROWID" || typeName == "UROWID")
                return OleDbType.Char;
            else if (typeName == "CHAR" || typeName == "NCHAR")
                return OleDbType.WChar;
            else
                return OleDbType.Empty;
        }

        // Get ADO type of MS SQL Server type
        public OleDbType MsSqlTypeToAdoType(string typeName, long size)
        {
            // Names are lower-cased. varbinary, varchar and nvarchar match by prefix, so a name
            // like varchar(max) still matches. For varchar and nvarchar, a size from 1 to 255
            // gives the short type, while 0, a negative size or anything over 255 gives the long
            // type.
            typeName = typeName.ToLowerInvariant();
            if (typeName == "bigint")
                return OleDbType.BigInt;
            else if (typeName == "binary")
                return OleDbType.Binary;
            else if (typeName.StartsWith("varbinary"))
                return OleDbType.VarBinary;
            else if (typeName == "bit")
                return OleDbType.Boolean;
            else if (typeName == "char")
                return OleDbType.Char;
            else if (typeName.StartsWith("varchar"))
                return size > 0 && size <= 255 ? OleDbType.VarChar : OleDbType.LongVarChar;
            else if (typeName == "date")
                return OleDbType.DBDate;
            else if (typeName == "datetime")
                return OleDbType.DBTimeStamp;
            else if (typeName == "datetime2")
                return OleDbType.DBTimeStamp;
            else if (typeName == "datetimeoffset")
                return OleDbType.DBDateTiemOffset;
            else if (typeName == "decimal")
                return OleDbType.Numeric;
            else if (typeName == "float")
                return OleDbType.Double;
            else if (typeName == "image")
                return OleDbType.LongVarBinary;
            else if (typeName == "int")
                return OleDbType.Integer;
            else if (typeName == "money")
                return OleDbType.Currency;
            else if (typeName == "nchar")
                return OleDbType.WChar;
            else if (typeName == "ntext")
                return OleDbType.LongVarWChar;
            else if (typeName == "numeric")
                return OleDbType.Numeric;
            else if (typeName.StartsWith("nvarchar"))
                return size > 0 && size <= 255 ? OleDbType.VarWChar : OleDbType.LongVarWChar;
            else if (typeName == "real")
                return OleDbType.Single;
            else if (typeName == "tinyint")
                return OleDbType.UnsignedTinyInt;
            else if (typeName == "smalldatetime")
                return OleDbType.DBTimeStamp;
            else if (typeName == "smallint")
                return OleDbType.SmallInt;
            else if (typeName == "smallmoney")
                return OleDbType.Currency;
            else if (typeName == "text")
                return OleDbType.VarChar;
            else if (typeName == "time")
                return OleDbType.DBTime2;
            else if (typeName == "timestamp")
                return OleDbType.VarBinary;
            else if (typeName == "uniqueidentifier")
                return OleDbType.Guid;
            else if (typeName == "sql_variant")
                return OleDbType.SQLVariant;
            else if (typeName == "xml")
                return OleDbType.Xml;
            else if (typeName == "hierarchyid")
                return OleDbType.VarChar;
            else if (typeName == "geography")
                return OleDbType.VarChar;
            else if (typeName == "geometry")
                return OleDbType.VarChar;
            else
                return OleDbType.Empty;
        }

        // Connect
        public void LoadDb(string host, string databaseName, string user, string password, int port, string connectionMethod, string url = "",
            string encoding = "", char quoteChr = '\0', string options = "")
        {
            // UnLoadDb runs first, so nothing from a previous connection remains, including
            // TblList and the option builder. ServerType and the dialect flags are not reset, so
            // they must already describe the target server.
            UnLoadDb();
            Host = host;
            DatabaseName = databaseName;
            User = user;
            Password = password;
            Port = port;
            ConnectionMethod = connectionMethod.ToUpper();
            // URL is kept only for the URL connection method, and IsHttpTunnel reads it.
            URL = ConnectionMethod == "URL" ? url.Trim() : "";
            Encoding = encoding;
            // An explicit quote character wins. Otherwise MySQL gets a backtick, SQL Server gets
            // '[', and PostgreSQL, Oracle, SQLite and ODBC get a double quote. The final '\0'
            // branch is reached only when every flag has been cleared directly, because the
            // ServerType setter always sets one.
            if (quoteChr != '\0') { // Specified
                QuoteChr = quoteChr;
            } else { // Default
                if (IsMySql)
                    QuoteChr = '`';
                else if (IsPostgreSql || IsOracle || IsSqlite || IsOdbc)
                    QuoteChr = '"';
                else if (IsSqlServer)
                    QuoteChr = '[';
                else
                    QuoteChr = '\0';
            }
            // The options string is parsed with connection-string syntax, so "a=1;b=2" becomes two
            // AddOption calls. The cast expects each parsed value to be a string.
            if (!string.IsNullOrWhiteSpace(options)) { // Conndection options
                var dict = new DbConnectionStringBuilder();
                dict.ConnectionString = options;
                foreach (string key in dict.Keys)
                    AddOption(key, (string)dict[key]);
            }
            // Error is cleared so that, after the connect step, it holds only a message from this
            // attempt.
            Error = "";
            if (ConnectionMethod == "DIRECT") {
                if (IsMySql)
                    ConnectMySql();
                else if (IsPostgreSql)
                    ConnectPostgreSql();
                else if (IsOracle)
                    ConnectOracle();
                else if (IsSqlServer)
                    ConnectMsSql();
                else if (IsSqlite)
                    ConnectSqlite();
                else
                    ConnectOdbc();
            } else if (ConnectionMethod == "URL") {
                // In URL mode a connection is made only for MySQL or PostgreSQL, and only when the
                // page at URL contains the tunnel marker. The method is then switched to DIRECT.
                // For any other server, URL mode opens nothing here.
                if (IsMySql && IsHttpTunnel) {
                    ConnectionMethod = "DIRECT";
                    ConnectMySql();
                } else if (IsPostgreSql && IsHttpTunnel) {
                    ConnectionMethod = "DIRECT";
                    ConnectPostgreSql();
                }
            }
            // Runs whether or not a connect routine recorded an Error.
            GetTableNames();
        }
        public void UnLoadDb()
        {
            // Resets every connection setting and the table list but leaves ServerType and its
            // flags unchanged.
            TblList.Clear();
            Host = "";
            DatabaseName = "";
            User = "";
            Password = "";
            Port = 0;
            ConnectionMethod = "";
            URL = "";
            Encoding = "";
            QuoteChr = '\0';
            Error = "";
            OptionsBuilder.Clear();
        }

        //// The following functions get the properties for a view. We try to
        //// obtain the schema using SchemaTable so that we can directly map from the backend
        //// to ADO. Unfortunately, not all drivers return all of the information
        //// needed, so we also call supporting functions to supplement any missing
        //// attributes.
        public SqlTable GetTable(string tableName)
        {
            // Returns null without setting Error when the name is not in TblList. Otherwise it
            // describes the named table, passing an empty query.
            Error = "";
            var tbl = TblList.FirstOrDefault(t => t.Name == tableName);
            return tbl != null ? GetView(tableName, "") : null;
        }
        public SqlTable GetView(string name, string sql = "")
        {
            // An empty sql argument means describe the named table. Non-empty sql is an ad hoc
            // query that is described under the given name, and each builder treats it as a custom
            // view when that name is not listed.
            Error = "";
            if (IsMySql) return GetViewMySql(name, sql);
            else if (IsPostgreSql) return GetViewPostgreSql(name, sql);
            else if (IsOracle) return GetViewOracle(name, sql);
            else if (IsSqlServer) return GetViewMsSql(name, sql);
            else if (IsSqlite) return GetViewSqlite(name, sql);
            else return GetViewOdbc(name, sql);
        }
        public bool TableExists(string name)
        {
            return TblList.Any(t => t.Name == name);
        }
        public List<Dictionary<string, object>> ShowColumns(string tableName)
        {
            // MySQL-only statement. GetViewMySql reads its Field, Type and Default columns.
            return SqlToDictionary("SHOW FULL COLUMNS FROM " + QuotedName(tableName));
        }
        public bool IsHttpTunnel
        {
            // Every read downloads the page again, and download errors are not caught here.
            // Because LoadDb tests the dialect flag first, only MySQL or PostgreSQL servers
            // trigger a download, and at most one per LoadDb.
            get {
                if (URL != "") {
                    using (WebClient wc = new WebClient()) {
                        string output = wc.DownloadString(URL);
                        return output.Contains("HttpTunnel");
                    }
                } else {
                    return false;
                }
            }
        }
        public void ConnectMsSql()
        {
            try {
                // Open takes the provider name, host, port as text, user, password, database,
                // schema and options, in that order. Each Connect routine differs only in what it
                // fills in, and each records a failure in Error.
                Open("SQL Server", Host, Port.ToString(), User, Password, DatabaseName, Schema, Options);
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
        }
        public void ConnectOdbc()
        {
            try {
                // ODBC passes only Host and Options; port, database and schema are left empty.
                Open("ODBC", Host, "", User, Password, "", "", Options);
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
        }
        public void ConnectMySql()
        {
            try {
                Open("MySQL", Host, Port.ToString(), User, Password, DatabaseName, "", Options);
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
        }
        public void ConnectPostgreSql()
        {
            try {
                Open("PostgreSQL", Host, Port.ToString(), User, Password, DatabaseName, Schema, Options);
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
        }
        public void ConnectSqlite()
        {
            try {
                // SQLite passes only Host and Options, with no credentials.
                Open("SQLite", Host, "", "", "", "", "", Options);
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
        }
        public void ConnectOracle()
        {
            try {
                // Oracle passes "-1" in the port slot instead of the Port property.
                Open("Oracle", Host, "-1", User, Password, DatabaseName, Schema, Options);
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
        }
        public SqlTable GetViewMySql(string name, string sql)
        {
            List<Dictionary<string, object>> res = new List<Dictionary<string, object>>();
            var specs = new List<Dictionary<string, object>>();
            var types = new List<Dictionary<string, object>>();
            var indexes = new List<Dictionary<string, object>>();
            var indexColumns = new List<Dictionary<string, object>>();
            // Looked up before the query text is changed, so an unlisted name makes every column
            // below follow the custom-view rules.
            var typ = TableType(name);
            // For a named table, the zero-row SELECT supplies column metadata. SHOW FULL COLUMNS
            // supplies defaults and full type strings, and the Columns, Indexes and IndexColumns
            // collections supply declared types, the unsigned flag and index membership, all
            // restricted to this database and table. These calls sit outside the try, so their
            // exceptions reach the caller.
            if (sql == "") {
                sql = "SELECT * FROM " + QuotedName(name) + " LIMIT 0";
                res = ShowColumns(name);
                specs = DataTableToDictionary(Connection.GetSchema("Columns", new[] { DatabaseName, name }));
                indexes = DataTableToDictionary(Connection.GetSchema("Indexes", new[] { DatabaseName, name }));
                indexColumns = DataTableToDictionary(Connection.GetSchema("IndexColumns", new[] { DatabaseName, name }));
            } else {
                sql = CleanSql(sql);
                var sqlUc = sql.Trim().ToUpper();
                // LIMIT 0 is added only to a plain SELECT without UNION or its own LIMIT. For
                // example, "SELECT a FROM t" becomes "SELECT a FROM t LIMIT 0", while "SELECT a
                // FROM t LIMIT 5" runs unchanged.
                if (sqlUc.StartsWith("SELECT ") && !sqlUc.Contains(" UNION ") &&
                    !sqlUc.Contains(" LIMIT "))
                    sql += " LIMIT 0";
                // The provider's type list is sorted by provider type and then by size, so the
                // lookup further down finds the smallest type large enough for a column.
                types = DataTableToDictionary(Connection.GetSchema("DataTypes"))
                    .OrderBy(t => Convert.ToInt32(t["ProviderDbType"])).ThenBy(t => Convert.ToInt64(t["ColumnSize"])).ToList();
            }
            try {
                // tableName records which base table's rows are loaded into res and specs. Both
                // branches above set sql, so it starts empty.
                var tableName = sql == "" ? name : "";
                var keys = new List<string>();
                var result = new SqlTable();
                result.Name = name;
                result.Type = typ;
                var fields = new List<SqlField>();
                var dtSchemaTable = GetSchemaTable(sql);
                foreach (var column in dtSchemaTable) {
                    var fieldName = (string)column["ColumnName"];
                    var baseTableName = Convert.ToString(column["BaseTableName"]);
                    var field = new SqlField();
                    field.Name = fieldName;
                    // For a custom view, column details come from the base table behind each
                    // result column, but only if that table is listed. When the base table differs
                    // from tableName, its rows are reloaded. When it is the same, the loaded rows
                    // are kept and tableName is cleared, so the next column from that table
                    // reloads them.
                    if (typ == TABLE_TYPE_CUSTOM_VIEW) {
                        if (baseTableName != "" && TblList.Any(t => t.Name == baseTableName)) {
                            if (tableName != baseTableName) {
                                tableName = baseTableName;
                                res = ShowColumns(tableName);
                                specs = DataTableToDictionary(Connection.GetSchema("Columns", new[] { DatabaseName, tableName }));
                            } else {
                                tableName = "";
                            }
                        }
                    }
                    // Both lookups key on the base column name. An expression column finds no row,
                    // which leaves the default empty and the declared type empty.
                    var drRes = res != null ? res.FirstOrDefault(r => (string)r["Field"] == (string)column["BaseColumnName"]) : null;
                    var drSpec = specs != null ? specs.FirstOrDefault(r => (string)r["Name"] == (string)column["BaseColumnName"]) : null;
                    var def = Convert.ToString(drRes?["Default"]);
                    field.DataTypeName = Convert.ToString(drSpec?["DataType"]);
                    // The reader's own enum and set flags override the declared type name.
                    if ((bool)column["IsEnum"])
                        field.DataTypeName = "enum";
                    else if ((bool)column["IsSet"])
                        field.DataTypeName = "set";
                    field.IsEnum = field.DataTypeName == "enum";
                    // Without a declared type, the first type of the same provider type whose size
                    // is at least the column's is used, otherwise the last (largest) such type.
                    // For example, with sizes 255 and 65535, a column of size 300 or 70000 gets
                    // the 65535 type. Last throws when no type has that provider type, and the
                    // catch turns this into Error and a null result.
                    if (field.DataTypeName == "") {
                        var dr = types.FirstOrDefault(t =>
                            Convert.ToInt32(t["ProviderDbType"]) == Convert.ToInt32(column["ProviderType"]) &&
                            Convert.ToInt64(t["ColumnSize"]) >= Convert.ToInt64(column["ColumnSize"])) ??
                            types.Last(t => Convert.ToInt32(t["ProviderDbType"]) == Convert.ToInt32(column["ProviderType"]));
                        field.DataTypeName = Convert.ToString(dr?["TypeName"]);
                    }
                    // Enum and set members come from the SHOW COLUMNS type text. For
                    // enum('a','b'), p is 4 and the substring is 'a','b', which gives
                    // "a","a"|"b","b": each member is double-quoted by QuotedStr, written twice
                    // with a comma, and the pairs are joined by |.
                    if ((bool)column["IsEnum"] || (bool)column["IsSet"]) {
                        var type2 = Convert.ToString(drRes?["Type"]);
                        var p = type2.IndexOf("(");
                        type2 = type2.Substring(p + 1, type2.Length - p - 2);
                        field.TagValues = String.Join("|", type2.Split(',').Select(s => QuotedStr(s) + "," + QuotedStr(s)));
                    }
                    field.Required = !(bool)column["AllowDBNull"];
                    if (!field.Required)
                        field.AdoAttributes += FldIsNullable;
                    field.Size = Convert.ToInt64(column["ColumnSize"]);
                    // A missing spec row gives false from Convert.ToBoolean, so the type is
                    // treated as signed.
                    var mySqlType = GetMySqlType(field.DataTypeName, Convert.ToBoolean(drSpec?["IsUnsigned"]));
                    field.NativeDataType = (int)mySqlType;
                    if (mySqlType == MySqlDbType.Geometry) field.Size = 0;
                    field.AdoDataType = (int)MySqlTypeToAdoType(mySqlType);
                    // The raw default from SHOW COLUMNS is normalised against the ADO type just
                    // computed.
                    field.Default = FixDefault(def, field.AdoDataType);
                    // Only single-column unique indexes count: an index must be unique, have
                    // exactly one column row, and that row must name this field. A column in a
                    // two-column unique index stays non-unique.
                    field.Unique = indexes.Any(index => {
                        return (bool)index["IsUnique"] &&
                                indexColumns.Where(c => (string)c["Index"] == (string)index["Index"]).Count() == 1 &&
                                indexColumns.Where(c => (string)c["Index"] == (string)index["Index"]).Any(c => (string)c["Name"] == fieldName);
                    });
                    field.IsPrimaryKey = (bool)column["IsKey"];
                    if (field.IsPrimaryKey) keys.Add((string)column["ColumnName"]);
                    // A primary key whose raw default starts with "uuid" is also treated as
                    // generated.
                    field.AutoIncrement = (bool)column["IsAutoIncrement"] || (field.IsPrimaryKey && def.ToLower().StartsWith("uuid"));
                    // Columns with no base table, such as expressions, are read-only, as are
                    // generated columns, and only writable columns get the updatable bit.
                    field.ReadOnly = field.AutoIncrement || (bool)column["IsReadOnly"] || baseTableName == "";
                    if (!field.ReadOnly)
                        field.AdoAttributes += FldUpdatable;
                    fields.Add(field);
                }
                result.Fields = fields;
                // A custom view reports no key even when its base tables have one.
                result.PKField = (typ == TABLE_TYPE_CUSTOM_VIEW) ? "" : String.Join(",", keys);
                return result;
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
            return null;
        }
        /// <summary>
        /// typ is the ADO type code the caller already computed, checked against the two code
        /// arrays. Null, DBNull and empty values all give "" immediately.
        /// </summary>
        public string FixDefault(object value, int typ)
        {
            var val = Convert.ToString(value);
            if (string.IsNullOrEmpty(val))
                return val;
            var valLc = val.ToLower();
            if (IsPostgreSql) { // PostgreSQL
                // Sequence and UUID generator defaults are returned lower-cased. GetViewPostgreSql
                // relies on those prefixes to spot generated keys.
                if (valLc.StartsWith("nextval(") || valLc.StartsWith("uuid_generate_") || valLc.StartsWith("gen_random_uuid()")) { // Serial or UUID field
                    return valLc;
                } else if (DateTimeFieldType.Contains(typ) && (
                    valLc.StartsWith("current_date") || valLc.StartsWith("current_time") || valLc.StartsWith("current_timestamp") ||
                        valLc.StartsWith("localtime") || valLc.StartsWith("localtimestamp") || valLc.StartsWith("now()") || valLc.StartsWith("timeofday()"))) {
                    // A date or time column whose default calls a current-time function gets no
                    // default value.
                    return "";
                } else if (valLc.Contains("::")) {
                    // The cast is cut from the original-case text. 'abc'::character varying gives
                    // 'abc', NULL::text gives "", and (0)::numeric gives 0.
                    valLc = val.Substring(0, valLc.IndexOf("::")); // Remove trailing type casting
                    if (valLc.ToLower() == "null") valLc = "";
                    else if (valLc.StartsWith("(") && valLc.EndsWith(")")) valLc = valLc.Substring(1, valLc.Length - 2);
                    return valLc;
                } else {
                    return val;
                }
            } else if (IsMySql) { // MySQL
                // For MySQL, uuid() on a string column is kept lower-cased, and current date or
                // time functions on date columns give "". A bit literal loses its prefix, so
                // b'101' becomes '101'.
                if (StringFieldType.Contains(typ) && (valLc.StartsWith("uuid()"))) { // Serial or UUID field
                    return valLc;
                } else if (DateTimeFieldType.Contains(typ) && (valLc.StartsWith("current_date") || valLc.StartsWith("current_time") || valLc.StartsWith("localtime") ||
                    valLc.StartsWith("curdate") || valLc.StartsWith("curtime") || valLc.StartsWith("date") || valLc.StartsWith("time") || valLc.StartsWith("year") ||
                    valLc.StartsWith("now") || valLc.StartsWith("timestamp") || valLc.StartsWith("unix_timestamp") || valLc.StartsWith("utc_")))
                    return ""; // Current date/time
                else if (valLc.StartsWith("b'") && valLc.EndsWith("'"))
                    return valLc.Substring(1);
                else
                    return val;
            } else if (IsSqlServer) { // MS SQL Server
                // Every outer pair of parentheses is removed, and then the N prefix, so ((0))
                // gives 0 and (N'abc') gives 'abc'.
                while (val.StartsWith("(") && val.EndsWith(")")) // Remove paranthesis
                    val = val.Substring(1, val.Length - 2);
                if (val.StartsWith("N'") && val.EndsWith("'")) // Remove N prefix
                    val = val.Substring(1);
                return val;
            } else if (IsOracle) { // Oracle
                return val;
            } else {
                return val;
            }
        }
        public SqlTable GetViewPostgreSql(string name, string sql)
        {
            var typ = TableType(name);
            // The schema comes from TblList, or "public" when the name is not listed.
            var schema = TableSchema(name, "public");
            var cols = new List<Dictionary<string, object>>();
            // The query text is used as given, without CleanSql, before the same LIMIT 0 rule as
            // MySQL is applied.
            if (sql.Trim() != "") {
                var sqlUc = sql.Trim().ToUpper();
                if (sqlUc.StartsWith("SELECT ") && !sqlUc.Contains(" UNION ") &&
                    !sqlUc.Contains(" LIMIT "))
                    sql += " LIMIT 0";
            } else {
                sql = "SELECT * FROM " + QuotedName(name) + " LIMIT 0";
                // cols is filled only for a named table. For an ad hoc query every col lookup
                // below is null, so defaults come from the reader and no column counts as
                // required.
                cols = DataTableToDictionary(Connection.GetSchema("Columns", new[] { schema, name }));
            }
            string seqName;
            try {
                // Index data is fetched by name for ad hoc queries too, and then matches nothing
                // unless the name is a real table.
                var indexes = DataTableToDictionary(Connection.GetSchema("Indexes", new[] { schema, name }));
                var indexColumns = DataTableToDictionary(Connection.GetSchema("IndexColumns", new[] { schema, name }));
                // Map from every pg_type oid to its name. The cast of dr's value throws when a
                // provider type is missing from the map, and the catch returns null.
                var types = SqlToDictionary("SELECT oid::integer AS \"ProviderDbType\", typname::varchar AS \"TypeName\" FROM pg_type");
                // True when the public schema has a geography_columns view. Only then are long
                // columns of provider type 17 checked against the geography and geometry catalogs.
                var hasGeographyColumns = Convert.ToInt32(SqlToDictionary("SELECT COUNT(*) AS \"count\" FROM information_schema.tables " +
                    "WHERE table_schema LIKE 'public' AND table_type LIKE 'VIEW' AND table_name = 'geography_columns'")[0]["count"]) > 0;
                // Labels of every enum column of this table, ordered by type name and then by
                // declared order, so TagValues keeps the enum's own order.
                var enums = SqlToDictionary(@"SELECT pg_enum.enumlabel as value, pg_type.typname, column_name FROM pg_type
  JOIN pg_enum ON pg_enum.enumtypid = pg_type.oid
  JOIN pg_namespace on pg_type.typnamespace = pg_namespace.oid
  JOIN information_schema.columns ON (information_schema.columns.udt_name = pg_type.typname AND information_schema.columns.udt_schema = pg_namespace.nspname)
WHERE pg_type.typtype = 'e' AND table_schema = " + QuotedStr(schema, "'") + " AND table_name = " + QuotedStr(name, "'") + @"
ORDER BY pg_type.typname, pg_enum.enumsortorder;");
                var result = new SqlTable();
                result.Name = name;
                result.Type = typ;
                result.Schema = schema;
                var fields = new List<SqlField>();
                var keys = new List<string>();
                var dtSchemaTable = GetSchemaTable(sql);
                foreach (var column in dtSchemaTable) {
                    var field = new SqlField();
                    field.Name = (string)column["ColumnName"];
                    field.NativeDataType = (int)column["ProviderType"];
                    var dr = types.FirstOrDefault(t => (int)t["ProviderDbType"] == field.NativeDataType);
                    field.DataTypeName = (string)dr["TypeName"];
                    // The column is labelled geography if listed in geography_columns, otherwise
                    // geometry if listed in geometry_columns, otherwise bytea. Each check is a
                    // separate catalog query per column.
                    if (field.NativeDataType == 17 && (bool)column["IsLong"] && hasGeographyColumns) {
                        var dt = SqlToDictionary(@"SELECT * FROM geography_columns
WHERE f_table_schema = " + QuotedStr(schema, "'") + " AND f_table_name = " + QuotedStr(name, "'") + " AND f_geography_column = " + QuotedStr(field.Name, "'"));
                        if (dt.Count > 0) {
                            field.DataTypeName = "geography";
                        } else {
                            var geomCols = SqlToDictionary(@"SELECT * FROM geometry_columns
WHERE f_table_schema = " + QuotedStr(schema, "'") + " AND f_table_name = " + QuotedStr(name, "'") + " AND f_geometry_column = " + QuotedStr(field.Name, "'"));
                            if (geomCols.Count > 0)
                                field.DataTypeName = "geometry";
                            else
                                field.DataTypeName = "bytea";
                        }
                    }
                    // The ADO type is computed before the enum and citext renames below, so those
                    // renames change DataTypeName only.
                    field.AdoDataType = (int)PostgreSqlTypeToAdoType(field.DataTypeName);
                    field.Size = Convert.ToInt64(column["ColumnSize"]);
                    // Negative sizes reported by the reader are stored as 0.
                    if (field.Size < 0) field.Size = 0;
                    // Enum labels are matched by column name alone, and the first label row's type
                    // name becomes UserDefinedTypeName.
                    var enums2 = enums.Where(v => (string)v["column_name"] == field.Name);
                    if (enums2.Count() > 0) {
                        field.DataTypeName = "enum";
                        field.TagValues = String.Join("|", enums2.Select(d => Convert.ToString(d["value"]) + "," + Convert.ToString(d["value"])).ToList());
                        field.UserDefinedTypeName = (string)enums2.First()["typname"];
                        field.IsEnum = true;
                    }
                    var col = cols.FirstOrDefault(c => (string)c["name"] == field.Name);
                    if (SameText((string)col?["typename"], "citext"))
                        field.DataTypeName = "citext";
                    // The Columns collection default is preferred, and the reader's DefaultValue
                    // is used only when col or its value is null. A DBNull value is not null, so
                    // it is kept and gives "".
                    var defValue = FixDefault(col?["defaultvalue"] ?? column["DefaultValue"], field.AdoDataType);
                    field.Default = defValue;
                    // A field is a primary key when the reader flags it or when it appears in an
                    // index marked isprimary.
                    field.IsPrimaryKey = (bool)column["IsKey"] || indexes.Any(i => (bool)i["isprimary"] &&
                            indexColumns.Any(c => (string)c["Index"] == (string)i["indexname"] && (string)c["Name"] == field.Name));
                    if (field.IsPrimaryKey)
                        keys.Add(field.Name);
                    // A field is unique when the reader flags it or when a one-column unique index
                    // contains it.
                    field.Unique = (bool)column["IsUnique"] || indexes.Any(i => (bool)i["isunique"] && (Convert.ToInt32(i["columncount"]) == 1) &&
                            indexColumns.Any(c => (string)c["Index"] == (string)i["indexname"] && (string)c["Name"] == field.Name));
                    // A generated key must be both unique and primary and have a sequence or UUID
                    // default. FixDefault has already lower-cased those defaults.
                    field.AutoIncrement = (bool)column["IsAutoIncrement"] || (field.Unique && field.IsPrimaryKey &&
                        (defValue.ToLower().StartsWith("nextval(") || defValue.ToLower().StartsWith("uuid_generate_") || defValue.ToLower().StartsWith("gen_random_uuid()")));
                    // For a generated column, the sequence name from sername replaces any enum
                    // type name in UserDefinedTypeName.
                    if (field.AutoIncrement && (seqName = col?["sername"] as string) != null)
                        field.UserDefinedTypeName = seqName;
                    field.ReadOnly = (bool)column["IsReadOnly"] || field.AutoIncrement;
                    if (!field.ReadOnly)
                        field.AdoAttributes += FldUpdatable;
                    // Required only when the nullable value reads "false" in any case; a missing
                    // col row leaves the column optional.
                    field.Required = Convert.ToString(col?["nullable"] ?? null).ToLowerInvariant() == "false";
                    if (!field.Required)
                        field.AdoAttributes += FldIsNullable;
                    fields.Add(field);
                }
                result.Fields = fields;
                result.PKField = String.Join(",", keys.ToArray());
                return result;
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
            return null;
        }
        public SqlTable GetViewSqlite(string name, string sql)
        {
            string typ = TableType(name);
            // An ad hoc query is materialised as a temporary table under the given name, and that
            // table is then described like any other. With LIMIT 0 the temporary table gets
            // columns but no rows.
            if (sql != "") {
                sql = CleanSql(sql);
                var sqlUc = sql.Trim().ToUpper();
                if (sqlUc.StartsWith("SELECT ") && !sqlUc.Contains(" UNION ") &&
                    !sqlUc.Contains(" LIMIT "))
                    sql += " LIMIT 0";
                try {
                    var cmd = new UniCommand("CREATE TEMP TABLE " + QuotedName(name) + " AS " + sql, Connection);
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    Error = ex.Message;
                    if (Debug) throw;
                    // A failed CREATE leaves its message in Error and returns null before any
                    // metadata is read.
                    return null;
                }
            }
            try {
                var result = new SqlTable();
                result.Name = name;
                result.Type = typ;
                var fields = new List<SqlField>();
                var keys = new List<string>();
                // LIMIT 0 is added only when IsTable accepts the type. The temporary table from an
                // ad hoc query is read without a limit because it has no rows.
                sql = "SELECT * FROM " + QuotedName(name) + (IsTable(typ) ? " LIMIT 0" : "");
                var indexes = DataTableToDictionary(Connection.GetSchema("Indexes", new[] { null, name }));
                var indexColumns = DataTableToDictionary(Connection.GetSchema("IndexColumns", new[] { null, name }));
                var dtSchemaTable = GetSchemaTable(sql);
                // True when sqlite_sequence has a row for this table. It feeds the auto-increment
                // test below.
                var autoincColumns = SqlToDictionary("SELECT * FROM sqlite_sequence WHERE name = " + QuotedStr(name, "'")).Any();
                foreach (var column in dtSchemaTable) {
                    var field = new SqlField();
                    field.Name = (string)column["ColumnName"];
                    field.Size = Convert.ToInt64(column["ColumnSize"]);
                    field.DataTypeName = (string)column["DataTypeName"];
                    field.NativeDataType = (int)column["ProviderType"];
                    field.AdoDataType = (int)NetTypeToAdoType(column["DataType"].ToString(), field.Size);
                    // Keys and auto-increment are worked out only for listed tables and views,
                    // never for a custom view.
                    if (result.Type != TABLE_TYPE_CUSTOM_VIEW) {
                        // pkIndexes holds the index-column rows that belong to indexes flagged
                        // PrimaryKey.
                        var pkIndexes = indexColumns.Where(c => indexes.Any(index => (string)index["Name"] == (string)c["Index"] && (bool)index["PrimaryKey"]));
                        field.IsPrimaryKey = (bool)column["IsKey"] || pkIndexes.Any(c => (string)c["Name"] == field.Name);
                        if (field.IsPrimaryKey) {
                            keys.Add(field.Name);
                            // Beyond the reader's own flag, a key counts as auto-increment when it
                            // maps to BigInt, the primary key index has exactly one column row,
                            // and either sqlite_sequence has a row for the table or the reader
                            // reports IsIdentity.
                            field.AutoIncrement = (bool)column["IsAutoIncrement"] || ((field.AdoDataType == (int)OleDbType.BigInt) && (autoincColumns || (bool)column["IsIdentity"]) && pkIndexes.Count() == 1);
                        }
                    }
                    field.Default = FixDefault(column["DefaultValue"], field.AdoDataType);
                    field.ReadOnly = (bool)column["IsReadOnly"] || field.AutoIncrement;
                    if (!field.ReadOnly)
                        field.AdoAttributes += FldUpdatable;
                    field.Required = !(bool)column["AllowDBNull"];
                    if (!field.Required)
                        field.AdoAttributes += FldIsNullable;
                    // Unique needs a unique index with exactly one column row, and that row must
                    // name this field.
                    field.Unique = indexes.Any(index => {
                        return (bool)index["Unique"] &&
                                indexColumns.Where(c => (string)c["Index"] == (string)index["Name"]).Count() == 1 &&
                                indexColumns.Where(c => (string)c["Index"] == (string)index["Name"]).Any(c => (string)c["Name"] == field.Name);
                    });
                    fields.Add(field);
                }
                result.Fields = fields;
                result.PKField = String.Join(",", keys.ToArray());
                if (typ == TABLE_TYPE_CUSTOM_VIEW) result.PKField = "";
                return result;
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            } finally {
                // The finally block runs after the return above as well. For a custom view it
                // drops the temporary table, and an error from that DROP reaches the caller.
                if (typ == TABLE_TYPE_CUSTOM_VIEW) {
                    var cmd = new UniCommand("DROP TABLE " + QuotedName(name), Connection);
                    cmd.ExecuteNonQuery();
                }
            }
            return null;
        }
        protected string Extract(string str, string s1, string s2)
        {
            // Returns the text from the start of s1 up to, but not including, s2. It returns ""
            // when s1 is at position 0 or missing, or when s2 does not come after it. For "x
            // BEFORE EACH ROW IS a END BEFORE EACH ROW" this gives "BEFORE EACH ROW IS a ".
            int pos1 = str.IndexOf(s1);
            int pos2 = str.IndexOf(s2);
            if (pos1 > 0 && pos2 > pos1)
                return str.Substring(pos1, pos2 - pos1);
            else
                return "";
        }
        public SqlTable GetViewOdbc(string name, string sql)
        {
            var table = name;
            var typ = TableType(name);
            // ODBC index rows are restricted by table name only, in the third restriction slot.
            var indexes = DataTableToDictionary(Connection.GetSchema("Indexes", new[] { null, null, table }));
            var keys = new List<string>();

            // Execute SQL
            try {
                // WHERE 1=0 returns no rows on any SQL dialect, so the table's schema is read
                // without a LIMIT clause.
                sql = sql.Trim() == "" ? "SELECT * FROM " + QuotedName(table) + " WHERE 1=0" : CleanSql(sql);
                var result = new SqlTable();
                result.Name = table;
                result.Schema = "";
                result.Type = typ;
                var fields = new List<SqlField>();
                var dtSchemaTable = GetSchemaTable(sql);
                foreach (var column in dtSchemaTable) {
                    var field = new SqlField();
                    field.Name = (string)column["ColumnName"];
                    // The type name is the CLR type name without its namespace, so System.Int32
                    // becomes Int32.
                    field.DataTypeName = column["DataType"].ToString().Replace("System.", "");
                    field.NativeDataType = (int)column["ProviderType"];
                    field.Size = Convert.ToInt64(column["ColumnSize"]);
                    field.AdoDataType = (int)NetTypeToAdoType(column["DataType"].ToString(), field.Size);
                    field.IsPrimaryKey = (bool)column["IsKey"];
                    field.Unique = (bool)column["IsUnique"];
                    field.AutoIncrement = (bool)column["IsAutoIncrement"];
                    field.ReadOnly = (bool)column["IsReadOnly"] || field.AutoIncrement;
                    field.Required = !(bool)column["AllowDBNull"];
                    // If the reader does not mark a primary key, a field is also treated as one
                    // when it belongs to an index literally named "PrimaryKey".
                    if (!field.IsPrimaryKey)
                        field.IsPrimaryKey = indexes.Any(i => (string)i["INDEX_NAME"] == "PrimaryKey" &&
                            (string)i["COLUMN_NAME"] == field.Name);
                    if (field.IsPrimaryKey)
                        keys.Add(field.Name);
                    // The reader's unique flag is backed up by a unique index row for this column,
                    // but only if that index has exactly one row in the list, meaning a
                    // single-column index.
                    if (!field.Unique)
                        field.Unique = indexes.Where(i => !Convert.ToBoolean(i["NON_UNIQUE"]) && (string)i["COLUMN_NAME"] == field.Name)
                            .Select(i => (string)i["INDEX_NAME"]).Distinct().Any(indexName => indexes.Where(i => (string)i["INDEX_NAME"] == indexName).Count() == 1);
                    if (!field.ReadOnly)
                        field.AdoAttributes += FldUpdatable;
                    if (!field.Required)
                        field.AdoAttributes += FldIsNullable;
                    fields.Add(field);
                }
                result.Fields = fields;
                result.PKField = String.Join(",", keys.ToArray());
                return result;
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
            return null;
        }
        public SqlTable GetViewMsSql(string name, string sql)
        {
            var table = name;
            var typ = TableType(name);
            // The table name is qualified with Schema when one is set.
            if (sql.Trim() == "")
                sql = (Schema != "") ? "SELECT * FROM " + QuotedName(Schema) + "." + QuotedName(table) + " WHERE 1=0" : "SELECT * FROM " + QuotedName(table) + " WHERE 1=0";
            else
                sql = CleanSql(sql);
            // A null schema restriction matches any schema when Schema is empty.
            var column_details = DataTableToDictionary(Connection.GetSchema("IndexColumns", new[] { DatabaseName, Schema != "" ? Schema : null, name }));
            var tableDetails = DataTableToDictionary(Connection.GetSchema("Columns", new[] { DatabaseName, Schema != "" ? Schema : null, name }));
            // The table name and schema are quoted as string literals, with embedded single quotes
            // doubled, and then inserted into the index query.
            var filter = "AND o.name = " + QuotedStr(table, "'");
            if (Schema != "")
                filter += " AND schema_name(o.uid) = " + QuotedStr(Schema, "'");
            // Lists the table's indexes while skipping system objects and auto-created statistics
            // names. UNIQUE and PRIMARY_KEY come back as 0 or 1, which the int casts below expect.
            var indexes = SqlToDictionary($@"SELECT CAST(db_name() AS VARCHAR(128)) AS TABLE_CATALOG,
                    CAST(schema_name(o.uid) AS VARCHAR(128)) AS TABLE_SCHEMA,
                    CAST(o.name AS VARCHAR(128)) AS TABLE_NAME,
                    CAST(db_name() AS VARCHAR(128)) AS INDEX_CATALOG,
                    CAST(schema_name(o.uid) AS VARCHAR(128)) AS INDEX_SCHEMA,
                    CAST(x.name AS VARCHAR(128)) AS INDEX_NAME,
                    CASE x.is_unique WHEN 0 THEN 0 ELSE 1 END AS [UNIQUE],
                    CASE x.is_primary_key WHEN 0 THEN 0 ELSE 1 END AS [PRIMARY_KEY]
                FROM sysobjects o, sys.indexes x
                WHERE
                    o.id = x.object_id
                    AND o.xtype <> 'S'
                    AND LEFT(x.name, 8/*_WA_Sys_*/) <> '_WA_Sys_'
                    {filter}
                ORDER BY o.uid, o.name, x.name");

            // Execute SQL
            try {
                var result = new SqlTable();
                result.Name = name;
                if (Schema != "")
                    result.Schema = Schema;
                result.Type = typ;
                var fields = new List<SqlField>();
                var keys = new List<string>();
                var dtSchemaTable = GetSchemaTable(sql);
                foreach (var column in dtSchemaTable) {
                    var field = new SqlField();
                    field.Name = (string)column["ColumnName"];
                    field.DataTypeName = (string)column["DataTypeName"];
                    // Only the last dotted part of a qualified type name is kept, so a.b.c becomes
                    // c.
                    if (field.DataTypeName.Contains('.'))
                        field.DataTypeName = field.DataTypeName.Split('.').Last();
                    field.Size = Convert.ToInt64(column["ColumnSize"]);
                    field.AdoDataType = (int)MsSqlTypeToAdoType(field.DataTypeName, field.Size);
                    field.NativeDataType = (int)column["ProviderType"];
                    // The reported size is cleared for these three spatial and hierarchy types.
                    if (new string[] { "hierarchyid", "geometry", "geography" }.Contains(field.DataTypeName))
                        field.Size = 0;
                    // A field is a primary key when the reader flags it or when it belongs to an
                    // index whose PRIMARY_KEY is 1.
                    field.IsPrimaryKey = (bool)column["IsKey"] == true || column_details.Any(c => (string)c["column_name"] == field.Name &&
                        indexes.Any(i => (string)i["INDEX_NAME"] == (string)c["index_name"] && (int)i["PRIMARY_KEY"] == 1));
                    if (field.IsPrimaryKey)
                        keys.Add(field.Name);
                    field.AutoIncrement = (bool)column["IsAutoIncrement"];
                    field.Required = !(bool)column["AllowDBNull"];
                    if (!field.Required)
                        field.AdoAttributes += FldIsNullable;
                    // ReadOnly comes from the reader alone and is not combined with AutoIncrement
                    // here.
                    field.ReadOnly = (bool)column["IsReadOnly"];
                    if (!field.ReadOnly)
                        field.AdoAttributes += FldUpdatable;
                    var drColumn = tableDetails.FirstOrDefault(c => (string)c["COLUMN_NAME"] == field.Name);
                    var defValue = FixDefault(drColumn?["COLUMN_DEFAULT"], field.AdoDataType);
                    field.Default = defValue;
                    // A Guid key with a newid() default counts as generated, and its default is
                    // cleared. A raw default of (newid()) reaches this check as newid() after
                    // FixDefault.
                    if (field.IsPrimaryKey && field.AdoDataType == (int)OleDbType.Guid && defValue.ToLower().Contains("newid()")) { // Product table in SQL Server
                        field.AutoIncrement = true; // Fix for incorrect IsAutoIncrement of Product table
                        field.Default = "";
                    }
                    // Collects the names of unique indexes that contain this column. Unique is set
                    // when the reader flags it or when one of those indexes has only one column
                    // row.
                    var cols = column_details.Where(c => (string)c["column_name"] == field.Name && indexes.Any(
                            index => (int)index["UNIQUE"] == 1 && (string)c["index_name"] == (string)index["INDEX_NAME"])).Select(c => (string)c["index_name"]).Distinct().ToList();
                    field.Unique = (bool)column["IsUnique"] || cols.Any(p => column_details.Where(c => (string)c["index_name"] == p).Count() == 1);
                    fields.Add(field);
                }
                result.Fields = fields;
                result.PKField = String.Join(",", keys.ToArray());
                return result;
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            }
            return null;
        }
        public SqlTable GetViewOracle(string name, string sql)
        {
            var table = name;
            var typ = TableType(name);
            var tempName = "TEMP_CUSTOM_VIEW";
            // The ad hoc query becomes a global temporary table with a fixed name. From here on
            // name refers to that table, while table keeps the caller's name for the result.
            if (sql.Trim() != "") { // Create a temp table
                try {
                    name = tempName;
                    var cmd = new UniCommand("CREATE GLOBAL TEMPORARY TABLE " + QuotedName(name) + " ON COMMIT DELETE ROWS AS " + CleanSql(sql), Connection);
                    cmd.ExecuteNonQuery();
                } catch (Exception ex) {
                    Error = ex.Message;
                    if (Debug) throw;
                    return null;
                }
            }
            // Primary key and unique constraint columns for the table and owner, ordered by
            // position. The name and Schema are inserted as string literals.
            sql = @"SELECT COLS.TABLE_NAME, COLS.COLUMN_NAME, COLS.POSITION, CONS.STATUS, CONS.OWNER, CONS.CONSTRAINT_TYPE FROM ALL_CONSTRAINTS CONS, ALL_CONS_COLUMNS COLS " +
                "WHERE COLS.TABLE_NAME = {0} AND CONS.OWNER = {1} AND (CONS.CONSTRAINT_TYPE = 'P' OR CONS.CONSTRAINT_TYPE = 'U') " +
                "AND CONS.CONSTRAINT_NAME = COLS.CONSTRAINT_NAME AND CONS.OWNER = COLS.OWNER " +
                "ORDER BY COLS.TABLE_NAME, COLS.POSITION";
            sql = string.Format(sql, QuotedStr(name, "'"), QuotedStr(Schema, "'"));
            var keyArr = SqlToDictionary(sql);
            // Column metadata comes only from the Columns collection; no reader query is run for
            // Oracle.
            var dtSchemaTable = DataTableToDictionary(Connection.GetSchema("Columns", new[] { Schema, name }));

            // Execute SQL
            try {
                // Row-level insert triggers are looked up under the caller's table name, not the
                // temporary one.
                sql = "SELECT * FROM ALL_TRIGGERS WHERE TABLE_NAME = {0} AND OWNER = {1} AND (TRIGGER_TYPE = 'BEFORE EACH ROW' OR TRIGGER_TYPE = 'COMPOUND') AND TRIGGERING_EVENT = 'INSERT'";
                sql = string.Format(sql, QuotedStr(table, "'"), QuotedStr(Schema, "'"));
                var trgArr = SqlToDictionary(sql);
                var result = new SqlTable();
                result.Name = table;
                result.Type = typ;
                var fields = new List<SqlField>();
                var keys = new List<string>();
                foreach (var column in dtSchemaTable) {
                    var field = new SqlField();
                    field.Name = (string)column["Name"];
                    field.DataTypeName = (string)column["DataType"];
                    // DBNull precision or scale is passed as null, which affects the NUMBER
                    // mapping in OracleTypeToAdoType.
                    field.AdoDataType = (int)OracleTypeToAdoType(field.DataTypeName, Convert.IsDBNull(column["Precision"]) ? null : (int?)Convert.ToInt32(column["Precision"]), Convert.IsDBNull(column["Scale"]) ? null : (int?)Convert.ToInt32(column["Scale"])); // Precision, Scale
                    field.NativeDataType = field.AdoDataType;
                    field.Size = Convert.ToInt64(column["Length"]);
                    var defValue = FixDefault(column["DefaultValue"], field.AdoDataType);
                    field.Default = defValue;
                    field.IsPrimaryKey = keyArr.Any(key => (string)key["COLUMN_NAME"] == field.Name && (string)key["CONSTRAINT_TYPE"] == "P");
                    if (field.IsPrimaryKey)
                        keys.Add(field.Name);
                    // Unique when exactly one unique-constraint row names this column.
                    field.Unique = keyArr.Where(key => (string)key["COLUMN_NAME"] == field.Name && (string)key["CONSTRAINT_TYPE"] == "U").Count() == 1;
                    // A default containing .nextval marks a sequence-fed column, and the regex
                    // takes the token before .nextval as the sequence, so a.b.nextval gives a.b.
                    field.AutoIncrement = defValue.ToLower().Contains(".nextval");
                    if (field.AutoIncrement) { // Sequence
                        var match = Regex.Match(defValue, @"\b(\S+)\.nextval\b", RegexOptions.IgnoreCase);
                        if (match.Success) {
                            field.UserDefinedTypeName = match.Groups[1].Value;
                        }
                    } else { // Trigger
                        // Without a sequence default, the first matching trigger decides. Compound
                        // triggers are cut down to their BEFORE EACH ROW section, which must also
                        // mention :new. with the field name, plain or quoted. For ":new.id :=
                        // s.nextval;" the default becomes s.nextval and the sequence s.
                        foreach (var drTrg in trgArr) {
                            var trgBody = (string)drTrg["TRIGGER_BODY"];
                            if ((string)drTrg["TRIGGER_TYPE"] == "COMPOUND")
                                trgBody = Extract(trgBody, "BEFORE EACH ROW IS", "END BEFORE EACH ROW");
                            var trgBody2 = trgBody.ToLower();
                            if (trgBody2.Contains(".nextval") && (trgBody2.Contains(":new." + field.Name.ToLower()) || trgBody2.Contains(":new." + QuotedName(field.Name).ToLower()))) {
                                var match = Regex.Match(trgBody, @"[=\s]((\S+)\.nextval)[\s;]", RegexOptions.IgnoreCase);
                                if (match.Success) {
                                    field.AutoIncrement = true;
                                    field.Default = match.Groups[1].Value;
                                    field.UserDefinedTypeName = match.Groups[2].Value;
                                    break;
                                }
                            }
                        }
                    }
                    // Only generated columns are read-only; the others get the updatable bit.
                    field.ReadOnly = field.AutoIncrement;
                    if (!field.ReadOnly)
                        field.AdoAttributes += FldUpdatable;
                    // Required only when the collection reports Nullable as "N".
                    field.Required = (string)column["Nullable"] == "N";
                    if (!field.Required)
                        field.AdoAttributes += FldIsNullable;
                    fields.Add(field);
                }
                result.Fields = fields;
                result.PKField = String.Join(",", keys.ToArray());
                return result;
            } catch (Exception ex) {
                Error = ex.Message;
                if (Debug) throw;
            } finally {
                // The temporary table is dropped only when name was switched to it, including
                // after the return above.
                if (name == tempName) {
                    var cmd = new UniCommand("DROP TABLE " + QuotedName(name), Connection);
                    cmd.ExecuteNonQuery();
                }
            }
            return null;
        }
    }
}
