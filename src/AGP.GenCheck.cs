/*
 * Decides whether a project can be generated and what must be regenerated. GenCheck validates the
 * destination and template, loads control.xml into Project.Controls, merges the controls of each
 * enabled extension into it, and checks the language files. It then builds the generation list and
 * returns GenerateScript(true); on abort it returns 0 with the reason in Project.ProjErr. Change
 * detection uses Project.GenCache, which stores a last write time and length under a group and
 * key, and FileCacheList, which the cache helpers share so that no file or include chain is
 * visited twice. GenCache is created near the start of GenCheck and cleared at its end.
 */
namespace DORLERO
{
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using LibGit2Sharp;

#region AGP
    public partial class AGP
    {
        #region Cache Functions

        /// <summary>
        /// Records the current last write time and length of sFile under sGroup/sKey. A directory
        /// is stored with length 0, and a path that exists as neither file nor folder is not
        /// recorded, so its cache entry keeps its old value.
        /// </summary>
        private void WriteCache(string sGroup, string sKey, string sFile)
        {
            if (File.Exists(sFile))
            {
                FileInfo oFile = new FileInfo(sFile);
                Project.GenCache.AddCache(sGroup, sKey, oFile.LastWriteTime, oFile.Length);
            }
            else if (Directory.Exists(sFile))
            {
                DirectoryInfo oDir = new DirectoryInfo(sFile);
                Project.GenCache.AddCache(sGroup, sKey, oDir.LastWriteTime, 0);
            }
        }

        /// <summary>
        /// Builds the full path of the control's cached output, with dots in the ID changed to
        /// underscores. For example, CtrlID "orders.list" with an empty CtrlTagExt gives
        /// CacheFolder\orders_list.&lt;GenCacheExt&gt;.
        /// </summary>
        private string GetTmpFileName(AGPControl Ctrl)
        {
            string sFileName = Ctrl.CtrlID;
            sFileName = sFileName.Replace(".", "_");
            return Project.GenCache.CacheFolder + @"\" + sFileName + Ctrl.CtrlTagExt + "." + Project.GenCacheExt;
        }

        /// <summary>
        /// Loads an extension's control file into the shared Project.ExtControls and applies each
        /// entry to Project.Controls. Failures are reported through AGPVars.p_projerrcode: 1 when
        /// the extension or its file is missing, 3 when the version check fails. A LoadControls
        /// failure returns false and leaves the code unchanged, so callers must not rely on the
        /// code after every false result.
        /// </summary>
        private bool MergeExtension(string sFn, string sExtensionName)
        {
            string sID;

            // Get extension XML data
            if (!Project.ExtensionExist(sExtensionName)) {
                AGPVars.p_projerrcode = 1; // Represent extension not found
                return false;
            }
            if (!File.Exists(sFn))	{
                AGPVars.p_projerrcode = 1;
                return false;
            }
            if (!Project.LoadControls(sFn, ref Project.ExtControls, ref Project.ExtControlFileMetaData, false))	{
                return false;
            }
            // Any CheckVersion result below -1 or above 1 counts as incompatible. The extension's
            // version is kept in p_projver_ext so that it can be reported later.
            int ver_limit = CheckVersion(AGPVars.ProductVersion, Project.ExtControlFileMetaData["version"], false);
            if (ver_limit < -1 || ver_limit > 1) {
                AGPVars.p_projerrcode = 3; // Represent incompatible version
                AGPVars.p_projver_ext = Project.ExtControlFileMetaData["version"]; // Version used by the extension
                return false;
            }

            // Get control(s) from XML file
            for (int i = 0; i < Project.ExtControls.Count; i++) {
                // Each entry is tagged with the extension name before it is applied, so
                // MergeSessions can pass that name on to the sessions it merges. An action other
                // than add, change or delete is ignored.
                AGPControl oNew = Project.ExtControls.ElementAt(i);
                oNew.CtrlExt = sExtensionName;
                sID = oNew.CtrlID;
                if (oNew.CtrlAction == "add") {
                    Project.AddControl(oNew);
                }
                else if (oNew.CtrlAction == "change")
                {
                    // Only the first project control with the same ID, type and tag extension
                    // receives the merged sessions. A change entry that matches no control is
                    // dropped silently.
                    for (int j = 0; j < Project.Controls.Count; j++) {
                        AGPControl oCtrl = Project.Controls.ElementAt(j);
                        if (oCtrl.CtrlID == oNew.CtrlID && oCtrl.CtrlType == oNew.CtrlType && oCtrl.CtrlTagExt == oNew.CtrlTagExt) {
                            MergeSessions(ref oCtrl, ref oNew);
                            break;
                        }
                    }
                }
                else if (oNew.CtrlAction == "delete")
                {
                    Project.DeleteControl(oNew);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false as soon as the cached stamp of the extension's control.xml, or of any file
        /// it references, differs (CheckCache returns nonzero), and true otherwise. An unknown
        /// extension, a missing control.xml or a failed load also returns true, because there is
        /// nothing to compare. The keys match the ones WriteExtensionCache writes, so the two
        /// methods must be kept in step.
        /// </summary>
        private bool CheckExtensionCache(string sExtensionName)
        {
            if (!Project.ExtensionExist(sExtensionName))
                return true;

            AGPExtension extObj = Project.ExtensionItem(sExtensionName);
            // Check extension XML
            int ret;
            ret = 0;
            string sFolder = common.GetCurrentTemplateFolder(sExtensionName);
            string sExtensionXmlFile = common.CombinePath(sFolder, "control.xml");
            string sExtFile = string.Empty, sFile = string.Empty;
            if (File.Exists(sExtensionXmlFile))
            {
                // This overwrites the shared Project.ExtControls, so any extension merge that is
                // in progress must be finished before this runs.
                if (Project.LoadControls(sExtensionXmlFile, ref Project.ExtControls, ref Project.ExtControlFileMetaData, false))
                {
                    ret = CheckCache("extensionfiles", sExtensionName + "\\control.xml", sExtensionXmlFile);
                    if (ret != 0)
                        return false;

                    // Check files cache
                    for (int i = 0; i < Project.ExtControls.Count; i++) {
                        AGPControl oCtrl = Project.ExtControls.ElementAt(i);
                        // Copy controls are not tracked. For the other controls the whole
                        // CtrlIFiles value is combined as one path under the extension folder and
                        // CtrlIFolder, but its cache key uses only the file name part, without
                        // that folder.
                        if (oCtrl.CtrlType.ToLowerInvariant() != "copy") {
                            sExtFile = oCtrl.CtrlIFiles;
                            if (!string.IsNullOrEmpty(sExtFile)) {
                                sFile = sFolder;
                                if (!string.IsNullOrEmpty(oCtrl.CtrlIFolder))
                                    sFile = common.CombinePath(sFile, oCtrl.CtrlIFolder);
                                sFile = common.CombinePath(sFile, sExtFile);
                                if (File.Exists(sFile))
                                {
                                    ret = CheckCache("extensionfiles", sExtensionName + "\\" + sExtFile, sFile);
                                    if (ret != 0)
                                        return false;
                                }
                            }
                            // Session files are resolved directly under the extension folder,
                            // without CtrlIFolder. A file that does not exist on disk is skipped
                            // rather than treated as a change.
                            for (int j = 0; j < oCtrl.SessionList.Count; j++) {
                                AGPSession oSession = oCtrl.SessionList.ElementAt(j);
                                sExtFile = oSession.SessIFile;
                                if (!string.IsNullOrEmpty(sExtFile)) {
                                    sFile = common.CombinePath(sFolder, sExtFile);
                                    if (File.Exists(sFile))
                                    {
                                        ret = CheckCache("extensionfiles", sExtensionName + "\\" + sExtFile, sFile);
                                        if (ret != 0)
                                            return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the current stamps of an extension's control.xml and of the control and session
        /// files it references. It uses the same "extensionfiles" group, the same keys and the same
        /// skip rules as CheckExtensionCache, so a later check compares like with like. If the
        /// extension is unknown or its control.xml is missing or fails to load, nothing is written.
        /// </summary>
        private void WriteExtensionCache(string sExtensionName)
        {
            if (!Project.ExtensionExist(sExtensionName))
                return;

	        string sFolder = common.GetCurrentTemplateFolder(sExtensionName);
	        string sExtensionXmlFile = common.CombinePath(sFolder, "control.xml");
            if (!File.Exists(sExtensionXmlFile))
                return;

            // Get extension XML data
	        string sExtFile = string.Empty, sFile = string.Empty;
	        if (Project.LoadControls(sExtensionXmlFile, ref Project.ExtControls, ref Project.ExtControlFileMetaData, false))
	        {
                // Get extension XML
                WriteCache("extensionfiles", sExtensionName + "\\control.xml", sExtensionXmlFile);

                // Get control(s) from XML file
                for (int i = 0; i < Project.ExtControls.Count; i++) {
                    AGPControl oCtrl = Project.ExtControls.ElementAt(i);
                    if (oCtrl.CtrlType.ToLowerInvariant() != "copy") {
			            sExtFile = oCtrl.CtrlIFiles;
			            if (!string.IsNullOrEmpty(sExtFile)) {
				            sFile = sFolder;
				            if (!string.IsNullOrEmpty(oCtrl.CtrlIFolder))
					            sFile = common.CombinePath(sFile, oCtrl.CtrlIFolder);
				            sFile = common.CombinePath(sFile, sExtFile);
                            if (File.Exists(sFile))
                                WriteCache("extensionfiles", sExtensionName + "\\" + sExtFile, sFile);
                        }
			            for (int j = 0; j < oCtrl.SessionList.Count; j++) {
                            AGPSession oSession = oCtrl.SessionList.ElementAt(j);
				            sExtFile = oSession.SessIFile;
				            if (!string.IsNullOrEmpty(sExtFile)) {
					            sFile = common.CombinePath(sFolder, sExtFile);
                                if (File.Exists(sFile))
                                    WriteCache("extensionfiles", sExtensionName + "\\" + sExtFile, sFile);
                            }
			            }
                    }
                }
	        }
        }

        /// <summary>
        /// Applies the sessions of an extension control to the matching project control. Add
        /// inserts at the session's own location and location type. Change replaces the first
        /// session with the same SessValue, and nothing happens if there is no such session. Delete
        /// removes by SessValue.
        /// </summary>
        private void MergeSessions(ref AGPControl oCtrl, ref AGPControl nCtrl)
        {
            for (int i = 0; i < nCtrl.SessionCount; i++) {
                AGPSession ns = nCtrl.SessionList.ElementAt(i);
                // Tagging each session with its extension lets CtrlCreateScript look up the
                // session's template file in that extension's folder rather than in the main
                // template.
                ns.SessExt = nCtrl.CtrlExt;
                if (ns.SessAction == "add") {
                    oCtrl.AddSession(ns, ns.SessLocation, ns.SessLocType);
                }
                else if (ns.SessAction == "change") {
                    for (int j = 0; j < oCtrl.SessionCount; j++) {
                        AGPSession os = oCtrl.SessionList.ElementAt(j);
                        if(os.SessValue == ns.SessValue)
                        {
                            oCtrl.ChangeSession(ns.SessValue, ns);
                            break;
                        }
                    }
                }
                else if (ns.SessAction == "delete")	{
                    oCtrl.DeleteSession(ns.SessValue);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the control's cached output is still current. It returns 1 when the
        /// control must be regenerated: there is no cache entry, the cached file is missing, or a
        /// template or include file is newer than the cache date. It returns 2 when a template
        /// folder or file is missing; in that case Project.ProjErr names the file, unless the
        /// folder check failed. CtrlGen is set to true on every nonzero result except a missing
        /// CtrlIFolder. The method also sets AGPVars.CurrentFolder as a side effect.
        /// </summary>
        private int CtrlCreateScript(ref AGPControl Ctrl)
        {

            Ctrl.CtrlGen = false;

            // If template folder is defined and not exist, do not generate
            AGPVars.CurrentFolder = common.GetCurrentTemplateFolder(Ctrl.CtrlExt);
            string sFileName = Ctrl.CtrlIFolder; // Folder
            // A declared but absent template subfolder stops generation for this control without
            // setting an error message.
            if (!string.IsNullOrEmpty(sFileName)) {
                string sFoldername = common.CombinePath(AGPVars.CurrentFolder, sFileName.Trim()); // full path
                if (!Directory.Exists(sFoldername))
                {
                    return 2;
                }
            }

            // If control is new, return 1
            sFileName = common.GetFileName(GetTmpFileName(Ctrl));
            // The cache is looked up by the bare file name under the GenCacheExt group. A MinValue
            // date is taken to mean the control has never been generated.
            DateTime dCacheDate = Project.GenCache.GetCacheDate(Project.GenCacheExt, sFileName);
            if (dCacheDate == DateTime.MinValue) {
                Ctrl.CtrlGen = true;
                return 1;
            }

            // Check tmp file exist
            string sTmpFileName = GetTmpFileName(Ctrl);
            // A cache entry alone is not enough; the cached output file itself must still exist on
            // disk.
            if (!File.Exists(sTmpFileName)) {
                Ctrl.CtrlGen = true;
                return 1;
            }

            // Check main file
            sFileName = Ctrl.CtrlIFiles;
            if (!string.IsNullOrEmpty(sFileName)) {
                // For example, "list.php, list.js" is checked as two files. Each name is trimmed
                // and looked up in AGPVars.CurrentFolder, and the first one that is missing or
                // newer ends the check.
                string[] arrFileName = Ctrl.CtrlIFiles.Split(new char[] { ',' }); // Files are separated by ','
                foreach (string sIFileName in arrFileName) {
                    string sFile = common.CombinePath(AGPVars.CurrentFolder, sIFileName.Trim());
                    if (File.Exists(sFile)) {
                        // The cache identity is ID plus tag extension, so one template file can be
                        // checked separately for each control that uses it.
                        int check = CheckFileCache(Ctrl.CtrlID + Ctrl.CtrlTagExt, sIFileName.Trim(), AGPVars.CurrentFolder, dCacheDate);
                        if (check != 0 ) {
                            Ctrl.CtrlGen = true;
                            return check;
                        }
                    } else {
                        Project.ProjErr = "Missing \"" + sIFileName + "\" in template folder \"" + AGPVars.CurrentFolder + "\". Generation aborted.";
                        return 2;
                    }
                }

                 // Key sessions with their own template file are checked the same way. This loop
                 // sits inside the CtrlIFiles test, so session files are only checked for controls
                 // that declare main files.
                 for (int i = 0; i < Ctrl.SessionList.Count; i++) {
                    AGPSession oSession = Ctrl.SessionList.ElementAt(i);
                    if (oSession.SessType == "key" && !string.IsNullOrEmpty(oSession.SessIFile))	{
			            string sCurrentFolder = common.GetCurrentTemplateFolder(oSession.SessExt);
                        sFileName = oSession.SessIFile.Trim();
                        string sFile = common.CombinePath(sCurrentFolder, sFileName);
					    // A session file missing from its extension folder is looked for in the
					    // main template folder. The error message and the cache check then use
					    // whichever folder was tried last.
					    if (!File.Exists(sFile)) {
						    if (sCurrentFolder != AGPVars.TemplateFolder)
							    sCurrentFolder = AGPVars.TemplateFolder;
                            sFile = common.CombinePath(sCurrentFolder, sFileName.Trim());
					    }
                        if (File.Exists(sFile))
                        {
                            int check = CheckFileCache(Ctrl.CtrlID + Ctrl.CtrlTagExt, sFileName, sCurrentFolder, dCacheDate);
                            if (check != 0) {
                                Ctrl.CtrlGen = true;
                                return check;
                            }
                        }
                        else
                        {
                            Project.ProjErr = "Missing \"" + sFileName + "\" in template folder \"" + sCurrentFolder + "\". Generation aborted.";
                            return 2;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Registers every main file and key-session file of the control in Project.FileCache, by
        /// trimmed name. Each name is passed to AddFileCache, which also pulls in the includes of
        /// that file.
        /// </summary>
        private void CtrlCreateCache(AGPControl Ctrl) {
            string sFileName = Ctrl.CtrlIFiles;
            if (!string.IsNullOrEmpty(sFileName)) {
                string[] arrFileName = sFileName.Split(new char[] { ',' }); // Files are separated by ','
                foreach (string s in arrFileName) {
                    sFileName = s.Trim();
                    AddFileCache(sFileName);
                }
            }
            for (int i = 0; i < Ctrl.SessionCount; i++) {
                AGPSession oSession = Ctrl.SessionList.ElementAt(i);
                if (oSession.SessType == "key")	{
                    if (!string.IsNullOrEmpty(oSession.SessIFile)) {
                        sFileName = oSession.SessIFile.Trim();
                        AddFileCache(sFileName);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each copy of sFileName found in the main template and in enabled extensions to
        /// Project.FileCache, keyed by the bare name, then repeats this for every file those copies
        /// include.
        /// </summary>
        private void AddFileCache(string sFileName)
        {
            string sFileKey = sFileName;

            // Names are added to FileCacheList before recursing, so repeated or circular includes
            // stop here instead of looping forever.
            if (FileCacheList.Contains(sFileKey))
                return;

            FileCacheList.Add(sFileKey);

            // Get file(s)
            List<string> li = GetFileList(sFileName);
            foreach (string fn in li) {
                if (File.Exists(fn)) {
                    Project.FileCache.AddFileCache(fn, sFileKey);

                    // Handle includes
                    string sCont = common.LoadFile(fn);
                    // Include names are bare names, so the recursive call searches all template
                    // folders for them again.
                    List<string> includeFiles = IncludeFiles(sCont); // Get include files under each file
                    foreach (string sIncludeFile in includeFiles) {
                        AddFileCache(sIncludeFile);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the existing copies of sFile, the main template first and then the enabled
        /// extensions in sequence order. An empty list means the file exists nowhere.
        /// </summary>
        private List<string> GetFileList(string sFile)
        {
            var li = new List<string>();

            // From main template
            string sFileName = common.CombinePath(AGPVars.TemplateFolder, sFile);
            if (File.Exists(sFileName))
                li.Add(sFileName);

            // From extensions
            for (int j = 1; j <= Project.ExtensionCount; j++) {
                // Extension sequence numbers start at 1 and run up to ExtensionCount inclusive.
                AGPExtension ext = Project.ExtensionSeq(j);
                string sExtName = ext.Name;
                if (ext.Enabled) {
                    sFileName = common.CombinePath(common.GetCurrentTemplateFolder(sExtName), sFile);
                    if (File.Exists(sFileName))
                        li.Add(sFileName);
                }
            }
            return li;
        }

        /// <summary>
        /// Returns true only when the file exists and its current time and length match the entry
        /// stored for sModule/sFile; a missing file counts as changed.
        /// </summary>
        private bool CheckSyscodeFileCache(string sFile, string sFolder, string sModule)
        {
            string sFileName = common.CombinePath(sFolder, sFile);
            if (File.Exists(sFileName))
            {
                FileInfo oFile = new FileInfo(sFileName);
                return Project.GenCache.CheckCache(sModule, sFile, oFile.LastWriteTime, oFile.Length) == 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counterpart of CheckSyscodeFileCache: stores the file's current stamp under
        /// sModule/sFile. A missing file is skipped, so the next check still reports a change.
        /// </summary>
        private void SaveSyscodeFileCache(string sFile, string sFolder, string sModule)
        {
            string sFileName = common.CombinePath(sFolder, sFile);
            if (File.Exists(sFileName))
            {
                FileInfo oFile = new FileInfo(sFileName);
                Project.GenCache.AddCache(sModule, sFile, oFile.LastWriteTime, oFile.Length);
            }
        }

        /// <summary>
        /// Returns 1 when the file or any include reached from it was written after Dt, and 2 when
        /// a file cannot be found in sFolder or the main template, with Project.ProjErr set.
        /// Otherwise it returns 0. It searches depth-first and stops at the first nonzero result.
        /// </summary>
        private int CheckFileCache(string sID, string sFile, string sFolder, DateTime Dt)
        {
            // Entries take the form "ID|file", which keeps them apart from the bare names
            // AddFileCache stores. Only include files are recorded, so a top-level file is checked
            // again on every call.
            if (FileCacheList.Find(s => s == sID + "|" + sFile) != null)
                return 0; // Already checked, OK

            int ret;
            ret = 0;

            string sFileName = common.CombinePath(sFolder, sFile);
            // The main template is the fallback for a file missing from an extension folder. The
            // error message still names sFolder.
            if (!File.Exists(sFileName))
            {
                if (sFolder != AGPVars.TemplateFolder)
                    sFileName = common.CombinePath(AGPVars.TemplateFolder, sFile);
            }
            if (File.Exists(sFileName)) {
                FileInfo oFile = new FileInfo(sFileName);
                // Only a file that is strictly newer than the cache date counts as changed; a file
                // with exactly the cache date is treated as current.
                if (DateTime.Compare(oFile.LastWriteTime, Dt) > 0)
                    return 1;
                string sCont = common.LoadFile(sFileName);
                List<string> li = IncludeFiles(sCont); // Get include files under each file
                foreach (string sIncludeFile in li) {
                    // Marking each include after its check stops the same include from being
                    // checked twice for this control. Skipping self-references prevents direct
                    // recursion.
                    if (sIncludeFile != sFile && FileCacheList.Find(s => s == sID + "|" + sIncludeFile) == null) {
                        ret = CheckFileCache(sID, sIncludeFile, sFolder, Dt);
                        FileCacheList.Add(sID + "|" + sIncludeFile);
                        if (ret != 0)
                            return ret;
                    }
                }
            } else {
                // Reaching here means the file was found in neither sFolder nor the main template.
                Project.ProjErr = "Missing \"" + sFile + "\" in template folder \"" + sFolder + "\". Generation aborted.";
                ret = 2;
            }

            return ret;
        }

        #endregion

        #region Method Functions

        /// <summary>
        /// Returns the distinct include names found in the template text, in order of first
        /// appearance, comparing names case-sensitively.
        /// </summary>
        private List<string> IncludeFiles(string str) // Get include files
        {
            List<string> li = new List<string>();
            // Group 1 takes the non-space text up to the first slash of a marker. For example,
            // "<!--##include common.htm/footer##-->" yields "common.htm"; the part after the slash
            // is ignored. Matching is case-insensitive.
            string pat = @"<!--##include ([\S]*?)/([\S]*?)##-->";
    
            // Instantiate the regular expression object.
            Regex r = new Regex(pat, RegexOptions.IgnoreCase);
    
            // Match the regular expression pattern against a text string.
            Match m = r.Match(str);
            while (m.Success) {
        	    Group g1 = m.Groups[1];
                string sIncludeFile = g1.Value;
	            if (!li.Contains(sIncludeFile))
	               li.Add(sIncludeFile);
                m = m.NextMatch();
            }
	        return li;
        }

        #endregion

        #region Language Functions

        /// <summary>
        /// Finds the language file and returns the value of its id attribute. If the file name does
        /// not already contain that id, the file is renamed to name.&lt;id&gt;.xml. A load or
        /// rename error is ignored, and whatever id had been read by then is returned, which may be
        /// an empty string.
        /// </summary>
        private string ConvertLanguageId(string path, string file)  // Convert language file
        {
            var doc = new XmlDocument();
            string sId = "";

            // english.xml is swapped for english.<registry default>.xml, using the
            // DefaultLanguageFile registry value.
            if (file.ToLowerInvariant() == "english.xml")
                file = "english." + common.LoadRegValue("HKCU", common.reg_Section_Settings_Project, "DefaultLanguageFile") + ".xml";
            // If the exact file is absent, the first name.*.xml match is used instead.
            // FirstOrDefault gives null when there is no match, which the next test catches.
            if(!File.Exists(Path.Combine(path, file)))
                file = Directory.GetFiles(path, Path.GetFileNameWithoutExtension(file) + ".*.xml").FirstOrDefault();
            if (!string.IsNullOrEmpty(file)) {
                try {
                    doc.Load(Path.Combine(path, file));
                    sId = doc.DocumentElement.GetAttribute("id");
                    // For example, french.xml with id "fr" becomes french.fr.xml, so that later
                    // lookups by the *.<id>.xml pattern will find it.
                    if (!file.Contains(sId))
                        File.Move(Path.Combine(path, file), Path.Combine(path, Path.GetFileNameWithoutExtension(file) + "." + sId + ".xml"));
                }
                catch {
                }
            }
            return sId;
        }

        /// <summary>
        /// Returns the first *.&lt;id&gt;.xml file whose root desc attribute equals desc, or "" if
        /// there is none. Files that fail to parse are skipped.
        /// </summary>
        private string GetLanguageFile(string path, string id, string desc) { // Get language file
            string[] files = Directory.GetFiles(path, "*." + id + ".xml");
            var doc = new XmlDocument();
            foreach (string f in files) {
                try {
                    doc.Load(f);
                    if ((doc.DocumentElement.GetAttribute("desc") ?? "") == desc) {
                        return f;
                    }
                }
                catch {
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the files named *.&lt;id&gt;.xml. Only when there are none does it open every
        /// XML file in the folder and keep those whose root id attribute equals id; files that fail
        /// to load are skipped.
        /// </summary>
        private string[] GetLanguageFilesById(string path, string id) { // Get all language file by ID
            string[] files = Directory.GetFiles(path, "*." + id + ".xml");
            // The file-name match is used first because it avoids parsing every XML file in the
            // folder.
            if (files.Length == 0) {
                string[] allFiles = Directory.GetFiles(path, "*.xml");
                var doc = new XmlDocument();
                foreach (string f in allFiles) {
                    try {
                        doc.Load(f);
                        if (doc.DocumentElement.GetAttribute("id") == id) {
                            files = files.Append(f).ToArray();
                        }
                    }
                    catch {
                    }
                }
            }
            return files;
        }

        #endregion

        // Check generation
        public int GenCheck()
        {
            // The method returns 0 on every abort, with the reason in Project.ProjErr, and
            // otherwise returns the result of GenerateScript(true). Each early return closes the
            // progress dialog opened below.
            Project.ProjErr = string.Empty;

            // Check destination
            if (string.IsNullOrEmpty(Project.Destination)) {
                Project.ProjErr = "Destination folder is empty. Please check.";
                return 0; // Generation aborted
            }

            // Check app root folder
            if (string.IsNullOrEmpty(Project.AppRootFolder))
                Project.AppRootFolder = Project.Destination;

            // Backup GenAllFiles
            AGPVars.GenAllFiles = GetVBoolean("GenAll");
            // The control list is backed up only when the GenAll setting is on.
            if (AGPVars.GenAllFiles)
                BackupControlList();

            // Initialize progress dialog
            Progress.ShowStatus2("Preparing for generation. Please wait...");

            // Set default logo
            SetDefaultLogo();

            // Check if Git is used
            bool usingGit = common.UseGitSource();
            string gitCacheFile = string.Empty;

            // Check template
	        string sTemplate = Project.Template;
	        string templateName = common.GetFileNameWithoutExtension(sTemplate); // Template Name is based on name of the template folder (removed .cmg or .asp extension, if any)

            // Load generation cache
            if (Project.GenCache != null)
                Project.GenCache = null;
            // A new cache is built for each run, keyed by the template folder name. The
            // constructor may set Project.ProjErr, which is why the error is checked straight
            // after.
            Project.GenCache = new AGPCache(templateName);
            // ProjErr was cleared at entry, so any text here must have come from creating the
            // cache.
            if (!string.IsNullOrEmpty(Project.ProjErr)) {
                Progress.CloseStatus();
                return 0;
            }

            // With Git, the template and extension roots come from the Git working folder and do
            // not depend on the project's template path. Without Git, both roots are the parent of
            // the template folder.
            if (usingGit) {

                // Check git
    	        string gitPath = common.GetGitPath();

                // Check template folder
                AGPVars.TemplateRootFolder = common.CombinePath(gitPath, "template");
                AGPVars.ExtensionRootFolder = common.CombinePath(gitPath, "extensions");
	            AGPVars.TemplateFolder = common.CombinePath(AGPVars.TemplateRootFolder, templateName);

            } else {

                // Not using Git
                if (!Directory.Exists(sTemplate)) {
                    Project.ProjErr = "Template folder '" + sTemplate + "' does not exists";
                    Progress.CloseStatus();
                    return 0; // Abort generation
                }
                AGPVars.TemplateFolder = sTemplate;
                AGPVars.TemplateRootFolder = Directory.GetParent(sTemplate).FullName;
                AGPVars.ExtensionRootFolder = AGPVars.TemplateRootFolder;
            }

            // Load control data from XML
            Progress.ShowStatus2("Loading control.xml...");
	        // Every template must supply control.xml. It is loaded into Project.Controls with the
	        // final argument true, unlike the extension files, which pass false.
	        string sCtrlFileName = common.CombinePath(AGPVars.TemplateFolder, "control.xml");

            // Check control file
            if (!File.Exists(sCtrlFileName)) {
	            Project.ProjErr = "Unable to load control file '" + sCtrlFileName + "'. Please check if you are using the correct template";
                Progress.CloseStatus();
                return 0; // Abort generation
            }

	        // Load controls from XML file
	        if (!Project.LoadControls(sCtrlFileName, ref Project.Controls, ref Project.ControlFileMetaData, true)) {
                Progress.CloseStatus();
                return 0; // Abort generation
            }

            // Get type of extensions
            var extype = new Dictionary<string, string>();

            // Setup view/edit
            SetupViewEditTemplates();

            // Merge extensions into project
            var toDelete = new List<string>();
            // Extensions without a valid package are collected so that they can be reported in one
            // message after the loop.
            var disabledPackage = new List<string>();
            Progress.ShowStatus2("Merging extensions...");
            // Each extension folder is resolved according to its kind (view tag, edit tag or plain
            // extension) before the extension is validated.
            for (int i = 1; i <= Project.ExtensionCount; i++) {
                AGPExtension ext = Project.ExtensionSeq(i);
                if (ext.IsViewTemplate)
        	        ext.Folder = common.GetCustomViewTagFolder(ext.XmlFile);
            	else if (ext.IsEditTemplate)
        	        ext.Folder = common.GetCustomEditTagFolder(ext.XmlFile);
                else
        	        ext.Folder = common.GetExtensionFolder(ext.XmlFile, false);
                // An enabled extension is valid only if its package.json has a name. That name
                // becomes ext.Template and is later combined with the folder to form the cache
                // path.
                if (ext.Enabled) {
                    string sPackage = common.GetJsonFileAttribute(common.CombinePath(ext.Folder, "package.json"), "name");
                    ext.IsValidated = !string.IsNullOrEmpty(sPackage);
                    if (ext.IsValidated) {
                        ext.Template = sPackage;
                    } else {
                        disabledPackage.Add(ext.Name);
                        ext.Enabled = false;
                    }

                    // Do not support merging duplicated extensions
                    bool valid = true;
                    // Only plain extensions are checked for duplicate types. The first extension
                    // of a type wins, and later extensions of the same type, or any whose XML will
                    // not load, are disabled and not merged.
                    if (!ext.IsViewTemplate && !ext.IsEditTemplate) {
                        string sExtXmlFile = common.CombinePath(ext.Folder, ext.XmlFile);
                        try {
                            var doc = new XmlDocument();
                            doc.Load(sExtXmlFile);
                            string extType = common.GetNodeAtt(doc.DocumentElement, "type");
                            if (extype.ContainsKey(extType)) {
                                ext.Enabled = false;
                                valid = false;
                            } else {
                                extype.Add(extType, ext.Name);
                            }
                        } catch (Exception) {
                            ext.Enabled = false;
                            valid = false;
                        }
                    }

                    // Load extension XML
                    if (valid) {
                        // If ext.Template is empty, nothing is merged or cached for this
                        // extension.
                        string file = ext.Template;
                        string sFile = "";
                        if (!string.IsNullOrEmpty(file)) {
                            file = common.CombinePath(ext.Folder, file);
                            string sExtensionName = ext.Name;

                            // Get extension file
                            string sFileName = string.Empty;
                            if (usingGit) {
                                sFileName = ext.Folder;
                                sFile=common.CombinePath(sFileName, ext.XmlFile);
                            } else {
                                sFileName = ext.Folder;
                                sFile=common.CombinePath(sFileName, ext.XmlFile);
                            }
                            if (string.IsNullOrEmpty(sFileName)) {
                                Project.ProjErr = "Get extension (" + sExtensionName + ") folder failed. " + Project.ProjErr;
                                Progress.CloseStatus();
                                return 0; // Abort generation
                            }
                            if (!File.Exists(sFile)) {
                                Project.ProjErr = "Get file '" + sFile + "' for extension '" + sExtensionName + "' failed. " + Project.ProjErr;
                                Progress.CloseStatus();
                                return 0; // Abort generation
                            }
                            // After a failed merge the extension is disabled. Unless the user
                            // declines the version prompt, its cache entry is dropped and it is
                            // queued for removal. Removal is deferred until after the loop,
                            // because the loop walks extensions by position.
                            if (!MergeExtension(sFile, sExtensionName)) {
                                ext.Enabled = false;
                                var removeExt = DialogResult.Yes;
                                if (AGPVars.p_projerrcode == 3) { // Represent incompatible version
                                    // A result of 0 means the first button ("Yes") was chosen.
                                    int ret = Progress.ShowStatus3("Incompatible version of extension", 
                                        "Incompatible version of extension. The version of template is " +
                                        Project.ControlFileMetaData["version"] + 
                                        " but the version of the extension \"" + sExtensionName + "\" is " + Project.ExtControlFileMetaData["version"] +  
                                        ". Do you want to remove the extension from your project?", "Yes,No");
                                    // The extension folder is deleted from disk only when the user
                                    // agrees and Git is not in use.
                                    if (ret == 0 && !usingGit) {
                                        DeleteFolder(sFileName);
                                    }
                                    if (ret != 0)
                                        removeExt = DialogResult.No;
                                }
                                // Failures other than an incompatible version keep removeExt at
                                // Yes, so those extensions are removed without a prompt.
                                if (removeExt == DialogResult.Yes)	{
                                    Project.GenCache.DeleteCache("extension", sExtensionName);
                                    toDelete.Add(sExtensionName);
                                }
                                valid = false;
                            }
                            // The stamp is recorded only after a successful merge. The path is the
                            // extension folder joined with the package name, and WriteCache
                            // accepts it whether it is a file or a folder.
                            if (valid)
                                WriteCache("extension", sExtensionName, file);
                        }
                    }
                }
            }

            // Report disabled package for extensions
            if (disabledPackage.Count > 0) {
                // The wording changes with the number of extensions, and the list shows one name
                // per line.
                if (disabledPackage.Count == 1)
                    MessageBox.Show("The extension is disabled due to missing package.\r\n\r\n" + disabledPackage[0], "Missing package for extension", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                else
                    MessageBox.Show("The extensions are disabled due to missing package.\r\n\r\n" + string.Join("\r\n", disabledPackage), "Missing package for extensions", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            // Delete extension item
            foreach (string s in toDelete)
                Project.DeleteExtension(s);

            // Check master/detail sequence
            Project.CheckMasterDetailSequence();

            // Clear generate list
            ClearGenerateList();

            // *** Execute validation ***
            Progress.ShowStatus2("Validating project...");
            // Validation reports problems only through Project.ProjErr, so a non-empty message
            // aborts generation.
            ValidateProject();
            if (!string.IsNullOrEmpty(Project.ProjErr)) {
                Progress.CloseStatus();
                return 0;
            }

            // Handle code base file
            Progress.ShowStatus2("Loading codebase file...");
            common.LoadCodeBase();

            // Validate language file
            Progress.ShowStatus2("Validating language file...");
            Project.Language.ResetFiles();
            // The setting is a comma-separated list of language IDs: all configured files when the
            // project is multi-language, otherwise the default file.
            string sLangFileName = Project.MultiLanguage ? Project.LanguageFiles : Project.DefaultLanguageFile;
            if (!string.IsNullOrEmpty(sLangFileName)) {
                var langids = sLangFileName.Split(new char[] { ',' });
                AGPVars.LanguageFolder = common.LoadRegDefault("LanguageFolder");
                foreach (string langid in langids) {
                    // An ID with no matching file loads nothing and raises no error here.
                    string[] sLangFileNames = GetLanguageFilesById(AGPVars.LanguageFolder, langid);
                    foreach (string sLangFile in sLangFileNames) {
                        if (!Project.Language.Load(sLangFile)) {

                            // Check default language file
                            string sDefaultLanguageFile = common.LoadRegValue("HKCU", common.reg_Section_Settings_Project, "DefaultLanguageFile");
                            int ret = 0;
                            if (Project.MultiLanguage)
                                ret = Progress.ShowStatus3("Load language file failed", "Load language file '" + Path.GetFileName(sLangFile) + "' failed. Do you want to use the default language file to continue generation? The multi-language setting will be reset.", "Yes,No");
                            else
                                ret = Progress.ShowStatus3("Load language file failed", "Load language file '" + sLangFile + "' failed. Do you want to use the default language file to continue generation?", "Yes,No");
                            // Declining the prompt aborts generation. Accepting switches off
                            // multi-language and falls back to the registry default language file.
                            if (ret != 0) {
                                Project.ProjErr = AGPVars.ProductDispName + ": Error in loading the language file '" + Path.GetFileName(sLangFile) + "'. Generation aborted.";
                                Progress.CloseStatus();
                                return 0;
                            }
                            // The ID list was split before this point, so the remaining IDs in it
                            // are still processed.
                            Project.MultiLanguage = false;
                            Project.ProjErr = string.Empty; 
                            Project.DefaultLanguageFile = sDefaultLanguageFile;
                            sLangFileName = sDefaultLanguageFile;
                        } else {
                            string langfilever = Project.Language.GetFileVersion(Path.GetFileName(sLangFile));
                            int ver_cur = CheckVersion(AGPVars.ProductFullVersion, langfilever, false);
                            // A language file is rejected only when CheckVersion returns more than
                            // 1 against the product's full version.
                            if (ver_cur > 1) {
                                Project.ProjErr = "Language file " + Path.GetFileName(sLangFile) + " version (" + langfilever + ") not matched with the software version (" + AGPVars.ProductFullVersion + "). Generation aborted.";
                                Progress.CloseStatus();
                                return 0; // Abort generation
                            }
                        }
                    }
                }
            }
            // This catches projects with no language setting at all, and a failed file replaced by
            // an empty registry default.
            if (string.IsNullOrEmpty(sLangFileName)) {
                Project.ProjErr = "No language file specified in project. Generation aborted.";
                Progress.CloseStatus();
                return 0; // Abort generation
            }

            // Sort menu
            Progress.ShowStatus2("Sorting menu...");
            Project.SortMenu();

            // Validate table variable names
            CheckTblVar(true);

            // Sort by sequence
            SortSeq();

            // Preparing generation list
            Progress.ShowStatus2("Preparing generation list...");
            // GenerateScript(true) builds the generation list, and its result becomes the return
            // value of GenCheck unless it sets an error.
            int iRet = GenerateScript(true);
            if (!string.IsNullOrEmpty(Project.ProjErr)) {
                Progress.CloseStatus();
                return 0;
            }

            // Build generation list
            Progress.ShowStatus2("Building generation list...");
            BuildGenerateList();

            // Build generation cache
            if (usingGit)
                SaveGitCache(gitCacheFile);

            // Close progress dialog
            Progress.CloseStatus();

            // Save Cache
            if (!usingGit)
                Project.GenCache.WriteCacheFile();
	        // The cache is written to disk only when Git is not used, so in Git mode the stamps
	        // recorded during this run are discarded. It is cleared either way so that the next
	        // check starts fresh.
	        Project.GenCache = null;

            return iRet;
        }

        /// <summary>
        /// If the GitPath registry value is set and has a Template subfolder named after this
        /// template (without its extension), that folder is returned; otherwise sTemplate is
        /// returned unchanged.
        /// </summary>
        private string LoadTemplateDefault(string sTemplate)
        {
            string gitpath = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "GitPath");
            if(!string.IsNullOrEmpty(gitpath)) {
                string gittmp = common.LoadPathName(gitpath, "Template");
                string gitfolder = common.GetFileNameWithoutExtension(sTemplate);
                gittmp = common.CombinePath(gittmp, gitfolder);
                if (Directory.Exists(gittmp))
                    return gittmp;
            }
            return sTemplate;
        }

        /// <summary>
        /// Reads the commit hash that SaveGitCache stored, runs git diff --stat against it and git
        /// ls-files -o in the Git folder, and returns the changes. It saves the full command output
        /// to gitcache.txt in the cache folder. An empty string means there was no usable cache
        /// file or hash.
        /// </summary>
        private string LoadGitCache(string sGitCacheFile)
        {
            string sChanges = string.Empty;
            if (File.Exists(sGitCacheFile)) {
                string s = File.ReadAllText(sGitCacheFile);
                // The first "commit <hash>" line of the saved git log output supplies the hash to
                // compare against.
                Match m = Regex.Match(s, @"\s*commit\s+(\w+)\s*", RegexOptions.IgnoreCase);
                if (m.Success)
                    s = m.Groups[1].Value;
                else
                    s = string.Empty;
                if (!string.IsNullOrEmpty(s)) {
                    string gittmp = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "GitPath");

                    // Get changes
                    string arg = "git diff --stat " + s;
                    sChanges = Progress.ExecuteCommand(arg, gittmp);
                    // When nothing has changed, a bare line break is returned rather than an empty
                    // string, so callers can tell "no changes" apart from "no cache".
                    if (string.IsNullOrEmpty(sChanges))
                        sChanges = "\r\n"; // No change
                    string sLongChanges = arg + "\r\n" + sChanges + "\r\n";

                    // Get untracked files
                    arg = "git ls-files -o";
                    string sUnTrackedFiles = Progress.ExecuteCommand(arg, gittmp);
                    sLongChanges = sLongChanges + arg + "\r\n" + sUnTrackedFiles + "\r\n";
                    // Untracked files are listed after the diff because git diff does not show new
                    // files.
                    if (!string.IsNullOrEmpty(sUnTrackedFiles))
                        sChanges = sChanges + "\r\n" + sUnTrackedFiles + "\r\n";

                    // Save
                    SaveDataToFile(common.CombinePath(Project.GenCache.CacheFolder, "gitcache.txt"), sLongChanges, false);
                }
            }
            return sChanges;
        }

        /// <summary>
        /// Replaces the cache file with the output of git log -1, whose commit line LoadGitCache
        /// later reads as the baseline.
        /// </summary>
        private void SaveGitCache(string sGitCacheFile)
        {
            if (File.Exists(sGitCacheFile))
                File.Delete(sGitCacheFile);
            string gittmp = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "GitPath");
            string arg = "git log -1";
            // The command runs in the folder given by the GitPath registry value.
            string s = Progress.ExecuteCommand(arg, gittmp);
            SaveDataToFile(sGitCacheFile, s, false);
        }
    }
#endregion
}
