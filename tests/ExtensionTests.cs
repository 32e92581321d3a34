/*
 * These tests add an extension to a SQLite project and read and write its attributes at the
 * project, database, table, field and chart levels. MakeExt writes an extension folder holding
 * package.json and an XML whose defaults reach every level, and WithExt loads it into a fresh
 * project. Getters return values typed by the XML Attribute type, so Boolean gives bool, Integer
 * gives int, and an untyped attribute gives a string. Later tests cover deletion, persistence
 * through Save and Load, JSON export, and how GenCheck treats an extension of another major
 * version or a second extension of the same type.
 */
using System.IO;
using System.Linq;
using DORLERO;
using Xunit;

public class ExtensionTests
{
    /// <summary>
    /// string.Format fills {0} with the extension type. Schema has no type, so it reads back as the
    /// string main.
    /// </summary>
    const string Xml = @"<extension type=""{0}"" version=""24.0.0"">
  <Project>
    <Attribute name=""Greeting"" type=""String"" default=""Hello""/>
    <Database>
      <Attribute name=""Schema"" default=""main""/>
      <Table>
        <Attribute name=""Striped"" type=""Boolean"" default=""1""/>
        <Chart><Attribute name=""Height"" type=""Integer"" default=""300""/></Chart>
        <Field><Attribute name=""Width"" type=""Integer"" default=""10""/></Field>
      </Table>
    </Database>
  </Project>
</extension>";

    // <root>/<name>/package.json + <name>.xml, the registry's ExtensionsFolder pointing at <root>
    static string MakeExt(string root, string name, string type = "grid")
    {
        var dir = Path.Combine(root, name);
        Directory.CreateDirectory(dir);
        // The name in package.json is what later appears as the extension's Template.
        File.WriteAllText(Path.Combine(dir, "package.json"), "{\"name\":\"" + name + "\",\"version\":\"24.0.0\"}");
        File.WriteAllText(Path.Combine(dir, name + ".xml"), string.Format(Xml, type));
        // Every call writes the same registry value, so the last root written wins. A test that
        // makes several extensions must put them all under one root.
        TestEnv.SetReg(@"Software\PHPMaker\24\Extensions", "ExtensionsFolder", root);
        return dir;
    }

    static AGP WithExt()
    {
        var agp = TestEnv.WithSqlite(out _);
        // TempDir gives a new root on each call, so each project built here sees only myext.
        MakeExt(TestEnv.TempDir(), "myext");
        Assert.True(agp.AddExtension("myext", "", "myext.xml"));
        return agp;
    }

    [Fact]
    public void AddExtensionLoadsTheDefaultsOfEveryLevel()
    {
        var agp = WithExt();
        var ext = agp.Project.ExtensionItem("myext");
        Assert.Equal("myext", ext.Template); // from package.json
        Assert.True(ext.Enabled);
        Assert.Equal("Hello", agp.GetExtProjAtt("myext", "Greeting"));
        Assert.Equal("main", agp.GetExtDbAtt("myext", "Schema"));
        // Neither orders nor amount was ever set, yet both read back typed XML defaults: Boolean
        // "1" gives true and Integer "10" gives int 10.
        Assert.Equal(true, agp.GetExtTblAtt("myext", "orders", "Striped"));
        Assert.Equal(10, agp.GetExtFldAtt("myext", "orders", "amount", "Width"));
        agp.SetExtProjAtt("myext", "Greeting", "Hi");
        // Adding the extension again keeps the project value Hi instead of resetting it to Hello,
        // and it adds no second entry.
        Assert.True(agp.AddExtension("myext", "", "myext.xml")); // again: loads the XML over the known one
        Assert.Equal("Hi", agp.GetExtProjAtt("myext", "Greeting"));
        Assert.Equal(1, agp.Project.ExtensionCount);
    }

    [Fact]
    public void GetExtDefaultReadsTheXmlNotTheProject()
    {
        var agp = WithExt();
        agp.SetExtFldAtt("myext", "orders", "amount", "Width", "25");
        // The stored 25 does not affect the result. The level name matches the XML element
        // regardless of case, so both "Field" and "chart" resolve.
        Assert.Equal(10, agp.GetExtDefault("myext", "Field", "Width"));
        Assert.Equal(300, agp.GetExtDefault("myext", "chart", "Height"));
    }

    [Fact]
    public void ProjectAndDatabaseAttributes()
    {
        var agp = WithExt();
        Assert.True(agp.SetExtProjAtt("myext", "Greeting", "Hi"));
        Assert.True(agp.SetExtDbAtt("myext", "Schema", "sales"));
        Assert.Equal("Hi", agp.GetExtProjAtt("myext", "Greeting"));
        Assert.Equal("sales", agp.GetExtDbAtt("myext", "Schema"));
        // An extension name the project does not have makes the setter return false instead of
        // creating the extension.
        Assert.False(agp.SetExtProjAtt("other", "Greeting", "Hi"));
    }

    [Fact]
    public void TableAndFieldAttributesTakeTheTypeOfTheXml()
    {
        var agp = WithExt();
        // Values are passed as strings and converted by the XML type: "0" for a Boolean reads back
        // as false, and "25" for an Integer reads back as 25.
        Assert.True(agp.SetExtTblAtt("myext", "customers", "Striped", "0"));
        Assert.True(agp.SetExtFldAtt("myext", "customers", "city", "Width", "25"));
        Assert.Equal(false, agp.GetExtTblAtt("myext", "customers", "Striped"));
        Assert.Equal(25, agp.GetExtFldAtt("myext", "customers", "city", "Width"));
        // A field the table lacks makes the setter return false.
        Assert.False(agp.SetExtFldAtt("myext", "customers", "nofield", "Width", "25"));
    }

    [Fact]
    public void ChartAttributes()
    {
        var agp = WithExt();
        // LoadChart creates chart sales on orders, and its Height starts at the XML default of
        // 300.
        Assert.True(agp.LoadChart("sales", "orders"));
        Assert.Equal(300, agp.GetExtChartAtt("myext", "orders", "sales", "Height"));
        Assert.True(agp.SetExtChartAtt("myext", "orders", "sales", "Height", "450"));
        Assert.Equal(450, agp.GetExtChartAtt("myext", "orders", "sales", "Height"));
    }

    [Fact]
    public void AnAttributeTheExtensionDoesNotDefineIsAString()
    {
        var agp = WithExt();
        Assert.Null(agp.GetExtProjAtt("myext", "Color"));
        Assert.Null(agp.GetExtFldAtt("myext", "orders", "amount", "Color"));
        // An attribute the XML does not define is kept as a string, so the int 7 reads back as
        // "7".
        Assert.True(agp.SetExtFldAtt("myext", "orders", "amount", "Color", 7));
        Assert.Equal("7", agp.GetExtFldAtt("myext", "orders", "amount", "Color"));
    }

    [Fact]
    public void DeleteExtension()
    {
        var agp = WithExt();
        Assert.True(agp.DeleteExtension("myext"));
        Assert.Null(agp.Project.ExtensionItem("myext"));
        Assert.Null(agp.GetExtProjAtt("myext", "Greeting"));
        // A second delete returns false because the extension is already gone.
        Assert.False(agp.DeleteExtension("myext"));
    }

    [Fact]
    public void SettingsSurviveSaveLoadAndGoToJson()
    {
        var agp = WithExt();
        agp.SetExtProjAtt("myext", "Greeting", "Hi");
        agp.SetExtFldAtt("myext", "orders", "amount", "Width", "25");
        var dir = TestEnv.TempDir();
        var file = Path.Combine(dir, "shop.pmp");
        agp.Save(file);
        TestEnv.Ok(agp);
        var json = Path.Combine(dir, "shop.json");
        agp.SaveToJsonFile(json);
        TestEnv.Ok(agp);
        var text = File.ReadAllText(json);
        Assert.Contains("\"myext\"", text);
        // Spaces are stripped so the match does not depend on how the JSON is indented.
        Assert.Contains("\"Greeting\":\"Hi\"", text.Replace(" ", ""));

        var agp2 = TestEnv.NewAgp();
        // A fresh AGP loads the saved file, so the values asserted below come only from the .pmp.
        agp2.Load(file, false);
        TestEnv.Ok(agp2);
        Assert.Equal("Hi", agp2.GetExtProjAtt("myext", "Greeting"));
        Assert.Equal(25, agp2.GetExtFldAtt("myext", "orders", "amount", "Width"));
        // Striped was never set, so its reading of true after Load comes from the XML default.
        Assert.Equal(true, agp2.GetExtTblAtt("myext", "orders", "Striped"));
    }

    // an extension of another major version: GenCheck asks whether to remove it (and its folder)
    [Fact]
    public void IncompatibleExtensionIsRemovedOnlyOnYes()
    {
        // The same scenario runs for both answers, each on its own project and temporary folder.
        foreach (var answer in new[] { "No", "Yes" })
        {
            var agp = TestEnv.WithSqlite(out _);
            var dir = MakeExt(TestEnv.TempDir(), "old");
            // This rewrites the XML that MakeExt wrote, replacing version 24.0.0 with 23.0.0 so
            // the extension is of another major version.
            File.WriteAllText(Path.Combine(dir, "old.xml"), string.Format(Xml, "grid").Replace("24.0.0", "23.0.0"));
            // The js subfolder makes the extension folder non-empty, so the Yes case shows that a
            // folder with content is removed.
            Directory.CreateDirectory(Path.Combine(dir, "js"));
            Assert.True(agp.AddExtension("old", "", "old.xml"));
            agp.Project.Template = Path.Combine(TestEnv.App, "templates", "plain");
            agp.Project.Destination = TestEnv.TempDir();
            // Removing the default handler keeps a real dialog from opening. The lambda answers
            // with the index of the chosen word in the comma-separated Buttons list.
            agp.Progress.ShowDialog3Handler -= agp.Progress.ShowDialog3;
            agp.Progress.ShowDialog3Handler += (s, e) => e.Result = e.Buttons.Split(',').ToList().IndexOf(answer);
            agp.GenCheck();
            // With No the extension entry and its folder both stay, and with Yes both are gone.
            Assert.Equal(answer == "No", agp.Project.ExtensionItem("old") != null);
            Assert.Equal(answer == "No", Directory.Exists(dir));
        }
    }

    [Fact]
    public void ASecondExtensionOfTheSameTypeIsDisabledAtGeneration()
    {
        var agp = TestEnv.WithSqlite(out _);
        var root = TestEnv.TempDir();
        MakeExt(root, "first");
        MakeExt(root, "second");
        // third is of type menu, while first and second share the type grid.
        MakeExt(root, "third", "menu");
        Assert.True(agp.AddExtension("first", "", "first.xml"));
        Assert.True(agp.AddExtension("second", "", "second.xml"));
        Assert.True(agp.AddExtension("third", "", "third.xml"));
        agp.Project.Template = Path.Combine(TestEnv.App, "templates", "plain");
        agp.Project.Destination = TestEnv.TempDir();
        // GenCheck keeps the first-added grid extension enabled, disables the second one, and
        // leaves the menu extension alone.
        agp.GenCheck();
        Assert.True(agp.Project.ExtensionItem("first").Enabled);
        Assert.False(agp.Project.ExtensionItem("second").Enabled);
        Assert.True(agp.Project.ExtensionItem("third").Enabled);
    }
}
