namespace DORLERO
{
	/// <summary>
	/// A column of the select list.
	/// </summary>
	public class SqlColumn
	{
		public string Expression = "";
		public string Name = "";
		public string Field = "";
		public string Table = "";
		public string Schema = "";
		/// <summary>
		/// True only when the select item has an alias. Name then holds the alias; otherwise it
		/// copies Field.
		/// </summary>
		public bool IsAlias;
	}
}
