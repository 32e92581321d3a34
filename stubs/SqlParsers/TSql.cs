// Stand-in for the ANTLR-generated TSqlLexer and TSqlParser (T-SQL grammar; SqlParser uses them for
// MS SQL, ODBC/Access and other databases). Hand-written on SqlStandInLexer/SqlStandInParser: builds only
// the tree shape SqlParser reads; names may be quoted with [ ] or " ".
using Antlr4.Runtime;
using System.Linq;

namespace DORLERO
{
	public class TSqlLexer : SqlStandInLexer
	{
		public TSqlLexer(ICharStream input) : base(input) { }

		protected override string NameQuotes => "[\"";
	}

	public class TSqlParser : SqlStandInParser
	{
		/// <summary>
		/// These contexts have empty bodies, with no child accessors and no RuleIndex override,
		/// unlike the generated classes, which have both.
		/// </summary>
		public class Tsql_fileContext : ParserRuleContext { }
		public class Select_statementContext : ParserRuleContext { }
		public class Query_expressionContext : ParserRuleContext { }
		public class Sql_unionContext : ParserRuleContext { }
		public class Query_specificationContext : ParserRuleContext { }
		public class Select_listContext : ParserRuleContext { }
		public class Select_list_elemContext : ParserRuleContext { }
		public class Column_elemContext : ParserRuleContext { }
		public class Full_column_nameContext : ParserRuleContext { }
		public class Id_Context : ParserRuleContext { }
		public class Expression_elemContext : ParserRuleContext { }
		public class ExpressionContext : ParserRuleContext { }
		public class As_column_aliasContext : ParserRuleContext { }
		public class Column_aliasContext : ParserRuleContext { }
		public class Table_sourcesContext : ParserRuleContext { }
		public class Search_conditionContext : ParserRuleContext { }
		public class Group_by_itemContext : ParserRuleContext { }
		public class Select_order_by_clauseContext : ParserRuleContext { }
		public class Order_by_clauseContext : ParserRuleContext { }
		public class Order_by_expressionContext : ParserRuleContext { }

		public TSqlParser(ITokenStream input) : base(input) { }

		/// <summary>
		/// Only SELECT queries parse here, unlike the generated T-SQL parser; on an error this
		/// gives all visible tokens flat, where the generated one recovers into nested contexts.
		/// </summary>
		public Tsql_fileContext tsql_file()
		{
			Query query = Split();
			if (query == null)
				return N<Tsql_fileContext>(All);
			return N<Tsql_fileContext>(N<Select_statementContext>(N<Query_expressionContext>(
				Specification(query.Parts[0]),
				query.Parts.Skip(1).Select((part, i) => N<Sql_unionContext>(query.Operators[i], Specification(part))),
				query.Order == null ? null : N<Select_order_by_clauseContext>(N<Order_by_clauseContext>(query.Order.Keyword, Each(query.Order, e => N<Order_by_expressionContext>(e)))),
				query.Tail)), query.End);
		}

		Query_specificationContext Specification(Part part) => N<Query_specificationContext>(part.Head,
			N<Select_listContext>(Each(part.Items, part.Commas, item => N<Select_list_elemContext>(
				item.Field != null ? (object)N<Column_elemContext>(N<Full_column_nameContext>(Names(item, t => N<Id_Context>(t)))) : N<Expression_elemContext>(N<ExpressionContext>(item.Expression)),
				item.Alias == null ? null : N<As_column_aliasContext>(item.As, N<Column_aliasContext>(item.Alias))))),
			Opt(part.From, body => N<Table_sourcesContext>(body)),
			Opt(part.Where, body => N<Search_conditionContext>(body)),
			part.Group == null ? null : new object[] { part.Group.Keyword, Each(part.Group, e => N<Group_by_itemContext>(e)) },
			Opt(part.Having, body => N<Search_conditionContext>(body)));
	}
}
