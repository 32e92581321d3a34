using System.IO;
using DORLERO;
using Xunit;

public class StartTests
{
    [Fact]
    public void OpenSaveRoundTrip()
    {
        var agp = TestEnv.WithSqlite(out var db);
        TestEnv.Ok(agp);
        var file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        agp.Save(file);
        TestEnv.Ok(agp);
        var agp2 = TestEnv.NewAgp();
        agp2.Load(file, false);
        TestEnv.Ok(agp2);
        Assert.Equal(2, agp2.Project.DB._Tables.Count);
    }
}
