// Stands in for Devart.Common.DbConnectionStringBuilder (Devart dotConnect Universal, commercial, not available here):
// MetaData parses connection options with it; it is the framework's key/value builder.
namespace Devart.Common
{
    public class DbConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
    {
    }
}
