using System;
using System.IO;
using DORLERO;
using Microsoft.Win32;

// The example host: does the installer's and the host's part, then one job through AGP.
//   Host <project file>      open it, show its name, database and tables, check and prepare generation, save it
//   Host <db type> <database or file> <host> <port> <user> <password> <project file>
//                            load the database into a new project and save it
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1 && args.Length != 7)
        {
            Console.WriteLine("usage: Host <project file> | Host <db type> <database or file> <host> <port> <user> <password> <project file>");
            return 2;
        }
        // the installer's part: the install path on the shipped app/ folder (AGP keeps its data path under the user's folder),
        // the project defaults
        string app = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "app"));
        Default(@"Software\PHPMaker\24\Settings\General", "InstallPath", app);
        Default(@"Software\PHPMaker\24\Settings\Project", "DefaultLanguageFile", "en-US");
        Default(@"Software\PHPMaker\24\Settings\Project", "LanguageFiles", "en-US");
        Default(@"Software\PHPMaker\24\Settings\Project", "Template", Path.Combine(app, "templates", "plain"));

        var agp = new AGP();
        string projFile = Path.GetFullPath(args[args.Length - 1]);
        if (args.Length == 1)
        {
            agp.Load(projFile, false);
            if (Failed(agp, "Load")) return 1;
            Console.WriteLine("Project: " + agp.Project.ProjName);
            Console.WriteLine("Database: " + agp.Project.DB.DBType + " " + agp.Project.DB.DBName);
            foreach (AGPTable t in agp.Project.DB._Tables)
                Console.WriteLine("Table: " + t.TblName);
            if (agp.Project.Destination == "") // the folder the user picks before generating
                agp.Project.Destination = Path.Combine(Path.GetDirectoryName(projFile), "output");
            Console.WriteLine("GenCheck: " + agp.GenCheck());
            if (Failed(agp, "GenCheck")) return 1;
            Console.WriteLine("GenScript: " + agp.GenScript());
            if (Failed(agp, "GenScript")) return 1;
        }
        else
        {
            string dbFile = File.Exists(args[1]) ? Path.GetFullPath(args[1]) : ""; // SQLite, Access
            agp.AddProj(Path.GetFileNameWithoutExtension(projFile));
            agp.LoadDb(args[1], args[0], dbFile, dbFile, false, "", "", args[2], args[3], args[4], args[5], "", "", "", "utf8");
            if (Failed(agp, "LoadDb")) return 1;
        }
        agp.Save(projFile);
        if (Failed(agp, "Save")) return 1;
        Console.WriteLine("Saved: " + projFile);
        return 0;
    }

    // what the installer writes, when not there yet
    static void Default(string section, string name, string value)
    {
        using (var key = Registry.CurrentUser.CreateSubKey(section))
            if (string.IsNullOrEmpty(key.GetValue(name) as string)) key.SetValue(name, value);
    }

    static bool Failed(AGP agp, string job)
    {
        if (string.IsNullOrEmpty(agp.ProjErr)) return false;
        Console.WriteLine(job + " failed: " + agp.ProjErr);
        return true;
    }
}
