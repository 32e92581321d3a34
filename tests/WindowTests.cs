using System.IO;
using System.Linq;
using DORLERO;
using Xunit;

public class WindowTests
{
    // Opens a saved project that uses MS Access: the question "MS Access not supported" (Yes,No) goes to the test's
    // handler in place of the dialog, which clicks the given button
    static AGP LoadAccessProject(string answer, out string question)
    {
        var agp = TestEnv.WithSqlite(out _);
        var file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        agp.Save(file);
        TestEnv.Ok(agp);
        // This edit only takes effect if Save writes the attribute exactly as DBType="SQLITE".
        File.WriteAllText(file, File.ReadAllText(file).Replace("DBType=\"SQLITE\"", "DBType=\"ACCESS\""));
        var agp2 = TestEnv.NewAgp();
        string asked = null;
        // Removing the built-in handler keeps the real dialog from opening during the load.
        AGPVars._STATUS.ShowDialog3Handler -= AGPVars._STATUS.ShowDialog3;
        // The result is the answer's position in the button list: "Yes" gives 0, "No" gives 1, and
        // an unlisted answer gives -1.
        AGPVars._STATUS.ShowDialog3Handler += (s, e) => { asked = e.Title + "|" + e.Buttons; e.Result = e.Buttons.Split(',').ToList().IndexOf(answer); };
        agp2.Load(file, false);
        question = asked;
        return agp2;
    }

    [Fact]
    public void QuestionAnswerIsButtonIndex()
    {
        var agp = LoadAccessProject("Yes", out var question);
        TestEnv.Ok(agp);
        Assert.Equal("MS Access not supported|Yes,No", question);
        // Answering Yes keeps the loaded tables and switches the type to SQL Server.
        Assert.Equal("Microsoft SQL Server 2005/2008/2012", agp.Project.DB.DBType);
        Assert.NotNull(agp.Project.DB.TableItem("customers"));
        agp = LoadAccessProject("No", out _); // cancelled: the database is unloaded
        Assert.Equal("", agp.Project.DB.DBType);
        Assert.Empty(agp.Project.DB._Tables);
    }
}
