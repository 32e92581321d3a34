/*
 * Drives one generation run and prepares the project data it depends on. GenScript checks that a
 * database with tables is loaded, resets the shared generation cache, and compares the enabled
 * extensions against the cache. It then loads the template's control.xml, checks its version,
 * merges the extensions, writes the project as a JSON script into the cache folder and calls
 * GenerateScript. It returns that script path, or an empty string when cancelled or when
 * Project.ProjErr is set. ValidateProject reconciles saved settings with the current database by
 * clearing references to missing tables and fields and re-deriving per-table flags and generation
 * units. ScriptFileName and CheckCache are small helpers over the same shared Project state.
 */
namespace DORLERO
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    // ReSharper disable InconsistentNaming
    // ReSharper disable ReturnTypeCanBeEnumerable.Local
    // ReSharper disable SuggestUseVarKeywordEvident

    public partial class AGP
    {
        /// <summary>
        /// Generate Script
        /// </summary>
        /// <returns></returns>
        public string GenScript()
        {
            // Generate script / class
            if (Project.DB == null)
            {
                // Every abort path sets ProjErr and returns an empty string; callers treat the
                // empty return as failure and read the reason from ProjErr.
                Project.ProjErr = "Database not loaded. Generation aborted.";
                return string.Empty;
            }
            // A database that is loaded but has zero tables also stops generation before any
            // progress message or cache work.
            if (Project.DB.TableCount <= 0)
            {
                Project.ProjErr = "No tables found in the Database. Generation aborted.";
                return string.Empty;
            }

            Progress.SendMessage("Initializing generation...\r\n");
            // Cancelled and ProjErr are reset here so that an error left from an earlier run does
            // not trip the later ProjErr checks in this run.
            Project.Cancelled = false;
            Project.ProjErr = string.Empty;

            // This flag is read again when old extension files are deleted and when extension
            // templates are re-cached, where it switches between folder checks and file checks.
            bool useGitSource = common.UseGitSource();
            var templateFolder = LoadTemplateDefault(Project.Template);
            // The cache is keyed by the template folder's name without its extension, so each
            // template gets its own AGPCache.
            string sGenPath = common.GetFileNameWithoutExtension(templateFolder);

            // Create the cache object
            if (Project.GenCache != null)
            {
                Project.GenCache = null;
            }
            // A fresh cache object replaces any earlier one on every run; GenCache is set back to
            // null at the end and on the extension-error abort.
            Project.GenCache = new AGPCache(sGenPath);
            // AGPVars.TemplateFolder is static state; the control.xml path below is built from it,
            // so it must be set before LoadControls.
            AGPVars.TemplateFolder = templateFolder; // Template folder
            int iChecked = 0; // Checked /merged count
            bool validate = false; // Project changes, validate all extensions
            var deleteExtList = new List<string>(); // Missing extensions to be deleted
            // A cancellation returns an empty string without setting ProjErr, which is how a
            // cancel is told apart from an error.
            if (Progress.StatusIsCancelled())
            {
                return string.Empty;
            }

            Progress.SendMessage("Checking extension files...\r\n");
            // Each enabled extension gets its Folder resolved here, from the view-tag folder, the
            // edit-tag folder or the normal extension folder. Later loops combine this Folder with
            // Template and XmlFile, so this pass must run first.
            foreach (var ext in Project._Extensions)
            {
                iChecked = 0;
                if (ext.Enabled)
                {
                    ext.Folder = ext.IsViewTemplate ? common.GetCustomViewTagFolder(ext.XmlFile) : ext.IsEditTemplate ? common.GetCustomEditTagFolder(ext.XmlFile) : common.GetExtensionFolder(ext.XmlFile, false);
                    string sName = ext.Name;
                    if (!string.IsNullOrEmpty(ext.Template))
                    {
                        string fn = common.CombinePath(ext.Folder, ext.Template);
                        iChecked = 0;
                    }
                }
            }
            foreach (var ext in deleteExtList)
            {
                Project.DeleteExtension(ext);
            }

            // Check extension cache
            var livingext = new List<string>();
            // Names of the extensions that are enabled now are collected for comparison with the
            // names recorded in the "extension" cache group.
            foreach (var ext in Project._Extensions)
            {
                if (ext.Enabled)
                    livingext.Add(ext.Name);
            }
            // When the cached group differs from the current enabled set, for example after an
            // extension was enabled or disabled, the group is dropped and validate forces the
            // extension cache to be cleared and rebuilt below.
            if (!Project.GenCache.MatchCacheGroup("extension", livingext))
            {
                Project.GenCache.DeleteCacheGroup("extension");
                validate = true;
            }

            // Validate related project
            string sRelatedProject = Project.AppRelatedProject;
            // The related project is read only when a path is set and the file exists; otherwise
            // AppCompatVersion keeps its current value.
            if (!string.IsNullOrEmpty(sRelatedProject) && File.Exists(sRelatedProject))
            {
                if (Progress.StatusIsCancelled())
                {
                    return string.Empty;
                }

                Progress.SendMessage("Validating related project file...\r\n");
                // Any load or parse failure is swallowed, so a damaged related project never stops
                // generation. The major version is the text before the first dot, so "3.2.1" gives
                // 3. A non-numeric major part throws inside this try and is ignored.
                try
                {
                    var rp = new XmlDocument();
                    rp.Load(sRelatedProject);
                    XmlElement rpRoot = rp.DocumentElement;
                    string v = common.GetNodeAtt(rpRoot, "Version");
                    if (!string.IsNullOrEmpty(v))
                        Project.AppCompatVersion = Convert.ToInt32(v.Split('.')[0]);
                }
                catch
                {
                    // Ignore exceptions
                }
            }
            // The control list is backed up before LoadControls overwrites Project.Controls;
            // RestoreControlList later brings it back when all files are generated.
            SaveControlList(); // Save the backup list
            SetDefaultLogo();

            // Load control
            if (Progress.StatusIsCancelled())
            {
                return string.Empty;
            }

            // LoadControls fills Controls and ControlFileMetaData through ref parameters. A false
            // result ends the run here without this method setting ProjErr.
            if (!Project.LoadControls(AGPVars.TemplateFolder + "\\control.xml", ref Project.Controls, ref Project.ControlFileMetaData, true))
            {
                return string.Empty;
            }

            // Handle version checking
            int expected = CheckVersion(Project.ControlFileMetaData["version"], AGPVars.TemplateVersion, false);
            if (expected == 2)
            {
                Project.ProjErr = AGPVars.ProductDispName + ": Template version (" + Project.ControlFileMetaData["version"] + ") newer than software version (" + AGPVars.ProductFullVersion + "). Generation aborted.";
                return string.Empty;
            }
            if (expected < -1)
            {
                Project.ProjErr = AGPVars.ProductDispName + ": Template version (" + Project.ControlFileMetaData["version"] + ") older than minimum required (" + AGPVars.TemplateVersion + "). Generation aborted.";
                return string.Empty;
            }

            // Validate cache
            if (Progress.StatusIsCancelled())
            {
                return string.Empty;
            }

            Progress.SendMessage("Loading codebase file...\r\n");
            common.LoadCodeBase();

            // "Keep" mode
            if (!AGPVars.p_bKeep || validate)
            {
                // Post-upgrade / non-"keep" option: delete all old extensions
                if (validate || (!AGPVars.p_bKeep && !useGitSource))
                {
                    if (Progress.StatusIsCancelled())
                    {
                        return string.Empty;
                    }

                    DelFiles(Project.GenCache.CacheFolder, Project.GenCacheExt, ExceptionFileList);
                    Project.GenCache.DeleteCacheGroup(Project.GenCacheExt);
                }
                // After a change in the enabled set, each enabled extension whose template still
                // exists is written back into the cache.
                if (validate)
                {
                    // Check extensions in the extension list
                    if (Progress.StatusIsCancelled())
                    {
                        return string.Empty;
                    }

                    foreach (var ext in Project._Extensions)
                    {
                        if (ext.Enabled)
                        {
                            string extName = ext.Name;
                            string template = ext.Template;
                            if (!string.IsNullOrEmpty(template))
                            {
                                bool exists;
                                template = common.CombinePath(ext.Folder, ext.Template);
                                // With Git source the template is treated as a folder. The last
                                // dot and what follows it are stripped from the path, so
                                // "ext\\demo.zip" is checked as the directory "ext\\demo".
                                if (useGitSource)
                                {
                                    int pos = template.LastIndexOf(".");
                                    if (pos >= 0)
                                        template = template.Substring(0, pos);
                                    exists = Directory.Exists(template);
                                }
                                else
                                {
                                    exists = File.Exists(template);
                                }
                                if (exists)
                                {
                                    // Only file-based templates get an "extension" cache entry for
                                    // the template file; both modes record the extension through
                                    // WriteExtensionCache.
                                    if (!useGitSource)
                                    {
                                        WriteCache("extension", extName, template);
                                    }
                                    WriteExtensionCache(extName);
                                }
                            }
                        }
                    }
                }
            }

            // Check master/detail
            if (Progress.StatusIsCancelled())
            {
                return string.Empty;
            }

            Progress.SendMessage("Checking master/detail relationship...\r\n");
            // CheckMasterDetailSequence may report a problem through ProjErr. The destination
            // folder is forced to exist before ProjErr is checked, so it is created even on that
            // abort.
            Project.CheckMasterDetailSequence();
            common.ForceFolder(Project.Destination);
            if (!string.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled())
            {
                return string.Empty;
            }

            // Merge extensions
            Progress.SendMessage("Merging extensions...\r\n");
            // Any extension that fails to merge is disabled for this run, and its cache entry is
            // removed so it is checked again on the next run. Its name is also kept for the prompt
            // below.
            bool extSuccess = true;
            var warnExtList = new List<string>();
            foreach (var ext in Project._Extensions)
            {
                if (ext.Enabled)
                {
                    string template = ext.Template;
                    if (!string.IsNullOrEmpty(template))
                    {
                        string extName = ext.Name;
                        string extFolder = ext.Folder;
                        string extFileName = common.CombinePath(extFolder, ext.XmlFile);
                        if (!MergeExtension(extFileName, extName))
                        {
                            ext.Enabled = false;
                            Project.GenCache.DeleteCache("extension", extName);
                            warnExtList.Add(extName);
                            extSuccess = false;
                        }
                    }
                }
            }
            if (!extSuccess)
            {
                // The user is asked whether to continue. Any answer other than the first button
                // (index 0, "Yes") aborts the run. Before aborting, the cache file is written so
                // the removed extension entries persist, and then the cache is released.
                int res = Progress.ShowStatus3("Error in loading extensions",
                    "Extensions " + string.Join(", ", warnExtList) + " are disabled due to error in loading the extensions. Do you want to continue generation?",
                    "Yes,No");
                if (res != 0) // Not Continue
                {
                    Project.ProjErr = "Error in loading extensions. Generation aborted.";
                    Project.GenCache.WriteCacheFile();
                    Project.GenCache = null;
                    return string.Empty;
                }
            }

            // Save the script
            string sScriptTempPath = Project.GenCache.CacheFolder; // Path for the script file
            // With an empty key the name is just the lower-cased project variable, so a ProjVar of
            // "MyApp" gives "myapp.json". The file is placed in the cache folder, not the
            // destination.
            string sScriptTempFile = ScriptFileName(string.Empty, "json");
            Progress.SendMessage("Generating " + sScriptTempFile + "...");
            sScriptTempFile = common.CombinePath(sScriptTempPath, sScriptTempFile);
            SaveToJsonFile(sScriptTempFile);
            // The control list is restored from the backup taken before LoadControls only when all
            // files are to be generated.
            if (AGPVars.GenAllFiles)
                RestoreControlList();
            // The cache is persisted before output generation, so the JSON script and extension
            // entries are recorded even if GenerateScript later fails.
            Project.GenCache.WriteCacheFile(); // Save Project.GenCache

            // Create output folders
            CreateOutputFolders();

            // Generate script
            int iResult = GenerateScript(false);
            // The cache is released on both the success and the failure path.
            Project.GenCache = null; // Release cache
            if (string.IsNullOrEmpty(Project.ProjErr))
            {
                // On success the caller receives the full path of the JSON script inside the cache
                // folder.
                return sScriptTempFile;
            }
            return string.Empty;
        }

        /// <summary>
        /// Create script file name from key
        /// </summary>
        /// <param name="sKey">Key (optional)</param>
        /// <param name="sExt">Extension</param>
        /// <returns></returns>
        internal string ScriptFileName(string sKey = "", string sExt = "js")
        {
            // The key's dots become underscores and the key is joined with "_". A ProjVar of
            // "Demo", a key of "list.page" and the default extension give "demo_list_page.js"; an
            // empty key gives "demo.js". ProjVar must not be null, because ToLowerInvariant is
            // called on it.
            return Project.ProjVar.ToLowerInvariant() + (string.IsNullOrEmpty(sKey) ? string.Empty : "_" + sKey.Replace(".", "_")) + "." + sExt;
        }

        /// <summary>
        /// Validate project
        /// </summary>
        private void ValidateProject()
        {
            // Validate project variable
            string sProjVar = Project.ProjVar;
            // The project variable must not equal any control's CtrlID plus CtrlTagExt. On a clash
            // a counter is appended, starting at 2, so "app" becomes "app2", then "app3", until no
            // control matches.
            int iVarCnt = 1;
            while (Project.Controls.Find((x) => x.CtrlID + x.CtrlTagExt == sProjVar) != null)
            {
                iVarCnt++;
                sProjVar = Project.ProjVar + iVarCnt;
            }
            if (Project.ProjVar != sProjVar)
            {
                Project.ProjVar = sProjVar;
            }

            // Page properties
            foreach (var propItem in Project.Properties)
            {
                string sId = propItem.Id;
                string sType = propItem.Type;
                // Ids that start with "theme" in any letter case read their type from the "Theme"
                // settings category. All other ids, including an empty id, use "Project".
                string sCategory = string.IsNullOrEmpty(sId) ? "Project" : sId.ToLowerInvariant().StartsWith("theme") ? "Theme" : "Project";
                // A non-empty stored type always wins over the item's type. When the lookup
                // returns nothing and the item has no type either, the item receives that empty
                // result.
                string sNewType = Project.Settings.LoadSettingType(sCategory, sId);
                if (!string.IsNullOrEmpty(sNewType))
                {
                    if (sNewType != sType)
                        propItem.Type = sNewType;
                }
                else if (string.IsNullOrEmpty(sType))
                {
                    propItem.Type = sNewType;
                }
            }

            // Validate extensions
            foreach (var ext in Project._Extensions)
            {
                if (!string.IsNullOrEmpty(ext.XmlFile))
                {
                    if (!ext.IsViewTemplate && !ext.IsEditTemplate)
                    {
                        string sFolder = common.GetExtensionFolder(ext.XmlFile, false);
                    }
                }
            }

            // Validate tables & fields
            foreach (var table in Project.DB._Tables)
            {
                // Per-table derived state is reset here: a user ID field that no longer exists,
                // the system generation units and options, and the master, detail and add-option
                // flags. Later sections set these again from current settings, so this reset must
                // run first.
                LoadTableVariables(table);
                if (!string.IsNullOrEmpty(table.TblUserIDFld) && !table.FieldExist(table.TblUserIDFld))
                    table.TblUserIDFld = string.Empty;
                table.TblSysGenUnits = string.Empty;
                table.TblSysGenOption = string.Empty;
                table.TblUserGenOption = string.Empty;
                if (table.TblIsMaster)
                    table.TblIsMaster = false;
                if (table.TblIsDetail)
                    table.TblIsDetail = false;
                if (table.TblAddOpt)
                    table.TblAddOpt = false;
            }

            // Security table
            if (Project.SecType == "Both" || Project.SecType == "Use Table")
            {
                AGPTable secTable = Project.DB.TableItem(Project.SecTbl);
                // The user table is kept only if it exists and has the login ID field, and either
                // password checking is disabled or the password field exists. Otherwise "Both"
                // falls back to "Hard Code", "Use Table" falls back to "None", and the table
                // settings are cleared.
                if (!(secTable != null && secTable.FieldExist(Project.SecLoginIDFld) &&
                      (Project.DisablePasswordChecking || secTable.FieldExist(Project.SecPasswdFld))))
                {
                    // With secTable set to null, every optional security field checked below is
                    // cleared as well.
                    secTable = null;
                    if (Project.SecType == "Both")
                        Project.SecType = "Hard Code";
                    else if (Project.SecType == "Use Table")
                        Project.SecType = "None";
                    Project.SecTbl = string.Empty; // Clear user table
                    Project.SecLoginIDFld = string.Empty; // Clear login ID
                    Project.SecPasswdFld = string.Empty; // Clear password field
                }
                // A user ID field missing from the user table is cleared. A field with
                // NativeDataType 1 and size 1 shown as CHECKBOX is switched to TEXT with its tag
                // values emptied; the parent user ID and user level fields below get the same
                // treatment.
                if (!string.IsNullOrEmpty(Project.DB.SecuUserIDFld))
                {
                    if (secTable == null || !secTable.FieldExist(Project.DB.SecuUserIDFld))
                        Project.DB.SecuUserIDFld = string.Empty;
                    AGPField fld = secTable?.FieldItem(Project.DB.SecuUserIDFld);
                    if (fld != null && fld.NativeDataType == 1 && fld.FldSize == 1 && fld.FldHtmlTag == "CHECKBOX")
                    {
                        fld.FldHtmlTag = "TEXT";
                        fld.FldTagValues = "";
                    }
                }
                if (!string.IsNullOrEmpty(Project.DB.SecuParentUserIDFld))
                {
                    if (secTable == null || !secTable.FieldExist(Project.DB.SecuParentUserIDFld))
                        Project.DB.SecuParentUserIDFld = string.Empty;
                    AGPField fld = secTable?.FieldItem(Project.DB.SecuParentUserIDFld);
                    if (fld != null && fld.NativeDataType == 1 && fld.FldSize == 1 && fld.FldHtmlTag == "CHECKBOX")
                    {
                        fld.FldHtmlTag = "TEXT";
                        fld.FldTagValues = "";
                    }
                }
                if (!string.IsNullOrEmpty(Project.DB.SecUserLevelFld))
                {
                    if (secTable == null || !secTable.FieldExist(Project.DB.SecUserLevelFld))
                        Project.DB.SecUserLevelFld = string.Empty;
                    AGPField fld = secTable?.FieldItem(Project.DB.SecUserLevelFld);
                    if (fld != null && fld.NativeDataType == 1 && fld.FldSize == 1 && fld.FldHtmlTag == "CHECKBOX")
                    {
                        fld.FldHtmlTag = "TEXT";
                        fld.FldTagValues = "";
                    }
                }
                // The e-mail, activation and profile fields are only cleared when missing; their
                // HTML tags are not changed.
                if (!string.IsNullOrEmpty(Project.SecEmailFld))
                {
                    if (secTable == null || !secTable.FieldExist(Project.SecEmailFld))
                        Project.SecEmailFld = string.Empty;
                }
                if (!string.IsNullOrEmpty(Project.SecRegisterActivateFld))
                {
                    if (secTable == null || !secTable.FieldExist(Project.SecRegisterActivateFld))
                        Project.SecRegisterActivateFld = string.Empty;
                }
                if (!string.IsNullOrEmpty(Project.DB.SecUserProfileFld))
                {
                    if (secTable == null || !secTable.FieldExist(Project.DB.SecUserProfileFld))
                        Project.DB.SecUserProfileFld = string.Empty;
                }
                // Dynamic user levels need both the user level table and the privilege table, plus
                // all five named fields. If any of these is missing, the feature is turned off and
                // all seven related settings are cleared together.
                if (Project.DB.UseDynamicUserLevel)
                {
                    var userLevelTable = Project.DB.TableItem(Project.DB.UserLevelTbl);
                    var priviTable = Project.DB.TableItem(Project.DB.UserLevelPrivTbl);
                    if (!(userLevelTable != null && userLevelTable.FieldExist(Project.DB.UserLevelIdFld) && userLevelTable.FieldExist(Project.DB.UserLevelNameFld)
                        && priviTable != null && priviTable.FieldExist(Project.DB.UserLevelPrivTblNameFld) && priviTable.FieldExist(Project.DB.UserLevelPrivUserLevelFld) && priviTable.FieldExist(Project.DB.UserLevelPrivPrivFld)))
                    {
                        Project.DB.UseDynamicUserLevel = false;
                        Project.DB.UserLevelTbl = string.Empty;
                        Project.DB.UserLevelIdFld = string.Empty;
                        Project.DB.UserLevelNameFld = string.Empty;
                        Project.DB.UserLevelPrivTbl = string.Empty;
                        Project.DB.UserLevelPrivTblNameFld = string.Empty;
                        Project.DB.UserLevelPrivUserLevelFld = string.Empty;
                        Project.DB.UserLevelPrivPrivFld = string.Empty;
                    }
                }
                // A user table that is not itself generated still gets the "info" generation unit.
                // The same AddSysGenUnits pattern is used below for lookup, report-source,
                // audit-trail and loaded tables.
                if (secTable != null && !secTable.TblGen)
                {
                    secTable.TblSysGenUnits = AddSysGenUnits(secTable.TblSysGenUnits, "info");
                }
            }

            // Master/Detail table
            var removeItems = new List<Tuple<string, string>>();
            // Invalid relations are collected first and deleted after the loop, rather than
            // removed from Project.MasterDetails while it is being enumerated.
            foreach (var item in Project.MasterDetails)
            {
                var masterTable = Project.DB.TableItem(item.MasterTable);
                var detailTable = Project.DB.TableItem(item.DetailTable);
                bool validMaster = masterTable != null;
                bool validDetail = detailTable != null;
                // A relation is valid only if both tables exist and every master field and detail
                // field pair exists. The master and detail flags are set only on tables that are
                // generated.
                if (validMaster && validDetail)
                {
                    foreach (var rel in item.Relations)
                    {
                        if (!masterTable.FieldExist(rel.MasterField))
                            validMaster = false;
                        if (!detailTable.FieldExist(rel.DetailField))
                            validDetail = false;
                    }
                }
                if (validMaster && validDetail)
                {
                    if (masterTable.TblGen)
                        masterTable.TblIsMaster = true;
                    if (detailTable.TblGen)
                        detailTable.TblIsDetail = true;
                }
                else
                {
                    removeItems.Add(Tuple.Create(item.MasterTable, item.DetailTable));
                }
            }
            foreach (var ri in removeItems) // Delete master/detail info
                Project.DeleteMasterDetail(ri.Item1, ri.Item2);

            // Navbar menu
            var removeMenuIds = new List<int>();
            // A menu item is removed only if it is not a custom URL, has no MenuSource, and its
            // MenuUrl does not name an existing table.
            foreach (var menu in Project._Menus)
            {
                if (!menu.MenuCustomUrl) // Not custom URL
                {
                    if (string.IsNullOrEmpty(menu.MenuSource))
                    {
                        if (!Project.DB.TableExist(menu.MenuUrl)) // Table not exists
                        {
                            removeMenuIds.Add(menu.MenuId);
                        }
                    }
                }
            }
            foreach (var mi in removeMenuIds) // Delete menu item
                Project.DeleteMenu(mi);

            // Validate table variables
            var tblVars = new List<string>();
            foreach (var table in Project.DB._Tables)
            {
                // Checked tables are the generated ones, leaving out custom reports unless
                // IncludeFiles is set on them.
                if (table.TblGen && (!(table.TblType == "REPORT" && table.TblReportType == "custom") || table.IncludeFiles)) // Table generate
                {
                    // Table variables are compared lower-cased, so "Orders" and "orders" clash.
                    // The first clash sets ProjErr and returns at once, leaving the remaining
                    // validation undone.
                    if (tblVars.Contains(table.TblVar.ToLowerInvariant()))
                    {
                        Project.ProjErr =
                            "Table variable '" + table.TblVar + "' for table '" + table.TblName +
                            "' already exists. Generation aborted. Table name is case-insensitive, please rename the table name.";
                        return;
                    }
                    tblVars.Add(table.TblVar.ToLowerInvariant());
                    bool tblMultiUpdate = false;
                    var fldVars = new List<string>();
                    foreach (var fld in table._Fields)
                    {
                        // Field variables must be unique only within their own table, again
                        // ignoring case; a clash aborts the whole validation.
                        if (fldVars.Contains(fld.FldVar.ToLowerInvariant()))
                        {
                            Project.ProjErr =
                                "Field variable '" + fld.FldVar + "' for table '" + table.TblName +
                                "' / field '" + fld.FldName + "' already exists. Generated aborted. Field name is case-insensitive, please rename the field name.";
                            return;
                        }
                        fldVars.Add(fld.FldVar.ToLowerInvariant());
                        if (string.IsNullOrEmpty(fld.FldTypeName))
                            fld.FldTypeName = common.GetFldTypeName(fld.FldType, 0);
                        // A report field with date auto-search becomes a lookup on its own table
                        // and field, so it goes through the lookup validation that follows.
                        if (table.TblType == "REPORT" && !string.IsNullOrEmpty(fld.FldDateSearch)) // Handle date auto search in report
                        {
                            fld.FldSelectType = "Table";
                            fld.FldTagLnkTbl = table.TblName;
                            fld.FldTagLnkFld = fld.FldName;
                            fld.FldTagLnkDisplay = fld.FldName;
                        }
                        if (!string.IsNullOrEmpty(fld.FldTagLnkTbl)) // Lookup table
                        {
                            var tblLookup = Project.DB.TableItem(fld.FldTagLnkTbl);
                            // A lookup stays only if its table, link field and display field
                            // exist, and each optional second to fourth display field exists when
                            // set. Otherwise the field reverts to TEXT and every lookup setting is
                            // cleared.
                            if (!(tblLookup != null && tblLookup.FieldExist(fld.FldTagLnkFld) && tblLookup.FieldExist(fld.FldTagLnkDisplay) && (string.IsNullOrEmpty(fld.FldTagLnkDisp2) || tblLookup.FieldExist(fld.FldTagLnkDisp2)) &&
                                (string.IsNullOrEmpty(fld.FldTagLnkDisp3) || tblLookup.FieldExist(fld.FldTagLnkDisp3)) && (string.IsNullOrEmpty(fld.FldTagLnkDisp4) || tblLookup.FieldExist(fld.FldTagLnkDisp4))))
                            {
                                // With tblLookup set to null, the order-by, virtual lookup,
                                // cascade and auto-fill checks below each clear their own
                                // settings.
                                tblLookup = null;
                                fld.FldHtmlTag = "TEXT";
                                fld.FldTagLnkTbl = string.Empty;
                                fld.FldTagLnkFld = string.Empty;
                                fld.FldTagLnkDisplay = string.Empty;
                                fld.FldTagLnkDisp2 = string.Empty;
                                fld.FldTagLnkDisp3 = string.Empty;
                                fld.FldTagLnkDisp4 = string.Empty;
                            }

                            // Validate field select multiple option
                            if (fld.FldSelectMultiple)
                            {
                                // Multiple selection is kept only for fields whose type maps to a
                                // string.
                                if (AGPVars.GetFieldType(fld.FldType) != EwBuildVars.FieldType.ftString)
                                    fld.FldSelectMultiple = false;
                            }

                            // Validate field order by
                            if (!string.IsNullOrEmpty(fld.FldTagLnkOrderBy))
                            {
                                if (tblLookup == null || !tblLookup.FieldExist(fld.FldTagLnkOrderBy))
                                    fld.FldTagLnkOrderBy = string.Empty;
                            }

                            // Validate field virtual lookup
                            if (fld.FldVirtualLookup)
                            {
                                // A virtual lookup needs a lookup table in the same linked
                                // database (same LinkDBID) as the field's table.
                                if (tblLookup == null || tblLookup.LinkDBID != table.LinkDBID)
                                    fld.FldVirtualLookup = false;
                            }

                            // Validate parent/cascade fields
                            for (int i = 0; i <= 3; i++)
                            {
                                string sParentSelect = "FldParentSelect";
                                string sSelectFilterFld = "FldSelectFilterFld";
                                string sParentSelectTbl = "FldParentSelectTbl";
                                if (i > 0)
                                {
                                    sParentSelect += Convert.ToString(i);
                                    sSelectFilterFld += Convert.ToString(i);
                                    sParentSelectTbl += Convert.ToString(i);
                                }
                                string sParentField = Convert.ToString(fld.GetV(sParentSelect));
                                string sSelectField = Convert.ToString(fld.GetV(sSelectFilterFld));
                                string sParentTable = Convert.ToString(fld.GetV(sParentSelectTbl));
                                var parentTable = string.IsNullOrEmpty(sParentTable) ? table : Project.DB.TableItem(sParentTable);
                                if (!(parentTable != null && parentTable.FieldExist(sParentField) && tblLookup != null && tblLookup.FieldExist(sSelectField)))
                                {
                                    fld.SetV(sParentSelect, string.Empty);
                                    fld.SetV(sSelectFilterFld, string.Empty);
                                }
                            }

                            // Validate auto fill option
                            if (fld.FldAutoFill)
                            {
                                if (tblLookup != null && !string.IsNullOrEmpty(fld.FldAutoFillSourceFields) && !string.IsNullOrEmpty(fld.FldAutoFillTargetFields))
                                {
                                    // Source and target lists are "||"-separated, and both are cut
                                    // to the shorter length. For example, "a||b||c" and "x||y"
                                    // become a,b and x,y. A pair is kept only if its source exists
                                    // in the lookup table and its target exists in this table.
                                    var vSrcFlds = fld.FldAutoFillSourceFields.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    var vTgtFlds = fld.FldAutoFillTargetFields.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    int iFldCnt = Math.Min(vSrcFlds.Count, vTgtFlds.Count);
                                    if (vSrcFlds.Count > iFldCnt)
                                        vSrcFlds.RemoveRange(iFldCnt, vSrcFlds.Count - iFldCnt);
                                    if (vTgtFlds.Count > iFldCnt)
                                        vTgtFlds.RemoveRange(iFldCnt, vTgtFlds.Count - iFldCnt);
                                    var vSrcFlds2 = new List<string>(); // Valid flds
                                    var vTgtFlds2 = new List<string>(); // Valid flds
                                    for (int i = 0; i < iFldCnt; i++)
                                    {
                                        if (tblLookup.FieldExist(vSrcFlds.ElementAt(i)) && table.FieldExist(vTgtFlds.ElementAt(i)))
                                        {
                                            vSrcFlds2.Add(vSrcFlds.ElementAt(i));
                                            vTgtFlds2.Add(vTgtFlds.ElementAt(i));
                                        }
                                    }
                                    // The settings are rewritten only when some of the trimmed
                                    // pairs were dropped. If b were missing above, the result
                                    // would be "a" and "x"; if no pair is left, auto-fill is
                                    // turned off.
                                    if (vSrcFlds2.Count != vSrcFlds.Count)
                                    {
                                        fld.FldAutoFillSourceFields = string.Join("||", vSrcFlds2);
                                        fld.FldAutoFillTargetFields = string.Join("||", vTgtFlds2);
                                        if (vSrcFlds2.Count == 0)
                                            fld.FldAutoFill = false;
                                    }
                                }
                                else
                                {
                                    // Auto-fill without a valid lookup, or with an empty source or
                                    // target list, is turned off and both lists are cleared.
                                    fld.FldAutoFill = false;
                                    fld.FldAutoFillSourceFields = string.Empty;
                                    fld.FldAutoFillTargetFields = string.Empty;
                                }
                            }

                            // Set lookup info
                            if (tblLookup != null && !tblLookup.TblGen)
                            {
                                tblLookup.TblSysGenUnits = AddSysGenUnits(tblLookup.TblSysGenUnits, "info");
                            }
                        }
                        // A value-list SELECT with no values has nothing to show, so it falls back
                        // to TEXT.
                        if (fld.FldHtmlTag == "SELECT" && fld.FldSelectType == "Values" && string.IsNullOrEmpty(fld.FldTagValues)) // Incorrect tag, reset to text
                        { // Validate select value
                            fld.FldHtmlTag = "TEXT";
                        }
                        if (fld.FldHtmlTag == "FILE")
                        { // Validate files / images
                            // For file fields, each companion name, size, type or dimension field
                            // that no longer exists in the table is cleared, one by one.
                            if (!string.IsNullOrEmpty(fld.FileNameFld) && !table.FieldExist(fld.FileNameFld))
                                fld.FileNameFld = string.Empty;
                            if (!string.IsNullOrEmpty(fld.FileTypeFld) && !table.FieldExist(fld.FileTypeFld))
                                fld.FileTypeFld = string.Empty;
                            if (!string.IsNullOrEmpty(fld.FileSizeFld) && !table.FieldExist(fld.FileSizeFld))
                                fld.FileSizeFld = string.Empty;
                            if (!string.IsNullOrEmpty(fld.ImageWidthFld) && !table.FieldExist(fld.ImageWidthFld))
                                fld.ImageWidthFld = string.Empty;
                            if (!string.IsNullOrEmpty(fld.ImageHeightFld) && !table.FieldExist(fld.ImageHeightFld))
                                fld.ImageHeightFld = string.Empty;
                        }
                        if (!string.IsNullOrEmpty(fld.FldHrefFld) && !table.FieldExist(fld.FldHrefFld))
                        {
                            fld.FldHrefFld = string.Empty;
                        }
                        if (!string.IsNullOrEmpty(fld.FldTooltipFld) && !table.FieldExist(fld.FldTooltipFld))
                        {
                            fld.FldTooltipFld = string.Empty;
                        }
                        if (fld.FldSelectAllowAdd) // QuickAdd
                        {
                            // The lookup table is looked up again by name here, outside the lookup
                            // block above. Quick-add marks that table with TblAddOpt. A
                            // non-generated table gets the "info", "addopt" and "add" units; a
                            // generated one gets TblAdd instead.
                            var tblLookup = Project.DB.TableItem(fld.FldTagLnkTbl);
                            if (tblLookup != null)
                            {
                                if (!tblLookup.TblAddOpt)
                                {
                                    tblLookup.TblAddOpt = true;
                                }
                                if (!tblLookup.TblGen)
                                {
                                    tblLookup.TblSysGenUnits = AddSysGenUnits(tblLookup.TblSysGenUnits, "info");
                                    tblLookup.TblSysGenUnits = AddSysGenUnits(tblLookup.TblSysGenUnits, "addopt");
                                    tblLookup.TblSysGenUnits = AddSysGenUnits(tblLookup.TblSysGenUnits, "add");
                                }
                                else
                                {
                                    tblLookup.TblAdd = true;
                                }
                            }
                        }
                        // For a report field shown as FILE with one of the binary field types, a
                        // report source table that is not generated gets the "info" unit.
                        if (table.TblType == "REPORT" && fld.FldHtmlTag == "FILE" && (fld.FldType == 128 || fld.FldType == adVarBinary || fld.FldType == adLongVarBinary)) // Binary field
                        {
                            var tblRptSrc = Project.DB.TableItem(table.TblRptSrc);
                            if (tblRptSrc != null && !tblRptSrc.TblGen)
                            {
                                tblRptSrc.TblSysGenUnits = AddSysGenUnits(tblRptSrc.TblSysGenUnits, "info");
                            }
                        }
                        // A range search is kept on the first operator only. For example, an
                        // operator of "=" with a second operator of "BETWEEN" becomes "BETWEEN"
                        // with an empty second operator.
                        if (fld.FldSrchOpr == "BETWEEN" || fld.FldSrchOpr2 == "BETWEEN") // Between
                        {
                            if (fld.FldSrchOpr != "BETWEEN")
                                fld.FldSrchOpr = "BETWEEN";
                            if (!string.IsNullOrEmpty(fld.FldSrchOpr2))
                                fld.FldSrchOpr2 = string.Empty;
                        }
                        if (fld.FldMultiUpdate)
                            tblMultiUpdate = true;
                    }
                    // Multi-update on a table is switched off when none of its fields allows
                    // multi-update.
                    if (table.TblMultiUpdate && !tblMultiUpdate)
                        table.TblMultiUpdate = false;

                    // Validate phrase id
                    string[] validPhraseAtt = new[] { "FldTagLnkDisplay", "FldTagLnkDisp2", "FldTagLnkDisp3", "FldTagLnkDisp4" };
                    // Phrases tied to lookup display attributes are cleared when their table,
                    // field, lookup table or phrase field is missing. This loop covers all field
                    // phrases and runs once for each generated table.
                    foreach (var phr in Project.FieldPhrases)
                    {
                        if (validPhraseAtt.Contains(phr.FieldAttribute) && !string.IsNullOrEmpty(phr.Phrase))
                        {
                            var fldTable = Project.DB.TableItem(phr.TableName);
                            if (fldTable == null)
                            {
                                phr.Phrase = string.Empty;
                                continue;
                            }
                            var fld = fldTable.FieldItem(phr.FieldName);
                            if (fld == null)
                            {
                                phr.Phrase = string.Empty;
                                continue;
                            }
                            var lookupTable = Project.DB.TableItem(fld.FldTagLnkTbl);
                            if (lookupTable == null)
                            {
                                phr.Phrase = string.Empty;
                                continue;
                            }
                            if (!lookupTable.FieldExist(phr.Phrase))
                                phr.Phrase = string.Empty;
                        }
                    }
                }
            } // table

            // Audit trail table info
            bool auditTrailToDb = false;
            // The setting is read as text and parsed with TryParse. A missing or unparsable value
            // leaves auditTrailToDb false, so no audit-trail table unit is added.
            bool.TryParse(Convert.ToString(GetV("AuditTrailToDB")), out auditTrailToDb);
            if (auditTrailToDb)
            {
                string auditTrailTable = Convert.ToString(GetV("AuditTrailTable"));
                AGPTable tblAuditTrail = Project.DB.TableItem(auditTrailTable);
                if (tblAuditTrail != null && !tblAuditTrail.TblGen)
                {
                    tblAuditTrail.TblSysGenUnits = AddSysGenUnits(tblAuditTrail.TblSysGenUnits, "info");
                }
            }

            // Dashboard, views and charts
            foreach (var t in Project.DB._Tables)
            {
                // Every dashboard table has its chart collection cleared, whether or not it is
                // generated.
                if (t.TblReportType == "dashboard")
                {
                    // Clear chart collection first
                    if (t.ChartCount > 0)
                        t._Charts.Clear();
                    if (t.TblGen)
                    {
                        // Check the dashboard generation unit
                        bool genDashboard = true;
                        // TblGenList holds comma-separated "unit=flags" pairs, and only bit 1 of
                        // the "dashboard" entry is read. For example, "list=3,dashboard=2" gives 2
                        // & 1 = 0, so no dashboard items are processed. A missing entry means the
                        // dashboard is generated, and a non-numeric value is skipped.
                        string tg = t.TblGenList;
                        if (!string.IsNullOrEmpty(tg))
                        {
                            tg = tg.Trim();
                            string[] tgs = tg.Split(',');
                            foreach (var item in tgs)
                            {
                                string[] pair = item.Split('=');
                                try
                                {
                                    if (pair.Length >= 2 && pair[0] == "dashboard")
                                    {
                                        int g = Convert.ToInt32(pair[1]);
                                        genDashboard = (g & 1) == 1;
                                        break;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        if (genDashboard)
                        {
                            foreach (var db in t._DashboardItems)
                            {
                                var sourceTable = Project.DB.TableItem(db.SourceTable);
                                if (db.Type?.ToLowerInvariant() == "table") // Table
                                {
                                    // A table item forces its source table to be generated, and
                                    // empties that table's TblGenList so its own generation
                                    // options start from the default.
                                    if (sourceTable != null)
                                    {
                                        if (!sourceTable.TblGen)
                                        {
                                            sourceTable.TblGen = true; // Table must be generated
                                                                          // Reset gen option
                                            sourceTable.TblGenList = "";
                                        }
                                    }
                                }
                                else if (db.Type?.ToLowerInvariant() == "chart") // Chart
                                {
                                    if (sourceTable != null)
                                    {
                                        var sChart = sourceTable.ChartItem(db.SourceChart);
                                        // The unit name is the source table's report type plus
                                        // "info", lower-cased; a report type of "Summary" gives
                                        // "summaryinfo". That unit is added only when the source
                                        // is not generated and the chart exists.
                                        string ru = (sourceTable.TblReportType + "info").ToLowerInvariant();
                                        if (!sourceTable.TblGen && sChart != null)
                                        {
                                            sourceTable.TblSysGenUnits = AddSysGenUnits(sourceTable.TblSysGenUnits, ru);
                                        }
                                        tg = sourceTable.TblGenList;
                                        if (!string.IsNullOrEmpty(tg))
                                        {
                                            tg = tg.Trim();
                                            string[] tgs = tg.Split(',');
                                            foreach (var item in tgs)
                                            {
                                                string[] pair = item.Split('=');
                                                try
                                                {
                                                    // An existing "summaryinfo=2" entry has bit 1 forced
                                                    // on and becomes "summaryinfo=3". The replacement is
                                                    // applied to the trimmed list and then stored back.
                                                    if (pair.Length >= 2 && pair[0] == ru)
                                                    {
                                                        int g = Convert.ToInt32(pair[1]);
                                                        g = g | 1;
                                                        sourceTable.TblGenList = tg.Replace(item, ru + "=" + Convert.ToString(g));
                                                        break;
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        // Reset gen option
                                        if (sChart != null)
                                            sChart.ChartGenList = "";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Loaded tables not generated
            foreach (var t in Project.DB._Tables)
            {
                // Loaded non-report tables that are not generated still get the "info" unit.
                if (t.TblLoaded && !t.TblGen && t.TblType != "REPORT")
                {
                    t.TblSysGenUnits = AddSysGenUnits(t.TblSysGenUnits, "info");
                }
            }

            // Ensure unique entity names
            var tblList = Project.DB._Tables.FindAll(t => t.TblLoaded && t.TblType != "REPORT").OrderBy(t => t.TblName).ToList();
            foreach (var Tbl in tblList)
            {
                string tn = Tbl.EntityName;
                while (tblList.Any(t => t.TblName != Tbl.TblName && t.EntityName == tn))
                    tn = "_" + tn;
                if (tn != Tbl.EntityName)
                    Tbl.EntityName = tn;
            }

            // Start page
            if (!string.IsNullOrEmpty(Project.StartPage) && Regex.IsMatch(Project.StartPage, @"\.php$", RegexOptions.IgnoreCase))
                Project.StartPage = Project.StartPage.Substring(0, Project.StartPage.Length - 4); // Remove .php
        }

        /// <summary>
        /// Check cache
        /// sGroup group
        /// sKey key
        /// sFile file
        /// </summary>
        /// <param name="sGroup"></param>
        /// <param name="sKey"></param>
        /// <param name="sFile"></param>
        /// <returns></returns>
        private int CheckCache(string sGroup, string sKey, string sFile)
        {
            // The file's last write time and size are passed to the cache's own check. A missing
            // file returns -1 without consulting the cache; other return values come from
            // AGPCache.CheckCache.
            if (File.Exists(sFile))
            {
                var fs = new FileInfo(sFile);
                var lastModified = fs.LastWriteTime;
                long length = fs.Length;
                return Project.GenCache.CheckCache(sGroup, sKey, lastModified, length);
            }
            return -1; // Cannot check cache
        }
    }
}
