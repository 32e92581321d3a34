/*
 * These tests cover the two generation steps on a SQLite project. GenCheck reads a template's
 * control.xml, evaluates each control's cond and lists output files on the project or on each
 * table; GenScript then writes the files to Destination. Shop names the project shop and gives it
 * a fresh destination folder. Template builds a folder holding only control.xml, so a test decides
 * exactly which controls exist. The last test shows that a template of another major version is
 * refused.
 */
using System;
using System.IO;
using System.Linq;
using DORLERO;
using Xunit;

public class GenerationTests
{
    /// <summary>
    /// This is the full template from the application folder, used where a test needs the real file
    /// list.
    /// </summary>
    static readonly string Plain = Path.Combine(TestEnv.App, "templates", "plain");

    // the sample project on SQLite, named, with a destination and a template
    static AGP Shop(string template)
    {
        var agp = TestEnv.WithSqlite(out _);
        agp.Project.ProjName = "shop";
        agp.Project.Destination = TestEnv.TempDir();
        agp.Project.Template = template;
        return agp;
    }

    // a template folder holding only the given control file
    static string Template(string xml)
    {
        var dir = Path.Combine(TestEnv.TempDir(), "tpl");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "control.xml"), xml);
        return dir;
    }

    [Fact]
    public void GenCheckListsFilesOfTemplate()
    {
        var agp = Shop(Plain);
        // GenCheck returns a count, so a positive value means files were listed.
        Assert.True(agp.GenCheck() > 0);
        TestEnv.Ok(agp);
        Assert.Equal("index.php", agp.Project.ControlList.Item("index").ItemFn);
        Assert.True(agp.Project.ControlList.ItemExist("@lang_shop.en-US.xml"));
        // Table file names are the table name with its first letter raised plus the control's
        // suffix, as in Customerslist.php. The ?. turns a table without a list control into null
        // instead of throwing.
        Assert.Equal(new[] { "Customerslist.php", "Orderslist.php" }, agp.Project.DB._Tables.Select(t => t.ControlList.Item("list")?.ItemFn).OrderBy(f => f));
    }

    [Fact]
    public void GenCheckLeavesOutFalseConditions()
    {
        // login is a project-level control whose cond refers to PROJ. edit is a table control
        // named from ofile and oext, and its cond is evaluated once per table.
        var agp = Shop(Template("<PHPMaker version=\"24.0.0\">" +
            "<control id=\"index\" type=\"simple\" ifiles=\"index.php\" />" +
            "<control id=\"login\" type=\"simple\" ifiles=\"login.php\" cond=\"PROJ.SecType != 'None'\" />" +
            "<control id=\"edit\" type=\"table\" ofile=\"edit\" oext=\"php\" cond=\"TABLE.TblName == 'orders'\" /></PHPMaker>"));
        agp.GenCheck();
        TestEnv.Ok(agp);
        Assert.True(agp.Project.ControlList.ItemExist("index"));
        // The login condition is false for this project, so no login entry is listed at all.
        Assert.Null(agp.Project.ControlList.Item("login"));
        // customers fails the edit condition and matches no other table control, so its list is
        // empty.
        Assert.Equal(0, agp.Project.DB.TableItem("customers").ControlList.Count());
        Assert.Equal("Ordersedit.php", agp.Project.DB.TableItem("orders").ControlList.Item("edit").ItemFn);
    }

    // a custom file named shorter than ".php"
    [Fact]
    public void GenCheckListsShortCustomFile()
    {
        // The report control has no ifiles; which tables it applies to comes from their type and
        // report type.
        var agp = Shop(Template("<PHPMaker version=\"24.0.0\"><control id=\"custom\" type=\"report\" /></PHPMaker>"));
        agp.Project.DB.AddTable("faq");
        var faq = agp.Project.DB.TableItem("faq");
        // These three settings make faq a custom report marked for generation, so the report
        // control applies to it.
        faq.TblType = "REPORT";
        faq.TblReportType = "custom";
        faq.TblGen = true;
        agp.GenCheck();
        TestEnv.Ok(agp);
        // The listed item has no header and footer.
        Assert.False(faq.ControlList.Item("custom").ItemHasHeaderFooter);
    }

    // a copy control over a destination file that it may overwrite
    [Fact]
    public void GenScriptCopiesOverExistingFile()
    {
        // overwrite="1" lets the copy replace a file already in the destination.
        var tpl = Template("<PHPMaker version=\"24.0.0\"><control id=\"css\" type=\"copy\" ifiles=\"site.css\" overwrite=\"1\" /></PHPMaker>");
        File.WriteAllText(Path.Combine(tpl, "site.css"), "new");
        var agp = Shop(tpl);
        File.WriteAllText(Path.Combine(agp.Project.Destination, "site.css"), "old");
        // GenScript returns an empty string when it refuses, so a non-empty result means it ran.
        Assert.NotEqual("", agp.GenScript());
        TestEnv.Ok(agp);
        Assert.Equal("new", File.ReadAllText(Path.Combine(agp.Project.Destination, "site.css")));
    }

    // the host opens a saved project whose template is gone (registry default used) and generates
    [Fact]
    public void GenScriptWritesProjectJsonAndMiscFiles()
    {
        // The template is empty, so after Load the registry default set below is what gets used.
        var agp = Shop("");
        var src = TestEnv.TempDir();
        // The assignment inside WriteAllText sets the project path and creates the file in one
        // step. GenScript later copies both files to the destination.
        File.WriteAllText(agp.Project.CSS = Path.Combine(src, "site.css"), "body{}");
        File.WriteAllText(agp.Project.HeaderLogo = Path.Combine(src, "logo.png"), "png");
        Assert.True(agp.SaveLocale("en-US", "{\"decimal_point\":\".\"}"));
        var file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        agp.Save(file);
        // The registry default is set after Save but before Load, so only the reloaded project
        // sees it.
        TestEnv.SetReg(TestEnv.ProjectDefaults, "Template", Plain);
        // Project attributes named here are written as language phrases, as the projname phrase
        // asserted below shows.
        TestEnv.SetReg(TestEnv.General, "LanguageProjectAttributes", "ProjName,SyncLog"); // SyncLog: null before a sync
        try
        {
            agp = TestEnv.NewAgp();
            agp.Load(file, false);
            string json = agp.GenScript();
            TestEnv.Ok(agp);
            // GenScript returns the path of the project JSON, named after ProjName.
            Assert.Equal("shop.json", Path.GetFileName(json));
            Assert.Contains("\"shop\"", File.ReadAllText(json));
            var dest = agp.Project.Destination;
            foreach (var f in new[] { "shop.en-US.xml", "en-US.json", "site.css", "logo.png" })
                Assert.True(File.Exists(Path.Combine(dest, f)), f);
            Assert.Contains("\"decimal_point\"", File.ReadAllText(Path.Combine(dest, "en-US.json")));
            Assert.Contains("<phrase id=\"projname\" value=\"shop\" />", File.ReadAllText(Path.Combine(dest, "shop.en-US.xml")));
        }
        finally { TestEnv.SetReg(TestEnv.ProjectDefaults, "Template", ""); TestEnv.SetReg(TestEnv.General, "LanguageProjectAttributes", ""); }
    }

    [Fact]
    public void GenScriptRefusesOtherMajorVersion()
    {
        // Both a higher and a lower major version are checked.
        foreach (var v in new[] { "25.0.0", "23.0.0" })
        {
            var agp = Shop(Template("<PHPMaker version=\"" + v + "\"><control id=\"index\" type=\"simple\" ifiles=\"index.php\" /></PHPMaker>"));
            Assert.Equal("", agp.GenScript());
            // ProjErr names the template version that was rejected.
            Assert.Contains("Template version (" + v + ")", agp.ProjErr);
        }
    }
}
