namespace DORLERO
{
    // Table to load from a link database (in memory only)
    public class AGPLinkTable
    {
        public string TableName { get; set; } = "";        // Name in the database
        public string ProjectTableName { get; set; } = ""; // Name in the project
    }
}
