// Stand-in for the ANTLR-generated PlSqlLexer and PlSqlParser (Oracle PL/SQL grammar). Hand-written on
// SqlStandInLexer/SqlStandInParser: builds only the tree shape SqlParser reads; names are quoted with " ".
using Antlr4.Runtime;
using System.Linq;

namespace DORLERO
{
	public class PlSqlLexer : SqlStandInLexer
	{
		public PlSqlLexer(ICharStream input) : base(input) { }
	}

	public class PlSqlParser : SqlStandInParser
	{
		public class Sql_scriptContext : ParserRuleContext { }
		public class Select_statementContext : ParserRuleContext { }
		public class SubqueryContext : ParserRuleContext { }
		public class Subquery_basic_elementsContext : ParserRuleContext { }
		public class Subquery_operation_partContext : ParserRuleContext { }
		public class Query_blockContext : ParserRuleContext { }
		public class Selected_listContext : ParserRuleContext { }
		public class Select_list_elementsContext : ParserRuleContext { }
		public class ExpressionContext : ParserRuleContext { }
		public class ConcatenationContext : ParserRuleContext { }
		public class Id_expressionContext : ParserRuleContext { }
		public class Column_aliasContext : ParserRuleContext { }
		public class IdentifierContext : ParserRuleContext { }
		public class From_clauseContext : ParserRuleContext { }
		public class Table_ref_listContext : ParserRuleContext { }
		public class Where_clauseContext : ParserRuleContext { }
		public class Group_by_clauseContext : ParserRuleContext { }
		public class Group_by_elementsContext : ParserRuleContext { }
		public class Having_clauseContext : ParserRuleContext { }
		public class ConditionContext : ParserRuleContext { }
		public class Order_by_clauseContext : ParserRuleContext { }
		public class Order_by_elementsContext : ParserRuleContext { }

		/// <summary>
		/// The base constructor removes every error listener, whereas a generated ANTLR parser
		/// starts out reporting to the console.
		/// </summary>
		public PlSqlParser(ITokenStream input) : base(input) { }

		public Sql_scriptContext sql_script()
		{
			Query query = Split();
			// The generated sql_script rule also accepts other statements and PL/SQL blocks; here
			// anything but a single SELECT statement with set operators is reported and comes back
			// as one flat context of every token.
			if (query == null)
				return N<Sql_scriptContext>(All);
			return N<Sql_scriptContext>(N<Select_statementContext>(
				N<SubqueryContext>(Elements(query.Parts[0]), query.Parts.Skip(1).Select((part, i) => N<Subquery_operation_partContext>(query.Operators[i], Elements(part)))),
				query.Order == null ? null : N<Order_by_clauseContext>(query.Order.Keyword, Each(query.Order, e => N<Order_by_elementsContext>(e))),
				query.Tail), query.End);
		}

		Subquery_basic_elementsContext Elements(Part part) => N<Subquery_basic_elementsContext>(N<Query_blockContext>(part.Head,
			N<Selected_listContext>(Each(part.Items, part.Commas, item => N<Select_list_elementsContext>(
				N<ExpressionContext>(item.Field == null ? (object)item.Expression : N<ConcatenationContext>(Names(item, t => N<Id_expressionContext>(t)))),
				item.Alias == null ? null : N<Column_aliasContext>(item.As, N<IdentifierContext>(item.Alias))))),
			part.From == null ? null : N<From_clauseContext>(Opt(part.From, body => N<Table_ref_listContext>(body))),
			part.Where == null ? null : N<Where_clauseContext>(Opt(part.Where, body => N<ExpressionContext>(body))),
			part.Group == null && part.Having == null ? null : N<Group_by_clauseContext>(
				part.Group == null ? null : new object[] { part.Group.Keyword, Each(part.Group, e => N<Group_by_elementsContext>(e)) },
				part.Having == null ? null : N<Having_clauseContext>(Opt(part.Having, body => N<ConditionContext>(body))))));
	}
}
