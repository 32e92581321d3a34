/*
 * Holds the metadata of one table or view and its columns as plain properties. Every string starts
 * as "" and Fields as an empty list, so readers need no null checks unless code assigns null. Two
 * enums give the numeric type codes of ADO and of MySQL.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DORLERO
{
    // A table, view or custom view as MetaData reads it from the database
    [ComVisible(false)]
    public class SqlTable
    {
        public string Name { get; set; } = "";
        public string Type { get; set; } = ""; // "TABLE", "VIEW" or "CUSTOMVIEW"
        public string Schema { get; set; } = "";
        public List<SqlField> Fields { get; set; } = new List<SqlField>();
        public string PKField { get; set; } = "";
    }

    // A column of a SqlTable
    [ComVisible(false)]
    public class SqlField
    {
        public string Name { get; set; } = "";
        public string DataTypeName { get; set; } = "";
        public string UserDefinedTypeName { get; set; } = "";
        public string Default { get; set; } = "";
        public string TagValues { get; set; } = "";
        public int NativeDataType { get; set; }
        public int AdoDataType { get; set; }
        public int AdoAttributes { get; set; }
        public long Size { get; set; }
        public bool Required { get; set; }
        public bool Unique { get; set; }
        public bool AutoIncrement { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsEnum { get; set; }
        public bool ReadOnly { get; set; }
    }

    // ADO data types (DataTypeEnum)
    public enum OleDbType
    {
        Empty = 0, SmallInt = 2, Integer = 3, Single = 4, Double = 5, Currency = 6, Boolean = 11, Decimal = 14, TinyInt = 16, UnsignedTinyInt = 17,
        UnsignedSmallInt = 18, UnsignedInt = 19, BigInt = 20, UnsignedBigInt = 21, Guid = 72, Binary = 128, Char = 129, WChar = 130, Numeric = 131,
        DBDate = 133, DBTime = 134, DBTimeStamp = 135, VarNumeric = 139, Xml = 141, SQLVariant = 144, DBTime2 = 145, DBDateTiemOffset = 146,
        VarChar = 200, LongVarChar = 201, VarWChar = 202, LongVarWChar = 203, VarBinary = 204, LongVarBinary = 205
    }

    // MySQL data types (protocol numbers; unsigned and text types as MySQL connectors number them)
    public enum MySqlDbType
    {
        /// <summary>
        /// Enum = 247 and Set = 248 are the ProviderType values UniDataReader checks to set IsEnum
        /// and IsSet for MySQL.
        /// </summary>
        Decimal = 0, Byte = 1, Int16 = 2, Int32 = 3, Float = 4, Double = 5, Timestamp = 7, Int64 = 8, Int24 = 9, Date = 10, Time = 11, DateTime = 12,
        Year = 13, Newdate = 14, VarString = 15, Bit = 16, JSON = 245, NewDecimal = 246, Enum = 247, Set = 248, TinyBlob = 249, MediumBlob = 250,
        /// <summary>
        /// Unsigned types sit 500 above the signed code: Byte 1 gives UByte 501, Int64 8 gives
        /// UInt64 508, Int24 9 gives UInt24 509.
        /// </summary>
        LongBlob = 251, Blob = 252, VarChar = 253, String = 254, Geometry = 255, UByte = 501, UInt16 = 502, UInt32 = 503, UInt64 = 508, UInt24 = 509,
        /// <summary>
        /// Text types sit 500 above their blob codes: TinyBlob 249 gives TinyText 749, Blob 252
        /// gives Text 752.
        /// </summary>
        Binary = 600, VarBinary = 601, TinyText = 749, MediumText = 750, LongText = 751, Text = 752, Guid = 800, Unknown = -2
    }
}
