using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DORLERO;
using MySqlConnector;
using Xunit;

// Schema synchronisation on MariaDB (database agp_i11, made afresh by each test): CheckDB/CheckTable count the changes,
// Load(file, true) and the Sync* jobs apply them.
public class SyncTests
{
    const string Db = "agp_i11";

    /// <summary>
    /// Opens a new connection per call and runs several statements separated by semicolons in one
    /// command. Passing db as "" connects with no default database, which is what dropping and
    /// creating it needs.
    /// </summary>
    static void Exec(string sql, string db = Db)
    {
        using (var cn = new MySqlConnection("Server=127.0.0.1;Port=3306;User ID=agp;Password=agp;Database=" + db))
        {
            cn.Open();
            new MySqlCommand(sql, cn).ExecuteNonQuery();
        }
    }

    // the database as the project was made from, loaded into a new project
    static AGP Fresh()
    {
        // Dropping first lets every test start from the same schema, whatever an earlier run left
        // behind.
        Exec("DROP DATABASE IF EXISTS " + Db + "; CREATE DATABASE " + Db, "");
        Exec("CREATE TABLE cust (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL, city VARCHAR(30), phone VARCHAR(20)); " +
            "CREATE TABLE ord (id INT AUTO_INCREMENT PRIMARY KEY, cust_id INT NOT NULL, amount INT, kind ENUM('x','y') NOT NULL DEFAULT 'x')");
        var agp = TestEnv.NewAgp();
        // Connects with the same host, port and credentials that Exec uses.
        agp.LoadDb(Db, "MYSQL", "", "", false, "", "", "127.0.0.1", "3306", "agp", "agp", "", "", "", "utf8");
        TestEnv.Ok(agp);
        return agp;
    }

    // the changes: a column added, a column dropped, a table added, a type changed
    static void Change() => Exec("ALTER TABLE cust ADD email VARCHAR(80); ALTER TABLE cust DROP COLUMN phone; " +
        "CREATE TABLE item (id INT PRIMARY KEY, title VARCHAR(40)); ALTER TABLE ord MODIFY amount DECIMAL(10,2), MODIFY kind ENUM('x','y','z') NOT NULL DEFAULT 'x'");

    /// <summary>
    /// Field names in the order the project holds them, which the sync tests check.
    /// </summary>
    static string[] Fields(AGP agp, string table) => agp.Project.DB.TableItem(table)._Fields.Select(f => f.FldName).ToArray();

    [Fact]
    public void CheckDbAndCheckTableCountChanges()
    {
        var agp = Fresh();
        // Straight after loading, neither the database nor a table shows any difference.
        Assert.Equal(0, agp.CheckDB());
        Assert.Equal(0, agp.CheckTable("cust"));
        Change();
        // 4 is cust's 2 (email added, phone dropped), plus ord's 1, plus the new table item.
        Assert.Equal(4, agp.CheckDB());
        TestEnv.Ok(agp);
        Assert.Equal(2, agp.CheckTable("cust"));
        Assert.Equal(1, agp.CheckTable("ord"));
        // Checking only counts, and the project keeps its old fields.
        Assert.Equal(new[] { "id", "name", "city", "phone" }, Fields(agp, "cust")); // nothing applied
        Exec("DROP TABLE ord");
        // A table dropped from the database counts as a single change.
        Assert.Equal(1, agp.CheckTable("ord")); // a table the database no longer has
        TestEnv.Ok(agp);
    }

    // Load(file, true) as the host opens a project, answering the questions with Update
    static AGP Open(string file, out string asked)
    {
        string said = null;
        var agp = TestEnv.NewAgp();
        // Removing the default handler keeps the dialog from opening. The replacement records each
        // title and answers with button index 1.
        agp.Progress.ShowDialog3Handler -= agp.Progress.ShowDialog3;
        // said stays null when nothing is asked, which the first Open relies on.
        agp.Progress.ShowDialog3Handler += (s, e) => { said += e.Title + ";"; e.Result = 1; };
        agp.Load(file, true);
        asked = said;
        return agp;
    }

    [Fact]
    public void LoadWithSyncFollowsTheDatabase()
    {
        var agp = Fresh();
        // Project-only edits that the later sync must keep.
        agp.Project.DB.TableItem("cust").FieldItem("name").FldCaption = "Customer";
        agp.Project.DB.TableItem("ord").FieldItem("kind").FldTagValues = "\"x\",\"Ex\"|\"y\",\"y\"";
        var file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        agp.Save(file);
        TestEnv.Ok(agp);
        TestEnv.Ok(Open(file, out string asked));
        Assert.Null(asked); // unchanged: nothing asked
        Change();
        var agp2 = Open(file, out asked);
        TestEnv.Ok(agp2);
        // All the changes are put to the user as a single question.
        Assert.Equal("Database changed;", asked);
        Assert.Equal(new[] { "id", "name", "city", "email" }, Fields(agp2, "cust"));
        Assert.Equal("Customer", agp2.Project.DB.TableItem("cust").FieldItem("name").FldCaption);
        Assert.Equal("\"x\",\"Ex\"|\"y\",\"y\"|\"z\",\"z\"", agp2.Project.DB.TableItem("ord").FieldItem("kind").FldTagValues); // labels kept, values of the database
        Assert.Equal(new[] { "id", "title" }, Fields(agp2, "item"));
        Assert.Equal(2, agp2.Project.DB.TableItem("ord").FieldItem("amount").FldNumDigits); // INT to DECIMAL: the number format follows
        // Once synced, a new check finds nothing left to do.
        Assert.Equal(0, agp2.CheckDB());
        // The sync writes its log to ReportFolder under a name that starts with the project's
        // ProjVar.
        var log = File.ReadAllText(Directory.GetFiles(AGPVars.ReportFolder, agp2.Project.ProjVar + "_*.log").Single());
        Assert.Contains("ADDED   : (Field) cust->email", log);
        Assert.Contains("DELETED : (Field) cust->phone", log);
        Assert.Contains("CHANGED : (Field) ord->amount", log);
        Assert.Contains("ADDED   : (TABLE) item", log);
    }

    [Fact]
    public void SyncCustomFollowsItsTables()
    {
        var agp = Fresh();
        // A custom view over a join, so its fields come from both tables.
        agp.LoadCustomView("cv", "SELECT c.*, o.amount FROM cust c JOIN ord o ON o.cust_id = c.id", false);
        TestEnv.Ok(agp);
        Assert.Equal(0, agp.CheckTable("cv"));
        Change();
        // 3 is c.* gaining email and losing phone, plus the type change of o.amount.
        Assert.Equal(3, agp.CheckTable("cv"));
        agp.SyncCustom("cv");
        TestEnv.Ok(agp);
        Assert.Equal(new[] { "id", "name", "city", "amount", "email" }, Fields(agp, "cv")); // added fields come last
        Assert.Equal(2, agp.Project.DB.TableItem("cv").FieldItem("amount").FldNumDigits);
        Assert.Equal(0, agp.CheckTable("cv"));
    }

    [Fact]
    public void SyncLinkTableFollowsTheLinkDatabase()
    {
        var agp = Fresh();
        // A second connection to the same database; the returned id names it when the linked table
        // is loaded.
        string dbid = agp.LoadLinkDb(Db, "MYSQL", "", "", false, "", "", "127.0.0.1", "3306", "agp", "agp", "", "", "", "utf8");
        agp.LoadLinkTable(dbid, "ord", "lnk_ord");
        TestEnv.Ok(agp);
        Assert.Equal(0, agp.CheckTable("lnk_ord"));
        Change();
        Exec("ALTER TABLE ord ADD note VARCHAR(10)"); // fields added only: no old field to map them to (MappingForm)
        // A linked table is checked against its link database in the same way as a project table.
        Assert.Equal(2, agp.CheckTable("lnk_ord"));
        agp.SyncLinkTable("lnk_ord");
        TestEnv.Ok(agp);
        Assert.Equal(new[] { "id", "cust_id", "amount", "kind", "note" }, Fields(agp, "lnk_ord"));
        Assert.Equal(2, agp.Project.DB.TableItem("lnk_ord").FieldItem("amount").FldNumDigits);
        Assert.Equal(0, agp.CheckTable("lnk_ord"));
    }

    [Fact]
    public void SyncReportFollowsItsSource()
    {
        var agp = Fresh();
        Assert.True(agp.LoadReport("rpt", "cust"));
        Change();
        // Only tables are synced here, so the report keeps its old fields and CheckDB still counts
        // 2 changes.
        agp.SynchronizeDB(false, false); // tables only
        TestEnv.Ok(agp);
        Assert.Equal(new[] { "id", "name", "city", "phone" }, Fields(agp, "rpt"));
        Assert.Equal(2, agp.CheckDB());
        // SyncReport rebuilds the report's fields from its source table cust.
        agp.SyncReport("rpt");
        Assert.Equal(new[] { "id", "name", "city", "email" }, Fields(agp, "rpt"));
        Assert.Equal(0, agp.CheckDB());
    }

    [Fact]
    public void BrokenCustomViewIsCountedAndMarked()
    {
        var agp = Fresh();
        // Selects phone, which Change drops, so the view's SQL can no longer run.
        agp.LoadCustomView("cv", "SELECT id, phone FROM cust", false);
        Change(); // phone dropped
        // The broken view counts as one change and sets no ProjErr.
        Assert.Equal(1, agp.CheckTable("cv"));
        TestEnv.Ok(agp);
        agp.SyncCustom("cv");
        TestEnv.Ok(agp);
        // The sync records the failure on the view itself rather than in ProjErr.
        Assert.NotEmpty(agp.Project.DB.TableItem("cv").TblCustomError);
    }

    [Fact]
    public void CheckDbReportsAFailedLoad()
    {
        var agp = Fresh();
        // With a wrong password, CheckDB returns 0 instead of throwing; the failure goes to
        // ProjErr, and ProjErrDb names the database that failed.
        agp.Project.DB.DBPwd = "wrong";
        Assert.Equal(0, agp.CheckDB());
        Assert.NotEmpty(agp.ProjErr);
        Assert.Equal(agp.Project.DB.DBID, agp.Project.ProjErrDb);
    }
}
