/*
 * Sets up the generator's shared environment when an AGP is built, storing product identity,
 * registry key paths and working folders in the static AGPVars and common members that other code
 * reads. The constructor runs in a fixed order: it reads version parts from the executing
 * assembly's file version, builds the registry paths and only then reads HKCU values, and
 * refreshes the local app data folder from a common copy when the package.json versions differ. It
 * then creates the user's document folders and a new AGPProject, and calls LoadDefault followed by
 * LoadBootstrapSettings. LoadBootstrapSettings writes theme style values into properties through
 * GetV/SetV, using theme.diff to decide which older values may be replaced. The rest of the file
 * declares nested helper types and per-instance state fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Net;

namespace DORLERO {
    public partial class AGP {
        // Generate Project Properties

        // Constructor
        public AGP() {
            AGPVars.SystemObjectName = "SYSTEMFUNCTIONS";
            AGPVars.StringBuilderName = "StringBuilder";
            // Version parts come from the file version resource of the running assembly's file,
            // not from its assembly version.
            FileVersionInfo fvinfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            int majorver = fvinfo.FileMajorPart,
                minorver = fvinfo.FileMinorPart,
                buildver = fvinfo.FileBuildPart;
            AGPVars.ProductMetaVersion = common.GetMetaVersion(majorver);
            AGPVars.ProductMajorVersion = majorver.ToString();
            AGPVars.ProductMinorVersion = minorver.ToString();
            AGPVars.ProductRevisionVersion = buildver.ToString();
            // ProductFullVersion is read only after the major, minor and revision parts above have
            // been stored.
            AGPVars.ProjectFileVersion = AGPVars.ProductFullVersion;
            AGPVars.TemplateVersion = AGPVars.ProductFullVersion;
            AGPVars.ProjectType = "PHP";
            AGPVars.ProjectExt = "pmp";
            AGPVars.ProductCode = "PHP";
            AGPVars.ProductName = "PHPMaker";
            AGPVars.ProductDispName = "PHPMaker";
            sDefaultExt = "php";
            sDefaultPage = "index." + sDefaultExt;

            // Every product key nests under Software\ProductName; the Settings subtree below it is
            // also split by product version.
            string regSection = "Software\\" + AGPVars.ProductName;
            common.reg_Section_Base = regSection;
            common.reg_Section_Base_TeamEncryptionKeys = regSection + "\\TeamEncryptionKeys";
            common.reg_Section_Settings = regSection + "\\" + AGPVars.ProductVersion + "\\Settings";
            common.reg_Section_Settings_General = common.reg_Section_Settings + "\\General";
            common.reg_Section_Settings_EncryptionKeys = common.reg_Section_Settings + "\\EncryptionKeys";
            common.reg_Section_Settings_Project = common.reg_Section_Settings + "\\Project";
            common.reg_Section_Settings_Database = common.reg_Section_Settings + "\\Database";
            common.reg_Section_Settings_Table = common.reg_Section_Settings + "\\Table";
            common.reg_Section_Settings_Chart = common.reg_Section_Settings + "\\Chart";
            common.reg_Section_Settings_Trendline = common.reg_Section_Settings + "\\Trendline";
            common.reg_Section_Settings_Field = common.reg_Section_Settings + "\\Field";
            common.reg_Section_AdvancedFilters = "Software\\" + AGPVars.ProductName + "\\" + AGPVars.ProductVersion + "\\AdvancedFilters";
            common.reg_Section_Extensions = "Software\\" + AGPVars.ProductName + "\\" + AGPVars.ProductVersion + "\\Extensions";
            // The ODBC keys are fixed system locations and do not depend on the product name or
            // version.
            common.reg_Section_ODBC = "Software\\ODBC\\ODBC.INI";
            common.reg_Section_ODBCINST = "Software\\ODBC\\ODBCINST.INI";
            // Every registry path above must be assigned before this first read. An empty
            // InstallPath triggers CopyFromLocalMachine before any of the later HKCU values are
            // read.
            string installPath = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "InstallPath");
            Progress = new AGPStatus();
            if (String.IsNullOrEmpty(installPath)) {
                CopyFromLocalMachine();
            }
            // A stored AppDataPath takes priority; otherwise the folder is the user's roaming
            // ApplicationData plus the product name.
            string appDataPath = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "AppDataPath");
            if (String.IsNullOrEmpty(appDataPath)) {
                AGPVars.AppDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                AGPVars.AppDataFolder = common.CombinePath(AGPVars.AppDataFolder.Trim(), AGPVars.ProductName);
            } else {
                AGPVars.AppDataFolder = appDataPath;
            }
            common.ForceFolder(AGPVars.AppDataFolder);
            string commonAppDataPath = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "AppDataPathCommon");
            // The common app data folder is used only when it holds a package.json.
            if (File.Exists(common.CombinePath(commonAppDataPath, "package.json"))) {
                if (File.Exists(common.CombinePath(AGPVars.AppDataFolder, "package.json"))) {
                    string ver1 = common.GetJsonFileAttribute(common.CombinePath(commonAppDataPath, "package.json"), "version");
                    string ver2 = common.GetJsonFileAttribute(common.CombinePath(AGPVars.AppDataFolder, "package.json"), "version");
                    // Any difference between the two versions counts, not only an older local
                    // copy. For example, common "2.1" against local "2.0" returns non-zero, so the
                    // local package.json is deleted and the full copy below runs.
                    if (CheckVersion(ver1, ver2, true) != 0)
                        File.Delete(common.CombinePath(AGPVars.AppDataFolder, "package.json"));
                }
                // A missing local package.json, whether it never existed or was just deleted,
                // forces a full copy.
                if (!File.Exists(common.CombinePath(AGPVars.AppDataFolder, "package.json"))) {
                    // Copy app data files from common app data path
                    AGPVars._STATUS.ShowProgress(AGPVars.ProductDispName + " - Copying app data files");
                    // The progress total is the count of files in every subfolder, searched
                    // recursively and in parallel, plus the files directly in the root. Top-level
                    // files are not included in the SelectMany, so they are added separately.
                    AGPVars.pdlg_total_file_count = new DirectoryInfo(commonAppDataPath) // get total files to be copied
                        .EnumerateDirectories()
                        .AsParallel()
                        .SelectMany(di => di.EnumerateFiles("*.*", SearchOption.AllDirectories))
                        .Count() + new DirectoryInfo(commonAppDataPath).EnumerateFiles().Count(); // and the files at its top
                    AGPVars.pdlg_file_count = 0;
                    AGPVars.pdlg_root_folder = commonAppDataPath;
                    CopyAllFilesAndFolders(commonAppDataPath, AGPVars.AppDataFolder, true);
                    // The shared progress counters are reset after the copy so later progress
                    // displays start from zero.
                    AGPVars.pdlg_total_file_count = 0;
                    AGPVars.pdlg_file_count = 0;
                    AGPVars._STATUS.CloseProgress();
                }
            }
            common.reg_ValueKey = "Template";
            string sTemplate = common.LoadRegValue("HKCU", common.reg_Section_Settings_Project, common.reg_ValueKey);

            // The project root is Documents\ProductName, with Backup and Report subfolders created
            // under it.
            AGPVars.PersonalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            AGPVars.RootFolder = AGPVars.PersonalFolder;
            AGPVars.RootFolder = common.CombinePath(AGPVars.RootFolder.Trim(), AGPVars.ProductName);
            common.ForceFolder(AGPVars.RootFolder);
            AGPVars.BackupFolder = common.CombinePath(AGPVars.RootFolder, "Backup");
            common.ForceFolder(AGPVars.BackupFolder);
            AGPVars.ReportFolder = common.CombinePath(AGPVars.RootFolder, "Report");
            common.ForceFolder(AGPVars.ReportFolder);
            // The project must exist before LoadDefault and LoadBootstrapSettings run. Because the
            // theme pass runs second with load defaulting to true, its values overwrite matching
            // defaults.
            AGPVars.PROJ = new AGPProject();
            LoadDefault();
            LoadBootstrapSettings();
        } // end constructor

        // Destructor
        ~AGP()
        {
            // Clears the static shared project reference when this instance is finalized.
            AGPVars.PROJ = null;
        }

        /// <summary>
        /// With load true (the default), cv stays 0 and every non-empty theme value is applied.
        /// With load false, fileVersion is compared with the project file version. A result of -1
        /// reads theme.diff, -2 falls back to a full load, and any other result only fills
        /// properties whose current value is empty.
        /// </summary>
        void LoadBootstrapSettings(bool load = true, string fileVersion = "")
        {
            // theme.diff
            var dic = new Dictionary<string, AGThemeSetting>();
            string themeFolder = common.LoadRegDefault("ThemeFolder");
            int cv = load ? 0 : CheckVersion(fileVersion, AGPVars.ProjectFileVersion, false);
            if (cv == -1) { // file version < project version
                string sFile = common.CombinePath(themeFolder, "theme.diff");
                if (File.Exists(sFile)) {
                    string[] lines = File.ReadAllLines(sFile);
                    foreach (string line in lines) {
                        // Matches diff lines that begin with + or -, then whitespace, then a style
                        // tag. Group 1 is the sign, group 2 the id, and group 3 the HTML-decoded
                        // value. For example, a line starting with - whose value is "a&amp;b"
                        // records OldValue "a&b" for that id.
                        var match = Regex.Match(line, @"^(\+|-)\s+<style\s+id=""([\s\S]*?)""\s+value=""([\s\S]*?)""");
                        if (match.Success) {
                            string id = match.Groups[2].Value;
                            string value = WebUtility.HtmlDecode(match.Groups[3].Value);
                            // A + line and a - line for the same id merge into one entry, so both
                            // values are kept whatever their order.
                            if (match.Groups[1].Value == "+") {
                                if (dic.ContainsKey(id)) {
                                    dic[id].NewValue = value;
                                } else {
                                    var st = new AGThemeSetting();
                                    st.Name = id;
                                    st.NewValue = value;
                                    dic.Add(id, st);
                                }
                            } else if (match.Groups[1].Value == "-") {
                                if (dic.ContainsKey(id)) {
                                    dic[id].OldValue = value;
                                } else {
                                    var st = new AGThemeSetting();
                                    st.Name = id;
                                    st.OldValue = value;
                                    dic.Add(id, st);
                                }
                            }
                        }
                    }
                }
            } else if (cv == -2) {
                load = true;
            }
            // The files are applied in this order, so when a full load is done, bootstrap.xml
            // overrides adminlte.xml for any id they share. A missing file is skipped.
            string[] files = new string[] { "adminlte.xml", "bootstrap.xml" }; // Common settings
            foreach (string file in files) {
                string xmlfile = common.CombinePath(themeFolder, file);
                // Any exception while loading or applying a file is swallowed, and that file's
                // remaining entries are skipped.
                if (File.Exists(xmlfile))
                    try {
                        var xmld = new XmlDocument();
                        xmld.Load(xmlfile);
                        XmlNodeList xnl = common.SelectNodes(xmld.DocumentElement, "//theme/style");
                        foreach (XmlNode xn in xnl) {
                            string nodeName = common.GetNodeAtt(xn, "id");
                            string nodeValue = common.GetNodeAtt(xn, "value");
                            if (!String.IsNullOrEmpty(nodeName) && !String.IsNullOrEmpty(nodeValue)) {
                                string currValue = Convert.ToString(this.GetV(nodeName)); // Get value from Project Properties Dialog
                                AGThemeSetting st;
                                // Overwrites when doing a full load, when the property is empty,
                                // or when the current value equals the diff's old value, meaning
                                // it still holds the previous default. For example, with "-
                                // value=dark" in the diff and a current value of "dark", the value
                                // from this XML file is applied. The value written is always the
                                // XML value.
                                if (load || String.IsNullOrEmpty(currValue) || (dic.TryGetValue(nodeName, out st) && st.OldValue == currValue))
                                    this.SetV(nodeName, nodeValue);
                            }
                        }
                    } catch {}
            }
            // Preset settings
            string presetTheme = !String.IsNullOrEmpty(Project.ApplicationTheme) ? Project.ApplicationTheme : common.LoadRegValue("HKCU", common.reg_Section_Settings_Project, "ApplicationTheme"); // Always read from Project Properties Dialog/registry
            // The preset file is processed after the common files, so its values override them for
            // shared ids under the same overwrite rule. A missing or malformed preset file throws
            // inside the try, and nothing from it is applied.
            if (!String.IsNullOrEmpty(presetTheme)) {
                // The file name is the theme name in lower case with ".xml", looked up in the
                // theme folder.
                string presetxml = common.CombinePath(themeFolder, presetTheme.ToLowerInvariant() + ".xml");
                try {
                    var xmld = new XmlDocument();
                    xmld.Load(presetxml);
                    XmlNodeList xnl = common.SelectNodes(xmld.DocumentElement, "//theme/style");
                    foreach (XmlNode xn in xnl) {
                        string nodeName = common.GetNodeAtt(xn, "id");
                        string nodeValue = common.GetNodeAtt(xn, "value");
                        if (!String.IsNullOrEmpty(nodeName) && !String.IsNullOrEmpty(nodeValue)) {
                            string currValue = Convert.ToString(this.GetV(nodeName));
                            AGThemeSetting st;
                            if (load || String.IsNullOrEmpty(currValue) || (dic.TryGetValue(nodeName, out st) && st.OldValue == currValue))
                                this.SetV(nodeName, nodeValue);
                        }
                    }
                } catch {}
            }
        }

        /// <summary>
        /// Holds the previous and new value of one style id taken from theme.diff, keyed by that id
        /// in LoadBootstrapSettings.
        /// </summary>
        private class AGThemeSetting
        {
            public string Name = String.Empty;
            /// <summary>
            /// Stays null when the diff has no line of that sign for the id. A null never equals a
            /// non-empty current value in the overwrite check.
            /// </summary>
            public string OldValue = null;
            public string NewValue = null;
        }

        // Synchronization item
        private class AGSyncItem
        {
            public string ItemAction = String.Empty; // A(dd), U(pdate), R(emove), R(e)N(ame), I(gnore)
            public string ItemType = String.Empty; // T(able), F(ield)
            public string ItemTableName = String.Empty; // Existing table used by Add, Update, Remove actions
            public string ItemFieldName = String.Empty; // Field name used by Add, Update, Remove actions
            public string ItemMessage = String.Empty; // Message used by Add, Update, Remove actions
            public string ItemNewTableName = String.Empty; // New Table name used by RenameTable
            public string ItemNewFieldName = String.Empty; // New Field name used by RenameField
        } // end class SyncItem

        // JS support
        public struct AGJSScript
        {
            public string JSID;
            public string JSDefaultMsg;
            public string JSScript;

            /// <summary>
            /// A default struct leaves these strings null; this factory sets them to empty instead.
            /// </summary>
            public static AGJSScript CreateInstance()
            {
                AGJSScript st = new AGJSScript();
                st.JSID = String.Empty;
                st.JSDefaultMsg = String.Empty;
                st.JSScript = String.Empty;
                return st;
            }
        } // end struct AGJSScript

        public struct AGJSCtrl
        {
            public string JSCtrlID;
            public string JSCtrlType;
            public string JSCtrlIFile; // Un-parsed include file
            public string JSCtrlFormScript; // Form function name (preset)
            public string JSCtrlParm; // Parm
            public Int16 JSCtrlJSCnt;
            public AGJSScript[] JSCtrlScript; // Function name/Default Message pairs (preset)

            /// <summary>
            /// JSCtrlJSCnt stays 0 and JSCtrlScript stays null; callers must create the array
            /// before storing scripts.
            /// </summary>
            public static AGJSCtrl CreateInstance()
            {
                AGJSCtrl st = new AGJSCtrl();
                st.JSCtrlID = String.Empty;
                st.JSCtrlType = String.Empty;
                st.JSCtrlIFile = String.Empty;
                st.JSCtrlFormScript = String.Empty;
                st.JSCtrlParm = String.Empty;
                return st;
            }
        } // end struct AGJSCtrl

        List<string> objNodeJsScript = new List<string>(); // NodeJs
        List<string> ExceptionFileList = new List<string>();
        List<string> objNodeJsBatchScript = new List<string>();
        List<AGSyncItem> SyncList = new List<AGSyncItem>(); // Synchronization list

        string sDBConnStr = "";
        object sDb = null;
        object sHost = null;
        object sPass = null;
        object sUser = null;
        string sPort = "";
        string sDefaultUrl = "";
        string sDefaultPage = "";
        string sDefaultExt = "";
        string sUserfile = "";
        string sArName = "";
        int iArIdx = 0;

        List<string> objContent = new List<string>();
        List<string> objScript = new List<string>();
        List<string> objScriptOut = new List<string>();

        int script_cnt = 0;
        int script_cnt_all = 0;
        int gen_file_count = 0;

        XmlDocument m_extXml = new XmlDocument();

        string sLangFile = "";
        string sDefaultLangFile = "";
        string sKeywordFile = "";

        // JS support
        int m_JSCount = 0;
        /// <summary>
        /// Starts null, with m_JSCount at zero.
        /// </summary>
        AGJSCtrl[] m_JSCtrl = null;

        List<string> FileCacheList = new List<string>();
    } // end partial class AGP
}
