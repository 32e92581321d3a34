/*
 * Parses a SQL string with an ANTLR lexer and parser chosen by dialect, copies the parse tree into
 * an XmlDocument, and answers questions about the statement with XPath queries over that XML. Each
 * XML element is named after the runtime type of a tree node and carries the exact source text it
 * covers in a value attribute. ParseSQL must run first: it resets the shared state (_sql, _result,
 * _columns, Error) and rebuilds _xml. IsUnion, GetClause, Columns and GetScript then read that
 * state, and they report failures through the Error string instead of throwing.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace DORLERO
{
	/// <summary>
	/// The SQL parser.
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SqlParser
	{
		/// <summary>
		/// Source text of the last parse. GetSqlSubstring slices it by token character indexes, so
		/// it must be the same string the lexer read.
		/// </summary>
		private string _sql = "";
		private Parser _parser;
		private Lexer _lexer;
		/// <summary>
		/// _dbType and _parserType are kept in step by the DbType and ParserType setters. The int
		/// is cast straight to the enum, so an int with no matching member leaves ParserInfo null.
		/// </summary>
		private int _dbType;
		private ParserType _parserType;
		/// <summary>
		/// Reused across parses; ParseSQL clears it with RemoveAll before rebuilding.
		/// </summary>
		private XmlDocument _xml = new XmlDocument();
		/// <summary>
		/// Root context returned by the entry rule. It stays null before any parse and when
		/// invoking the entry rule throws, and the query members treat null as a failed parse.
		/// </summary>
		private dynamic _result;
		/// <summary>
		/// Cache for Columns. Null means not yet computed, and ParseSQL resets it to null.
		/// </summary>
		public List<SqlColumn> _columns;
		/// <summary>
		/// Empty string means the last operation succeeded; otherwise it holds the last syntax
		/// error or exception message.
		/// </summary>
		public string Error = "";

		public SqlParser()
		{
		}

		public SqlParser(int dbType) { DbType = dbType; }

		public SqlParser(ParserType parserType) { ParserType = parserType; }

		/// <summary>
		/// A list of parser infos.
		/// </summary>
        public static List<dynamic> ParserInfos => new List<dynamic>
        {
            new
            {
                Language = "TSqlParser",
                Type = ParserType.Odbc,
                EntryRuleName = "tsql_file",
            },
            new
            {
                Language = "TSqlParser",
                Type = ParserType.MsSql,
                EntryRuleName = "tsql_file",
            },
            new
            {
                Language = "MySqlParser",
                Type = ParserType.MySql,
                EntryRuleName = "query",
            },
            new
            {
                Language = "PlSqlParser",
                Type = ParserType.Oracle,
                EntryRuleName = "sql_script",
            },
            new
            {
                Language = "PostgreSqlParser",
                Type = ParserType.PostgreSql,
                EntryRuleName = "root",
            },
            new
            {
                Language = "SqliteParser",
                Type = ParserType.Sqlite,
                EntryRuleName = "parse",
            }
        };

		/// <summary>
		/// Gets or set the database type.
		/// </summary>
		public int DbType
		{
			get
			{
				return _dbType;
			}
			set
			{
				// Setting either DbType or ParserType updates both backing fields, so they never
				// disagree.
				_dbType = value;
				_parserType = (ParserType)value;
			}
		}

		/// <summary>
		/// Gets or sets the parser type.
		/// </summary>
		public ParserType ParserType
		{
			get
			{
				return _parserType;
			}
			set
			{
				_parserType = value;
				_dbType = (int)value;
			}
		}

		/// <summary>
		/// Returns the SQL representation.
		/// </summary>
		public string SQL
		{
			get {
				return _sql;
			}
		}

		/// <summary>
		/// Returns the parser info object.
		/// </summary>
		public dynamic ParserInfo
		{
			get {
				// Returns null when no entry matches _parserType. ParseSQL then fails when it
				// reads EntryRuleName, and the catch there records the message in Error.
				return ParserInfos.FirstOrDefault(info => info.Type == _parserType);
			}
		}

		/// <summary>
		/// Computes the character span of a parse-tree value: a rule context, a terminal node, or
		/// an array of either. For arrays, the span runs from the first element's start to the last
		/// element's stop. Any other type, or an empty array, leaves the TokenInfo fields at their
		/// defaults. Dynamic dispatch resolves Start, Stop and Symbol at runtime.
		/// </summary>
		private TokenInfo GetTokenInfo(dynamic value)
		{
			TokenInfo info = new TokenInfo();
			if (value is ParserRuleContext) {
				info.StartIndex = value.Start?.StartIndex;
				info.StopIndex = value.Stop?.StopIndex;
				info.ChildCount = value.children?.Count;
			}
			else if (value is ParserRuleContext[]) {
				if (((ParserRuleContext[])value).Any()) {
					info.StartIndex = ((ParserRuleContext[])value).First().Start?.StartIndex;
					info.StopIndex = ((ParserRuleContext[])value).Last().Stop?.StopIndex;
					info.ChildCount = ((ParserRuleContext[])value).Length;
				}
			}
			else if (value is ITerminalNode) {
				info.StartIndex = value.Symbol?.StartIndex;
				info.StopIndex = value.Symbol?.StopIndex;
				info.ChildCount = value.ChildCount;
			}
			else if (value is ITerminalNode[]) {
				if (((ITerminalNode[])value).Any()) {
					info.StartIndex = ((ITerminalNode[])value).First().Symbol?.StartIndex;
					info.StopIndex = ((ITerminalNode[])value).Last().Symbol?.StopIndex;
					info.ChildCount = ((ITerminalNode[])value).Length;
				}
			}
			return info;
		}

		/// <summary>
		/// Stop indexes are inclusive, so the length is stop - start + 1. For example, start 7 and
		/// stop 9 give Substring(7, 3). It returns an empty string when either index is missing or
		/// negative, or when stop comes before start.
		/// </summary>
		private string GetSqlSubstring(TokenInfo info)
		{
			if (info.StartIndex != null && info.StopIndex != null && info.StartIndex >= 0 && info.StopIndex >= 0 && info.StopIndex >= info.StartIndex)
				return _sql.Substring((int)info.StartIndex, (int)(info.StopIndex - info.StartIndex + 1));
			else
				return String.Empty;
		}

		/// <summary>
		/// Resets all per-parse state, builds the lexer and parser for the dialect, runs the entry
		/// rule by reflection, and mirrors the tree into _xml. It returns true only when no syntax
		/// error was reported.
		/// </summary>
		public bool ParseSQL(string sql, int dbType)
		{
			Error = "";
			_sql = sql;
			_result = null;
			_columns = null;
			// Assigning through the DbType property also sets _parserType, which the switches
			// below and ParserInfo depend on.
			DbType = dbType;
			ICharStream stream = CharStreams.fromString(_sql);

			// This switch and the parser switch below must pick the same grammar. MsSql, Odbc and
			// any unlisted value fall through to the T-SQL pair.
			switch (_parserType) { // lexer
				case ParserType.MySql:
					_lexer = new MySqlLexer(stream);
					break;
				case ParserType.Oracle:
					_lexer = new PlSqlLexer(stream);
					break;
				case ParserType.PostgreSql:
					_lexer = new PostgreSqlLexer(stream);
					break;
				case ParserType.Sqlite:
					_lexer = new SqliteLexer(stream);
					break;
				default:
					_lexer = new TSqlLexer(stream);
					break;
			}

			var tokenStream = new CommonTokenStream(_lexer);
			switch (_parserType) { // parser
				case ParserType.MySql:
					_parser = new MySqlParser(tokenStream);
					break;
				case ParserType.Oracle:
					_parser = new PlSqlParser(tokenStream);
					break;
				case ParserType.PostgreSql:
					_parser = new PostgreSqlParser(tokenStream);
					break;
				case ParserType.Sqlite:
					_parser = new SqliteParser(tokenStream);
					break;
				default:
					_parser = new TSqlParser(tokenStream);
					break;
			}
			// Syntax errors are collected here, not thrown, so the parse can finish and still
			// produce a tree.
			var errorListener = new SqlSyntaxErrorListener();
			_parser.AddErrorListener(errorListener);

			try {
				string entryRuleName = ParserInfo.EntryRuleName; // The main rule
				// The entry rule is looked up by name from ParserInfo. If the parser has no public
				// method with that name, GetMethod returns null and the Invoke below throws; the
				// catch turns that into Error.
				var entryRule = _parser.GetType().GetMethod(entryRuleName);
				// Invoking the start rule performs the whole parse and returns the root context.
				_result = entryRule.Invoke(_parser, new object[] { }); // Invoke the main rule

				// Supports parse tree in XML format
				_xml.RemoveAll(); // Remove existing content
				// The root element is named after the root context's runtime type. It gets no
				// value attribute; only the children added by AddChildNodes carry text.
				_xml.AppendChild(_xml.CreateElement(_result.GetType().Name)); // Create root node
				AddChildNodes(_xml.DocumentElement, _result); // Create child nodes

				// _result and _xml are kept even when syntax errors were recorded, so later
				// queries can still run against the recovered tree.
				Error = errorListener.Error.ToString();
				return Error == "";
			}
			catch (Exception e) {
				Error = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Detects a UNION by looking for dialect-specific element paths in _xml. Keyword checks
		/// upper-case the token text, so they ignore case. For SQLite, the test needs more than one
		/// Select_core plus a UNION terminal anywhere in the document. An XPath exception sets
		/// Error and yields false.
		/// </summary>
		public bool IsUnion
		{
			get
			{
				try {
					if (_parserType == ParserType.MsSql || _parserType == ParserType.Odbc) {
						if (_xml.SelectNodes("//Query_expressionContext/Sql_unionContext").Count > 0)
							return true;
					}
					else if (_parserType == ParserType.MySql) {
						if (_xml.SelectNodes("//QueryExpressionBodyContext/QueryPrimaryContext").Count > 1 && _xml.SelectNodes("//QueryExpressionBodyContext/TerminalNodeImpl").Cast<XmlElement>().Any(el => el.GetAttribute("value").ToUpper() == "UNION"))
							return true;
					}
					else if (_parserType == ParserType.Oracle) {
						if (_xml.SelectSingleNode("//Select_statementContext//Subquery_operation_partContext/Subquery_basic_elementsContext") != null && _xml.SelectNodes("//Select_statementContext//Subquery_operation_partContext/TerminalNodeImpl").Cast<XmlElement>().Any(el => el.GetAttribute("value").ToUpper() == "UNION"))
							return true;
					}
					else if (_parserType == ParserType.PostgreSql) {
						if (_xml.SelectSingleNode("//Select_clauseContext//UnionContext") != null)
							return true;
					}
					else if (_parserType == ParserType.Sqlite) {
						if (_xml.SelectNodes("//Select_stmtContext/Select_coreContext").Count > 1 && _xml.SelectNodes("//TerminalNodeImpl").Cast<XmlElement>().Any(el => el.GetAttribute("value").ToUpper() == "UNION"))
							return true;
					}
				} catch (Exception e) {
					Error = e.Message;
				}
				return false;
			}
		}

		/// <summary>
		/// Returns the original text of each clause of a single SELECT. All outputs are blanked
		/// first, so callers get empty strings for absent clauses and on failure. It returns false
		/// when there is no parse result or the query is a UNION, and true otherwise, even if
		/// nothing was found.
		/// </summary>
		public bool GetClause(ref string select, ref string from, ref string where, ref string groupBy, ref string having, ref string orderBy)
		{
			select = "";
			from = "";
			where = "";
			groupBy = "";
			having = "";
			orderBy = "";
			XmlElement elem;
			XmlNodeList list;
			XmlElement elem1;
			XmlNodeList list1;
			try {
				if (_result == null)
					throw new Exception("Failed to parse SQL");
				if (IsUnion)
					throw new Exception("SQL contains UNION operator.");
				if (_parserType == ParserType.MsSql || _parserType == ParserType.Odbc) { // MSSQL/ODBC
					elem = _xml.SelectSingleNode("//Query_expressionContext/Query_specificationContext/Select_listContext") as XmlElement;
					if (elem != null)
						select = elem.GetAttribute("value");
					elem = _xml.SelectSingleNode("//Query_expressionContext/Query_specificationContext/Table_sourcesContext") as XmlElement;
					if (elem != null)
						from = elem.GetAttribute("value");
					// translate maps only the lowercase letters w, h, e, r to uppercase, so
					// "where", "Where" and "WHERE" all match. The WHERE condition is the first
					// Search_condition sibling after that keyword.
					elem = _xml.SelectSingleNode("//Query_expressionContext/Query_specificationContext/TerminalNodeImpl[translate(@value, 'where', 'WHERE') = 'WHERE']/following-sibling::Search_conditionContext[1]") as XmlElement;
					if (elem != null)
						where = elem.GetAttribute("value");
					// Several group-by items are rejoined with ", ", so the original separators
					// are normalized. For example, "a ,b" becomes "a, b".
					list = _xml.SelectNodes("//Query_expressionContext/Query_specificationContext/Group_by_itemContext");
					if (list != null && list.Count > 0)
						groupBy = String.Join(", ", list.Cast<XmlElement>().Select(el => el.GetAttribute("value")));
					// HAVING is taken as the Search_condition after the last group-by item.
					// Without a GROUP BY this finds nothing and having stays empty.
					elem = _xml.SelectSingleNode("//Query_expressionContext/Query_specificationContext/Group_by_itemContext[last()]/following-sibling::Search_conditionContext") as XmlElement;
					if (elem != null)
						having = elem.GetAttribute("value");
					list = _xml.SelectNodes("//Query_expressionContext/Select_order_by_clauseContext/Order_by_clauseContext/Order_by_expressionContext");
					if (list != null && list.Count > 0)
						orderBy = String.Join(", ", list.Cast<XmlElement>().Select(el => el.GetAttribute("value")));
				} else if (_parserType == ParserType.MySql) { // MySQL
					elem = _xml.SelectSingleNode("//SelectItemListContext") as XmlElement;
					if (elem != null)
						select = elem.GetAttribute("value");
					elem = _xml.SelectSingleNode("//FromClauseContext/TableReferenceListContext") as XmlElement;
					if (elem != null)
						from = elem.GetAttribute("value");
					elem = _xml.SelectSingleNode("//WhereClauseContext/ExprIsContext") as XmlElement;
					if (elem != null)
						where = elem.GetAttribute("value");
					elem = _xml.SelectSingleNode("//GroupByClauseContext/OrderListContext") as XmlElement;
					if (elem != null)
						groupBy = elem.GetAttribute("value");
					elem = _xml.SelectSingleNode("//HavingClauseContext/ExprIsContext") as XmlElement;
					if (elem != null)
						having = elem.GetAttribute("value");
					elem = _xml.SelectSingleNode("//OrderClauseContext/OrderListContext") as XmlElement;
					if (elem != null)
						orderBy = elem.GetAttribute("value");
				} else if (_parserType == ParserType.Oracle) { // Oracle
					// main is the first Select_statement. If there is none, main is null, the next
					// call throws, and the catch returns false with Error set. The PostgreSQL and
					// SQLite branches behave the same way.
					var main = _xml.SelectSingleNode("//Select_statementContext");
					elem = main.SelectSingleNode(".//Selected_listContext") as XmlElement;
					if (elem != null)
						select = elem.GetAttribute("value");
					elem = main.SelectSingleNode(".//From_clauseContext/Table_ref_listContext") as XmlElement;
					if (elem != null)
						from = elem.GetAttribute("value");
					elem = main.SelectSingleNode(".//Where_clauseContext/ExpressionContext") as XmlElement;
					if (elem != null)
						where = elem.GetAttribute("value");
					list = main.SelectNodes(".//Group_by_clauseContext/Group_by_elementsContext");
					if (list != null && list.Count > 0)
						groupBy = String.Join(", ", list.Cast<XmlElement>().Select(el => el.GetAttribute("value")));
					elem = main.SelectSingleNode(".//Group_by_clauseContext/Having_clauseContext/ConditionContext") as XmlElement;
					if (elem != null)
						having = elem.GetAttribute("value");
					list = main.SelectNodes(".//Order_by_clauseContext/Order_by_elementsContext");
					if (list != null && list.Count > 0)
						orderBy = String.Join(", ", list.Cast<XmlElement>().Select(el => el.GetAttribute("value")));
				} else if (_parserType == ParserType.PostgreSql) { // PostgreSQL
					var main = _xml.SelectSingleNode("//Select_clauseContext/Simple_selectContext");
					elem = main.SelectSingleNode("./Opt_target_listContext") as XmlElement;
					if (elem != null)
						select = elem.GetAttribute("value");
					elem = main.SelectSingleNode("./From_clauseContext/From_listContext") as XmlElement;
					if (elem != null)
						from = elem.GetAttribute("value");
					elem = main.SelectSingleNode("./Where_clauseContext/A_exprContext") as XmlElement;
					if (elem != null)
						where = elem.GetAttribute("value");
					elem = main.SelectSingleNode("./Group_clauseContext/Group_by_listContext") as XmlElement;
					if (elem != null)
						groupBy = elem.GetAttribute("value");
					elem = main.SelectSingleNode("./Having_clauseContext/A_exprContext") as XmlElement;
					if (elem != null)
						having = elem.GetAttribute("value");
					// The sort clause sits outside Simple_select, so the path climbs two levels
					// before searching for it.
					elem = main.SelectSingleNode("../../Opt_sort_clauseContext//Sortby_listContext") as XmlElement;
					if (elem != null)
						orderBy = elem.GetAttribute("value");
				} else if (_parserType == ParserType.Sqlite) { // SQLite
					var main = _xml.SelectSingleNode("//ParseContext//Sql_stmt_listContext//Select_stmtContext");
					list1 = main.SelectNodes("./Select_coreContext/Result_columnContext");
					if (list1 != null && list1.Count > 0)
						select = String.Join(", ", list1.Cast<XmlElement>().Select(el => el.GetAttribute("value")));
					// An explicit join clause is used as a whole. Otherwise the comma-separated
					// tables or subqueries are rejoined with ", ".
					elem = main.SelectSingleNode("./Select_coreContext/Join_clauseContext") as XmlElement;
					if (elem != null)
						from = elem.GetAttribute("value");
					else {
						list1 = main.SelectNodes("./Select_coreContext/Table_or_subqueryContext");
						if (list1 != null && list1.Count > 0)
							from = String.Join(", ", list1.Cast<XmlElement>().Select(el => el.GetAttribute("value")));
					}
					// The WHERE expression is the first ExprContext that follows the WHERE keyword
					// terminal inside Select_core.
					elem = main.SelectNodes("./Select_coreContext/TerminalNodeImpl").Cast<XmlElement>().FirstOrDefault(el => el.GetAttribute("value").ToUpper() == "WHERE");
					if (elem != null)
						where = (elem.SelectSingleNode("./following-sibling::ExprContext") as XmlElement)?.GetAttribute("value") ?? "";
					elem = main.SelectNodes("./Select_coreContext/TerminalNodeImpl").Cast<XmlElement>().FirstOrDefault(el => el.GetAttribute("value").ToUpper() == "GROUP");
					// GROUP only counts when the next terminal is BY. The grouping terms are the
					// ExprContext siblings after BY that have no HAVING keyword before them. For
					// example, "GROUP BY a, b HAVING c > 1" gives "a, b".
					if (elem != null && (elem1 = elem.SelectSingleNode("./following-sibling::TerminalNodeImpl") as XmlElement) != null && elem1.GetAttribute("value").ToUpper() == "BY") { // GROUP BY
						groupBy = String.Join(", ", elem1.SelectNodes("./following-sibling::ExprContext").Cast<XmlElement>().Where(el => !el.SelectNodes("./preceding-sibling::TerminalNodeImpl").Cast<XmlElement>().Any(b => b.GetAttribute("value").ToUpper() == "HAVING")).Select(el => el.GetAttribute("value")));
					}
					elem = main.SelectNodes("./Select_coreContext/TerminalNodeImpl").Cast<XmlElement>().FirstOrDefault(el => el.GetAttribute("value").ToUpper() == "HAVING");
					if (elem != null)
						having = (elem.SelectSingleNode("./following-sibling::ExprContext") as XmlElement)?.GetAttribute("value") ?? "";
					// ORDER BY belongs to Select_stmt, not to Select_core, so it is read one level
					// higher than the other clauses.
					list1 = main.SelectNodes("./Order_by_stmtContext/Ordering_termContext");
					if (list1 != null && list1.Count > 0)
						orderBy = String.Join(", ", list1.Cast<XmlElement>().Select(el => el.GetAttribute("value")));
				}
				return true;
			}
			catch (Exception e) {
				Error = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Recursively mirrors the parse tree into XML by reading each node's public children field
		/// through reflection. Nodes without that field, such as terminals, end the recursion. Each
		/// child element is named after its runtime type (tokens become TerminalNodeImpl) and gets
		/// a value attribute with its source text. Every XPath in this class depends on these names
		/// and attributes.
		/// </summary>
		protected void AddChildNodes(XmlElement node, dynamic value)
		{
			List<IParseTree> children = value?.GetType().GetField("children")?.GetValue(value) as List<IParseTree>;
			if (children != null) {
				foreach (IParseTree child in children) {
					XmlElement childNode = _xml.CreateElement(child.GetType().Name);
					string value2 = GetSqlSubstring(GetTokenInfo(child));
					// Nodes whose span is empty or unknown get no value attribute, so GetAttribute
					// on them returns an empty string.
					if (value2 != null && value2 != "")
						childNode.SetAttribute("value", value2);
					node.AppendChild(childNode);
					AddChildNodes(childNode, child);
				}
			}
		}

		/// <summary>
		/// Opening identifier quote for the dialect. Only "[" has a different closing character,
		/// "]", which Dequote handles.
		/// </summary>
		public string QuoteChar
		{
			get
			{
				switch (_parserType) {
					case ParserType.MsSql:
					case ParserType.Odbc:
						return "[";
					case ParserType.MySql:
						return "`";
					default:
						return "\"";
				}
			}
		}

		// Remove starting and ending quotes
		protected string Dequote(string str)
		{
			string quote = QuoteChar;
			// Strips quotes only when both ends match, then collapses doubled quotes. For example,
			// `a``b` becomes a`b, and [a]]b] becomes a]b. Text that is not fully quoted is
			// returned unchanged.
			if (str.StartsWith(quote) && str.EndsWith(quote != "[" ? quote : "]")) {
				str = str.Substring(1, str.Length - 2);
				return (quote != "[") ? str.Replace(quote + quote, quote) : str.Replace("]]", "]");
			} else
				return str;
		}

		/// <summary>
		/// Gets columns expression/field/alias etc.
		/// </summary>
		public List<SqlColumn> Columns
		{
			// Builds one SqlColumn per select-list item, holding its expression, field, table (and
			// schema for T-SQL), and its output name. The result is cached in _columns until the
			// next ParseSQL. It returns null when there is no parse result, for a UNION, or for an
			// unmatched dialect; exceptions are recorded in Error.
			get
			{
				if (_columns != null)
					return _columns;
				try {
					if (_result == null)
						throw new Exception("Failed to parse SQL");
					if (IsUnion)
						throw new Exception("SQL contains UNION operator.");
					if (_parserType == ParserType.MsSql || _parserType == ParserType.Odbc) { // MSSQL/ODBC
						_columns = _xml.SelectNodes("//Query_specificationContext/Select_listContext/Select_list_elemContext").Cast<XmlElement>().Select(el =>
						{
							SqlColumn info = new SqlColumn();
							XmlElement elem1 = el.SelectSingleNode("./Column_elemContext") as XmlElement;
							if (elem1 != null) {
								info.Expression = elem1.GetAttribute("value");
								// Name parts are reversed, so index 0 is the field, 1 the table
								// and 2 the schema. For example, dbo.t.[c] gives Field c, Table t,
								// Schema dbo.
								var list = elem1.SelectNodes("./Full_column_nameContext/Id_Context").Cast<XmlElement>().Reverse();
								XmlElement id = list.ElementAtOrDefault(0);
								if (id != null)
									info.Field = Dequote(id.GetAttribute("value"));
								XmlElement id1 = list.ElementAtOrDefault(1);
								if (id1 != null)
									info.Table = Dequote(id1.GetAttribute("value"));
								XmlElement id2 = list.ElementAtOrDefault(2);
								if (id2 != null)
									info.Schema = Dequote(id2.GetAttribute("value"));
							} else {
								XmlElement elem2 = el.SelectSingleNode("./Expression_elemContext") as XmlElement;
								if (elem2 != null) {
									// Only Expression is set for computed items. Field is not
									// assigned in this branch, so Name keeps SqlColumn's default
									// unless an alias follows.
									info.Expression = (elem2.SelectSingleNode("./ExpressionContext") as XmlElement)?.GetAttribute("value") ?? "";
								}
							}
							// The output name defaults to the field and is replaced by a dequoted
							// alias when one exists.
							info.Name = info.Field;
							XmlElement elem = el.SelectSingleNode(".//As_column_aliasContext/Column_aliasContext") as XmlElement;
							if (elem != null) {
								info.IsAlias = true;
								info.Name = Dequote(elem.GetAttribute("value"));
							}
							return info;
						}).ToList();
					} else if (_parserType == ParserType.MySql) { // MySQL
						_columns = _xml.SelectNodes("//SelectItemListContext/SelectItemContext").Cast<XmlElement>().Select(el =>
						{
							SqlColumn info = new SqlColumn();
							info.Expression = (el.SelectSingleNode("./ExprIsContext") as XmlElement)?.GetAttribute("value") ?? "";
							XmlNodeList list = el.SelectNodes(".//ExprIsContext");
							// Table and Field are filled only when the item holds exactly one
							// ExprIs node, which excludes compound expressions. For a dotted name
							// such as `t`.`c`, the table is the IdentifierContext beside the
							// DotIdentifier and the field is the one inside it, giving Table t and
							// Field c.
							if (list != null && list.Count == 1 && list[0] is XmlElement elem1) {
								XmlElement elem2 = elem1.SelectSingleNode(".//QualifiedIdentifierContext/DotIdentifierContext") as XmlElement;
								if (elem2 != null) {
									info.Table = Dequote((elem2.SelectSingleNode("../IdentifierContext") as XmlElement)?.GetAttribute("value") ?? "");
									info.Field = Dequote((elem2.SelectSingleNode("./IdentifierContext") as XmlElement)?.GetAttribute("value") ?? "");
								} else {
									info.Field = Dequote((elem1.SelectSingleNode(".//QualifiedIdentifierContext/IdentifierContext") as XmlElement)?.GetAttribute("value") ?? "");
								}
							}
							info.Name = info.Field;
							XmlElement elem = el.SelectSingleNode("./SelectAliasContext/IdentifierContext") as XmlElement;
							if (elem != null) {
								info.IsAlias = true;
								info.Name = Dequote(elem.GetAttribute("value"));
							}
							return info;
						}).ToList();
					} else if (_parserType == ParserType.Oracle) { // Oracle
						_columns = _xml.SelectNodes("//Select_statementContext//Selected_listContext/Select_list_elementsContext").Cast<XmlElement>().Select(el =>
						{
							SqlColumn info = new SqlColumn();
							info.Expression = (el.SelectSingleNode("./ExpressionContext") as XmlElement)?.GetAttribute("value") ?? "";
							XmlNodeList list = el.SelectNodes("./ExpressionContext//ConcatenationContext");
							// Field and Table are read only when the expression has exactly one
							// ConcatenationContext. The last Id_expression becomes the field and
							// the one before it the table.
							if (list != null && list.Count == 1 && list[0] is XmlElement elem) {
								var list1 = elem.SelectNodes(".//Id_expressionContext").Cast<XmlElement>().Reverse();
								XmlElement id = list1.ElementAtOrDefault(0);
								if (id != null)
									info.Field = Dequote(id.GetAttribute("value"));
								XmlElement id1 = list1.ElementAtOrDefault(1);
								if (id1 != null)
									info.Table = Dequote(id1.GetAttribute("value"));
							}
							info.Name = info.Field;
							XmlElement elem1 = el.SelectSingleNode("./Column_aliasContext/IdentifierContext") as XmlElement;
							if (elem1 != null) {
								info.IsAlias = true;
								info.Name = Dequote(elem1.GetAttribute("value"));
							}
							return info;
						}).ToList();
					} else if (_parserType == ParserType.PostgreSql) { // PostgreSQL
						_columns = _xml.SelectNodes("//Opt_target_listContext/Target_listContext/Target_labelContext").Cast<XmlElement>().Select(el =>
						{
							SqlColumn info = new SqlColumn();
							XmlElement elem1 = el.SelectSingleNode("./A_exprContext") as XmlElement;
							if (elem1 != null) {
								info.Expression = elem1.GetAttribute("value");
								XmlNodeList list = elem1.SelectNodes(".//A_expr_caretContext");
								// With exactly one A_expr_caret, an IndirectionContext marks a
								// dotted name. The first IdentifierContext under its parent is the
								// table, and the one inside it is the field; without indirection,
								// the lone identifier is the field.
								if (list != null && list.Count == 1 && list[0] is XmlElement elem2) {
									XmlElement elem3 = elem2.SelectSingleNode(".//IndirectionContext") as XmlElement;
									if (elem3 != null) {
										info.Table = Dequote((elem3.SelectSingleNode("..//IdentifierContext") as XmlElement)?.GetAttribute("value") ?? "");
										info.Field = Dequote((elem3.SelectSingleNode(".//IdentifierContext") as XmlElement)?.GetAttribute("value") ?? "");
									} else {
										info.Field = Dequote((elem2.SelectSingleNode(".//IdentifierContext") as XmlElement)?.GetAttribute("value") ?? "");
									}
								}
							}
							info.Name = info.Field;
							XmlElement elem = el.SelectSingleNode("./CollabelContext") as XmlElement;
							if (elem != null) {
								info.IsAlias = true;
								info.Name = Dequote(elem.GetAttribute("value"));
							}
							return info;
						}).ToList();
					}
					else if (_parserType == ParserType.Sqlite) { // SQLite
						_columns = _xml.SelectNodes("//Select_coreContext/Result_columnContext").Cast<XmlElement>().Select(el =>
						{
							SqlColumn info = new SqlColumn();
							info.Expression = (el.SelectSingleNode("./ExprContext") as XmlElement)?.GetAttribute("value") ?? "";
							// Table and column name are read only as direct children of the item's
							// ExprContext, so they are left unset for nested expressions.
							XmlElement elem = el.SelectSingleNode("./ExprContext/Table_nameContext") as XmlElement;
							if (elem != null)
								info.Table = Dequote(elem.GetAttribute("value"));
							XmlElement elem1 = el.SelectSingleNode("./ExprContext/Column_nameContext") as XmlElement;
							if (elem1 != null)
								info.Field = Dequote(elem1.GetAttribute("value"));
							info.Name = info.Field;
							XmlElement elem2 = el.SelectSingleNode("./Column_aliasContext") as XmlElement;
							if (elem2 != null) {
								info.IsAlias = true;
								info.Name = Dequote(elem2.GetAttribute("value"));
							}
							return info;
						}).ToList();
					}
				}
				catch (Exception e) {
					Error = e.Message;
				}
				return _columns;
			}
		}

		/// <summary>
		/// Get expression
		/// </summary>
		/// <param name="value">Alias name or field</param>
		/// <param name="expression">Column expression</param>
		public bool GetScript(string value, ref string expression, ref string table, ref string field, ref bool isAlias)
		{
			expression = "";
			table = "";
			field = "";
			isAlias = false;
			try {
				if (_result == null)
					throw new Exception("Failed to parse SQL");
				if (IsUnion)
					throw new Exception("SQL contains UNION operator.");
				// Reading Columns may compute and cache the column list on first use, and it
				// returns null on failure; the null-conditional turns that into no match.
				var info = Columns?.FirstOrDefault(c => c.Name == Dequote(value));
				if (info != null) {
					expression = info.Expression;
					table = info.Table;
					field = info.Field;
					isAlias = info.IsAlias;
					return true;
				}
			} catch (Exception e) {
				Error = e.Message;
			}
			return false;
		}
	}
}
