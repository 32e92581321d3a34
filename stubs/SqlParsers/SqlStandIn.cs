// Stand-in for the shared part of the five ANTLR-generated SQL lexers and parsers (MySql, PlSql, PostgreSql,
// Sqlite, TSql) that SqlParser uses; the generated grammars are not part of this repository.
// Hand-written: one tokenizer and one shallow splitter of a SELECT statement (set operators, select list,
// FROM, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT/OFFSET/FETCH/FOR). Each dialect builds from the split
// the parse tree shape that SqlParser's XPath queries read. Anything else is reported as a syntax error.
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DORLERO
{
	/// <summary>
	/// Tokenizer: names, quoted names, strings, numbers, operators and ( ) , . * ; (whitespace and comments hidden).
	/// </summary>
	public abstract class SqlStandInLexer : Lexer
	{
		public const int Name = 1, QuotedName = 2, StringLiteral = 3, Number = 4, Operator = 5, Punctuation = 6, Space = 7, Comment = 8;
		const string OperatorChars = "<>=!|&+-/%^~:";
		readonly string _text;
		int _pos, _line = 1, _column;

		protected SqlStandInLexer(ICharStream input) : base(input)
		{
			_text = input.Size > 0 ? input.GetText(Interval.Of(0, input.Size - 1)) : "";
		}

		/// <summary>Opening characters of quoted names ('[' closes with ']').</summary>
		protected virtual string NameQuotes => "\"";

		protected virtual string StringQuotes => "'";

		protected virtual bool HashComments => false;

		protected virtual bool BackslashEscapes => false;

		public override string[] RuleNames => new string[0];

		public override IVocabulary Vocabulary => Antlr4.Runtime.Vocabulary.EmptyVocabulary;

		public override string GrammarFileName => GetType().Name;

		char At(int offset) => _pos + offset < _text.Length ? _text[_pos + offset] : '\0';

		public override IToken NextToken()
		{
			int start = _pos, line = _line, column = _column, type, channel = TokenConstants.DefaultChannel;
			if (_pos >= _text.Length)
				return new CommonToken(TokenConstants.EOF, "<EOF>") { StartIndex = _pos, StopIndex = _pos - 1, Line = line, Column = column };
			char c = _text[_pos];
			if (char.IsWhiteSpace(c)) {
				while (char.IsWhiteSpace(At(0)))
					_pos++;
				type = Space;
			} else if (c == '-' && At(1) == '-' || c == '#' && HashComments) {
				while (_pos < _text.Length && _text[_pos] != '\n')
					_pos++;
				type = Comment;
			} else if (c == '/' && At(1) == '*') {
				int end = _text.IndexOf("*/", _pos + 2);
				_pos = end < 0 ? _text.Length : end + 2;
				type = Comment;
			} else if (NameQuotes.IndexOf(c) >= 0) {
				SkipQuoted(c == '[' ? ']' : c, false);
				type = QuotedName;
			} else if (StringQuotes.IndexOf(c) >= 0) {
				SkipQuoted(c, BackslashEscapes);
				type = StringLiteral;
			} else if (char.IsDigit(c) || c == '.' && char.IsDigit(At(1))) {
				_pos++;
				while (char.IsLetterOrDigit(At(0)) || At(0) == '.' || (At(0) == '+' || At(0) == '-') && (At(-1) == 'e' || At(-1) == 'E'))
					_pos++;
				type = Number;
			} else if (char.IsLetter(c) || "_@#$".IndexOf(c) >= 0) {
				while (char.IsLetterOrDigit(At(0)) || "_@#$".IndexOf(At(0)) >= 0)
					_pos++;
				type = Name;
			} else if ("(),.*;".IndexOf(c) >= 0) {
				_pos++;
				type = Punctuation;
			} else {
				_pos++;
				while (OperatorChars.IndexOf(At(0)) >= 0 && !(At(0) == '-' && At(1) == '-') && !(At(0) == '/' && At(1) == '*'))
					_pos++;
				type = Operator;
			}
			string text = _text.Substring(start, _pos - start);
			foreach (char ch in text) {
				if (ch == '\n') {
					_line++;
					_column = 0;
				} else
					_column++;
			}
			if (type == Space || type == Comment)
				channel = TokenConstants.HiddenChannel;
			return new CommonToken(type, text) { StartIndex = start, StopIndex = _pos - 1, Channel = channel, Line = line, Column = column };
		}

		// Moves past a quoted run; a doubled closing quote (or a backslash escape) stays inside
		void SkipQuoted(char close, bool backslash)
		{
			_pos++;
			while (_pos < _text.Length) {
				if (backslash && _text[_pos] == '\\')
					_pos++;
				else if (_text[_pos] == close) {
					if (At(1) != close)
						break;
					_pos++;
				}
				_pos++;
			}
			_pos = Math.Min(_pos + 1, _text.Length);
		}
	}

	/// <summary>
	/// Shallow splitter of one SELECT statement (with set operators) into the parts the dialects build their trees from.
	/// </summary>
	public abstract class SqlStandInParser : Parser
	{
		static readonly string[] Reserved = { "SELECT", "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "BY", "AS", "AND", "OR", "NOT", "NULL", "IS", "IN", "LIKE", "BETWEEN", "CASE", "WHEN", "THEN", "ELSE", "END", "DISTINCT", "ALL", "ON", "JOIN", "UNION", "EXCEPT", "INTERSECT", "MINUS", "LIMIT", "OFFSET", "FETCH", "FOR", "TRUE", "FALSE", "ASC", "DESC", "EXISTS", "TOP", "INTO" };
		static readonly string[] SetOperators = { "UNION", "EXCEPT", "INTERSECT", "MINUS" };
		static readonly string[] ClauseNames = { "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "LIMIT", "OFFSET", "FETCH", "FOR" };

		/// <summary>A select list item: the expression, the alias, and for a plain column its 1-3 dotted names.</summary>
		protected class Item
		{
			public List<IToken> Expression;
			public IToken As, Alias, Table, Dot, Field;
			public List<IToken> Prefix = new List<IToken>(); // "schema ." before the table
		}

		/// <summary>A clause: its keyword(s), its body, and the body split on top level commas.</summary>
		protected class Clause
		{
			public List<IToken> Keyword, Body, Commas;
			public List<List<IToken>> Elements;
		}

		/// <summary>One SELECT of the statement.</summary>
		protected class Part
		{
			public List<IToken> Head = new List<IToken>(); // SELECT and its modifiers
			public List<Item> Items = new List<Item>();
			public List<IToken> Commas;
			public Clause From, Where, Group, Having, Order;
			public List<IToken> Tail = new List<IToken>(); // LIMIT, OFFSET, FETCH, FOR
		}

		protected class Query
		{
			public List<Part> Parts = new List<Part>();
			public List<List<IToken>> Operators = new List<List<IToken>>();
			public List<IToken> End; // trailing semicolons
			public Clause Order => Parts.Last().Order;
			public List<IToken> Tail => Parts.Last().Tail;
		}

		protected List<IToken> All;
		IToken _eof;

		protected SqlStandInParser(ITokenStream input) : base(input)
		{
			RemoveErrorListeners();
		}

		public override string[] RuleNames => new string[0];

		public override IVocabulary Vocabulary => Antlr4.Runtime.Vocabulary.EmptyVocabulary;

		public override string GrammarFileName => GetType().Name;

		static string Upper(IToken t) => t.Type == SqlStandInLexer.Name ? t.Text.ToUpperInvariant() : "";

		static bool IsName(IToken t) => t.Type == SqlStandInLexer.QuotedName || t.Type == SqlStandInLexer.Name && !Reserved.Contains(Upper(t));

		bool Report(IToken t, string msg)
		{
			NotifyErrorListeners(t ?? _eof, msg, null);
			return false;
		}

		Query Fail(IToken t, string msg)
		{
			Report(t, msg);
			return null;
		}

		/// <summary>Splits the statement; null after reporting a syntax error.</summary>
		protected Query Split()
		{
			var stream = (BufferedTokenStream)TokenStream;
			stream.Fill();
			_eof = stream.GetTokens().Last();
			All = stream.GetTokens().Where(t => t.Channel == TokenConstants.DefaultChannel && t.Type != TokenConstants.EOF).ToList();
			var query = new Query();
			int n = All.Count;
			while (n > 0 && All[n - 1].Text == ";")
				n--;
			query.End = All.Skip(n).ToList();
			var part = new List<IToken>();
			int depth = 0;
			for (int i = 0; i < n; i++) {
				IToken t = All[i];
				if (t.Text == "(")
					depth++;
				else if (t.Text == ")" && --depth < 0)
					return Fail(t, "extraneous input ')'");
				else if (t.Text == ";")
					return Fail(t, "extraneous input ';'");
				if (depth == 0 && SetOperators.Contains(Upper(t))) {
					var op = new List<IToken> { t };
					if (i + 1 < n && (Upper(All[i + 1]) == "ALL" || Upper(All[i + 1]) == "DISTINCT"))
						op.Add(All[++i]);
					if (!AddPart(query, part, t))
						return null;
					query.Operators.Add(op);
					part = new List<IToken>();
				} else
					part.Add(t);
			}
			if (depth > 0)
				return Fail(_eof, "missing ')' at '<EOF>'");
			if (!AddPart(query, part, _eof))
				return null;
			for (int i = 0; i < query.Parts.Count - 1; i++) {
				if (query.Parts[i].Order != null || query.Parts[i].Tail.Any())
					return Fail(query.Operators[i][0], "mismatched input '" + query.Operators[i][0].Text + "' after ORDER BY or LIMIT");
			}
			return query;
		}

		bool AddPart(Query query, List<IToken> tokens, IToken next)
		{
			if (tokens.Count == 0 || Upper(tokens[0]) != "SELECT")
				return Report(tokens.FirstOrDefault() ?? next, "mismatched input '" + (tokens.FirstOrDefault() ?? next).Text + "' expecting SELECT");
			var part = new Part();
			int i = 0;
			part.Head.Add(tokens[i++]);
			while (i < tokens.Count) { // modifiers
				string word = Upper(tokens[i]);
				if (word == "DISTINCT" && i + 2 < tokens.Count && Upper(tokens[i + 1]) == "ON" && tokens[i + 2].Text == "(") {
					part.Head.AddRange(tokens.Skip(i).Take(2));
					i = SkipParentheses(tokens, i + 2, part.Head);
				} else if (word == "DISTINCT" || word == "ALL" || word == "DISTINCTROW" || word == "PERCENT")
					part.Head.Add(tokens[i++]);
				else if (word == "TOP" && i + 1 < tokens.Count) {
					part.Head.Add(tokens[i++]);
					if (tokens[i].Text == "(")
						i = SkipParentheses(tokens, i, part.Head);
					else
						part.Head.Add(tokens[i++]);
				} else if (word == "WITH" && i + 1 < tokens.Count && Upper(tokens[i + 1]) == "TIES") {
					part.Head.AddRange(tokens.Skip(i).Take(2));
					i += 2;
				} else
					break;
			}
			var list = new List<IToken>();
			var clauses = new List<Clause>();
			List<IToken> current = list;
			for (int depth = 0; i < tokens.Count; i++) {
				IToken t = tokens[i];
				depth += t.Text == "(" ? 1 : t.Text == ")" ? -1 : 0;
				string word = Upper(t);
				if (depth == 0 && ClauseNames.Contains(word)) {
					var clause = new Clause { Keyword = new List<IToken> { t }, Body = new List<IToken>() };
					if (word == "GROUP" || word == "ORDER") {
						if (i + 1 >= tokens.Count || Upper(tokens[i + 1]) != "BY")
							return Report(i + 1 < tokens.Count ? tokens[i + 1] : next, "missing BY after " + word);
						clause.Keyword.Add(tokens[++i]);
					}
					if (clauses.Any(c => Upper(c.Keyword[0]) == word))
						return Report(t, "extraneous input '" + t.Text + "'");
					clauses.Add(clause);
					current = clause.Body;
				} else
					current.Add(t);
			}
			List<List<IToken>> items = SplitList(list, out part.Commas);
			if (items.Any(item => item.Count == 0))
				return Report(list.FirstOrDefault(t => t.Text == ",") ?? next, "missing select item");
			foreach (var tokensOfItem in items) {
				var item = GetItem(tokensOfItem);
				if (item == null)
					return Report(tokensOfItem[0], "missing expression before '" + tokensOfItem[0].Text + "'");
				part.Items.Add(item);
			}
			foreach (var clause in clauses) {
				if (clause.Body.Count == 0)
					return Report(clause.Keyword.Last(), "missing expression after '" + clause.Keyword.Last().Text + "'");
				clause.Elements = SplitList(clause.Body, out clause.Commas);
				switch (Upper(clause.Keyword[0])) {
					case "FROM": part.From = clause; break;
					case "WHERE": part.Where = clause; break;
					case "GROUP": part.Group = clause; break;
					case "HAVING": part.Having = clause; break;
					case "ORDER": part.Order = clause; break;
					default: part.Tail.AddRange(clause.Keyword.Concat(clause.Body)); break;
				}
			}
			query.Parts.Add(part);
			return true;
		}

		// Adds the tokens from the "(" at index i through its ")" and returns the index after it
		static int SkipParentheses(List<IToken> tokens, int i, List<IToken> to)
		{
			int depth = 0;
			do {
				depth += tokens[i].Text == "(" ? 1 : tokens[i].Text == ")" ? -1 : 0;
				to.Add(tokens[i++]);
			} while (depth > 0 && i < tokens.Count);
			return i;
		}

		static List<List<IToken>> SplitList(List<IToken> tokens, out List<IToken> commas)
		{
			var result = new List<List<IToken>> { new List<IToken>() };
			commas = new List<IToken>();
			int depth = 0;
			foreach (IToken t in tokens) {
				depth += t.Text == "(" ? 1 : t.Text == ")" ? -1 : 0;
				if (depth == 0 && t.Text == ",") {
					commas.Add(t);
					result.Add(new List<IToken>());
				} else
					result.Last().Add(t);
			}
			return result;
		}

		// Alias: "AS x", or a trailing name after a name, ")" or literal; a plain column: 1-3 dotted names
		static Item GetItem(List<IToken> tokens)
		{
			var item = new Item();
			int n = tokens.Count;
			if (n >= 2 && Upper(tokens[n - 2]) == "AS" && (IsName(tokens[n - 1]) || tokens[n - 1].Type == SqlStandInLexer.StringLiteral)) {
				item.As = tokens[n - 2];
				item.Alias = tokens[n - 1];
				n -= 2;
			} else if (n >= 2 && IsName(tokens[n - 1])) {
				IToken before = tokens[n - 2];
				if (IsName(before) || Upper(before) == "END" || before.Text == ")" || before.Type == SqlStandInLexer.StringLiteral || before.Type == SqlStandInLexer.Number) {
					item.Alias = tokens[n - 1];
					n -= 1;
				}
			}
			if (n == 0)
				return null;
			item.Expression = tokens.Take(n).ToList();
			if (n % 2 == 1 && n <= 5 && item.Expression.Select((t, i) => i % 2 == 0 ? IsName(t) : t.Text == ".").All(ok => ok)) {
				item.Field = item.Expression[n - 1];
				if (n >= 3) {
					item.Table = item.Expression[n - 3];
					item.Dot = item.Expression[n - 2];
					item.Prefix = item.Expression.Take(n - 3).ToList();
				}
			}
			return item;
		}

		/// <summary>Makes a context holding the given tokens and contexts (lists are flattened, nulls skipped).</summary>
		protected static T N<T>(params object[] children) where T : ParserRuleContext, new()
		{
			var context = new T();
			Add(context, children);
			return context;
		}

		static void Add(ParserRuleContext context, IEnumerable children)
		{
			foreach (object child in children) {
				if (child is IToken token) {
					context.AddChild(token);
					context.Start = context.Start ?? token;
					context.Stop = token;
				} else if (child is ParserRuleContext rule) {
					rule.Parent = context;
					context.AddChild(rule);
					context.Start = context.Start ?? rule.Start;
					context.Stop = rule.Stop ?? context.Stop;
				} else if (child is IEnumerable list)
					Add(context, list);
			}
		}

		/// <summary>The elements made by make, with the commas between them.</summary>
		protected static List<object> Each<TElement>(List<TElement> elements, List<IToken> commas, Func<TElement, object> make)
		{
			var result = new List<object>();
			for (int i = 0; i < elements.Count; i++) {
				if (i > 0)
					result.Add(commas[i - 1]);
				result.Add(make(elements[i]));
			}
			return result;
		}

		protected static List<object> Each(Clause clause, Func<List<IToken>, object> make) => Each(clause.Elements, clause.Commas, make);

		/// <summary>The keyword(s) of a clause and its body made by make; null if the clause is absent.</summary>
		protected static object[] Opt(Clause clause, Func<List<IToken>, object> make) => clause == null ? null : new object[] { clause.Keyword, make(clause.Body) };

		/// <summary>The dotted names of a plain column with each name made by make.</summary>
		protected static List<object> Names(Item item, Func<IToken, object> make) => item.Expression.Select(t => t.Text == "." ? t : make(t)).ToList();
	}
}
