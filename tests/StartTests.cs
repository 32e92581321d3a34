/*
 * Each test builds its own AGP through TestEnv.NewAgp, which first writes the current user's
 * registry values that the constructor reads. The tests therefore depend on that registry and on
 * the app/ and example/ folders. OpenSample copies the sample into a fresh temp folder, so saves
 * and exports never touch the shipped file. Load, Save and the exports report failure through
 * ProjErr rather than by throwing, which is why jobs are followed by TestEnv.Ok.
 */
using System.IO;
using System.Linq;
using DORLERO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

// The start as the example host joins it (example/Host): new AGP(), projects and defaults, the shipped sample project
// example/sample.pmp opened, saved and exported, menus, and the errors of a bad project file.
public class StartTests
{
    // a copy of the shipped sample, opened as the host opens it
    static AGP OpenSample(out string file)
    {
        // A new temp folder per call keeps the copied file and the exported a/b/c.json of one test
        // apart from the others.
        file = Path.Combine(TestEnv.TempDir(), "sample.pmp");
        File.Copy(Path.Combine(TestEnv.Root, "example", "sample.pmp"), file);
        // Set before NewAgp, because the sample names no template and is given this default when
        // it loads.
        TestEnv.SetReg(TestEnv.ProjectDefaults, "Template", Path.Combine(TestEnv.App, "templates", "plain"));
        var agp = TestEnv.NewAgp();
        // The second argument false loads without comparing to the database; SyncTests passes true
        // for that.
        agp.Load(file, false);
        TestEnv.Ok(agp);
        return agp;
    }

    [Fact]
    public void StartsOnCleanHomeAndInstalled()
    {
        // The whole key tree is removed, so the constructor below finds no install path. With
        // false, a missing key does not throw.
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\PHPMaker", false);
        // Turned off before construction so no progress window opens.
        AGPVars.pdlg_show_progress = false;
        var agp = new AGP(); // no install path: no data files
        System.GC.SuppressFinalize(agp);
        Assert.False(agp.ProjInit);
        // Without data files, no keywords and no theme settings are loaded, yet AesEncryptionKey
        // still has a value.
        Assert.Equal(0, agp.Project.Keyword.Count);
        Assert.Equal("", agp.GetV("ThemeFormGroupMarginBottom"));
        Assert.NotEmpty((string)agp.GetV("AesEncryptionKey"));
        agp = TestEnv.NewAgp(); // settings, keyword file and project defaults from app/ and the registry
        Assert.True(agp.Project.Keyword.IsKeyword("class", "PHP"));
        Assert.Equal("15", agp.GetV("ThemeFormGroupMarginBottom"));
        Assert.Equal("en-US", agp.Project.DefaultLanguageFile);
    }

    [Fact]
    public void AddsAndDeletesProject()
    {
        var agp = TestEnv.NewAgp();
        // A new project takes SecType "None" and the LanguageFiles value that NewAgp wrote to the
        // registry.
        agp.AddProj("shop");
        Assert.Equal("shop", agp.Project.ProjName);
        Assert.Equal("None", agp.Project.SecType);
        Assert.Equal("en-US", agp.Project.LanguageFiles);
        agp.DeleteProj();
        Assert.Equal("", agp.Project.ProjName);
    }

    [Fact]
    public void SavesAndLoadsDefaults()
    {
        var agp = TestEnv.NewAgp();
        agp.Project.DefaultLanguageFile = "fr-FR";
        // SaveDefault writes to the registry key under ProjectDefaults. The next NewAgp writes
        // "en-US" there again, so this value does not leak into later tests.
        agp.SaveDefault();
        Assert.Equal("fr-FR", agp.ReadRegValue("HKCU", TestEnv.ProjectDefaults, "DefaultLanguageFile"));
        agp.DeleteProj();
        // LoadDefault reads the value back after DeleteProj has cleared the project.
        agp.LoadDefault();
        Assert.Equal("fr-FR", agp.Project.DefaultLanguageFile);
    }

    [Fact]
    public void GetsAndSetsProjectSettings()
    {
        var agp = TestEnv.NewAgp();
        // SetV converts the text to the property's type: GetV then returns the int 3, and text
        // that does not convert gives false.
        Assert.True(agp.SetV("PagerStyle", "3")); // a project property
        Assert.Equal(3, agp.GetV("PagerStyle"));
        Assert.False(agp.SetV("PagerStyle", "x"));
        agp.Project.Properties.RemoveAll(p => p.Id == "ThemeFormGroupMarginBottom"); // not in the project yet
        Assert.Equal("15", agp.GetV("ThemeFormGroupMarginBottom")); // from the Theme section
        Assert.True(agp.SetV("ThemeFormGroupMarginBottom", 20)); // a setting of settings.xml, typed by it
        Assert.Equal("20", agp.GetV("ThemeFormGroupMarginBottom"));
        Assert.True(agp.SetV("MyCount", 7)); // a new setting, typed by its value
        // The type is chosen from the runtime value, so 7 is recorded as "Integer".
        Assert.Equal("Integer", agp.Project.Properties.Single(p => p.Id == "MyCount").Type);
    }

    [Fact]
    public void Utilities()
    {
        var agp = TestEnv.NewAgp();
        // Splits on underscores: "order_items" becomes OrderItems, or orderItems in camel case.
        Assert.Equal("OrderItems", agp.PascalCase("order_items"));
        Assert.Equal("orderItems", agp.CamelCase("order_items"));
        Assert.Contains("STARTS WITH", agp.FldSrchOprs(202)); // string
        // The operators are returned as one string joined with CRLF, in this exact order.
        Assert.Equal("USER SELECT\r\n=\r\n<>\r\n<\r\n<=\r\n>\r\n>=\r\nBETWEEN", agp.FldSrchOprs(3)); // integer
        Assert.Equal(TestEnv.App, agp.ReadRegValue("HKCU", TestEnv.General, "InstallPath"));
        var ext = TestEnv.TempDir(); // the first extension folder set: the root that custom view/edit tags use
        // This key is outside what NewAgp writes, so it is cleared again at the end so that later
        // tests see no extension folder.
        TestEnv.SetReg(@"Software\PHPMaker\24\Extensions", "SourceFolder", ext);
        Assert.Equal(ext, common.GetCustomViewTagRootFolder());
        TestEnv.SetReg(@"Software\PHPMaker\24\Extensions", "SourceFolder", "");
    }

    [Fact]
    public void OpensAndSavesSample()
    {
        var agp = OpenSample(out var file);
        Assert.True(agp.IsDirty()); // the sample names no template: it gets the default one
        Assert.Equal(Path.Combine(TestEnv.App, "templates", "plain"), agp.Project.Template);
        Assert.Equal("sample", agp.Project.ProjName);
        // Tables are listed in the order the sample file holds them.
        Assert.Equal("customers,orders", string.Join(",", agp.Project.DB._Tables.Select(t => t.TblName)));
        agp.Project.DB.TableItem("customers").FieldItem("name").FldTagMaxLength = -1; // from a column of unlimited size
        agp.Project.DB.TableItem("orders").TblCaption = "Orders";
        agp.SetV("MyNote", "kept");
        // Captured before Save, so the reloaded project can be compared with the state that was
        // saved.
        var json = agp.Json();
        agp.Save(file);
        TestEnv.Ok(agp);
        // Save clears the dirty flag. The reload is also clean because the default template is now
        // stored in the file.
        Assert.False(agp.IsDirty());
        var agp2 = TestEnv.NewAgp();
        agp2.Load(file, false);
        TestEnv.Ok(agp2);
        Assert.False(agp2.IsDirty());
        Assert.Equal(json, agp2.Json()); // tables, fields, settings and lists
        Assert.Equal(-1, agp2.Project.DB.TableItem("customers").FieldItem("name").FldTagMaxLength);
    }

    [Fact]
    public void ExportsJson()
    {
        var agp = OpenSample(out var file);
        var dir = Path.GetDirectoryName(file);
        // The whole project, tables and fields included, is serialised as one JSON object.
        var jo = JObject.Parse(agp.Json());
        Assert.Equal("sample", (string)jo["ProjName"]);
        Assert.Equal("15", (string)jo["ThemeFormGroupMarginBottom"]); // settings at the top
        Assert.Equal(2, jo["DB"]["Tables"].Count());
        // JsonToFile and ProjJsonToFile report success as a bool and write exactly the text their
        // string forms return.
        Assert.True(agp.JsonToFile(Path.Combine(dir, "a.json")));
        Assert.Equal(agp.Json(), File.ReadAllText(Path.Combine(dir, "a.json")));
        Assert.True(agp.ProjJsonToFile(Path.Combine(dir, "b.json")));
        Assert.Equal(agp.ProjJson(), File.ReadAllText(Path.Combine(dir, "b.json")));
        var proj = JObject.Parse(agp.ProjJson());
        Assert.Equal("sample", (string)proj["ProjName"]);
        Assert.Equal("15", (string)proj["ThemeFormGroupMarginBottom"]); // a setting that AddProperties adds
        // ProjJson holds project-level data only, so no field entry appears in it.
        Assert.DoesNotContain("FldName", agp.ProjJson()); // no table's fields
        Assert.Contains("FldName", agp.Json());
        // SaveToJsonFile returns nothing; a failure would show up in ProjErr.
        agp.SaveToJsonFile(Path.Combine(dir, "c.json"));
        TestEnv.Ok(agp);
        Assert.Equal(agp.Json(), File.ReadAllText(Path.Combine(dir, "c.json")));
    }

    [Fact]
    public void LoadsMenus()
    {
        var agp = OpenSample(out var file);
        // The sample has one menu item per table, identified by MenuUrl.
        Assert.Equal("customers,orders", string.Join(",", agp.Project._Menus.Select(m => m.MenuUrl)));
        var menu = Path.Combine(Path.GetDirectoryName(file), "menu.xml");
        // Ids 1 and 2 here clash with the sample's two menu items, and item 2 points to item 1 as
        // its parent.
        File.WriteAllText(menu, "<Menus><Menu MenuID=\"1\" MenuText=\"Reports\" MenuGroup=\"1\" MenuSource=\"rpt\" MenuUrl=\"reports\" MenuShow=\"1\"/>" +
            "<Menu MenuID=\"2\" MenuText=\"Sales\" MenuParentID=\"1\" MenuSource=\"rpt\" MenuUrl=\"sales\" MenuShow=\"1\"/>" +
            "<MenuPhrase LanguageId=\"en-US\" MenuId=\"2\" MenuAttribute=\"MenuText\" Phrase=\"Sales\"/></Menus>");
        Assert.True(agp.LoadMenuFromXml(menu));
        var reports = agp.Project.GetMenuItemByTableName("rpt", "reports");
        var sales = agp.Project.GetMenuItemByTableName("rpt", "sales");
        Assert.Equal(3, reports.MenuId); // ids 1 and 2 taken: new ids, parent id moved along
        Assert.Equal(reports.MenuId, sales.MenuParentId);
        // The menu phrase is re-keyed to the new id, so it is looked up by sales.MenuId and not by
        // 2.
        Assert.Equal("Sales", agp.Project.Language.GetMenuPhrase("en-US", sales.MenuId.ToString(), "MenuText"));
    }

    [Fact]
    public void BadProjectFileGivesProjErr()
    {
        var dir = TestEnv.TempDir();
        var agp = TestEnv.NewAgp();
        // A missing file raises no exception: the XML serializer's message and the inner
        // FileNotFoundException end up in ProjErr.
        agp.Load(Path.Combine(dir, "missing.pmp"), false);
        Assert.StartsWith(" Message: There is an error in XML document", agp.ProjErr);
        Assert.Contains("FileNotFoundException", agp.ProjErr);
        // A well-formed file whose root element is not the expected one fails in the same way.
        File.WriteAllText(Path.Combine(dir, "notes.pmp"), "<notes/>");
        agp = TestEnv.NewAgp();
        agp.Load(Path.Combine(dir, "notes.pmp"), false);
        Assert.Contains("<notes xmlns=''> was not expected", agp.ProjErr);
        // After a failed load the project stays uninitialised.
        Assert.False(agp.ProjInit);
    }
}
