namespace DORLERO
{
	/// <summary>
	/// The character range and child count of a parse tree node.
	/// </summary>
	public class TokenInfo
	{
		/// <summary>
		/// All three stay null until set, so null means unknown rather than zero.
		/// </summary>
		public int? StartIndex;
		public int? StopIndex;
		public int? ChildCount;
	}
}
