// Stand-in for the ANTLR-generated PostgreSqlLexer and PostgreSqlParser (PostgreSQL grammar). Hand-written on
// SqlStandInLexer/SqlStandInParser: builds only the tree shape SqlParser reads; names are quoted with " ".
using Antlr4.Runtime;
using System.Linq;

namespace DORLERO
{
	public class PostgreSqlLexer : SqlStandInLexer
	{
		public PostgreSqlLexer(ICharStream input) : base(input) { }
	}

	public class PostgreSqlParser : SqlStandInParser
	{
		/// <summary>
		/// These context classes are empty, whereas ANTLR-generated ones carry typed accessors for
		/// their children, a RuleIndex and listener and visitor hooks.
		/// </summary>
		public class RootContext : ParserRuleContext { }
		public class SelectstmtContext : ParserRuleContext { }
		public class Select_no_parensContext : ParserRuleContext { }
		public class Select_clauseContext : ParserRuleContext { }
		public class UnionContext : ParserRuleContext { }
		public class Simple_selectContext : ParserRuleContext { }
		public class Opt_target_listContext : ParserRuleContext { }
		public class Target_listContext : ParserRuleContext { }
		public class Target_labelContext : ParserRuleContext { }
		public class A_exprContext : ParserRuleContext { }
		public class A_expr_caretContext : ParserRuleContext { }
		public class IdentifierContext : ParserRuleContext { }
		public class IndirectionContext : ParserRuleContext { }
		public class CollabelContext : ParserRuleContext { }
		public class From_clauseContext : ParserRuleContext { }
		public class From_listContext : ParserRuleContext { }
		public class Where_clauseContext : ParserRuleContext { }
		public class Group_clauseContext : ParserRuleContext { }
		public class Group_by_listContext : ParserRuleContext { }
		public class Having_clauseContext : ParserRuleContext { }
		public class Opt_sort_clauseContext : ParserRuleContext { }
		public class Sortby_listContext : ParserRuleContext { }

		public PostgreSqlParser(ITokenStream input) : base(input) { }

		/// <summary>
		/// Builds the tree from what Split returns rather than by running grammar rules, as a
		/// generated root() would.
		/// </summary>
		public RootContext root()
		{
			Query query = Split();
			if (query == null)
				return N<RootContext>(All);
			return N<RootContext>(N<SelectstmtContext>(N<Select_no_parensContext>( // the grandparent of Simple_select holds ORDER BY
				N<Select_clauseContext>(Simple(query.Parts[0]), query.Parts.Skip(1).Select((part, i) => N<UnionContext>(query.Operators[i], Simple(part)))),
				query.Order == null ? null : N<Opt_sort_clauseContext>(query.Order.Keyword, N<Sortby_listContext>(query.Order.Body)),
				query.Tail)), query.End);
		}

		Simple_selectContext Simple(Part part) => N<Simple_selectContext>(part.Head,
			N<Opt_target_listContext>(N<Target_listContext>(Each(part.Items, part.Commas, item => N<Target_labelContext>(
				N<A_exprContext>(item.Field == null ? (object)item.Expression : N<A_expr_caretContext>(item.Table == null
					? (object)N<IdentifierContext>(item.Field)
					: new object[] { item.Prefix, N<IdentifierContext>(item.Table), N<IndirectionContext>(item.Dot, N<IdentifierContext>(item.Field)) })),
				item.As, item.Alias == null ? null : N<CollabelContext>(item.Alias))))),
			part.From == null ? null : N<From_clauseContext>(Opt(part.From, body => N<From_listContext>(body))),
			part.Where == null ? null : N<Where_clauseContext>(Opt(part.Where, body => N<A_exprContext>(body))),
			part.Group == null ? null : N<Group_clauseContext>(Opt(part.Group, body => N<Group_by_listContext>(body))),
			part.Having == null ? null : N<Having_clauseContext>(Opt(part.Having, body => N<A_exprContext>(body))));
	}
}
