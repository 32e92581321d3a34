namespace DORLERO
{
    internal static class EwBuildVars
    {
        // Database types (as AGPVars.DBMSType returns them)
        internal static class DBType
        {
            internal const int MSAccess = 1;
            internal const int MSSQL = 2;
            internal const int MySQL = 3;
            internal const int PostgreSQL = 5;
        }

        // Field types (as AGPVars.GetFieldType returns them)
        internal static class FieldType
        {
            internal const int ftString = 3;
        }
    }
}
