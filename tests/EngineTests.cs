/*
 * Each test builds a SQLite project through Shop and then runs conditions or script through AGP,
 * which reaches the project under the names PROJ, TABLE, FIELD and FIELDS. EvaluateCondition takes
 * the table, field and extension a condition may use as optional trailing arguments, and an empty
 * condition counts as true. DisposeEngine drops all script state, and the next call works on a
 * fresh engine.
 */
using System.IO;
using DORLERO;
using Xunit;

public class EngineTests
{
    // customers (id primary key, name) loaded from SQLite
    static AGP Shop(out AGPTable tbl, out AGPField fld)
    {
        var agp = TestEnv.WithSqlite(out _);
        TestEnv.Ok(agp);
        tbl = agp.Project.DB.TableItem("customers");
        fld = tbl.FieldItem("id");
        return agp;
    }

    [Fact]
    public void ConditionOnProjectTableAndField()
    {
        var agp = Shop(out var tbl, out var fld);
        Assert.True(agp.EvaluateCondition(""));
        Assert.True(agp.EvaluateCondition("PROJ.DB.DBType == 'SQLITE'"));
        Assert.False(agp.EvaluateCondition("PROJ.DB.DBType == 'MYSQL'"));
        Assert.True(agp.EvaluateCondition("TABLE.TblName == 'customers'", tbl));
        Assert.False(agp.EvaluateCondition("TABLE.TblName == 'orders'", tbl));
        // The && holds because id is the primary key and the table name is a non-empty string,
        // which counts as true.
        Assert.True(agp.EvaluateCondition("FIELD.FldIsPrimaryKey && TABLE.TblName", tbl, fld));
        // name is not the primary key, so the same expression on that field is false.
        Assert.False(agp.EvaluateCondition("FIELD.FldIsPrimaryKey", tbl, tbl.FieldItem("name")));
    }

    [Fact]
    public void ConditionReadsPropertyList()
    {
        var agp = Shop(out var tbl, out _);
        agp.SetV("ThemeFormGroupMarginBottom", "20");
        Assert.True(agp.EvaluateCondition("PROJ.ThemeFormGroupMarginBottom == '20'", tbl));
        // a setting the object does not have reads as ""
        Assert.False(agp.EvaluateCondition("PROJ.NoSuchSetting", tbl));
        // The strict === shows that the missing setting is the empty string itself, not just some
        // falsy value.
        Assert.True(agp.EvaluateCondition("TABLE.NoSuchSetting === ''", tbl));
    }

    [Fact]
    public void ConditionReadsExtensionSetting()
    {
        var root = TestEnv.TempDir();
        Directory.CreateDirectory(Path.Combine(root, "myext"));
        File.WriteAllText(Path.Combine(root, "myext", "package.json"), "{\"name\":\"myext\"}");
        File.WriteAllText(Path.Combine(root, "myext", "myext.xml"), "<extension type=\"myext\"><Project><Attribute name=\"Greeting\" type=\"String\" default=\"Hello\"/></Project></extension>");
        // The registry value points at root, so AddExtension looks for the myext folder under it.
        TestEnv.SetReg(@"Software\PHPMaker\24\Extensions", "ExtensionsFolder", root);
        var agp = Shop(out var tbl, out var fld);
        agp.AddExtension("myext", "", "myext.xml");
        var ext = agp.Project.ExtensionItem("myext");
        // With the extension passed as the fourth argument, PROJ resolves Greeting from the
        // extension's XML default of Hello.
        Assert.True(agp.EvaluateCondition("PROJ.Greeting == 'Hello'", tbl, fld, ext));
        Assert.False(agp.EvaluateCondition("PROJ.Greeting == 'Hi'", tbl, fld, ext));
        // the core table stands in where the extension has none
        Assert.True(agp.EvaluateCondition("TABLE.TblName == 'customers'", tbl, fld, ext));
    }

    [Fact]
    public void ExecuteThenResult()
    {
        var agp = Shop(out _, out _);
        agp.AddProjectObject();
        // The script leaves its value in a variable named result, and a JavaScript number comes
        // back as a double, so 1 + 2 + 3 compares as 6.0.
        Assert.Equal(6.0, agp.GetExecuteResult("var result = [1, 2, 3].reduce(function (a, b) { return a + b; });"));
        Assert.Equal("customers", agp.GetResult("PROJ.DB.TableItem('customers').TblName"));
        // A script value of undefined comes back to C# as null.
        Assert.Null(agp.GetResult("undefined"));
    }

    [Fact]
    public void ScriptOverFields()
    {
        var agp = Shop(out var tbl, out _);
        agp.AddFieldObjects(tbl);
        // FIELDS is an array of the table's fields in field order, so mapping their names gives
        // id, name, city.
        Assert.Equal("id,name,city", agp.GetResult("FIELDS.map(function (f) { return f.FldName; }).join(',')"));
    }

    [Fact]
    public void DisposeThenNewCall()
    {
        var agp = Shop(out _, out _);
        agp.Execute("var kept = 1;");
        agp.DisposeEngine();
        // typeof gives undefined for a variable declared before DisposeEngine, so no script global
        // survives into the new engine.
        Assert.Equal("undefined", agp.GetResult("typeof kept"));
        // Project lookups still work after the dispose, so the engine is rebuilt when it is next
        // needed.
        Assert.True(agp.EvaluateCondition("PROJ.DB.DBType == 'SQLITE'"));
    }
}
