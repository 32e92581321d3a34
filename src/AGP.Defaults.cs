/*
 * Imports menu items from a separate report-generator project file into the current project, and
 * loads or saves the current project's default settings in the Windows registry. LoadMenuFromProj
 * validates the project file and sets `Project.Controls` from that project's template so that
 * GenTableFileName can build each menu's link. It writes the shifted menu items to a menu.xml
 * file, merges that file through LoadMenuFromXml, and then restores the current template's
 * controls. LoadDefault and SaveDefault map registry value names onto same-named properties of
 * `Project` by reflection. The remaining helpers copy machine-wide registry sections to the
 * current user, generate a Base64 AES key and build newline-separated search-operator lists.
 */
using System;
using System.Data;
using Microsoft.Win32;
using System.Reflection;
using static DORLERO.AGPVars;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Linq;

namespace DORLERO
{
    public partial class AGP
    {
        #region Load Project

        /// <summary>
        /// Returns false with the reason in `Project.ProjErr` on the first failed check, or true
        /// once the menus are merged. The order matters: the project file is loaded and validated
        /// first, the imported template's controls are loaded before any menu URL is built, the
        /// menu XML is written and merged, and only then are the current template's controls
        /// reloaded and the project file rewritten.
        /// </summary>
        public Boolean LoadMenuFromProj(string projFile)
        {
            // Cleared first so that a true result leaves no error text from an earlier call.
            Project.ProjErr = string.Empty;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                doc.Load(projFile);
            }
            catch (Exception ex)
            {
                Project.ProjErr = "Load project file failed: " + ex.Message;
                return false;
            }

            System.Xml.XmlNode projNode = doc.DocumentElement;
            // Only a root element named exactly "Project" is accepted. Any other XML document is
            // rejected here.
            if (projNode.Name != "Project")
            {
                Project.ProjErr = "Invalid project file.";
                return false;
            }
            string product = common.GetNodeAtt(projNode, "Product");
            // Reduced to "major.minor" form, for example "12.0.3" gives "12.0", because it is used
            // in registry paths and in the app version below.
            string majorVer = GetMajorVer(common.GetNodeAtt(projNode, "Version"));
            if (product != "PHPReportMaker")
            {
                Project.ProjErr = "Incorrect product name '" + product + "' for project file";
                return false;
            }
            System.Xml.XmlNodeList menuNodes = common.SelectNodes((System.Xml.XmlElement)projNode, "Menu");
            if (menuNodes.Count == 0)
            {
                Project.ProjErr = "No menu item exists for this project";
                return false;
            }

            // Make sure the project has an id
            string projId = common.GetNodeAtt(projNode, "ProjID");
            // A project without an id gets a new GUID, and the file is saved at once. The id
            // becomes the MenuSource of every imported menu, so later imports of the same file
            // update these items instead of adding duplicates.
            if (string.IsNullOrEmpty(projId))
            {
                projId = Progress.GetGUID();
                ((System.Xml.XmlElement)projNode).SetAttribute("ProjID", projId);
                doc.Save(projFile);
            }
            System.Xml.XmlNode dbNode = common.SelectSingleNode((System.Xml.XmlElement)projNode, "Database");

            // Static user level settings must match
            if (!string.IsNullOrEmpty(Project.DB.SecUserLevelFld) && !Project.DB.UseDynamicUserLevel)
            {
                string secDefault = common.GetNodeAtt(dbNode, "SecDefault");
                if (!MatchSecDefault(Project.DB.SecDefault, secDefault))
                {
                    Project.ProjErr = "Incompatible user level security settings for this project";
                    return false;
                }
            }

            // Load the controls of the project's template
            string template = common.GetNodeAtt(projNode, "Template");
            bool loaded = false;
            string folder = string.Empty;
            // Until the reload near the end, `Project.Controls` holds the imported project's
            // template controls, which GenTableFileName reads to find output file names. `loaded`
            // stays false when the template is missing or has no Script folder, and the error text
            // is already set by then.
            if (File.Exists(template))
            {
                folder = GetTemplateFolder(template, "Script", false, true, true, false);
                if (!string.IsNullOrEmpty(folder))
                    loaded = Project.LoadControls(folder + "\\control.xml", ref Project.Controls, ref Project.ControlFileMetaData, false);
                else
                    Project.ProjErr = "Incorrect template file used: " + template;
            }
            else
                Project.ProjErr = "Template file '" + template + "' does not exist";
            if (!loaded)
                return false;

            // Load the extension templates
            string regKey = "Software\\" + product + "\\" + majorVer + "\\Extensions";
            string extFolder = common.LoadRegValue("HKCU", regKey, "SourceFolder");
            System.Xml.XmlNodeList extNodes = common.SelectNodes((System.Xml.XmlElement)projNode, "Extension");
            // Only checks that each extension's template folder can be resolved. The folder is
            // read from the extension's XmlFile attribute, which replaces the registry value read
            // just above. Extensions without a Template attribute are skipped.
            foreach (System.Xml.XmlNode extNode in extNodes)
            {
                string extName = common.GetNodeAtt(extNode, "Name");
                string extTemplate = common.GetNodeAtt(extNode, "Template");
                string extXmlFile = common.GetNodeAtt(extNode, "XmlFile");
                extFolder = common.GetExtensionFolder(extXmlFile, true);
                if (!string.IsNullOrEmpty(extTemplate))
                {
                    extTemplate = common.CombinePath(extFolder, extTemplate);
                    string extTemplateFolder = GetTemplateFolder(extTemplate, extName, true, true, true, false);
                    if (string.IsNullOrEmpty(extTemplateFolder))
                    {
                        Project.ProjErr = "Load extension " + extName + " failed. " + Project.ProjErr;
                        return false;
                    }
                }
            }

            // Build the menu XML (ids shifted to avoid conflicts)
            System.Xml.XmlDocument menuDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode menusNode = menuDoc.CreateElement("Menus");
            menuDoc.AppendChild(menusNode);
            string menuExtUrl = string.Empty;
            // Every id is shifted by 10000 and every display order by 1000000, so imported items
            // sort after the current project's items and can be told apart from them. For example,
            // MenuID 5 with parent 3 and order 7 becomes 10005 with parent 10003 and order
            // 1000007.
            foreach (System.Xml.XmlNode menuNode in menuNodes)
            {
                int Mid = 0;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuID"), out Mid);
                int Pid = -1;
                // TryParse sets Pid to 0 when the attribute is missing or not numeric. Only a
                // positive parent is shifted, so root items keep 0 or -1.
                int.TryParse(common.GetNodeAtt(menuNode, "MenuParentID"), out Pid);
                string Mshow = common.GetNodeAtt(menuNode, "MenuShow");
                string Mtext = common.GetNodeAtt(menuNode, "MenuText");
                string Mgroup = common.GetNodeAtt(menuNode, "MenuGroup");
                string Mtname = common.GetNodeAtt(menuNode, "MenuUrl");
                string Mcust = common.GetNodeAtt(menuNode, "MenuCustomUrl");
                string Mlevel = common.GetNodeAtt(menuNode, "MenuLevel");
                int Morder = 0;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuDisplayOrder"), out Morder);
                string Miconclass = common.GetNodeAtt(menuNode, "MenuIconClass");
                // A custom URL (MenuCustomUrl "1") is used as it stands. Otherwise MenuUrl holds a
                // table name, optionally in "table|chart" form, and is turned into the generated
                // page file name.
                menuExtUrl = Mcust == "1" ? Mtname : GenTableFileName(projNode, Project.Controls, Mtname, majorVer);
                string Manon = GetTableAtt(projNode, Mtname, "TblAnonymous");
                string Msecurity = GetTableAtt(projNode, Mtname, "TblSecurity");
                System.Xml.XmlElement newMenu = menuDoc.CreateElement("Menu");
                menusNode.AppendChild(newMenu);
                Mid += 10000;
                newMenu.SetAttribute("MenuID", Mid.ToString());
                newMenu.SetAttribute("MenuText", Mtext);
                if (Pid > 0)
                    Pid += 10000;
                newMenu.SetAttribute("MenuParentID", Pid.ToString());
                newMenu.SetAttribute("MenuGroup", Mgroup);
                newMenu.SetAttribute("MenuSource", projId);
                newMenu.SetAttribute("MenuExtUrl", menuExtUrl);
                newMenu.SetAttribute("MenuAnonymous", Manon);
                newMenu.SetAttribute("MenuSecurity", Msecurity);
                newMenu.SetAttribute("MenuUrl", Mtname);
                newMenu.SetAttribute("MenuCustomUrl", Mcust);
                newMenu.SetAttribute("MenuLevel", Mlevel);
                newMenu.SetAttribute("MenuShow", Mshow);
                if (Morder > 0)
                    Morder += 1000000;
                else
                    Morder = 1000000;
                newMenu.SetAttribute("MenuDisplayOrder", Morder.ToString());
                newMenu.SetAttribute("MenuIconClass", Miconclass);
            }

            // Menu phrases
            System.Xml.XmlNodeList menuPhraseNodes = common.SelectNodes((System.Xml.XmlElement)projNode, "MenuPhrase");
            foreach (System.Xml.XmlNode menuPhraseNode in menuPhraseNodes)
            {
                System.Xml.XmlElement newPhrase = menuDoc.CreateElement("MenuPhrase");
                menusNode.AppendChild(newPhrase);
                string LanguageId = common.GetNodeAtt(menuPhraseNode, "LanguageId");
                int MenuId = 0;
                int.TryParse(common.GetNodeAtt(menuPhraseNode, "MenuId"), out MenuId);
                // Shifted by the same 10000 as the menu ids, so each phrase still points at its
                // shifted menu item.
                MenuId += 10000;
                string MenuAttribute = common.GetNodeAtt(menuPhraseNode, "MenuAttribute");
                string Phrase = common.GetNodeAtt(menuPhraseNode, "Phrase");
                newPhrase.SetAttribute("LanguageId", LanguageId);
                newPhrase.SetAttribute("MenuId", MenuId.ToString());
                newPhrase.SetAttribute("MenuAttribute", MenuAttribute);
                newPhrase.SetAttribute("Phrase", Phrase);
            }

            folder = GetTemplateFolder(template, "Menu", false, false, false, false);
            if (string.IsNullOrEmpty(folder))
            {
                Project.ProjErr = "Load menu folder failed. " + Project.ProjErr;
                return false;
            }
            // Written into the template's Menu folder and read back by LoadMenuFromXml. Merging
            // therefore goes through the same XML path as a stand-alone menu file.
            menuDoc.Save(folder + "\\menu.xml");
            LoadMenuFromXml(folder + "\\menu.xml");
            int appVer = 0;
            // Only the part before the first dot is used, for example "12.0" gives 12. A version
            // that is empty or not numeric leaves AppCompatVersion unchanged.
            int.TryParse(majorVer.Split('.')[0], out appVer);
            if (appVer > 0)
                Project.AppCompatVersion = appVer;

            // Reload the controls of the current template
            folder = Project.Template; // the template folder itself, as GenCheck reads it
            if (string.IsNullOrEmpty(folder))
            {
                Project.ProjErr = "Load template file failed. " + Project.ProjErr;
                return false;
            }
            string appHeader = string.Empty;
            string appFooter = string.Empty;
            string appLogin = string.Empty;
            string appLogout = string.Empty;
            string appDefault = string.Empty;
            // Returns false without setting `Project.ProjErr` when this reload fails.
            if (!Project.LoadControls(folder + "\\control.xml", ref Project.Controls, ref Project.ControlFileMetaData, false))
                return false;
            // If a control id appears more than once, the last match wins for that file name. An
            // id that is never found leaves its attribute as an empty string.
            foreach (AGPControl ctrl in Project.Controls)
            {
                if (ctrl.CtrlID == "header" || ctrl.CtrlID == "footer" || ctrl.CtrlID == "login" || ctrl.CtrlID == "logout" || ctrl.CtrlID == "default")
                {
                    string fileName = GetFileNameByCtrl(ctrl, string.Empty, string.Empty);
                    switch (ctrl.CtrlID)
                    {
                        case "header":
                            appHeader = fileName;
                            break;
                        case "footer":
                            appFooter = fileName;
                            break;
                        case "login":
                            appLogin = fileName;
                            break;
                        case "logout":
                            appLogout = fileName;
                            break;
                        case "default":
                            appDefault = fileName;
                            break;
                    }
                }
            }

            // Update the project file with the settings of the current project
            System.Xml.XmlElement projElement = (System.Xml.XmlElement)projNode;
            projElement.SetAttribute("ProjName", Project.ProjName);
            projElement.SetAttribute("AppCompat", "1");
            projElement.SetAttribute("AppHeader", appHeader);
            projElement.SetAttribute("AppFooter", appFooter);
            projElement.SetAttribute("AppLogin", appLogin);
            projElement.SetAttribute("AppLogout", appLogout);
            projElement.SetAttribute("AppDefault", appDefault);
            projElement.SetAttribute("AppExportMenu", "1");
            projElement.SetAttribute("Destination", Project.Destination);
            projElement.SetAttribute("AppRootFolder", Project.AppRootFolder);
            projElement.SetAttribute("AppCompatVersion", AGPVars.ProductMajorVersion);
            projElement.SetAttribute("SecType", Project.SecType);
            projElement.SetAttribute("SecLoginID", Project.SecLoginID);
            projElement.SetAttribute("SecPasswd", Project.SecPasswd);
            projElement.SetAttribute("SecTbl", Project.SecTbl);
            projElement.SetAttribute("SecLoginIDFld", Project.SecLoginIDFld);
            projElement.SetAttribute("SecPasswdFld", Project.SecPasswdFld);
            System.Xml.XmlElement dbElement = (System.Xml.XmlElement)dbNode;
            dbElement.SetAttribute("SecUserLevelFld", Project.DB.SecUserLevelFld);
            dbElement.SetAttribute("SecuUserIDFld", Project.DB.SecuUserIDFld);
            dbElement.SetAttribute("UseDynamicUserLevel", Project.DB.UseDynamicUserLevel ? "1" : "0");
            dbElement.SetAttribute("UserLevelTbl", Project.DB.UserLevelTbl);
            dbElement.SetAttribute("UserLevelIdFld", Project.DB.UserLevelIdFld);
            dbElement.SetAttribute("UserLevelNameFld", Project.DB.UserLevelNameFld);
            dbElement.SetAttribute("UserLevelPrivTbl", Project.DB.UserLevelPrivTbl);
            dbElement.SetAttribute("UserLevelPrivTblNameFld", Project.DB.UserLevelPrivTblNameFld);
            dbElement.SetAttribute("UserLevelPrivUserLevelFld", Project.DB.UserLevelPrivUserLevelFld);
            dbElement.SetAttribute("UserLevelPrivPrivFld", Project.DB.UserLevelPrivPrivFld);
            dbElement.SetAttribute("SecuParentUserIDFld", Project.DB.SecuParentUserIDFld);

            // Back up the project file before saving
            int maxBackupCount = 10;
            regKey = "Software\\" + product + "\\" + majorVer + "\\Settings\\General";
            // TryParse leaves 0 when the registry value is missing, so the next check brings the
            // limit back to 10.
            int.TryParse(common.LoadRegValue("HKCU", regKey, "MaxProjectBackupCount"), out maxBackupCount);
            if (!(maxBackupCount > 0))
                maxBackupCount = 10;
            string backupFolder = AGPVars.PersonalFolder + "\\" + product + "\\Backup";
            common.ForceFolder(backupFolder);
            // The file is saved only when the backup succeeds. The method still returns true when
            // it does not, with the in-memory changes not written.
            if (BackupProject(projFile, backupFolder, maxBackupCount))
                doc.Save(projFile);
            return true;
        }

        /// <summary>
        /// Compares two ";"-separated lists of user levels whose parts are ","-separated. The lists
        /// must have the same length, and at each position the first two parts must match. For
        /// example, "-1,Administrator,x;0,Default,y" matches "-1,Administrator,z;0,Default,w". An
        /// entry with two or fewer parts on either side is not compared.
        /// </summary>
        private bool MatchSecDefault(string s1, string s2)
        {
            string[] ar1 = s1.Split(';');
            string[] ar2 = s2.Split(';');
            if (ar1.Length != ar2.Length)
                return false;
            for (int i = 0; i < ar1.Length; i++)
            {
                string[] level1 = ar1[i].Split(',');
                string[] level2 = ar2[i].Split(',');
                if (level1.Length > 2 && level2.Length > 2)
                {
                    if (level1[0] != level2[0] || level1[1] != level2[1])
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns "major.minor" from a dotted version, or an empty string when the input is empty
        /// or has no dot. For example, "12" gives "".
        /// </summary>
        private string GetMajorVer(string v)
        {
            if (!string.IsNullOrEmpty(v))
            {
                string[] ar = v.Split('.');
                if (ar.Length >= 2)
                    return ar[0] + "." + ar[1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the attribute of the first `Database/Table` node whose TblName matches exactly,
        /// or an empty string when no table matches or the attribute is absent.
        /// </summary>
        private string GetTableAtt(System.Xml.XmlNode projNode, string TblName, string TblAtt)
        {
            System.Xml.XmlNodeList tableNodes = common.SelectNodes((System.Xml.XmlElement)projNode, "Database/Table");
            foreach (System.Xml.XmlNode tableNode in tableNodes)
            {
                string Name = common.GetNodeAtt(tableNode, "TblName");
                if (Name == TblName)
                {
                    return common.GetNodeAtt(tableNode, TblAtt);
                }
            }
            return string.Empty;
        }

        // Generate table file name
        private string GenTableFileName(System.Xml.XmlNode projNode, List<AGPControl> ctrls, string TblName, string ProductVer)
        {
            // The result is built as file name, optional ".ext", optional "?cmd=resetdrilldown",
            // then optional "#cht_var_chartvar". It stays empty when the table is not found or not
            // loaded.
            string GenTableFileName = string.Empty;
            string strTblName = string.Empty;
            string strChtName = string.Empty;
            int MajorVer = 0;
            int.TryParse(ProductVer.Split('.')[0], out MajorVer);
            // "Sales|Chart1" splits into table "Sales" and chart "Chart1". A name without "|" is
            // treated as a table name with no chart.
            if (TblName.IndexOf("|") >= 0)
            {
                strTblName = TblName.Split('|')[0];
                strChtName = TblName.Split('|')[1];
            }
            else
            {
                strTblName = TblName;
            }
            string OutputNameExt = common.GetNodeAtt(projNode, "OutputNameExt"); // Changed to ext
            string OutputNameType = common.GetNodeAtt(projNode, "OutputNameType"); // UpdateOutputName
            string projExt = common.GetNodeAtt(projNode, "Ext");
            string OutputNameLCase = common.GetNodeAtt(projNode, "OutputNameLCase");

            System.Xml.XmlNodeList tableNodes = common.SelectNodes((System.Xml.XmlElement)projNode, "Database/Table");
            foreach (System.Xml.XmlNode tableNode in tableNodes)
            {
                string TblLoaded = common.GetNodeAtt(tableNode, "TblLoaded");
                string TblGen = common.GetNodeAtt(tableNode, "TblGen");
                string TblType = common.GetNodeAtt(tableNode, "TblType");
                string Name = common.GetNodeAtt(tableNode, "TblName");
                string Caption = common.GetNodeAtt(tableNode, "TblCaption");
                string varName = common.GetNodeAtt(tableNode, "TblVar");
                string TblReportType = common.GetNodeAtt(tableNode, "TblReportType");
                if (string.IsNullOrEmpty(varName))
                    varName = strfieldName(Name, string.Empty);

                // Only the first loaded table with this exact name is used; the `break` at the end
                // ends the search after it. A table whose report type is "custom" returns its bare
                // name, with no extension, query or chart anchor.
                if (TblLoaded == "1" && Name == strTblName)
                {
                    if (TblReportType == "custom") // Custom type
                        return Name;
                    string ctrlFName = string.Empty; // The filename part of the control type
                    string ctrlExt = string.Empty; // The extension part of the control type
                    // For tables that are not reports, the output file name and extension come
                    // from the first control whose CtrlID equals the table's report type, ignoring
                    // case.
                    for (int i = 0; i < ctrls.Count; i++) // Get the filename and extension of the corresponding control
                    {
                        bool found = false;
                        if (TblType.ToLowerInvariant() != "report")
                        { // Not a report
                            found = ctrls[i].CtrlID.ToLowerInvariant() == TblReportType.ToLowerInvariant();
                        }
                        else
                        { // Report or chart
                            string CtrlType = ctrls[i].CtrlType;
                            string CtrlCond = ctrls[i].CtrlCond;
                            found = false;
                        }
                        if (found)
                        {
                            ctrlFName = ctrls[i].CtrlOFile;
                            ctrlExt = ctrls[i].CtrlOExt;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(ctrlFName))
                    { // Found the output file name of the corresponding control
                        // An extension of "*" in the control means the project's own Ext attribute
                        // is used.
                        if (ctrlExt == "*")
                            ctrlExt = projExt; // Use the project's extension instead
                        GenTableFileName = DynamicFileNameEx(varName, "", ctrlFName, OutputNameType, OutputNameExt, OutputNameLCase == "1");
                        if (!string.IsNullOrEmpty(ctrlExt))
                            GenTableFileName = GenTableFileName + "." + ctrlExt;
                    }
                    else
                    {
                        GenTableFileName = "";
                    }

                    bool drillDownParam = false;
                    System.Xml.XmlNodeList FieldNodes = common.SelectNodes((System.Xml.XmlElement)tableNode, "Field");
                    // A single field marked as a drill-down parameter is enough to add the reset
                    // query.
                    foreach (System.Xml.XmlNode fldNode in FieldNodes)
                    {
                        bool fldDrillParameter = (common.GetNodeAtt(fldNode, "FldDrillParameter") == "1");
                        if (fldDrillParameter)
                        {
                            drillDownParam = true;
                            break;
                        }
                    }
                    if (drillDownParam)
                        GenTableFileName += "?cmd=resetdrilldown";

                    // The anchor uses the chart's ChartVar attribute. When that attribute is
                    // empty, a name is derived from the chart name and gets "_1" if it equals the
                    // table variable ignoring case. If no chart matches, the anchor ends in "_"
                    // with an empty chart part.
                    if (!string.IsNullOrEmpty(strChtName))
                    { // Charts
                        string strChartVar = string.Empty;
                        System.Xml.XmlNodeList chartNodes = common.SelectNodes((System.Xml.XmlElement)tableNode, "Chart");
                        foreach (System.Xml.XmlNode chartNode in chartNodes)
                        {
                            string ChartName = common.GetNodeAtt(chartNode, "ChartName");
                            if (ChartName == strChtName)
                            {
                                strChartVar = common.GetNodeAtt(chartNode, "ChartVar");
                                if (string.IsNullOrEmpty(strChartVar))
                                {
                                    strChartVar = strfieldName(ChartName, string.Empty);
                                    if (strChartVar.ToLowerInvariant() == varName.ToLowerInvariant())
                                        strChartVar += "_1"; // Avoid duplicate chart name with table name
                                }
                                break;
                            }
                        }
                        GenTableFileName += "#cht_" + varName + "_" + strChartVar;
                        // Lower-casing here covers the whole URL, including the query and anchor,
                        // and happens only in the chart branch.
                        if (OutputNameLCase == "1")
                            GenTableFileName = GenTableFileName.ToLowerInvariant();
                    }
                    break;
                }
            }
            return GenTableFileName;
        }

        /// <summary>
        /// Merges menu items from one source into `Project`. It deletes the source's items that are
        /// no longer listed, updates the ones that exist, adds new ones, remaps parent ids and
        /// phrase ids onto the ids already in use, and then stores the phrases. It returns false
        /// when the file can't be loaded or no menu has a MenuSource.
        /// </summary>
        public Boolean LoadMenuFromXml(string XmlFile)
        { // Load menus from XML file
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                doc.Load(XmlFile);
            }
            catch
            {
                return false;
            }

            // Get the menu item
            System.Xml.XmlNode rootNode = doc.DocumentElement;
            System.Xml.XmlNodeList menuNodes = common.SelectNodes((System.Xml.XmlElement)rootNode, "Menu");
            System.Xml.XmlNodeList menuPhraseNodes = common.SelectNodes((System.Xml.XmlElement)rootNode, "MenuPhrase");

            // Delete orphan menu items
            string sMenuSource = string.Empty;
            // The source is taken from the first menu node that has one. Nodes from any other
            // source are ignored by every step below.
            foreach (System.Xml.XmlNode menuNode in menuNodes)
            {
                sMenuSource = common.GetNodeAtt(menuNode, "MenuSource");
                if (!string.IsNullOrEmpty(sMenuSource))
                {
                    break;
                }
            }
            if (string.IsNullOrEmpty(sMenuSource))
                return false;
            List<int> delMids = new List<int>();
            // An existing item of this source is kept only if some node has the same MenuUrl. The
            // ids of the others are collected and deleted after the scan finishes.
            foreach (AGPMenu menu in Project._Menus)
            {
                if (menu.MenuSource == sMenuSource)
                {
                    bool found = false;
                    foreach (System.Xml.XmlNode menuNode in menuNodes)
                    {
                        string sm = common.GetNodeAtt(menuNode, "MenuSource");
                        string mu = common.GetNodeAtt(menuNode, "MenuUrl");
                        if (sm == menu.MenuSource && mu == menu.MenuUrl)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        delMids.Add(menu.MenuId);
                }
            }
            foreach (int mid in delMids)
                Project.DeleteMenu(mid); // Delete orphan menu item

            // Update/add menu ites
            foreach (System.Xml.XmlNode menuNode in menuNodes)
            {
                int Mid = 0;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuID"), out Mid);
                string Mtext = common.GetNodeAtt(menuNode, "MenuText");
                int Pid = -1;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuParentID"), out Pid);
                bool Mgroup = (common.GetNodeAtt(menuNode, "MenuGroup") == "1");
                string Msource = common.GetNodeAtt(menuNode, "MenuSource");
                string Murl = common.GetNodeAtt(menuNode, "MenuExtUrl");
                int Manon = 0;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuAnonymous"), out Manon);
                string Msecurity = common.GetNodeAtt(menuNode, "MenuSecurity");
                string Mtname = common.GetNodeAtt(menuNode, "MenuUrl");
                bool Mcust = (common.GetNodeAtt(menuNode, "MenuCustomUrl") == "1");
                int Mlevel = 0;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuLevel"), out Mlevel);
                bool Mshow = (common.GetNodeAtt(menuNode, "MenuShow") == "1");
                int Morder = 0;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuDisplayOrder"), out Morder);
                string Miconclass = common.GetNodeAtt(menuNode, "MenuIconClass");
                // Items are matched by source and MenuUrl, not by id. An existing item keeps its
                // id, text, parent and order and only gets its link, access, visibility and icon
                // refreshed. An item without a match is added with the ids from the XML.
                if (Msource == sMenuSource)
                {
                    if (Project.MenuHasTable(Msource, Mtname))
                    { // Update menu
                        AGPMenu menu = Project.GetMenuItemByTableName(Msource, Mtname);
                        menu.MenuExtUrl = Murl;
                        menu.MenuAnonymous = Manon;
                        menu.MenuSecurity = Msecurity;
                        menu.MenuShow = Mshow;
                        menu.MenuIconClass = Miconclass;
                    }
                    else
                    { // Add menu
                        Project.AddMenu(Mid, Mtext, Pid, Mgroup, Msource, Murl, Manon, Msecurity, Mtname, Mcust, Mlevel, Mshow, Morder, Miconclass, false);
                    }
                }
            }

            // Fix the parent ids
            Dictionary<int, int> dicMidReplace = new Dictionary<int, int>(); // Old -> new Ids
            foreach (System.Xml.XmlNode menuNode in menuNodes)
            {
                int nodeMid = 0;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuID"), out nodeMid);
                int nodePid = -1;
                int.TryParse(common.GetNodeAtt(menuNode, "MenuParentID"), out nodePid);
                string Msource = common.GetNodeAtt(menuNode, "MenuSource");
                string sParMtName = common.GetNodeAtt(menuNode, "MenuUrl");
                if (Msource == sMenuSource)
                {
                    if (Project.MenuHasTable(Msource, sParMtName))
                    {
                        AGPMenu menu = Project.GetMenuItemByTableName(Msource, sParMtName);
                        if (menu.MenuId != nodeMid)
                        {
                            dicMidReplace.Add(nodeMid, menu.MenuId);
                        }
                    }
                }
            }

            // For each remapped id, every item whose node named that id as parent gets the
            // project's id as its parent, and phrases for that id are moved to it. With 10005 ->
            // 42, a child whose node parent is 10005 gets MenuParentId 42.
            foreach (KeyValuePair<int, int> pair in dicMidReplace)
            {
                foreach (System.Xml.XmlNode menuNode in menuNodes)
                {
                    int nodePid = -1;
                    int.TryParse(common.GetNodeAtt(menuNode, "MenuParentID"), out nodePid);
                    string Msource = common.GetNodeAtt(menuNode, "MenuSource");
                    string sParMtName = common.GetNodeAtt(menuNode, "MenuUrl");
                    if (Msource == sMenuSource)
                    {
                        if (Project.MenuHasTable(Msource, sParMtName))
                        {
                            AGPMenu menu = Project.GetMenuItemByTableName(Msource, sParMtName);
                            if (nodePid == pair.Key)
                                menu.MenuParentId = pair.Value;
                        }
                    }
                }
                foreach (System.Xml.XmlNode menuPhraseNode in menuPhraseNodes)
                {
                    if (common.GetNodeAtt(menuPhraseNode, "MenuId") == pair.Key.ToString())
                        ((System.Xml.XmlElement)menuPhraseNode).SetAttribute("MenuId", pair.Value.ToString());
                }
            }

            // Update menu phrase
            foreach (System.Xml.XmlNode menuPhraseNode in menuPhraseNodes)
            {
                string LanguageId = common.GetNodeAtt(menuPhraseNode, "LanguageId");
                string MenuId = common.GetNodeAtt(menuPhraseNode, "MenuId");
                string MenuAttribute = common.GetNodeAtt(menuPhraseNode, "MenuAttribute");
                string Phrase = common.GetNodeAtt(menuPhraseNode, "Phrase");
                Project.Language.SetMenuPhrase(LanguageId, MenuId, MenuAttribute, Phrase);
            }
            return true;
        }

        /// <summary>
        /// Compare the difference between 2 version
        /// </summary>
        /// <returns>0 if same, 2 if major version of s1 is newer, 1 if s1 is newer, -1 if s2 is newer, -2 if major version of s2 is newer</returns>
        private int CheckVersion(string s1, string s2, bool checkAll = false)
        {
            try
            {
                string[] ar1 = s1.Split('.');
                string[] ar2 = s2.Split('.');
                int nSize = ar1.Length;
                if (nSize > ar2.Length)
                    nSize = ar2.Length;
                if (nSize >= 0)
                {
                    if (System.Convert.ToInt32(ar1[0]) > System.Convert.ToInt32(ar2[0])) // major version different
                        return 2;
                    else if (System.Convert.ToInt32(ar1[0]) == System.Convert.ToInt32(ar2[0]))
                    {
                        if (checkAll)
                        {
                            for (int i = 1; i < nSize; i++)
                            {
                                int x1, x2;
                                if (int.TryParse(ar1[i], out x1) && int.TryParse(ar2[i], out x2))
                                {
                                    if (x1 > x2) return 1;
                                    if (x1 < x2) return -1;
                                }
                            }
                        }
                        else
                        {
                            if (nSize >= 1)
                            {
                                if (System.Convert.ToInt32(ar1[1]) > System.Convert.ToInt32(ar2[1])) // minor version different
                                    return 1;
                                if (System.Convert.ToInt32(ar1[1]) < System.Convert.ToInt32(ar2[1]))
                                    return -1;
                                return 0;
                            }
                            else
                                return 0;
                        }
                    }
                    else
                    {
                        return -2;
                    }
                }
            }
            catch (System.Exception) { return 0; }
            return 0;
        }
        #endregion

        /// <summary>
        /// Sets `Project` up for a new project. Registry values override same-named properties
        /// first, and then fixed security and generation defaults plus a new encryption key are
        /// applied, so those defaults win over any registry value with the same name.
        /// </summary>
        public void LoadDefault()
        {
            common.GetInfo();

            // load configuration (AD.NET) from registry
            RegistryKey root = Registry.CurrentUser;
            string sKey = common.reg_Section_Settings + "\\Project";
            RegistryKey key = root.OpenSubKey(sKey);
            if (key != null)
            {
                string[] valueNames = key.GetValueNames();
                foreach (string name in valueNames)
                {
                    object value = key.GetValue(name);
                    // Environment variables in string values, such as %USERPROFILE%, are expanded
                    // before the value is assigned.
                    if (value is string) // environment variables
                        value = Environment.ExpandEnvironmentVariables(System.Convert.ToString(value));
                    RegistryValueKind valueKind = key.GetValueKind(name);
                    // A registry value is applied only if `Project` has a public property with
                    // exactly that name. Values of other names are ignored.
                    System.Reflection.PropertyInfo info = Project.GetType().GetProperty(name);
                    if (info != null)
                    {
                        try
                        {
                            // Bool, int and long properties are converted from the registry value.
                            // Any other type is assigned the value as read. A failed conversion or
                            // assignment is swallowed, and the property keeps its previous value.
                            if (info.PropertyType == typeof(bool))
                                info.SetValue(Project, System.Convert.ToBoolean(value), null);
                            else if (info.PropertyType == typeof(int))
                                info.SetValue(Project, System.Convert.ToInt32(value), null);
                            else if (info.PropertyType == typeof(long))
                                info.SetValue(Project, System.Convert.ToInt64(value), null);
                            else
                                info.SetValue(Project, value, null);
                        }
                        catch (Exception) { }
                    } // update AGPProject with registry value
                }
                key.Close();
            }
            AGPVars.LanguageFolder = common.LoadRegDefault("LanguageFolder");

            sUserfile = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "UserCode");

            // create new project
            Project.SecType = "None";
            Project.SecLoginID = string.Empty;
            Project.SecPasswd = string.Empty;
            Project.SecTbl = string.Empty;
            Project.SecLoginIDFld = string.Empty;
            Project.SecPasswdFld = string.Empty;
            Project.AutoSync = true;
            Project.AutoBrowse = false;
            Project.OtherGen = true;
            Project.LinkOnLeft = false;
            Project.PagerStyle = 2;
            Project.MultiDelete = false;

            // Generate new AesEncryptionKey for a new project
            SetV("AesEncryptionKey", AesEncryptionKey());
        }

        #region Registry

        /// <summary>
        /// Creates a random key of the given size in bits and returns it as Base64. The default 256
        /// bits give 32 bytes, which is 44 Base64 characters. The key size must be one that AES
        /// accepts, or setting it throws.
        /// </summary>
        protected string AesEncryptionKey(int keySize = 256)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.KeySize = keySize;
                aes.GenerateKey();
                return Convert.ToBase64String(aes.Key);
            }
        }

        /// <summary>
        /// Copies the advanced-filter, settings and extension sections from HKEY_LOCAL_MACHINE to
        /// HKEY_CURRENT_USER, one after another. A section that is missing or fails does not stop
        /// the others.
        /// </summary>
        private void CopyFromLocalMachine()
        {
            string sKey = common.reg_Section_AdvancedFilters; // AD.NET (advanced filters)
            CopySectionFromLocalMachine(sKey);

            sKey = common.reg_Section_Settings; // AD.NET (settings)
            CopySectionFromLocalMachine(sKey);

            sKey = common.reg_Section_Extensions;
            CopySectionFromLocalMachine(sKey);
        }

        private void CopySectionFromLocalMachine(string sSectionKey)
        {
            try
            {
                RegistryKey machineRoot = Registry.LocalMachine;
                RegistryKey userRoot = Registry.CurrentUser;
                RegistryKey key = machineRoot.OpenSubKey(sSectionKey);
                // On 64-bit Windows, a 32-bit program's machine-wide keys are stored under
                // WOW6432Node, so that path is tried when the plain path is missing.
                if (key == null) // Try to find under WOW6432Node
                    key = machineRoot.OpenSubKey(sSectionKey.Replace("Software\\", "Software\\WOW6432Node\\"));
                if (key == null)
                    return;
                // CreateSubKey opens the user key if it already exists, so values with the same
                // name are overwritten while other user values stay.
                RegistryKey childKey = userRoot.CreateSubKey(sSectionKey);

                //Read and Convert all Keys
                string[] valueNames = key.GetValueNames();
                foreach (string name in valueNames)
                {
                    object value = key.GetValue(name);
                    RegistryValueKind valueKind = key.GetValueKind(name);
                    // The value kind is copied too, so a DWORD stays a DWORD instead of becoming a
                    // string.
                    childKey.SetValue(name, value, valueKind);
                }
                childKey.Close();

                // Convert all Sub keys (recursive)
                string[] subKeyNames = key.GetSubKeyNames();
                // The subkey names are read before the key is closed, and each subkey is then
                // copied by a recursive call on the extended path. Any exception ends the copy of
                // this branch silently, and the values written before it remain.
                key.Close();
                foreach (string subKey in subKeyNames)
                {
                    CopySectionFromLocalMachine(sSectionKey + "\\" + subKey);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes back only the registry values that already exist under the Project and Database
        /// keys, keeping each value's kind. Properties without a matching value name and properties
        /// that are null are not written.
        /// </summary>
        public void SaveDefault()
        {
            RegistryKey root = Registry.CurrentUser;

            // save configuration (AD.NET) to registry
            string sKey = common.reg_Section_Settings + "\\Project";
            RegistryKey key = root.OpenSubKey(sKey);
            if (key != null)
            {
                string[] valueNames = key.GetValueNames();
                foreach (string name in valueNames)
                {
                    object value = key.GetValue(name);
                    RegistryValueKind valueKind = key.GetValueKind(name);
                    System.Reflection.PropertyInfo info = Project.GetType().GetProperty(name);
                    if (info != null)
                    {
                        object val = info.GetValue(Project, null);
                        if (val != null)
                            common.SaveRegValue("HKCU", sKey, name, valueKind, val);
                    } // update registry with AGPProject value
                }
            }

            // The Database section is written only when DBCnt is nonzero, and its values are read
            // from `Project.DB` instead of `Project`.
            if (DBCnt != 0)
            {
                sKey = common.reg_Section_Settings + "\\Database";
                key = root.OpenSubKey(sKey);
                if (key != null)
                {
                    string[] valueNames = key.GetValueNames();
                    foreach (string name in valueNames)
                    {
                        object value = key.GetValue(name);
                        RegistryValueKind valueKind = key.GetValueKind(name);
                        System.Reflection.PropertyInfo info = Project.DB.GetType().GetProperty(name);
                        if (info != null)
                        {
                            object val = info.GetValue(Project.DB, null);
                            if (val != null)
                                common.SaveRegValue("HKCU", sKey, name, valueKind, val);
                        } // update registry with AGPProject value
                    }
                }
            }
            common.SaveRegValue("HKCU", common.reg_Section_Settings_General, "UserCode", RegistryValueKind.String, sUserfile);
        }
        #endregion

        /// <summary>
        /// Returns the operator list with "USER SELECT" as its first line.
        /// </summary>
        public string FldSrchOprs(int ftype)
        {
            string nl = "\r\n";
            return "USER SELECT" + nl + FldSrchOprsList(ftype);
        }

        /// <summary>
        /// Builds a CRLF-separated operator list that grows with the field type. Every type gets
        /// "=" and "&lt;&gt;". The string type also gets the comparison operators, BETWEEN and the
        /// LIKE operators. Type 4 gets only the two equality operators, and every other type gets
        /// the comparisons and BETWEEN as well.
        /// </summary>
        private string FldSrchOprsList(int ftype)
        {
            string nl = "\r\n";
            string oprs = "=" + nl + "<>";
            string compareOprs = "<" + nl + "<=" + nl + ">" + nl + ">=" + nl + "BETWEEN";
            string likeOprs = "LIKE" + nl + "NOT LIKE" + nl + "STARTS WITH";
            int fieldType = GetFieldType(ftype);
            if (fieldType == EwBuildVars.FieldType.ftString)
                oprs = oprs + nl + compareOprs + nl + likeOprs;
            else if (fieldType != 4)
                oprs = oprs + nl + compareOprs;
            return oprs;
        }

        private void SetDefaultLogo()
        {
        }
    }
}
