/*
 * Checks SqlParser for each dialect number in Dialects, with the alias quotes that dialect uses.
 * ParseSQL must succeed before GetScript can look up a column by its output name and before
 * GetClause can return the clause texts. A UNION, or any statement that is not a SELECT, must
 * leave Error non-empty. One parser instance is parsed twice, so GetClause is expected to reflect
 * only the latest ParseSQL.
 */
using DORLERO;
using Xunit;

public class SqlParserTests
{
	// MS SQL (TSql), MySQL, Oracle (PlSql), PostgreSQL, SQLite, each with its quote characters
	public static readonly TheoryData<int, string, string> Dialects = new TheoryData<int, string, string> {
		{ 2, "[", "]" }, { 3, "`", "`" }, { 4, "\"", "\"" }, { 5, "\"", "\"" }, { 6, "\"", "\"" }
	};
	public static readonly TheoryData<int> Databases = new TheoryData<int> { 2, 3, 4, 5, 6 };

	[Theory, MemberData(nameof(Dialects))]
	public void ParseSQL_ReadsColumnsAndClauses(int db, string quoteStart, string quoteEnd)
	{
		// Holds a qualified column, an AS alias in the dialect's quotes and an expression aliased
		// without AS. GetClause must later return this exact text as the SELECT clause.
		string select = "o.id, name AS " + quoteStart + "n" + quoteEnd + ", price * qty total";
		var sp = new SqlParser();
		Assert.True(sp.ParseSQL("SELECT " + select + " FROM orders o WHERE o.id > 1 GROUP BY o.id, name HAVING COUNT(*) > 1 ORDER BY name;", db), sp.Error);
		string expression = "", table = "", field = "";
		bool isAlias = false;
		// An unaliased column is found by its field name, so "id" resolves to o.id with table "o"
		// and isAlias false.
		Assert.True(sp.GetScript("id", ref expression, ref table, ref field, ref isAlias));
		Assert.Equal(("o.id", "o", "id", false), (expression, table, field, isAlias));
		// A quoted alias is looked up with its quotes, yet the expression comes back as plain
		// "name" with no table.
		Assert.True(sp.GetScript(quoteStart + "n" + quoteEnd, ref expression, ref table, ref field, ref isAlias));
		Assert.Equal(("name", "", "name", true), (expression, table, field, isAlias));
		// For a computed column the expression is returned whole, and table and field stay empty.
		Assert.True(sp.GetScript("total", ref expression, ref table, ref field, ref isAlias));
		Assert.Equal(("price * qty", "", "", true), (expression, table, field, isAlias));
		Assert.Equal(3, sp.Columns.Count);
		string s = "", f = "", w = "", g = "", h = "", o = "";
		Assert.True(sp.GetClause(ref s, ref f, ref w, ref g, ref h, ref o), sp.Error);
		// The trailing semicolon is not part of the ORDER BY text, which is just "name".
		Assert.Equal(new[] { select, "orders o", "o.id > 1", "o.id, name", "COUNT(*) > 1", "name" }, new[] { s, f, w, g, h, o });
		// The same parser is reused with a lower-case HAVING and no WHERE. w must come back "", so
		// the earlier WHERE text must not carry over.
		Assert.True(sp.ParseSQL("SELECT name FROM orders GROUP BY name having COUNT(*) > 1", db), sp.Error);
		Assert.True(sp.GetClause(ref s, ref f, ref w, ref g, ref h, ref o), sp.Error);
		Assert.Equal(("", "COUNT(*) > 1"), (w, h));
	}

	[Theory, MemberData(nameof(Databases))]
	public void ParseSQL_UnionAndOtherStatements(int db)
	{
		var sp = new SqlParser();
		Assert.True(sp.ParseSQL("SELECT a FROM t UNION ALL SELECT b FROM u", db), sp.Error);
		Assert.True(sp.IsUnion);
		string s = "", f = "", w = "", g = "", h = "", o = "";
		// GetClause does not split a UNION: it returns false and sets Error.
		Assert.False(sp.GetClause(ref s, ref f, ref w, ref g, ref h, ref o));
		Assert.NotEqual("", sp.Error);
		// ParseSQL rejects a statement other than SELECT by returning false with Error set.
		Assert.False(sp.ParseSQL("UPDATE t SET a = 1", db));
		Assert.NotEqual("", sp.Error);
	}
}
