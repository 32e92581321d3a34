using System.IO;
using System.Linq;
using DORLERO;
using Xunit;

public class ConverterTests
{
    static AGP SavedShop(out string file)
    {
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        var agp = TestEnv.WithSqlite(out _);
        System.GC.SuppressFinalize(agp);
        file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        agp.Save(file);
        TestEnv.Ok(agp);
        return agp;
    }

    [Fact]
    public void OlderMajorVersionIsConverted()
    {
        SavedShop(out var file);
        File.WriteAllText(file, File.ReadAllText(file).Replace("Version=\"" + AGPVars.ProductFullVersion + "\"", "Version=\"23.0.1\""));
        var agp = TestEnv.NewAgp();
        System.GC.SuppressFinalize(agp);
        agp.Load(file, false);
        TestEnv.Ok(agp);
        Assert.Equal(AGPVars.ProductFullVersion, agp.Project.Version);
        Assert.True(AGPVars.IsDirty);
        Assert.Equal(2, agp.Project.DB._Tables.Count);
        var copy = Directory.GetFiles(Path.GetDirectoryName(file), "*.pmp").Single(f => f != file);
        Assert.Contains("Version=\"" + AGPVars.ProductFullVersion + "\"", File.ReadAllText(copy));
    }

    [Fact]
    public void ImportReportProject()
    {
        var agp = SavedShop(out var file);
        Assert.True(agp.ImportReportProj(file));
        TestEnv.Ok(agp);
        Assert.Equal(true, agp.GetV("ImportReportProject"));
        Assert.Equal(2, agp.Project.DB._Tables.Count);
    }
}
