using System.IO;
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
        File.WriteAllText(file, File.ReadAllText(file).Replace("Version=\"" + AGPVars.ProductFullVersion + "\"", "Version=\"23.0.1\""));
        var agp = TestEnv.NewAgp();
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
        Assert.True(common.ConvertToBoolean(agp.GetV("ImportReportProject").ToString()));
        Assert.Equal(2, agp.Project.DB._Tables.Count);
    }
}
