using System;
using System.IO;
using DORLERO;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;

// What the host and its installer do before the library runs: the registry values that point at the shipped data
// folder (app/), no windows, and a database to load.
static class TestEnv
{
    public const string General = @"Software\PHPMaker\24\Settings\General";
    public const string ProjectDefaults = @"Software\PHPMaker\24\Settings\Project";
    public static readonly string Root = FindRoot();
    public static string App => Path.Combine(Root, "app");

    static string FindRoot()
    {
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "AGP.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static string TempDir()
    {
        // A fresh GUID-named folder per call, so saved projects and database files from different
        // tests never collide.
        var dir = Path.Combine(Path.GetTempPath(), "agp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static void SetReg(string section, string name, string value)
    {
        // CreateSubKey opens the key if it exists, so repeated calls just overwrite the value;
        // HKCU needs no admin rights.
        using (var key = Registry.CurrentUser.CreateSubKey(section)) key.SetValue(name, value);
    }

    // new AGP() as the host makes it, with the install path on the shipped folder
    public static AGP NewAgp()
    {
        // These values are written before the constructor, in the same order the installer leaves
        // them for the host.
        SetReg(General, "InstallPath", App);
        SetReg(ProjectDefaults, "DefaultLanguageFile", "en-US");
        SetReg(ProjectDefaults, "LanguageFiles", "en-US");
        AGPVars.pdlg_show_progress = false;
        var agp = new AGP();
        // The finalizer is suppressed on every AGP the tests make, not only the last one.
        GC.SuppressFinalize(agp); // the host keeps its AGP: its finalizer would clear AGPVars.PROJ under a later test
        return agp;
    }

    // no error set by the last job
    public static void Ok(AGP agp) => Xunit.Assert.True(string.IsNullOrEmpty(agp.ProjErr), agp.ProjErr);

    // save the project and load it into a new AGP, as the host reopens it
    public static AGP Reopen(AGP agp, string name = "shop.pmp")
    {
        var file = Path.Combine(TempDir(), name);
        agp.Save(file);
        Ok(agp);
        var agp2 = NewAgp();
        agp2.Load(file, false);
        Ok(agp2);
        return agp2;
    }

    // a SQLite file with two tables, loaded into a new project
    public static AGP WithSqlite(out string dbFile)
    {
        dbFile = Path.Combine(TempDir(), "shop.db");
        using (var cn = new SqliteConnection("Data Source=" + dbFile))
        {
            cn.Open();
            var cmd = cn.CreateCommand();
            // The DEFAULT 'Paris' on city and NUMERIC(10,2) on amount give the loader a default
            // value and a precision to read back.
            cmd.CommandText = "CREATE TABLE customers (id INTEGER PRIMARY KEY AUTOINCREMENT, name VARCHAR(50) NOT NULL, city VARCHAR(30) DEFAULT 'Paris');" +
                "CREATE TABLE orders (id INTEGER PRIMARY KEY AUTOINCREMENT, customer_id INTEGER NOT NULL, amount NUMERIC(10,2), ordered DATE);";
            cmd.ExecuteNonQuery();
        }
        var agp = NewAgp();
        agp.LoadDb("shop", "SQLITE", dbFile, dbFile, false, "", "", "", "", "", "", "", "", "", "utf8");
        return agp;
    }
}
