// Stand-in for the ANTLR-generated MySqlLexer and MySqlParser (MySQL grammar). Hand-written on
// SqlStandInLexer/SqlStandInParser: builds only the tree shape SqlParser reads; names are quoted
// with ` `, strings with ' ' or " ", # starts a comment.
using Antlr4.Runtime;
using System.Linq;

namespace DORLERO
{
	public class MySqlLexer : SqlStandInLexer
	{
		public MySqlLexer(ICharStream input) : base(input) { }

		protected override string NameQuotes => "`";

		protected override string StringQuotes => "'\"";

		protected override bool HashComments => true;

		protected override bool BackslashEscapes => true;
	}

	public class MySqlParser : SqlStandInParser
	{
		public class QueryContext : ParserRuleContext { }
		public class SelectStatementContext : ParserRuleContext { }
		public class QueryExpressionContext : ParserRuleContext { }
		public class QueryExpressionBodyContext : ParserRuleContext { }
		public class QueryPrimaryContext : ParserRuleContext { }
		public class QuerySpecificationContext : ParserRuleContext { }
		public class SelectItemListContext : ParserRuleContext { }
		public class SelectItemContext : ParserRuleContext { }
		public class ExprIsContext : ParserRuleContext { }
		public class ColumnRefContext : ParserRuleContext { }
		public class QualifiedIdentifierContext : ParserRuleContext { }
		public class DotIdentifierContext : ParserRuleContext { }
		public class IdentifierContext : ParserRuleContext { }
		public class SelectAliasContext : ParserRuleContext { }
		public class FromClauseContext : ParserRuleContext { }
		public class TableReferenceListContext : ParserRuleContext { }
		public class WhereClauseContext : ParserRuleContext { }
		public class GroupByClauseContext : ParserRuleContext { }
		public class OrderListContext : ParserRuleContext { }
		public class HavingClauseContext : ParserRuleContext { }
		public class OrderClauseContext : ParserRuleContext { }

		/// <summary>
		/// Unlike a generated ANTLR parser, which reports to the console by default, the base
		/// constructor removes every error listener.
		/// </summary>
		public MySqlParser(ITokenStream input) : base(input) { }

		public QueryContext query()
		{
			Query query = Split();
			// Unlike the generated parser, which also parses other MySQL statements, this stub
			// reports anything but a SELECT with set operators and returns it as one flat context
			// of all tokens.
			if (query == null)
				return N<QueryContext>(All);
			return N<QueryContext>(N<SelectStatementContext>(N<QueryExpressionContext>(
				N<QueryExpressionBodyContext>(Primary(query.Parts[0]), query.Parts.Skip(1).Select((part, i) => new object[] { query.Operators[i], Primary(part) })),
				query.Order == null ? null : N<OrderClauseContext>(query.Order.Keyword, N<OrderListContext>(query.Order.Body)),
				query.Tail)), query.End);
		}

		QueryPrimaryContext Primary(Part part) => N<QueryPrimaryContext>(N<QuerySpecificationContext>(part.Head,
			N<SelectItemListContext>(Each(part.Items, part.Commas, item => N<SelectItemContext>(
				N<ExprIsContext>(item.Field == null ? (object)item.Expression : N<ColumnRefContext>(item.Prefix, item.Table == null
					? N<QualifiedIdentifierContext>(N<IdentifierContext>(item.Field))
					: N<QualifiedIdentifierContext>(N<IdentifierContext>(item.Table), N<DotIdentifierContext>(item.Dot, N<IdentifierContext>(item.Field))))),
				item.Alias == null ? null : N<SelectAliasContext>(item.As, N<IdentifierContext>(item.Alias))))),
			part.From == null ? null : N<FromClauseContext>(Opt(part.From, body => N<TableReferenceListContext>(body))),
			part.Where == null ? null : N<WhereClauseContext>(Opt(part.Where, body => N<ExprIsContext>(body))),
			part.Group == null ? null : N<GroupByClauseContext>(Opt(part.Group, body => N<OrderListContext>(body))),
			part.Having == null ? null : N<HavingClauseContext>(Opt(part.Having, body => N<ExprIsContext>(body)))));
	}
}
