/*
 * Names, as public int constants on the partial AGP class, the type codes that project fields
 * carry, so other code can test a field's type by name rather than by a bare number.
 */
namespace DORLERO
{
    public partial class AGP
    {
        // ADO data types (DataTypeEnum), the field types of the project
        public const int adSmallInt = 2;
        public const int adInteger = 3;
        public const int adSingle = 4;
        public const int adDouble = 5;
        public const int adCurrency = 6;
        public const int adDate = 7;
        public const int adBSTR = 8;
        public const int adBoolean = 11;
        public const int adDecimal = 14;
        public const int adTinyInt = 16;
        public const int adUnsignedTinyInt = 17;
        public const int adUnsignedSmallInt = 18;
        public const int adUnsignedInt = 19;
        public const int adBigInt = 20;
        public const int adUnsignedBigInt = 21;
        /// <summary>
        /// The codes are sparse: they jump from 21 to 72 and then to 129. A test such as code &lt;=
        /// adUnsignedBigInt therefore also selects adDate, adBSTR and adBoolean, not only the
        /// numeric types.
        /// </summary>
        public const int adGUID = 72;
        public const int adChar = 129;
        public const int adWChar = 130;
        public const int adNumeric = 131;
        public const int adDBDate = 133;
        public const int adDBTime = 134;
        public const int adDBTimeStamp = 135;
        public const int adVarNumeric = 139;
        public const int adXml = 141;
        public const int adVarChar = 200;
        public const int adLongVarChar = 201;
        public const int adVarWChar = 202;
        public const int adLongVarWChar = 203;
        public const int adVarBinary = 204;
        public const int adLongVarBinary = 205;
    }
}
