// Stand-in for the ANTLR-generated SqliteLexer and SqliteParser (SQLite grammar). Hand-written on
// SqlStandInLexer/SqlStandInParser: builds only the tree shape SqlParser reads; names are quoted
// with " ", ` ` or [ ].
using Antlr4.Runtime;
using System.Linq;

namespace DORLERO
{
	public class SqliteLexer : SqlStandInLexer
	{
		public SqliteLexer(ICharStream input) : base(input) { }

		protected override string NameQuotes => "\"`[";
	}

	public class SqliteParser : SqlStandInParser
	{
		/// <summary>
		/// These contexts have empty bodies, with no child accessors and no RuleIndex override,
		/// unlike the generated classes, which have both.
		/// </summary>
		public class ParseContext : ParserRuleContext { }
		public class Sql_stmt_listContext : ParserRuleContext { }
		public class Sql_stmtContext : ParserRuleContext { }
		public class Select_stmtContext : ParserRuleContext { }
		public class Compound_operatorContext : ParserRuleContext { }
		public class Select_coreContext : ParserRuleContext { }
		public class Result_columnContext : ParserRuleContext { }
		public class ExprContext : ParserRuleContext { }
		public class Table_nameContext : ParserRuleContext { }
		public class Column_nameContext : ParserRuleContext { }
		public class Column_aliasContext : ParserRuleContext { }
		public class Join_clauseContext : ParserRuleContext { }
		public class Order_by_stmtContext : ParserRuleContext { }
		public class Ordering_termContext : ParserRuleContext { }

		public SqliteParser(ITokenStream input) : base(input) { }

		/// <summary>
		/// On a syntax error this returns one flat context of all visible tokens, whereas the
		/// generated parser recovers and still builds nested rule contexts.
		/// </summary>
		public ParseContext parse()
		{
			Query query = Split();
			if (query == null)
				return N<ParseContext>(All);
			return N<ParseContext>(N<Sql_stmt_listContext>(N<Sql_stmtContext>(N<Select_stmtContext>(
				Core(query.Parts[0]), // each further compound part follows its compound operator in the same Select_stmt
				query.Parts.Skip(1).Select((part, i) => new object[] { N<Compound_operatorContext>(query.Operators[i]), Core(part) }),
				query.Order == null ? null : N<Order_by_stmtContext>(query.Order.Keyword, Each(query.Order, e => N<Ordering_termContext>(e))),
				query.Tail)), query.End));
		}

		Select_coreContext Core(Part part) => N<Select_coreContext>(part.Head,
			Each(part.Items, part.Commas, item => N<Result_columnContext>(
				N<ExprContext>(item.Field == null ? (object)item.Expression : new object[] { item.Prefix, item.Table == null ? null : new object[] { N<Table_nameContext>(item.Table), item.Dot }, N<Column_nameContext>(item.Field) }),
				item.As, item.Alias == null ? null : N<Column_aliasContext>(item.Alias))),
			Opt(part.From, body => N<Join_clauseContext>(body)),
			Opt(part.Where, body => N<ExprContext>(body)),
			part.Group == null ? null : new object[] { part.Group.Keyword, Each(part.Group, e => N<ExprContext>(e)) },
			Opt(part.Having, body => N<ExprContext>(body)));
	}
}
