/*
 * Opens a project file into the shared AGPVars.PROJ state and brings it up to the running
 * product's format and defaults, reporting failure through Project.ProjErr instead of a return
 * value. Load merges settings from the "convert" XML into the project's Properties CDATA, and it
 * may run the external converter, first for a foreign file extension and then for an older file
 * version. Each conversion output is reloaded through LoadProject. It then runs a fixed chain of
 * checks that can stop the load: MS Access, Git remote URL and key, database types, related
 * project, extensions, language files and database sync. ImportReportProj reuses the same merge,
 * converter and load path for report projects, and SetDBDataTypeCompat flags databases from their
 * field types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using System.Security.Permissions;
using Newtonsoft.Json;
using System.Reflection;
using ewconvert.EWConverter;

namespace DORLERO
{
    // AGP
    public partial class AGP
    {
        // Load project and database
        public void Load(string projFile, bool Sync) {
            // A second Load on an initialised project is refused, and the message is left in
            // ProjErr for the caller to read.
            if (ProjInit) {
                Project.ProjErr = "Project already loaded.";
                    return;
                }

            // Load default settings
            LoadDefault();

            // Reset project path
            string projectFileName = projFile;
            // This path is stored before the try block, so it stays recorded even if the load
            // below fails.
            AGPVars.ProjectFileName = projectFileName; // Save for checking duplicated project if share module enabled
            try {

                string version = string.Empty; //version before conversion
                string metaversion = string.Empty;
                Project.ProjErr = string.Empty;

                // Get all settings into memory
                XmlDocument Doc = new XmlDocument();
                // Builds an in-memory list of the converter settings from the registry-named XML
                // file, or leaves it empty when the file is absent; the list is merged into the
                // project before each conversion.
                string xmlFile = common.LoadRegDefault("convert");
                List<AGPProject.AGProperty> convProperties = new List<AGPProject.AGProperty>();
                AGPProject.AGProperty convProp = null;
                if (System.IO.File.Exists(xmlFile)) {
                    Doc.Load(xmlFile);
                    XmlNodeList setting = common.SelectNodes(Doc.DocumentElement, "/ew-setting/section/setting");
                    foreach (XmlNode node in setting) {
                        string id = ((XmlElement)node).GetAttribute("id");
                        string type = ((XmlElement)node).GetAttribute("type");
                        string val = ((XmlElement)node).GetAttribute("value");
                        // A non-empty current value from GetV wins over the file's default, so
                        // settings already set after LoadDefault are carried into the converter.
                        if (!string.IsNullOrEmpty(Convert.ToString(GetV(id)))) val = Convert.ToString(GetV(id));
                        // If an id repeats in the file, the later entry only overwrites the value
                        // and the first entry's type is kept.
                        convProp = convProperties.Find(x => x.Id == id);
                        if (convProp != null){
                            convProp.Value = val;
                        } else {
                            convProp = new AGPProject.AGProperty();
                            convProp.Id = id;
                            convProp.Type = type;
                            convProp.Value = val;
                            convProperties.Add(convProp);
                        }
                    }
                }

                // Load project file
                Progress.ShowStatus2("Loading " + common.GetFileName(projectFileName) + ". Please wait...");
                // LoadProject replaces AGPVars.PROJ. When it fails it has already set ProjErr, so
                // returning here is enough.
                bool ret = LoadProject(projectFileName);
                Progress.CloseStatus();
                if (!ret) return;
                version = Project.Version;
                // metaversion keeps the version read before any conversion, and it is later passed
                // to LoadBootstrapSettings. The version variable, by contrast, is updated after
                // the extension conversion.
                metaversion = Project.Version;
                bool dirty = false;

                // Check new version
                bool cvtAppProp = Project.Version != AGPVars.ProductFullVersion;
                // A file whose extension differs from the product's own is first rewritten in
                // place with the merged settings, then converted into a new file that becomes the
                // project file. The flag cvtAppProp above compares the originally loaded version
                // with the product version and decides later whether Project.Version is
                // overwritten.
                if (common.GetFileExtension(projectFileName).ToLowerInvariant() != AGPVars.ProjectExt) { // Check file extension (save as new project file)
                    XmlDocument xd = new XmlDocument();
                    xd.Load(projectFileName);
                    XmlNode cData = common.SelectSingleNode(xd.DocumentElement, "Properties"); // Get CDATA
                    if (cData == null) { // Add Properties if not exists
                        cData = xd.CreateNode("element", "Properties", "");
                        XmlCDataSection cDataIns = xd.CreateCDataSection("[]");
                        cData.AppendChild(cDataIns);
                        xd.DocumentElement.AppendChild(cData);
                    }
                    // The Properties CDATA holds a JSON array of AGProperty objects. A Properties
                    // element created just above starts as "[]", so it deserializes to an empty
                    // list.
                    string cvProperties = ((XmlCDataSection)cData.FirstChild).Data;
                    var projProperties = JsonConvert.DeserializeObject<List<AGPProject.AGProperty>>(cvProperties);
                    foreach (var cvprp in convProperties) {
                        // Each converter setting replaces any same-Id entry, which is removed and
                        // then re-added at the end. For example, a list [A, C] merged with
                        // settings A and B becomes [C, A', B'], with values passed through
                        // common.cData2 according to their type.
                        convProp = projProperties.Find(x => x.Id == cvprp.Id);
                        if (convProp != null) {
                            projProperties.Remove(convProp);
                        }
                        convProp = new AGPProject.AGProperty();
                        convProp.Id = cvprp.Id;
                        convProp.Type = cvprp.Type;
                        convProp.Value = common.cData2(cvprp.Value, cvprp.Type);
                        projProperties.Add(convProp);
                    }
                    ((XmlCDataSection)cData.FirstChild).Data = JsonConvert.SerializeObject(projProperties); // Save settings to project file
                    // The source file itself is saved with the merged settings before the
                    // converter reads it, so the original file on disk is changed.
                    xd.Save(projectFileName);
                    Progress.ShowStatus2("Converting project to " + AGPVars.ProductDispName + " project. Please wait...");
                    ewconvert.EWConverter.Converter ecv = new ewconvert.EWConverter.Converter();
                    // The converter returns the path of the converted file. The project is
                    // reloaded from that path, and a failed load ends Load with a conversion
                    // error.
                    string projectFileName2 = ecv.ConvertProject(projectFileName, AGPVars.ProductCode, AGPVars.ProductFullVersion);
                    ret = LoadProject(projectFileName2);
                    Progress.CloseStatus();
                    if (!ret) {
                        ecv = null;
                        Project.ProjErr = "Unable to convert project file from '" + common.GetFileExtension(projectFileName) + "' to '" + AGPVars.ProjectExt + "'.";
                        return; // Wrong format
                    }
                    projectFileName = projectFileName2;
                    version = Project.Version;
                    // A converted project exists only under the new file name, so the dirty flag
                    // later marks the project as needing to be saved.
                    dirty = true; // Need to save as new file
                    ecv = null;
                }
                // Only two outcomes of CheckVersion are acted on: a result below -1 runs the
                // upgrade conversion, and exactly 2 rejects the file. Any other result continues
                // without conversion.
                int compare = CheckVersion(version, AGPVars.ProjectFileVersion, false);
                // This repeats the same settings merge and converter call as the extension branch,
                // but aimed at the current file version. It also checks that the converted file
                // exists before loading it.
                if (compare < -1) { // Convert project to latest version
                    XmlDocument xd = new XmlDocument();
                    xd.Load(projectFileName);
                    XmlNode cData = common.SelectSingleNode(xd.DocumentElement, "Properties"); // Get CDATA
                    if (cData == null) { // Add Properties if not exists
                        cData = xd.CreateNode("element", "Properties", "");
                        XmlCDataSection cDataIns = xd.CreateCDataSection("[]");
                        cData.AppendChild(cDataIns);
                        xd.DocumentElement.AppendChild(cData);
                    }
                    string cvProperties = ((XmlCDataSection)cData.FirstChild).Data;
                    var projProperties = JsonConvert.DeserializeObject<List<AGPProject.AGProperty>>(cvProperties);
                    foreach (var cvprp in convProperties) {
                        convProp = projProperties.Find(x => x.Id == cvprp.Id);
                        if (convProp != null) {
                            projProperties.Remove(convProp);
                        }
                        convProp = new AGPProject.AGProperty();
                        convProp.Id = cvprp.Id;
                        convProp.Type = cvprp.Type;
                        convProp.Value = common.cData2(cvprp.Value, cvprp.Type);
                        projProperties.Add(convProp);
                    }
                    ((XmlCDataSection)cData.FirstChild).Data = JsonConvert.SerializeObject(projProperties); // Save settings to project file
                    xd.Save(projectFileName);
                    Progress.ShowStatus2("Converting project to new version (" + AGPVars.ProductMetaVersion + "). Please wait...");
                    ewconvert.EWConverter.Converter ecv = new ewconvert.EWConverter.Converter();
                    string projectFileName2 = ecv.ConvertProject(projectFileName, AGPVars.ProductCode, AGPVars.ProductFullVersion);
                    ret = System.IO.File.Exists(projectFileName2) && LoadProject(projectFileName2);
                    Progress.CloseStatus();
                    if (!ret) {
                        Project.ProjErr = "Unable to convert project file '" + projectFileName + "' to " +
                            AGPVars.ProductDispName + " " + AGPVars.ProductFullMetaVersion + ". Please check.";
                        return;
                    }
                    // From here on the converted file is the project file, and a later reload, for
                    // example after Git key handling, reads this path.
                    projectFileName = projectFileName2;
                    dirty = true;
                    ecv = null;
                }
                else if (compare == 2) {
                    // It is not intended to open a higher version of project file by lower version of software
                    Project.ProjErr = "Project version (" + version + ") newer than software (" + AGPVars.ProductFullVersion + "). Please check.";
                    // The stored project data stays loaded in memory, but ProjErr is set and none
                    // of the remaining checks run.
                    return; // Stop if project file version is higher than version supported
                }

                // Check MS Access
                if (!CheckAccessDB()) {
                    // CheckAccessDB returns false only when the user declines to open a project
                    // that uses MS Access. The database is unloaded without setting ProjErr.
                    UnLoadDB();
                    return;
                }

                // Check if Git Remote url encrypted
                int gitRemoteUrlResult = CheckGitRemoteUrl(true);
                // A result of 1 means CheckGitRemoteUrl decrypted the remote URL after storing a
                // team key. The project file is then deserialized again from disk with that key in
                // place.
                if (gitRemoteUrlResult == 1) { // Decrypted
                    ret = LoadProject(projectFileName);
                    if (!ret) return;
                    version = Project.Version;
                } else if (gitRemoteUrlResult == -1) { // Invalid remote url or encryption key
                    UnLoadDB();
                    Project.ProjErr = "Invalid Team Encryption Key. Project is not loaded.";
                    return;
                }

                // Check database type
                if (Project.DB.DBType.ToLowerInvariant() == "odbc" || Project.DB.DBType.ToLowerInvariant() == "connectionstring") { // Check database type, force to reset database connection
                    // An ODBC or connection-string main database keeps its type name but loses
                    // host, user, password and connection string. This forces the connection to be
                    // set up again, and the comparison ignores case.
                    MessageBox.Show("Database type '" + Project.DB.DBType +"' is no longer supported. Please set up your database connection and sync the project again", "Database Type not supported", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    Project.DB.DBHost = "";
                    Project.DB.DBUID = "";
                    Project.DB.DBPwd = "";
                    Project.DB.DBConnstr = "";
                }
                // Check link database type
                foreach (AGPLinkDatabase ldb in Project.LinkDBs) {
                    if (ldb.DBType.ToLowerInvariant() == "odbc" || ldb.DBType.ToLowerInvariant() == "connectionstring") { // Check database type, force to reset database connection
                        MessageBox.Show("Database type '" + ldb.DBType + "' for the link database '" + ldb.DBName + "' is no longer supported. Please set up your database connection and sync the project again", "Database Type not supported", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        // A link database with one of these types is switched to the main
                        // database's type. It is cleared the same way as the main database.
                        ldb.DBType = Project.DB.DBType;
                        ldb.DBHost = "";
                        ldb.DBUID = "";
                        ldb.DBPwd = "";
                        ldb.DBConnstr = "";
                    }
                }

                // Check or default SMTP server
                if (string.IsNullOrEmpty(Project.SmtpServer)) {
                    // An empty SMTP server becomes localhost on port 25, and a server already set
                    // keeps its port.
                    Project.SmtpServer = "localhost";
                    Project.SmtpServerPort = 25;
                }

                // Check old color (Changed from 'Brand Primary color' to 'Button and Link color')
                string themeBrandPrimary = Convert.ToString(GetV("ThemeBrandPrimary"));
                if (!string.IsNullOrEmpty(themeBrandPrimary)) {
                    // Only a seven-character value starting with "#" is rewritten. For example,
                    // "#AABBCC" becomes "darken(#aabbcc, 6.5%)"; values already in another form
                    // are left unchanged.
                    if (themeBrandPrimary.StartsWith("#") && themeBrandPrimary.Length == 7) { // Old color (#xxxxxx)
                        SetV("ThemeBrandPrimary", "darken(" + themeBrandPrimary.ToLowerInvariant() + ", 6.5%)");
                    }
                }
                // Remove obsolete properties
                AGPProject.AGProperty projProp = Project.PropertyItem("ThemeTableHeaderBackColorFrom");
                // Both obsolete theme properties are removed from the list only when PropertyItem
                // finds them.
                if (projProp != null) Project.Properties.Remove(projProp);
                projProp = Project.PropertyItem("ThemeTableHeaderBackColorTo");
                if (projProp != null) Project.Properties.Remove(projProp);

                // Check new settings
                string themeFormGroupMarginBottom = Convert.ToString(GetV("ThemeFormGroupMarginBottom"));
                if (string.IsNullOrEmpty(themeFormGroupMarginBottom)) {
                    // A missing or empty form-group bottom margin gets the default "15".
                    SetV("ThemeFormGroupMarginBottom", "15");
                }

                // Check AppCompatVersion attribute of the related project
                string projAppRelatedProject = Project.AppRelatedProject;
                // The related project is an XML file whose root attributes are read and may be
                // updated. Any failure in this block is ignored, and the load continues.
                if (!string.IsNullOrEmpty(projAppRelatedProject)) {
                    if (System.IO.File.Exists(projAppRelatedProject)) {
                        try {
                            XmlDocument projAppRelatedProjectDoc = new XmlDocument();
                            projAppRelatedProjectDoc.Load(projAppRelatedProject);
                            XmlNode appNode = projAppRelatedProjectDoc.DocumentElement;
                            string appName = common.GetNodeAtt(appNode, "Product");
                            string appVersion = common.GetNodeAtt(appNode, "Version");
                            int mj = 0;
                            if (!string.IsNullOrEmpty(appVersion)) {
                                // The major version is the text before the first dot. For example,
                                // Version "5.2.0" gives 5, which becomes AppCompatVersion; a zero
                                // or unparsable major leaves AppCompatVersion as it was.
                                int.TryParse(appVersion.Split('.')[0], out mj);
                                if (mj > 0) Project.AppCompatVersion = mj;
                            }
                            int mjPrv = 0;
                            int.TryParse(AGPVars.ProductMajorVersion, out mjPrv);
                            string appMjPrv = common.GetNodeAtt(appNode, "AppCompatVersion");
                            // mj is reused here: a missing or non-numeric AppCompatVersion
                            // attribute parses to 0. That always differs from a positive product
                            // major version, so the file is updated.
                            int.TryParse(appMjPrv, out mj);
                            if (mjPrv != mj) {
                                ((XmlElement)appNode).SetAttribute("AppCompatVersion", mjPrv.ToString());
                                // The backup folder is built from the personal folder and the
                                // related project's Product attribute, and it is created before
                                // the backup.
                                string bkFolder = AGPVars.PersonalFolder + "\\" + appName + "\\Backup";
                                common.ForceFolder(bkFolder);
                                // The backup result is ignored, and the file is saved with the new
                                // AppCompatVersion whether or not the backup succeeded.
                                if (BackupProject(projAppRelatedProject, bkFolder, 10)) { }
                                projAppRelatedProjectDoc.Save(projAppRelatedProject); // Save
                            }
                        } catch {
                            // Ignore
                        }
                    }
                }

                // Check ScrollingTable extension
                string ext = "ScrollingTable";
                // A project using ScrollingTable is moved to FixedHeaderTable with its template
                // and XML names. Each table's property ids are renamed in place, so their values
                // are kept under the new ids.
                if (Project.ExtensionExist(ext)) {
                    AGPExtension extension = Project.ExtensionItem(ext);
                    extension.Name = "FixedHeaderTable";
                    extension.Template = "fixedheadertable.zip";
                    extension.XmlFile = "fixedheadertable.xml";
                    if (extension.PROJ != null && extension.PROJ.DB != null && extension.PROJ.DB._Tables != null) {
                        foreach (AGPExtTable tbl in extension.PROJ.DB._Tables) {
                            foreach (AGPExtension.AGExtProperty extProp in tbl.Properties) {
                                if (extProp.Id == "Scrollable") extProp.Id = "Enabled";
                                else if (extProp.Id == "ScrollWidth") extProp.Id = "TableWidth";
                                else if (extProp.Id == "ScrollHeight") extProp.Id = "TableHeight";
                            }
                        }
                    }
                }
                // Check OverlayScrollbars extension
                ext = "OverlayScrollbars";
                if (Project.ExtensionExist(ext)) {
                    AGPExtension extension = Project.ExtensionItem(ext);
                    // OverlayScrollbars stays in the project but is disabled.
                    extension.Enabled = false;
                }

                // Check AES key
                if (string.IsNullOrEmpty(Convert.ToString(GetV("AesEncryptionKey")))) SetV("AesEncryptionKey", AesEncryptionKey(256));

                // Load project settings
                AGPVars.IsDirty = dirty;
                // The dirty flag is set just above from the conversion branches only, before
                // CheckProjectID, which may save the related project file.
                CheckProjectID();
                if (cvtAppProp) {
                    // Project.Version is overwritten only when the version first loaded differed
                    // from the running product's version.
                    Project.Version = AGPVars.ProductFullVersion; // Update project application properties
                }
                // LoadBootstrapSettings receives the version read before conversion, not the
                // current Project.Version.
                LoadBootstrapSettings(false, metaversion); // Set up defaults
                if (!System.IO.Directory.Exists(Project.Template)) // Try to get from registry
                {
                    // The registry template path is used only when the folder stored in the
                    // project does not exist.
                    common.reg_ValueKey = "Template";
                    Project.Template = common.LoadRegValue("HKCU", common.reg_Section_Settings_Project, common.reg_ValueKey); // Load Project Template Path
                }
                // Update language files
                AGPVars.LanguageFolder = common.LoadRegDefault("LanguageFolder");
                // Default language file
                string langfile = Project.DefaultLanguageFile;
                // Backward compatible <= 7.0.0
                if (langfile.EndsWith(".xml")) {
                    // A default language file ending in ".xml" is replaced by the result of
                    // ConvertLanguageId against the language folder.
                    langfile = ConvertLanguageId(AGPVars.LanguageFolder, langfile);
                    Project.DefaultLanguageFile = langfile;
                }
                // Language files
                List<string> languageFiles = Project.LanguageFiles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Empty entries are already dropped by the split. Only ".xml" entries whose
                // conversion returns an empty string are counted as invalid; other names are kept
                // as written.
                List<string> validFiles = new List<string>();
                List<string> invalidFiles = new List<string>();
                foreach (string fileName in languageFiles) {
                    // Backward compatible <= 7.0.0
                    string fileName2 = fileName;
                    // For example, "en.xml,fr.xml" where only fr.xml fails gives validFiles =
                    // [converted en] and invalidFiles = ["fr.xml"].
                    if (fileName.EndsWith(".xml"))
                        fileName2 = ConvertLanguageId(AGPVars.LanguageFolder, fileName);
                    if (string.IsNullOrEmpty(fileName2))
                        invalidFiles.Add(fileName);
                    else
                        validFiles.Add(fileName2);
                }
                string langfiles = string.Join(",", validFiles);
                // If every language file was dropped or the list was empty, the default language
                // file alone becomes the list.
                if (string.IsNullOrEmpty(langfiles))
                    langfiles = langfile;
                // The property is written only when the rebuilt list differs from the current one.
                if (Project.LanguageFiles != langfiles)
                    Project.LanguageFiles = langfiles;
                // Invalid files are reported once, all together in one message, after they have
                // been removed from the list.
                if (invalidFiles.Count > 0)
                    MessageBox.Show("Language file(s) '" + string.Join(", ", invalidFiles) + "' not found and removed from project. Please fix your language files and set up again", "Missing language files", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (Project.DB != null) {
                    // Auto-sync runs only when the project enables it and the caller passed Sync
                    // as true.
                    if (Project.AutoSync & Sync) { // Check auto synchronization
                        // A non-zero CheckDB result means the database definition differs from the
                        // project.
                        int DBDefType = CheckDB(); // Get DB Type
                        if (DBDefType != 0) // If DB Type <> 0 then project is the changed
                        {
                            // p_bKeep is true when the first choice, Keep, is picked; otherwise
                            // the project is synchronized with the database.
                            AGPVars.p_bKeep = Progress.ShowStatus3("Database changed", "Do you want to keep old definition or update to new definition?", "Keep,Update") == 0; // Keep or update defaultion
                            if (!AGPVars.p_bKeep) {
                                SynchronizeDB(true, true);
                            }
                        }
                        // After sync, an error is handled only when the main database ID equals
                        // the stored ProjErrDb value. The user may then drop the project, and
                        // choosing the second option deletes it and returns.
                        if (!string.IsNullOrEmpty(Project.ProjErr)) { // Error
                            if (Project.DB.DBID == Project.ProjErrDb) { // No change
                                Progress.CloseStatus();
                                if (Progress.ShowStatus3("Load database failed", Project.ProjErr + "\r\n\r\nDo you want to continue loading project?", "Yes,No") == 1) {
                                    DeleteProj();
                                    Project.ProjErrDb = Project.ProjErr;
                                    return;
                                }
                            }
                        }
                        // In all other cases where ProjErrDb is set, both error fields are cleared
                        // and loading continues.
                        if (!string.IsNullOrEmpty(Project.ProjErrDb)) { // Clear error
                            Project.ProjErrDb = string.Empty;
                            Project.ProjErr = string.Empty;
                        }
                    }
                    // SyncMenu MUST after SynchronizeDB (Need table from database) and SyncPortableXml (AppInstanceName is sync here)
                    SyncMenu();
                    // SyncMenu and CheckTblVar run whether or not auto-sync happened, as long as
                    // the project has a database.
                    CheckTblVar(false);
                } else {
                    Project.ProjErr = "No Database Information in Project File.";
                }
                if (string.IsNullOrEmpty(Project.ProjErr)) { // No error
                    // Check for extension availability (If no extension, default to Enable)
                    if (Project.ExtensionCount == 0) {
                        // Default extensions are loaded only for an error-free project that has no
                        // extensions.
                        LoadDefaultExtensions();
                    }
                }
                // Check data type compatibility
                SetDBDataTypeCompat();
                // Check Templates (After Project loaded)
                SetupViewEditTemplates(); // Setup all templates/view
            } catch (Exception e) {
                // Any exception not handled earlier ends Load with its message in ProjErr. This
                // includes exceptions thrown by LoadProject other than InvalidOperationException.
                Project.ProjErr = e.Message;
            }
        }

        // Check MS Access db default
        private bool CheckAccessDB() {
            //MS Access check (Project)
            if (AGPVars.DBMSType(Project.DB.DBType) == EwBuildVars.DBType.MSAccess) // MS Access
            {
                // The main database is checked first; declining here returns false before any link
                // database is looked at. Accepting switches it to the SQL Server type string and
                // clears the connection details so they must be entered again.
                int ret = Progress.ShowStatus3("MS Access not supported", "MS Access is not supported any more, it is recommended that you upsize your Access database to SQL Server. Do you want to open the project anyway?", "Yes,No");
                if (ret == 0) { // Open project, set to SQL Server
                    Project.DB.DBType = "Microsoft SQL Server 2005/2008/2012";
                    Project.DB.DBHost = "";
                    Project.DB.DBUID = "";
                    Project.DB.DBPwd = "";
                    Project.DB.DBConnstr = "";
                } else { // Cancel
                    return false;
                }
            }
            //MS Access check (Link Databases)
            List<string> accList = new List<string>();
            foreach (AGPLinkDatabase ldb in Project.LinkDBs) {
                if (AGPVars.DBMSType(ldb.DBType) == EwBuildVars.DBType.MSAccess) // MS Access
                {
                    // For each MS Access link database, the user first chooses between removing
                    // its linked tables and keeping it. Keeping leads to a second prompt to
                    // convert it to SQL Server or cancel the whole load.
                    int ret = Progress.ShowStatus3("MS Access not supported", "MS Access is not supported any more, Do you want to remove the linked tables for link database '" + ldb.DBName + "'?", "Yes,No");
                    if (ret == 0) { // Remove linked tables
                        accList.Add(ldb.DBID);
                    } else { // Keep / Open project
                        ret = Progress.ShowStatus3("MS Access not supported", "MS Access is not supported any more, it is recommended that you upsize your Access database '" + ldb.DBName + "' to SQL Server. Do you want to open the project anyway?", "Yes,No");
                        if (ret == 0) { // Open project, set to SQL Server
                            ldb.DBType = "Microsoft SQL Server 2005/2008/2012";
                            ldb.DBHost = "";
                            ldb.DBUID = "";
                            ldb.DBPwd = "";
                            ldb.DBConnstr = "";
                        } else { // Cancel
                            // Cancelling here returns false before any collected link database is
                            // removed. Changes already made to the main or earlier link databases
                            // remain in memory.
                            return false;
                        }
                    }
                }
            }
            #region Remove tables with link db = MS Access
            foreach (string accDb in accList) {
                List<string> accTbls = new List<string>();
                // Table names are collected first and deleted in a separate loop, so DeleteTable
                // does not change _Tables while it is being enumerated.
                foreach (AGPTable tbl in Project.DB._Tables) {
                    if (tbl.LinkDBID == accDb)
                        accTbls.Add(tbl.TblName);
                }
                foreach (string accTbl in accTbls)
                    Project.DB.DeleteTable(accTbl);
                // The link database entry itself is deleted only after all of its tables are gone.
                Project.DeleteLinkDb(accDb);
            }
            #endregion
            // True means loading may continue, possibly with some databases retyped or link
            // databases removed.
            return true;
        }
        // Check Git remote url
        private int CheckGitRemoteUrl(bool checkKey) {
            // Returns 0 when there is no remote URL, when the URL is already a plain http or https
            // URL, or when checkKey is false. It returns 1 when decryption gave a valid URL, and
            // -1 when it did not.
            int ret = 0; // No renmote url
            // Check if Project.GitRemoteUrl encrypted
            if (!string.IsNullOrEmpty(Project.GitRemoteUrl)) {
                string teamKey = common.GetTeamEncryptionKey(0);
                // With checkKey set and no current team key, older major versions are searched
                // from the one below the current major down to 0. Only the first key found is
                // offered, whether it is accepted or not.
                if (checkKey && string.IsNullOrEmpty(teamKey)) {
                    int prevVersion = 0;
                    int.TryParse(AGPVars.ProductMajorVersion, out prevVersion);
                    for (int i = prevVersion - 1; i >= 0; i--) {
                        string teamKeyOld = common.GetTeamEncryptionKey(i);
                        if (!string.IsNullOrEmpty(teamKeyOld)) {
                            int ans = Progress.ShowStatus3("Old team encryption key found", "Old team encryption key found from " + AGPVars.ProductDispName + " " + common.GetMetaVersion(i) + ", do you accept?", "Yes,No");
                            if (ans == 0) {
                                common.SetTeamEncryptionKey(teamKeyOld);
                                teamKey = teamKeyOld;
                            }
                            break;
                        }
                    }
                }
                // Without checkKey, an empty key is requested from the user and saved before
                // anything else is done.
                if (!checkKey && string.IsNullOrEmpty(teamKey)) {
                    PHPMaker.InputForm.Show("Team Encryption Key", "Please set Team Encryption Key for project", ref teamKey);
                    common.SetTeamEncryptionKey(teamKey); // Save into registry
                }
                string key = teamKey;
                Uri res;
                string remoteUrl = Project.GitRemoteUrl;
                // A URL that already parses as an absolute http or https address is taken to be
                // unencrypted, and it is left unchanged.
                bool issecure = Uri.TryCreate(remoteUrl, UriKind.Absolute, out res) && (res.Scheme == Uri.UriSchemeHttp || res.Scheme == Uri.UriSchemeHttps);
                if (!issecure && checkKey) {
                    common.SetTeamEncryptionKey(teamKey);
                    // DecryptField runs after the team key has been stored, so decryption uses
                    // that key. A non-empty result counts only if it parses as an absolute http or
                    // https URL.
                    remoteUrl = common.DecryptField(remoteUrl);
                    if (!string.IsNullOrEmpty(remoteUrl)) issecure = Uri.TryCreate(remoteUrl, UriKind.Absolute, out res) && (res.Scheme == Uri.UriSchemeHttp || res.Scheme == Uri.UriSchemeHttps);
                    if (!issecure) {
                        // The value saved in key before decryption is written back, and -1 leads
                        // Load to unload the database and stop.
                        common.SetTeamEncryptionKey(key); // Restore key
                        ret = -1; // Error
                    } else {
                        ret = 1; // Decrypted
                    }
                }
            }
            return ret;
        }

        // Import report project file
        public bool ImportReportProj(string reportProjFile) {
            // Import requires a loaded project and an existing report file. The current project
            // must also already exist on disk, because it is saved and converted by file path.
            if (!ProjInit) {
                Project.ProjErr = "Project is not loaded.";
                return false;
            } else if (!System.IO.File.Exists(reportProjFile)) {
                Project.ProjErr = "File '" + reportProjFile + "' not exists.";
                return false;
            }
            // Reset project path
            string projectFileName = AGPVars.ProjectFileName;
            if (!File.Exists(projectFileName)) {
                Project.ProjErr = "Please save current project file first before import.";
                return false;
            }

            // Get all settings into memory
            XmlDocument Doc = new XmlDocument();
            string xmlFile = common.LoadRegDefault("convert");
            Doc.Load(xmlFile);
            XmlNodeList setting = common.SelectNodes(Doc.DocumentElement, "/ew-setting/section/setting");
            List<AGPProject.AGProperty> convProperties = new List<AGPProject.AGProperty>();
            AGPProject.AGProperty convProp = null;
            foreach (XmlNode node in setting) {
                string id = ((XmlElement)node).GetAttribute("id");
                string type = ((XmlElement)node).GetAttribute("type");
                string val = ((XmlElement)node).GetAttribute("value");
                if (!string.IsNullOrEmpty(Convert.ToString(GetV(id)))) val = Convert.ToString(GetV(id));
                convProp = convProperties.Find(x => x.Id == id);
                // Unlike Load, each converter setting is written straight into the project through
                // SetV. A non-empty current value again wins over the file default, after passing
                // through common.cData2.
                SetV(id, common.cData2(val, type));
            }
            // The ImportReportProject flag is set before saving, so the file handed to the
            // converter carries it.
            SetV("ImportReportProject", true);
            // Save current project to disk
            Save(projectFileName);
            // Import report project file
            Progress.ShowStatus2("Importing report project file to " + AGPVars.ProductDispName + ". Please wait...");
            ewconvert.EWConverter.Converter ecv = new ewconvert.EWConverter.Converter();
            // The converter works on the saved project file and returns the path of the combined
            // result, which is then loaded.
            string projectFileName2 = ecv.ConvertProject(projectFileName, AGPVars.ProductCode, AGPVars.ProductFullVersion);
            bool success = LoadProject(projectFileName2);
            Progress.CloseStatus();
            ecv = null;
            // If the converted file cannot be loaded, the saved project is reloaded so the user
            // keeps the project as it was before the import. The result of that reload is not
            // checked.
            if (!success) LoadProject(projectFileName); // Restore project
            return success;
        }

        // Set data type compatibility
        private void SetDBDataTypeCompat() {
            // All compatibility flags are reset before the scan, so a flag ends up true only if a
            // loaded table proves it in this pass.
            bool isMsSql = true;
            bool dbCompat = false;
            Project.DB.DBDataTypeCompat = false;
            foreach (AGPLinkDatabase linkDb in Project.LinkDBs) {
                linkDb.DBDataTypeCompat = false;
            }
            foreach (AGPTable tbl in Project.DB._Tables) {
                if (tbl.TblLoaded) {
                    // Plain tables, views and custom views belong to the main database, and link
                    // tables to their link database. A flag is tested only for databases whose
                    // type name contains "MICROSOFT SQL SERVER".
                    if (tbl.TblType == "TABLE" || tbl.TblType == "VIEW" || tbl.TblType == "CUSTOMVIEW") {
                        isMsSql = Project.DB.DBType.ToUpperInvariant().Contains("MICROSOFT SQL SERVER");
                        dbCompat = Project.DB.DBDataTypeCompat;
                        // Once a database's flag is true, its remaining tables are skipped. For
                        // example, if the first loaded table has a matching field, later
                        // main-database tables are never inspected.
                        if (isMsSql && !dbCompat)
                            Project.DB.DBDataTypeCompat = GetDataTypeCompat(tbl);
                    } else if (tbl.TblType == "LINKTABLE") {
                        string linkDbId = tbl.LinkDBID;
                        // Link tables whose link database ID is not registered are skipped.
                        if (Project.LINKDBS.DBExist(linkDbId)) {
                            AGPLinkDatabase linkDb = Project.LINKDBS.Item(linkDbId);
                            isMsSql = linkDb.DBType.ToUpperInvariant().Contains("MICROSOFT SQL SERVER");
                            dbCompat = linkDb.DBDataTypeCompat;
                            if (isMsSql && !dbCompat)
                                linkDb.DBDataTypeCompat = GetDataTypeCompat(tbl);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true at the first field whose FldType is 141, 145 or 146, and false for a table
        /// with no fields or no such field.
        /// </summary>
        private bool GetDataTypeCompat(AGPTable Tbl) {
            foreach (AGPField fld in Tbl._Fields) {
                if (fld.FldType == 141 || fld.FldType == 145 || fld.FldType == 146)
                    return true;
            }
            return false;
        }

        // Load file
        private bool LoadProject(string sProjFile) {
            // The serializer builds a whole AGPProject from the file and assigns it to
            // AGPVars.PROJ, replacing the previous project only when deserialization succeeds.
            // Properties_Loaded is replaced with a fresh list first, so attributes collected by
            // LoadUnknownAttribute come only from this file.
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(AGPProject));

            // Reset AGPVars.Properties_Loaded for save AGPVars.Properties_Loaded from project if property not match
            AGPVars.Properties_Loaded = null;
            AGPVars.Properties_Loaded = new List<AGPProject.AGProperty>();

            // Subscribe the event
            x.UnknownAttribute += new System.Xml.Serialization.XmlAttributeEventHandler(LoadUnknownAttribute);

            XmlTextReader r = new XmlTextReader(sProjFile);
            // Setting XmlResolver to null stops the reader from resolving external resources such
            // as DTDs or entities referenced by the file.
            r.XmlResolver = null;
            try {
                // Read the project file into memory.
                AGPVars.LoadExtensionException = false; // Reset error flag
                // AGPVars.LoadProject is true only while deserialization and the legacy updates
                // run, and the finally block clears it even on failure.
                AGPVars.LoadProject = true; // Load project
                AGPVars.PROJ = (AGPProject)x.Deserialize(r);
                // Legacy Support
                UpdateProjectSettings();
                SetTableKey();
                // UpdateProjectSettings, SetTableKey and SetTableItem(1) run only after a
                // successful deserialization, in this order, on the new AGPVars.PROJ.
                AGPVars.PROJ.DB.SetTableItem(1); // Project file (main tables)
            } catch (InvalidOperationException e) {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException,
                // and that is recorded in ProjErr with false returned. Other exceptions propagate
                // to the caller.
                Project.ProjErr = " Message: " + e.Message + ", Inner exception: " + e.InnerException + ", Source: " + e.Source + ", Stack trace: " + e.StackTrace;
                return false;
            } finally {
                r.Close();
                AGPVars.LoadProject = false; // Load project completed
            }
            return true;
        }

        // Unknown attributes event
        private void LoadUnknownAttribute(object sender, System.Xml.Serialization.XmlAttributeEventArgs e) {
            // AGPProject
            if (e.ObjectBeingDeserialized is AGPProject) {
                // Attributes the serializer does not map are routed by owner type. Project-level
                // ones are kept through SetProperty_Loaded, and attributes on extension project,
                // database, table or field objects are moved into that object's Properties list.
                // Attributes on any other type are dropped.
                SetProperty_Loaded(e.Attr.Name, e.Attr.Value);
            // AGPExtProj
            } else if (e.ObjectBeingDeserialized is AGPExtProj) {
                // LoadExtensionException records that at least one extension attribute was moved.
                // LoadProject resets it before each file.
                AGPVars.LoadExtensionException = true; // Project extension attributes are moved to Properties
                AGPExtProj extProj = (AGPExtProj)e.ObjectBeingDeserialized;
                extProj.ExtProperties.SetProperty(ref extProj.Properties, e.Attr.Name, "", e.Attr.Value);
            // AGPExtDb
            } else if (e.ObjectBeingDeserialized is AGPExtDb) {
                AGPVars.LoadExtensionException = true; // Database extension attributes are moved to Properties
                AGPExtDb extDb = (AGPExtDb)e.ObjectBeingDeserialized;
                extDb.ExtProperties.SetProperty(ref extDb.Properties, e.Attr.Name, "", e.Attr.Value);
            // AGPExtTable
            } else if (e.ObjectBeingDeserialized is AGPExtTable) {
                AGPVars.LoadExtensionException = true; // Table extension attributes are moved to Properties
                AGPExtTable extTable = (AGPExtTable)e.ObjectBeingDeserialized;
                extTable.ExtProperties.SetProperty(ref extTable.Properties, e.Attr.Name, "", e.Attr.Value);
            // AGPExtField
            } else if (e.ObjectBeingDeserialized is AGPExtField) {
                AGPVars.LoadExtensionException = true; // Field extension attributes are moved to Properties
                AGPExtField extField = (AGPExtField)e.ObjectBeingDeserialized;
                extField.ExtProperties.SetProperty(ref extField.Properties, e.Attr.Name, "", e.Attr.Value);
            }
        }

        // Check duplicated project ID (Upgrade for share module feature)
        private void CheckProjectID() {
            // A project without an ID gets a new GUID, and that change is only in memory.
            if (string.IsNullOrEmpty(Project.ProjID)) Project.ProjID = Progress.GetGUID();
            string AppRelatedProject = Project.AppRelatedProject;
            if (!string.IsNullOrEmpty(AppRelatedProject)) {
                if (File.Exists(AppRelatedProject)) {
                    XmlDocument AppRelatedProjectDoc = new XmlDocument();
                    try {
                        AppRelatedProjectDoc.Load(AppRelatedProject);
                        XmlNode appNode = AppRelatedProjectDoc.DocumentElement;
                        string projID = common.GetNodeAtt(appNode, "ProjID");
                        // The related project file is rewritten only when its root lacks a ProjID
                        // attribute, and any load or save error is ignored.
                        if (string.IsNullOrEmpty(projID)) {
                            projID = Progress.GetGUID();
                            AppRelatedProjectDoc.DocumentElement.SetAttribute("ProjID", projID);
                            AppRelatedProjectDoc.Save(AppRelatedProject); // Save
                        }
                    } catch (Exception) {
                        // Ignore
                    }
                }
            }
        }
    }
}
