using Antlr4.Runtime;
using System.IO;
using System.Text;

namespace DORLERO
{
	/// <summary>
	/// Collects the syntax errors of the parser ("" means no error).
	/// </summary>
	public class SqlSyntaxErrorListener : BaseErrorListener
	{
		public StringBuilder Error = new StringBuilder();

		public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
		{
			if (Error.Length > 0)
				Error.AppendLine();
			Error.Append("line " + line + ":" + charPositionInLine + " " + msg);
		}
	}
}
