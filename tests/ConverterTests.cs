/*
 * Tests project loading and import through AGP, using a small SQLite-backed project that SavedShop
 * builds and saves as shop.pmp in a temporary folder. One test lowers the saved Version attribute
 * and reloads the file in a new AGP. It expects the current product version, the dirty flag, two
 * tables and a second .pmp file that carries the current version. The other tests import the saved
 * file as a report project, or write a report template zip and a .pmr file by hand and load their
 * menus into the current project.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using DORLERO;
using Xunit;

public class ConverterTests
{
    static AGP SavedShop(out string file)
    {
        var agp = TestEnv.WithSqlite(out _);
        file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        agp.Save(file);
        TestEnv.Ok(agp);
        return agp;
    }

    [Fact]
    public void OlderMajorVersionIsConverted()
    {
        SavedShop(out var file);
        // Rewrites only the exact Version attribute text that the save wrote; if the saved text
        // differs, Replace leaves the file unchanged.
        File.WriteAllText(file, File.ReadAllText(file).Replace("Version=\"" + AGPVars.ProductFullVersion + "\"", "Version=\"23.0.1\""));
        var agp = TestEnv.NewAgp();
        agp.Load(file, false);
        TestEnv.Ok(agp);
        Assert.Equal(AGPVars.ProductFullVersion, agp.Project.Version);
        Assert.True(AGPVars.IsDirty);
        Assert.Equal(2, agp.Project.DB._Tables.Count);
        // Single throws unless the folder holds exactly one .pmp file besides shop.pmp, so the
        // load must leave exactly one copy there.
        var copy = Directory.GetFiles(Path.GetDirectoryName(file), "*.pmp").Single(f => f != file);
        Assert.Contains("Version=\"" + AGPVars.ProductFullVersion + "\"", File.ReadAllText(copy));
    }

    [Fact]
    public void ImportReportProject()
    {
        var agp = SavedShop(out var file);
        Assert.True(agp.ImportReportProj(file));
        TestEnv.Ok(agp);
        // GetV returns an object, so its text goes through ConvertToBoolean.
        Assert.True(common.ConvertToBoolean(agp.GetV("ImportReportProject").ToString()));
        Assert.Equal(2, agp.Project.DB._Tables.Count);
    }

    [Fact]
    public void LoadMenuFromReportProject()
    {
        var agp = TestEnv.WithSqlite(out _);
        agp.Project.ProjName = "shop";
        agp.Project.Template = Path.Combine(TestEnv.App, "templates", "plain");
        var dir = TestEnv.TempDir();
        var zip = Path.Combine(dir, "report.zip");
        // The zip serves as the report template; its control.xml declares the control summary with
        // output file summary and extension php.
        using (var z = ZipFile.Open(zip, ZipArchiveMode.Create))
        using (var w = new StreamWriter(z.CreateEntry("control.xml").Open()))
            w.Write("<PHPReportMaker version=\"24.0.0\"><control id=\"summary\" type=\"table\" ofile=\"summary\" oext=\"php\"/></PHPReportMaker>");
        var rpt = Path.Combine(dir, "sales.pmr");
        File.WriteAllText(rpt, "<Project Product=\"PHPReportMaker\" Version=\"24.0.0\" ProjID=\"rpt1\" ProjName=\"sales\" Template=\"" + zip + "\">" +
            "<Database><Table TblName=\"sales\" TblType=\"TABLE\" TblLoaded=\"1\" TblReportType=\"summary\"/><Table TblName=\"stock\" TblType=\"TABLE\" TblLoaded=\"1\" TblReportType=\"summary\"/></Database>" +
            "<Menu MenuID=\"1\" MenuText=\"Reports\" MenuGroup=\"1\" MenuCustomUrl=\"1\" MenuShow=\"1\"/>" +
            "<Menu MenuID=\"2\" MenuParentID=\"1\" MenuText=\"Sales\" MenuUrl=\"sales\" MenuShow=\"1\"/>" +
            "<Menu MenuID=\"3\" MenuParentID=\"1\" MenuText=\"Stock\" MenuUrl=\"stock\" MenuShow=\"1\"/>" +
            "<MenuPhrase LanguageId=\"en-US\" MenuId=\"2\" MenuAttribute=\"MenuText\" Phrase=\"Sales\"/></Project>");
        Assert.True(agp.LoadMenuFromProj(rpt), agp.ProjErr);
        TestEnv.Ok(agp);
        var menus = agp.Project._Menus.Where(m => m.MenuSource == "rpt1").ToList();
        Assert.Equal(new[] { "Reports", "Sales", "Stock" }, menus.Select(m => m.MenuText));
        // The expected URL joins the menu URL sales, the control's ofile summary and its oext php:
        // sales + summary + .php.
        Assert.Equal("salessummary.php", menus.Single(m => m.MenuUrl == "sales").MenuExtUrl); // the report template's controls
        Assert.Contains(agp.Project.Controls, c => c.CtrlID == "list"); // the current template's controls again
        Assert.Contains("ProjName=\"shop\"", File.ReadAllText(rpt)); // the report file carries the project's settings
    }
}
