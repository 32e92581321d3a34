namespace DORLERO
{
	/// <summary>
	/// The parser types, in the order of SqlParser.ParserInfos (the values are the database types).
	/// </summary>
	public enum ParserType
	{
		/// <summary>
		/// SqlParser casts between these values and DbType, so each value must equal its database
		/// type number.
		/// </summary>
		Odbc = 1,
		MsSql = 2,
		MySql = 3,
		Oracle = 4,
		PostgreSql = 5,
		Sqlite = 6
	}
}
