/*
 * Builds, stores and walks the lists of controls (generated files) kept at project, table and
 * chart level. BuildGenerateList fills each ControlList from Project.Controls and then calls
 * MergeControlList, which applies the saved comma-separated "id=flag" strings. SaveControlList
 * writes those strings back, with bit 1 for "generate" and bit 2 for "skip header/footer".
 * BackupControlList and RestoreControlList copy the lists aside and back. GenTableScript,
 * GenChartScript and GenFieldScript walk the same controls to count output files; their real-run
 * branches build generateFile(...) lines for objNodeJsScript. SyncLookup and WriteSyncLog clear
 * broken field references and log the changes; errors are reported through Project.ProjErr
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Resources;
using Microsoft.Win32;
using System.Security.Principal;
using Newtonsoft.Json;
using System.IO.Compression;
using Ookii.Dialogs.WinForms;

namespace DORLERO
{
    public partial class AGP
    {
        /// <summary>
        /// Replaces each {FolderId} placeholder with the path that GetFolderByID returns for the id
        /// between the braces. Null or empty input comes back unchanged.
        /// </summary>
        private string ConvertImageUrl(string url)
        { // Convert image URL
            string res = url;
            if (!String.IsNullOrEmpty(url))
            {
                // Convert {FolderId}
                string p = @"{([^}]*)}";
                // Matches are found in the original url while replacements are made on res. Each
                // Replace swaps every occurrence of that exact placeholder text, braces included,
                // so a placeholder that appears twice is resolved on its first match and the
                // second match finds nothing left to replace.
                foreach (Match m in Regex.Matches(url, p))
                {
                    // Group 1 is the text between the braces; trimming means "{ images }" and
                    // "{images}" look up the same id.
                    string folderId = m.Groups[1].Value.Trim();
                    string folderPath = GetFolderByID(folderId, null, null);
                    res = res.Replace(m.Groups[0].Value, folderPath);
                }
            }
            return res;
        }

        /// <summary>
        /// Handles a control that is a plain file copy. In a test run it registers ItemId in the
        /// project list with generate = true and no header/footer. In a real run it copies only
        /// when the item is absent from the list or marked for generation. Returns whether the item
        /// counts as in the list; an empty path or a missing source file gives false and leaves the
        /// list untouched.
        /// </summary>
        private bool CopyFileToDest(string ItemId, string ItemMsg, string ItemRemark, string infile, string outfolder, bool testrun)
        { // Copy file from source to destination
            bool isInList = false;
            if (!String.IsNullOrEmpty(infile))
            {
                if (File.Exists(infile))
                {
                    string fn = common.GetFileName(infile);
                    // The destination is resolved in both modes because OutDSN receives testrun,
                    // but it is only used by the copy below.
                    string outfile = OutDSN(outfolder, fn, testrun);
                    if (testrun)
                    {
                        // Registered with generate = true, so a later SaveControlList stores this
                        // item with bit 1 set.
                        Project.ControlList.Add(ItemId, fn, true, ItemRemark);
                        Project.ControlList.Item(ItemId).ItemHasHeaderFooter = false;
                        isInList = true;
                    }
                    else
                    {
                        isInList = true;
                        // An item with no entry in the list is copied by default; an existing
                        // entry decides through its ItemGen flag.
                        if (Project.ControlList.ItemExist(ItemId))
                            isInList = Project.ControlList.Item(ItemId).ItemGen;
                        if (isInList)
                        {
                            Progress.SendMessage(ItemMsg + "\r\n", false);
                            // The overwrite argument is true, so an existing destination file is
                            // replaced rather than raising an IOException.
                            File.Copy(infile, outfile, true);
                            UpdateProgress();
                        }
                    }
                }
            }
            return isInList;
        }

        /// <summary>
        /// For one table, walks every project control and decides, through GenTableUnit and the
        /// table's own ControlList, whether that page is selected. In a test run it counts the
        /// selected output paths that OutputFile accepts. Returns that count; it stops early and
        /// returns the partial count when Project.ProjErr is set.
        /// </summary>
        private int GenTableScript(AGPTable Tbl, bool testrun)
        { // Generate script for table
            int count = 0;
            if (testrun)
            {
                // Project controls are read by 1-based position, so the loop runs from 1 through
                // ControlCount inclusive.
                for (int cno = 1; cno <= Project.ControlCount; cno++)
                { // Control
                    AGPControl Ctrl = Project.ControlItem(cno);

                    // Check if generate page/export
                    bool isInList = GenTableUnit(Tbl, Ctrl); // Gen table unit for file tag
                    if (isInList)
                    {
                        // Reset for every control so that a skip flag from the previous control is
                        // not carried over when this control has no entry in the table list.
                        Ctrl.CtrlSkipHeaderFooter = false;
                        string item_id = CtrlItemId(Ctrl);
                        if (Tbl.ControlList.ItemExist(item_id))
                        {
                            // The entry in the table list overrides GenTableUnit, so a page the
                            // user unticked is dropped even though the table has a unit for it.
                            isInList = Tbl.ControlList.Item(item_id).ItemGen;
                            bool AuditTrailToDB = GetVBoolean("AuditTrailToDB");
                            // Forces the page back into the list when audit trail is written to
                            // the database and this is the audit trail table while the table
                            // itself is not selected for generation. This only applies when
                            // GenTableUnit accepted the control and the table list has an entry
                            // for it.
                            if (AuditTrailToDB && Tbl.TblName == Convert.ToString(GetV("AuditTrailTable")) && !Tbl.TblGen) // Export table export (include) audit trail
                                isInList = true;
                            Ctrl.CtrlSkipHeaderFooter = Tbl.ControlList.Item(item_id).ItemSkipHeaderFooter;
                        }
                    }
                    if (isInList)
                    { // Generate this page
                        string FileID = Ctrl.CtrlOFile;
                        string FolderID = Ctrl.CtrlOFolderID; // Can have multiple comma separated folder IDs
                        string BaseFolder = Ctrl.CtrlOFolder;
                        string OutputFolder = String.Empty;
                        // A custom control without a tag extension writes into the table's own
                        // OutputFolder. Clearing FolderID leaves "~/" + OutputFolder as the only
                        // location handed to GetFolder.
                        if (Ctrl.CtrlID == "custom" && String.IsNullOrEmpty(Ctrl.CtrlTagExt))
                        {
                            OutputFolder = Tbl.OutputFolder;
                            FolderID = "";
                            BaseFolder = "~/" + OutputFolder;
                        }

                        if (testrun)
                        {
                            string outfn = GetFileNameByCtrl(Ctrl, Tbl.TblVar, String.Empty);
                            string outfolder = GetFolder(FolderID, BaseFolder);
                            string outdsn = OutDSN(outfolder, outfn, testrun);
                            // Only paths that OutputFile accepts are counted, so the result can be
                            // smaller than the number of selected pages.
                            if (OutputFile(outdsn, true, true, testrun))
                                count++;
                        }
                        else
                        {
                            string ctrl_type = Ctrl.CtrlID;
                            string cid2 = string.Empty;
                            if (!String.IsNullOrEmpty(Ctrl.CtrlTagExt))
                                cid2 = "_" + Ctrl.CtrlTagExt;
                            string fn = GetFileNameByCtrl(Ctrl, Tbl.TblVar, String.Empty);
                            string tmpfn = GetTmpFileName(Ctrl);
                            // Checked before any output work so that an error or a cancel from the
                            // progress window stops the walk at once, returning the files counted
                            // so far.
                            if (!String.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled())
                                return count;
                            Progress.SendMessage("Preparing generation for file " + fn + " (" + Ctrl.CtrlID + ")...\r\n", false);

                            string outfolder = GetFolder(FolderID, BaseFolder);
                            string outdsn = OutDSN(outfolder, fn, testrun);

                            // Appends the destination to the generation log unless it is already
                            // listed there (see WriteGenLog).
                            WriteGenLog(outdsn);
                            string cat = common.GetFileNameWithoutExtension(tmpfn);
                            string outname = common.GetFileName(outdsn);
                            // The destination, name, control id and table name are JsEncoded and
                            // single-quoted. cat, the temp file name without its extension, is
                            // inserted unquoted, so it is written into the script as bare text.
                            // The sixth argument is null because this page belongs to a table, not
                            // to a chart or field.
                            objNodeJsScript.Add("generateFile(" +
                                                    "'" + AGPVars.JsEncode(outdsn) + "', " +
                                                    "'" + AGPVars.JsEncode(outname) + "', " +
                                                    cat + ", " +
                                                    "'" + AGPVars.JsEncode(Ctrl.CtrlID) + "', " +
                                                    "'" + AGPVars.JsEncode(Tbl.TblName) + "', " +
                                                    "null, " +
                                                    (Ctrl.CtrlSkipHeaderFooter ? "true" : "false") + 
                                                    ");\r\n");
                            // gen_file_count tracks the generateFile calls queued; the method's
                            // own return value counts only the test-run results.
                            gen_file_count++;

                            // Copy export file for CustomExtHandler (table)
                            if (Tbl.ControlList.ItemExist(CtrlItemId(Ctrl)))
                                Tbl.ControlList.Item(CtrlItemId(Ctrl)).ItemDest = outdsn;
                            if (!String.IsNullOrEmpty(Project.ProjErr)) { // Error
                                // Wraps the underlying message with the product name, table and
                                // page id so the error shows which page failed.
                                Project.ProjErr = String.Format("{0}: Generate Table {1} {2} page error\r\n{3}", AGPVars.ProductDispName, Tbl.TblName, Ctrl.CtrlID, Project.ProjErr);
                                return count;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same walk as GenTableScript but restricted to controls of type "chart" for one chart.
        /// The table name and variable come from Project.DB.CurrentTableItem, so the chart's owning
        /// table must be current before the call. Returns 0 at once unless testrun, and also when
        /// the chart is not shown.
        /// </summary>
        private int GenChartScript(AGPChart Cht, bool testrun)
        { // Generate chart script
            int count = 0;
            if (!testrun)
                return count;
            bool AddChart = Cht.ShowChart;
            if (AddChart)
            {
                string TblName = Project.DB.CurrentTableItem.TblName;
                string TblVar = Project.DB.CurrentTableItem.TblVar;
                for (int cno = 1; cno <= Project.ControlCount; cno++)
                { // Control
                    AGPControl Ctrl = Project.ControlItem(cno);
                    if (Ctrl.CtrlType == "chart")
                    { // Chart
                        // The extension item is passed to CheckCond only when the control names
                        // one; otherwise null.
                        if (CheckCond(Ctrl.CtrlCond, Project.DB.CurrentTableItem, Cht, String.IsNullOrEmpty(Ctrl.CtrlExt)?null:Project.ExtensionItem(Ctrl.CtrlExt))) // Check chart condition
                        { // Condition met
                            bool AddItem = true;
                            // A control with no entry in the chart's own list is generated by
                            // default; an entry with ItemGen false skips it.
                            if (Cht.ControlList.ItemExist(CtrlItemId(Ctrl)))
                                AddItem = Cht.ControlList.Item(CtrlItemId(Ctrl)).ItemGen;
                            if (!AddItem)
                                continue;

                            // Generate this page
                            string FileID = Ctrl.CtrlOFile;
                            if (testrun)
                            {
                                // The file name combines the table variable with the chart
                                // variable, so each chart of a table gets its own file.
                                string outfn = GetFileNameByCtrl(Ctrl, TblVar, Cht.ChartVar);
                                string outfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder); // Can have multiple comma separated folder IDs
                                string outdsn = OutDSN(outfolder, outfn, testrun);
                                if (OutputFile(outdsn, true, true, testrun))
                                    count++;
                            }
                            else
                            {
                                // Export file
                                string ctrl_type = Ctrl.CtrlID;
                                string cid2 = string.Empty;
                                if (!String.IsNullOrEmpty(Ctrl.CtrlTagExt))
                                    cid2 = "_" + Ctrl.CtrlTagExt;
                                string fn = GetFileNameByCtrl(Ctrl, TblVar, Cht.ChartVar);

                                Progress.SendMessage("Preparing generation for file " + fn + "...\r\n", false);
                                string tmpfn = GetTmpFileName(Ctrl);
                                string outfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder);
                                string outdsn = OutDSN(outfolder, fn, testrun);

                                WriteGenLog(outdsn);
                                string cat = common.GetFileNameWithoutExtension(tmpfn);
                                string outname = common.GetFileName(outdsn);
                                objNodeJsScript.Add("generateFile(" +
                                                        "'" + AGPVars.JsEncode(outdsn) + "', " +
                                                        "'" + AGPVars.JsEncode(outname) + "', " +
                                                        cat + ", " +
                                                        "'" + AGPVars.JsEncode(Ctrl.CtrlID) + "', " +
                                                        "'" + AGPVars.JsEncode(TblName) + "', " +
                                                        "'" + AGPVars.JsEncode(Cht.ChartName) + "', " +
                                                        "null, " +
                                                        (Ctrl.CtrlSkipHeaderFooter ? "true" : "false") + 
                                                        ");\r\n");
                                gen_file_count++;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Counts field-level output files for one field of the current table. A file is counted
        /// only if the field is marked FldGenerate, the current table has at least one selected
        /// control, and a "field" control's condition holds. Returns 0 at once unless testrun.
        /// </summary>
        private int GenFieldScript(AGPField Fld, bool testrun)
        { // Generate field script
            int count = 0;
            if (!testrun)
                return count;
            bool AddField = Fld.FldGenerate;
            if (AddField) { // Check generate
                // Reset and then re-derived: one selected item anywhere in the table list is
                // enough, and the scan stops at the first one. An empty table list yields no field
                // files.
                AddField = false;
                for (int i = 1; i <= Project.DB.CurrentTableItem.ControlList.Count(); i++) {
                    AGControlItem controlitem = Project.DB.CurrentTableItem.ControlList.Item(i);
                    if (controlitem.ItemGen) {
                        AddField = true;
                        break;
                    }
                }
            }
            if (AddField)
            {
                string TblName = Project.DB.CurrentTableItem.TblName;
                string TblVar = Project.DB.CurrentTableItem.TblVar;
                for (int cno = 1; cno <= Project.ControlCount; cno++)
                { // Control
                    AGPControl Ctrl = Project.ControlItem(cno);
                    if (Ctrl.CtrlType == "field")
                    { // Field
                        if (CheckCond(Ctrl.CtrlCond, Project.DB.CurrentTableItem, Fld, String.IsNullOrEmpty(Ctrl.CtrlExt) ? null : Project.ExtensionItem(Ctrl.CtrlExt))) // Condition met
                        {
                            // Generate this page
                            string FileID = Ctrl.CtrlOFile;
                            if (testrun)
                            {
                                // FldParm takes the place the chart variable has in GenChartScript
                                // when the file name is built.
                                string outfn = GetFileNameByCtrl(Ctrl, TblVar, Fld.FldParm);
                                string outfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder); // can have multiple folder IDs
                                string outdsn = OutDSN(outfolder, outfn, testrun);
                                if (OutputFile(outdsn, true, true, testrun))
                                    count++;
                            }
                            else
                            {
                                // Export file
                                string ctrl_type = Ctrl.CtrlID;
                                string cid2 = string.Empty;
                                if (!String.IsNullOrEmpty(Ctrl.CtrlTagExt))
                                    cid2 = "_" + Ctrl.CtrlTagExt;
                                string fn = GetFileNameByCtrl(Ctrl, TblVar, Fld.FldParm);
                                Progress.SendMessage("Preparing generation for file " + fn + "...\r\n", false);
                                string tmpfn = GetTmpFileName(Ctrl);
                                string outfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder);
                                string outdsn = OutDSN(outfolder, fn, testrun);

                                WriteGenLog(outdsn);
                                string cat = common.GetFileNameWithoutExtension(tmpfn);
                                string outname = common.GetFileName(outdsn);
                                objNodeJsScript.Add("generateFile(" +
                                                        "'" + AGPVars.JsEncode(outdsn) + "', " +
                                                        "'" + AGPVars.JsEncode(outname) + "', " +
                                                        cat + ", " +
                                                        "'" + AGPVars.JsEncode(Ctrl.CtrlID) + "', " +
                                                        "'" + AGPVars.JsEncode(TblName) + "', " +
                                                        "'" + AGPVars.JsEncode(Fld.FldName) + "'" +
                                                        ");\r\n");
                                gen_file_count++;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Appends fn to &lt;Destination&gt;/&lt;LogPath&gt;/&lt;ProductName&gt;.log so that every
        /// generated path is listed once. The whole log is read on each call, so the cost grows
        /// with the log's size. The log folder is not created here; StreamWriter throws if it does
        /// not exist.
        /// </summary>
        private void WriteGenLog(string fn)
        {
            string FileFolder = Project.Destination;
            FileFolder = common.CombinePath(FileFolder, Project.LogPath);
            string Logfn = common.CombinePath(FileFolder, AGPVars.ProductName + ".log");
            bool fe = File.Exists(Logfn);
            if (fe)
            {
                string[] fLines = File.ReadAllLines(Logfn);
                foreach (string s in fLines)
                {
                    // The comparison ignores case, so "C:\Out\List.php" and "c:\out\list.php"
                    // count as the same entry and only the first is written.
                    if (s.ToLowerInvariant() == fn.ToLowerInvariant())
                        return;
                }
            }
            // The append mode creates the file on first use and adds to it afterwards.
            using (StreamWriter sw = new StreamWriter(Logfn, true))
            {
                sw.WriteLine(fn);
            }
        }

        /// <summary>
        /// Runs only when SyncList already holds changes. For every loaded table it clears field
        /// settings that point at tables or fields that no longer exist. Each clear is recorded
        /// with AddSyncItem using action "C", so WriteSyncLog can report it.
        /// </summary>
        private void SyncLookup()
        { // Synchronize lookup table
            if (SyncList.Count == 0) // No changes
                return;
            Progress.ShowStatus2("Checking and Updating Lookup Table Settings. Please wait...");
            foreach (AGPTable tbl in Project.DB._Tables)
            {
                // Tables that are not loaded have no field list to check and are skipped.
                if (tbl.TblLoaded) // Must be loaded
                {
                    foreach (AGPField fld in tbl._Fields)
                    {
                        // Look up field
                        if (!String.IsNullOrEmpty(fld.FldTagLnkTbl))
                        {
                            AGPTable lnkTbl = Project.DB.TableItem(fld.FldTagLnkTbl);
                            // If the lookup table, its link field or its display field is missing,
                            // the whole lookup is dropped and the field falls back to a plain
                            // "TEXT" tag with "Values" selection.
                            if (lnkTbl == null || !lnkTbl.FieldExist(fld.FldTagLnkFld) || !lnkTbl.FieldExist(fld.FldTagLnkDisplay))
                            {
                                AddSyncItem("C", "Field", tbl.TblName, fld.FldName, "Clear lookup table " + fld.FldTagLnkTbl, "", "");
                                fld.FldTagLnkTbl = string.Empty;
                                fld.FldTagLnkFld = string.Empty;
                                fld.FldTagLnkDisplay = string.Empty;
                                fld.FldSelectType = "Values";
                                fld.FldHtmlTag = "TEXT";
                            }
                            // The optional lookup fields are each checked on their own. lnkTbl can
                            // still be null here, which counts as missing and clears the setting
                            // too.
                            if (!String.IsNullOrEmpty(fld.FldTagLnkDisp2) && (lnkTbl == null || !lnkTbl.FieldExist(fld.FldTagLnkDisp2)))
                            {
                                AddSyncItem("C", "Field", tbl.TblName, fld.FldName, "Clear lookup table display field 2 " + fld.FldTagLnkDisp2, "", "");
                                fld.FldTagLnkDisp2 = string.Empty;
                            }
                            if (!String.IsNullOrEmpty(fld.FldTagLnkOrderBy) && (lnkTbl == null || !lnkTbl.FieldExist(fld.FldTagLnkOrderBy)))
                            {
                                AddSyncItem("C", "Field", tbl.TblName, fld.FldName, "Clear lookup table order by field " + fld.FldTagLnkOrderBy, "", "");
                                fld.FldTagLnkOrderBy = string.Empty;
                            }
                            if (!String.IsNullOrEmpty(fld.FldSelectFilterFld) && (lnkTbl == null || !lnkTbl.FieldExist(fld.FldSelectFilterFld)))
                            {
                                AddSyncItem("C", "Field", tbl.TblName, fld.FldName, "Clear lookup table filter field " + fld.FldSelectFilterFld, "", "");
                                fld.FldSelectFilterFld = string.Empty;
                            }
                        }

                        // File upload field and Image upload field
                        string[] names = new[] { "FileNameFld", "FileTypeFld", "FileSizeFld", "ImageWidthFld", "ImageHeightFld", "FldHrefFld", "FldTooltipFld" };
                        // The property names are looked up by reflection on the field's runtime
                        // type; a name that is not a property of that type gives null and is
                        // skipped.
                        foreach (string name in names)
                        {
                            var prop =  fld.GetType().GetProperty(name);
                            if (prop != null)
                            {
                                // Convert.ToString turns a null value into an empty string, so
                                // unset properties are skipped. A set value is taken as one field
                                // name of the same table.
                                string fldNames = Convert.ToString(prop.GetValue(fld, null));
                                if (!String.IsNullOrEmpty(fldNames))
                                {
                                    if (!tbl.FieldExist(fldNames))
                                    {
                                        AddSyncItem("C", "Field", tbl.TblName, fld.FldName, "Clear " + name + " field", "", "");
                                        // Clears the stale reference by writing an empty string
                                        // back through the same property.
                                        prop.SetValue(fld, string.Empty, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Closes the status window opened at the start; it is reached only when SyncList was
            // non-empty.
            Progress.CloseStatus();
        }

        /// <summary>
        /// Writes the changes in SyncList to a new log file and records its path in
        /// Project.SyncLog. The file name is ReportFolder\&lt;ProjVar&gt;_&lt;timestamp&gt;.log,
        /// where a timestamp "YYYY-MM-DD hh:mm:ss" is reduced to "YYYYMMDDhhmmss".
        /// </summary>
        private void WriteSyncLog()
        { // Log sync changes
            string ts = DateTime.Now.Year.ToString() + "-" + common.ZeroPad(DateTime.Now.Month, 2) + "-" + common.ZeroPad(DateTime.Now.Day, 2) + " " +
                common.ZeroPad(DateTime.Now.Hour, 2) + ":" + common.ZeroPad(DateTime.Now.Minute, 2) + ":" + common.ZeroPad(DateTime.Now.Second, 2);
            string logfn = AGPVars.ReportFolder + "\\" + Project.ProjVar + "_" + ts.Replace("-", "").Replace(":", "").Replace(" ", "") + ".log";
            // Sorting by table and then field groups each table's changes together. The per-table
            // heading logic below depends on this order.
            List<AGSyncItem> SortedList = SyncList.OrderBy(s => s.ItemTableName).ThenBy(s => s.ItemFieldName).ToList();
            // FileMode.CreateNew throws an IOException if a file with the same name already
            // exists, for example when two logs are written within the same second.
            using (StreamWriter sw = new StreamWriter(File.Open(logfn, FileMode.CreateNew), Encoding.UTF8)) { // Save as UTF-8
                string logmsg = "# Software: " + AGPVars.ProductDispName;
                sw.WriteLine(logmsg);
                logmsg = "# Version: " + AGPVars.ProductFullMetaVersion;
                sw.WriteLine(logmsg);
                logmsg = "# Date: " + ts;
                sw.WriteLine(logmsg);
                string sPrevTable = string.Empty;
                for (int i = 0; i < SortedList.Count; i++) {
                    AGSyncItem item = SortedList.ElementAt(i);
                    string sAction = string.Empty;
                    string sPart = string.Empty;
                    // Each action label is seven characters wide, "ADDED  " padded with spaces, so
                    // the entries line up. Unknown codes print asterisks of the same width.
                    switch (item.ItemAction) {
                        case "A":
                            sAction = "ADDED  ";
                            break;
                        case "C":
                            sAction = "CHANGED";
                            break;
                        case "D":
                            sAction = "DELETED";
                            break;
                        default:
                            sAction = "*******";
                            break;
                    }
                    // Field entries show as Table->Field; every other type shows only the table
                    // name.
                    switch (item.ItemType.ToLowerInvariant()) {
                        case "field":
                            sPart = item.ItemTableName + "->" + item.ItemFieldName;
                            break;
                        default:
                            sPart = item.ItemTableName;
                            break;
                    }
                    logmsg = sAction + " : (" + item.ItemType + ") " + sPart;
                    // Only "C" entries carry their message. Added and deleted entries show just
                    // the type and the part.
                    if (item.ItemAction == "C")
                        logmsg += " - " + item.ItemMessage;
                    // Starts a "#" heading block each time the table name changes; this works
                    // because the list is sorted.
                    if (sPrevTable != item.ItemTableName) {
                        sPrevTable = item.ItemTableName;
                        sw.WriteLine(string.Empty);
                        sw.WriteLine("#");
                        sw.WriteLine("#" + sPrevTable);
                        sw.WriteLine("#");
                    }
                    sw.WriteLine(logmsg);
                }
            }
            // The header lines are written even for an empty list, but SyncLog points to the file
            // only when it holds entries.
            if (SortedList.Count > 0)
                Project.SyncLog = logfn;
            else
                Project.SyncLog = string.Empty;
        }

        /// <summary>
        /// Resolves the folder a template or extension is read from, based on the path AddFolder
        /// returns. When Unzip is set, the folder is reused if GetTemplateRoot finds a root in it
        /// and ForceUnzip is false; otherwise it is deleted and the zip is extracted afresh.
        /// Returns an empty string for an empty TemplateFile, a failed extraction or any exception,
        /// with the message left in Project.ProjErr.
        /// </summary>
        private string GetTemplateFolder(string TemplateFile, string ItemName, bool IsExtension, bool Unzip, bool ForceUnzip, bool bUseGitSource)
        {
            string templatefolder = string.Empty;
            if (!String.IsNullOrEmpty(TemplateFile))
            {
                try
                {
                    string sTemplateName = common.GetFileNameWithoutExtension(TemplateFile);

                    // Set template source folder
                    templatefolder = AddFolder(sTemplateName, ItemName, IsExtension);

                    // With bUseGitSource set, the folder from AddFolder is returned unchanged and
                    // nothing is extracted.
                    if (bUseGitSource)
                    {
                    }
                    else
                    {
                        // Extract template to Temp folder

                        if (Unzip)
                        {
                            bool unzipfile = ForceUnzip;
                            if (!unzipfile)
                            {
                                // An empty result from GetTemplateRoot is treated as "no usable
                                // extracted copy" and forces an extraction.
                                string tr = common.GetTemplateRoot(templatefolder);
                                if (string.IsNullOrEmpty(tr))
                                    unzipfile = true;
                                else
                                    templatefolder = tr;
                            }
                            if (unzipfile)
                            {
                                // When the zip file is missing, no extraction happens and the
                                // unresolved folder from AddFolder is returned.
                                if (File.Exists(TemplateFile))
                                {
                                    // Normalises slashes and drops one trailing backslash so that
                                    // Directory.Exists and Directory.Delete get a plain folder
                                    // path.
                                    string nf = templatefolder.Replace("/", "\\");
                                    if (nf.EndsWith("\\"))
                                        nf = nf.Substring(0, nf.Length - 1);
                                    // The old copy is removed recursively first because
                                    // ZipFile.ExtractToDirectory throws when a file it extracts
                                    // already exists.
                                    if (Directory.Exists(nf))
                                        Directory.Delete(nf, true);
                                    // ExtractZipToDirectory has already put the error message in
                                    // ProjErr, so only the empty result is returned here.
                                    if (!ExtractZipToDirectory(TemplateFile, templatefolder))
                                        return string.Empty;
                                    // After extraction the template root, if found, replaces the
                                    // extraction folder as the result.
                                    string tr = common.GetTemplateRoot(templatefolder);
                                    if (!string.IsNullOrEmpty(tr))
                                        templatefolder = tr;
                                }
                            }
                        }
                    }
                    return templatefolder;
                }
                catch (Exception ex)
                {
                    Project.ProjErr = ex.Message;
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Extracts a zip archive with ZipFile.ExtractToDirectory, which creates the destination
        /// folder if needed. Returns false and stores the exception message in Project.ProjErr on
        /// any failure.
        /// </summary>
        public bool ExtractZipToDirectory(string sourceArchive, string destinationFolder)
        { // Extract Zip file
            try
            {
                ZipFile.ExtractToDirectory(sourceArchive, destinationFolder);
                return true;
            }
            catch (Exception ex)
            {
                Project.ProjErr = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Counts the pages to generate: selected project-level items, then selected table-level
        /// items. For each selected item, every control whose CtrlID equals the item id and whose
        /// condition holds adds one.
        /// </summary>
        private int GetGenCount()
        {
            // Count page
            int c = 0;
            for (int i = 1; i <= Project.ControlList.Count(); i++)
            {
                AGControlItem rc = Project.ControlList.Item(i);
                if (rc.ItemGen)
                {
                    foreach (AGPControl ctrl in Project.Controls)
                    {
                        // Project-level conditions are checked with no table or object, only the
                        // control's extension when it names one.
                        if (ctrl.CtrlID == rc.ItemId && CheckCond(ctrl.CtrlCond, null, null, String.IsNullOrEmpty(ctrl.CtrlExt) ? null : Project.ExtensionItem(ctrl.CtrlExt)))
                            c++;
                    }
                }
            }
            foreach (AGPTable tbl in Project.DB._Tables)
            {
                // Each table is made current through SetTableItem before its items are checked
                // with that table passed to CheckCond.
                Project.DB.SetTableItem(tbl);
                for (int i = 1; i <= tbl.ControlList.Count(); i++)
                {
                    AGControlItem rc = tbl.ControlList.Item(i);
                    if (rc.ItemGen)
                    {
                        foreach (AGPControl ctrl in Project.Controls)
                        {
                            // Several controls can share one CtrlID, and each one whose condition
                            // passes adds to the count.
                            if (ctrl.CtrlID == rc.ItemId && CheckCond(ctrl.CtrlCond, tbl, null, String.IsNullOrEmpty(ctrl.CtrlExt) ? null : Project.ExtensionItem(ctrl.CtrlExt)))
                                c++;
                        }
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Empties the project, table and chart ControlList collections. The saved TblGenList,
        /// ChartGenList and OtherGenList strings are kept, so MergeControlList can reapply them
        /// after a rebuild.
        /// </summary>
        private void ClearGenerateList()
        { // Clear generate list
            Project.ControlList.Clear(); // Clear project level list
            foreach (AGPTable tbl in Project.DB._Tables)
            {
                tbl.ControlList.Clear(); // Clear table level list
                foreach (AGPChart cht in tbl._Charts)
                {
                    cht.ControlList.Clear(); // Clear chart level list
                }
            }
        }

        /// <summary>
        /// Rebuilds the generate lists from Project.Controls. Controls of type function, folder or
        /// field are not listed. Table and report controls go to each table selected for
        /// generation, chart controls to each shown chart, and all other controls to the project
        /// list when their condition holds. Saved selections are applied at the end by
        /// MergeControlList.
        /// </summary>
        private void BuildGenerateList()
        { // Build generate list
            for (int k = 0; k < Project.Controls.Count; k++)
            {
                AGPControl ctrl = Project.Controls.ElementAt(k);

                // Get remark
                string ctrl_remark = ctrl.CtrlRemark;
                // Appends the extension name in brackets: a remark "List page" with extension
                // "ext1" becomes "List page (ext1)", and an empty remark becomes "(ext1)".
                if (!String.IsNullOrEmpty(ctrl.CtrlExt))
                {
                    if (ctrl_remark != string.Empty) // Not blank
                        ctrl_remark += " ";
                    ctrl_remark += "(" + ctrl.CtrlExt + ")";
                }

                // Get container ids
                if (ctrl.CtrlType.ToLowerInvariant() == "function" || ctrl.CtrlType.ToLowerInvariant() == "folder" || ctrl.CtrlType.ToLowerInvariant() == "field")
                { // Function, field
                    continue;
                }
                else if (ctrl.CtrlType.ToLowerInvariant() == "table" || ctrl.CtrlType.ToLowerInvariant() == "report")
                { // Table, report
                    for (int tno = 1; tno <= Project.DB.TableCount; tno++)
                    { // Table
                        AGPTable tbl = Project.DB.TableSeq(tno);

                        // Check units
                        if (tbl.TblGen || !String.IsNullOrEmpty(tbl.TblSysGenUnits)) // Selected for generation
                        { // Table generated
                            bool isInList = GenTableUnit(tbl, ctrl); // Gen table unit for file tag
                            // For a custom report, the "custom|class" page is kept only when
                            // common.GetFileExtension of the table name, lower-cased, is "php".
                            if (tbl.TblType == "REPORT" && tbl.TblReportType == "custom" && ctrl.CtrlID == "custom" && ctrl.CtrlTagExt == "class")
                            { // Custom report has only page
                                if (common.GetFileExtension(tbl.TblName)?.ToLowerInvariant() != "php")
                                    isInList = false;
                            }
                            // A custom report that does not include files gets no report
                            // controller page.
                            if (tbl.TblType == "REPORT" && tbl.TblReportType == "custom" && ctrl.CtrlID == "reportcontroller" && !tbl.IncludeFiles)
                            {
                                isInList = false; // Custom report without include => ignore controller
                            }
                            if (isInList) {
                                // Get Control Id
                                string item_id = CtrlItemId(ctrl);
                                // Get Control FileName
                                tbl.ControlList.Add(item_id, GetFileNameByCtrl(ctrl, tbl.TblVar, ""), isInList, ctrl_remark);
                                // Set Control RTL
                                tbl.ControlList.Item(item_id).ItemRtl = ctrl.CtrlRtl;
                                // Set Control page/controller header/footer
                                if (tbl.ControlList.ItemExist(item_id))
                                {
                                    if (ctrl.CtrlID == "custom")
                                    {
                                        // A custom page has a header and footer only when the
                                        // table includes files and its name ends in ".php",
                                        // compared without regard to case.
                                        tbl.ControlList.Item(item_id).ItemHasHeaderFooter = tbl.IncludeFiles && tbl.TblName.ToLowerInvariant().EndsWith(".php");
                                    }
                                    else
                                    {
                                        tbl.ControlList.Item(item_id).ItemHasHeaderFooter = ctrl.CtrlHasHeaderFooter;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ctrl.CtrlType.ToLowerInvariant() == "chart")
                { // Chart
                    for (int tno = 1; tno <= Project.DB.TableCount; tno++)
                    { // Table
                        AGPTable tbl = Project.DB.TableSeq(tno);
                        for (int cno = 1; cno <= tbl.ChartCount; cno++)
                        { // Chart
                            AGPChart cht = tbl.ChartSeq(cno);
                            // Only charts that are shown get an entry; their items always start
                            // selected.
                            if (cht.ShowChart)
                            {
                                string tblvar = tbl.TblVar;
                                string chtvar = cht.ChartVar;
                                string item_id = CtrlItemId(ctrl);
                                cht.ControlList.Add(item_id, GetFileNameByCtrl(ctrl, tblvar, chtvar), true, ctrl_remark); // Get Control FileName
                                if (cht.ControlList.ItemExist(item_id))
                                    cht.ControlList.Item(item_id).ItemHasHeaderFooter = ctrl.CtrlHasHeaderFooter;
                            }
                        }
                    }
                }
                else
                { // Others
                    if (CheckCond(ctrl.CtrlCond, null, null, String.IsNullOrEmpty(ctrl.CtrlExt) ? null : Project.ExtensionItem(ctrl.CtrlExt))) // Check project/table condition
                    {
                        string item_id = CtrlItemId(ctrl);
                        string fn = GetFileNameByCtrl(ctrl, String.Empty, String.Empty); // Get Control FileName
                        // A file name of "*" or "*.*" marks a folder-style control. The list entry
                        // uses the custom folder when one is set, or else the control id. One
                        // trailing slash is trimmed, so "ext/" becomes "ext".
                        if (fn == "*" || fn == "*.*") { // CustomFile, Extension
                            if (!String.IsNullOrEmpty(ctrl.CtrlIFolder)) // Custom file
                                fn = ctrl.CtrlIFolder; // Custom folder (can be a file/extension/folder in ctrlIFolder)
                            else // Extension
                                fn = ctrl.CtrlID; // Extension folder (always use ctrlID)
                            if (fn.EndsWith("/") || fn.EndsWith("\\")) // Trim last char (/ or \)
                                fn = fn.Substring(0, fn.Length - 1);
                        }
                        // A control whose name resolves to empty is left out of the project list.
                        if (!String.IsNullOrEmpty(fn))
                        {
                            Project.ControlList.Add(item_id, fn, true, ctrl_remark); // Get Control FileName
                            Project.ControlList.Item(item_id).ItemHasHeaderFooter = ctrl.CtrlHasHeaderFooter;
                            Project.ControlList.Item(item_id).ItemRtl = ctrl.CtrlRtl;
                        }
                    }
                }
            }

            // Dashboard report
            for (int tno = 1; tno <= Project.DB.TableCount; tno++)
            { // Table
                AGPTable tbl = Project.DB.TableSeq(tno);
                if (tbl.TblReportType == "dashboard" && tbl.TblGen)
                {
                    foreach (AGPDashboard _dashboardItem in tbl._DashboardItems)
                    {
                    }
                }
            }

            // The merge must run after all lists are built, since it works on the items added
            // above.
            MergeControlList(); // Merge control list
        }

        /// <summary>
        /// Applies the saved "id=flag" strings to the freshly built table, chart and project lists
        /// through MergeControlItem. When AGPVars.GenAllFiles is set, an empty array is passed
        /// instead of the saved entries. Then switches on the project's "routes" item when
        /// CheckRoute reports a route need.
        /// </summary>
        private void MergeControlList()
        { // Merge control list
            string genlist = string.Empty;
            for (int tno = 1; tno <= Project.DB.TableCount; tno++)
            { // Table
                AGPTable tbl = Project.DB.TableSeq(tno);
                genlist = tbl.TblGenList;
                // A table with no saved string is left as built, with every item selected.
                if (!String.IsNullOrEmpty(genlist))
                {
                    genlist = genlist.Trim();
                    // The string is trimmed and split on commas, so each entry looks like
                    // "list=1".
                    string[] items = AGPVars.GenAllFiles ? new string[0] : genlist.Split(',');
                    for (int i = 1; i <= tbl.ControlList.Count(); i++)
                    {
                        AGControlItem item = tbl.ControlList.Item(i);
                        MergeControlItem(ref item, items);
                    }
                }

                for (int cno = 1; cno <= tbl.ChartCount; cno++)
                { // Chart
                    AGPChart cht = tbl.ChartSeq(cno);
                    genlist = cht.ChartGenList;
                    if (!String.IsNullOrEmpty(genlist))
                    {
                        genlist = genlist.Trim();
                        string[] items = AGPVars.GenAllFiles ? new string[0] : genlist.Split(',');
                        for (int i = 1; i <= cht.ControlList.Count(); i++)
                        {
                            AGControlItem item = cht.ControlList.Item(i);
                            MergeControlItem(ref item, items);
                        }
                    }
                }
            }

            // Other list
            genlist = Project.OtherGenList;
            if (!String.IsNullOrEmpty(genlist))
            {
                genlist = genlist.Trim();
                string[] items = AGPVars.GenAllFiles ? new string[0] : genlist.Split(',');
                for (int i = 1; i <= Project.ControlList.Count(); i++)
                {
                    AGControlItem item = Project.ControlList.Item(i);
                    MergeControlItem(ref item, items);
                }
            }

            // Add "routes" to Others if route enabled
            bool isRoute = false;

            // Check tables
            for (int tno = 1; tno <= Project.DB.TableCount; tno++)
            { // Table
                AGPTable tbl = Project.DB.TableSeq(tno);
                // The first table with a route need ends the search; the project list is then
                // checked only if no table qualified.
                if (CheckRoute(tbl.TblGenList, tbl.ControlList))
                {
                    isRoute = true;
                    break;
                }
            }

            // Check other list
            if (!isRoute && CheckRoute(Project.OtherGenList, Project.ControlList))
                isRoute = true;

            string r = "routes";
            // "routes" is only ever switched on here, never off, and only if it already exists in
            // the project list.
            if (isRoute && Project.ControlList.ItemExist(r))
            {
                var o = Project.ControlList.Item(r);
                o.ItemGen = true;
            }
        }

        /// <summary>
        /// Parses list entries such as "list=1,edit=0" into a map from id to flag. Returns true as
        /// soon as a selected route control has no saved entry or has bit 1 clear. With that sample
        /// list, a selected route item "edit" gives true, while "list" with flag 1 does not.
        /// Entries without "=" or with a non-numeric flag are ignored. A repeated id makes
        /// Dictionary.Add throw an ArgumentException.
        /// </summary>
        private bool CheckRoute(string list, AGControlItems items)
        { // Check route
            int flag;
            string[] t = string.IsNullOrEmpty(list) ? new string[0]: list.Split(',');
            var dict = new Dictionary<string, int>();
            foreach (var v in t)
            {
                string[] tv = string.IsNullOrEmpty(v) ? new string[0] : v.Split('=');
                if (tv.Length >= 2 && Int32.TryParse(tv[1], out flag))
                {
                    dict.Add(tv[0], flag);
                }
            }
            for (int i = 1; i <= items.Count(); i++) {
                AGControlItem controlitem = items.Item(i);
                if (controlitem.ItemGen && ControlIsRoute(controlitem.ItemId)) {
                    if (!dict.TryGetValue(controlitem.ItemId, out flag))
                        return true;
                    if ((flag & 1) != 1)
                        return true;
                }
            }
            return false;
        }

        private bool ControlIsRoute(string id)
        { // Check if control is route
            // Item ids have the form "id" or "id|tag" (see CtrlItemId); an empty id gives no parts
            // and returns false.
            string[] idparts = string.IsNullOrEmpty(id) ? new string[0] : id.Split('|');
            if (idparts.Length >= 1)
            {
                AGPControl ctrl = GetControl(idparts[0], idparts.Length > 1 ? idparts[1] : string.Empty);
                // A control counts as a route when its output folder id is "_models" or "_view",
                // excluding the "info" and "reportinfo" controls.
                if (ctrl != null &&
                    ctrl.CtrlID != "info" && ctrl.CtrlID != "reportinfo" && (ctrl.CtrlOFolderID == "_models" || ctrl.CtrlOFolderID == "_view")
                ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first control whose id and tag extension both match exactly, or null when
        /// none does.
        /// </summary>
        private AGPControl GetControl(string id, string tag)
        { // Get control by id
            for (int k = 0; k < Project.Controls.Count; k++)
            {
                AGPControl ctrl = Project.Controls.ElementAt(k);
                if (ctrl.CtrlID == id && ctrl.CtrlTagExt == tag) 
                    return ctrl;
            }
            return null;
        }

        /// <summary>
        /// Serialises each list as comma-separated "id=flag" entries, with bit 1 for generate and
        /// bit 2 for skip header/footer. An item generated with its header skipped gives "list=3",
        /// and the next gives ",edit=0". Tables not selected and charts not shown keep their
        /// previous string; each string is assigned only when its text differs.
        /// </summary>
        private void SaveControlList()
        { // Save control list
            string genlist = string.Empty;
            for (int tno = 1; tno <= Project.DB.TableCount; tno++)
            { // Table
                AGPTable tbl = Project.DB.TableSeq(tno);
                if (tbl.TblGen || !String.IsNullOrEmpty(tbl.TblSysGenUnits))
                { // Table
                    genlist = string.Empty;
                    for (int i = 1; i <= tbl.ControlList.Count(); i++) {
                        AGControlItem item = tbl.ControlList.Item(i);
                        if (genlist != string.Empty) genlist += ",";
                        genlist += item.ItemId + "=";
                        int flag = 0;
                        if (item.ItemGen) flag |= 1;
                        if (item.ItemSkipHeaderFooter) flag |= 2;
                        genlist += flag.ToString();
                    }
                    if (tbl.TblGenList != genlist) tbl.TblGenList = genlist;
                }

                for (int cno = 1; cno <= tbl.ChartCount; cno++)
                { // Chart
                    AGPChart cht = tbl.ChartSeq(cno);
                    if (cht.ShowChart)
                    {
                        genlist = string.Empty;
                        for (int i = 1; i <= cht.ControlList.Count(); i++) {
                            AGControlItem item = cht.ControlList.Item(i);
                            if (genlist != string.Empty) genlist += ",";
                            genlist += item.ItemId + "=";
                            int flag = 0;
                            if (item.ItemGen) flag |= 1;
                            if (item.ItemSkipHeaderFooter) flag |= 2;
                            genlist += flag.ToString();
                        }
                        if (cht.ChartGenList != genlist) cht.ChartGenList = genlist;
                    }
                }
            }

            // Control list
            genlist = string.Empty;
            for (int i = 1; i <= Project.ControlList.Count(); i++) {
                AGControlItem item = Project.ControlList.Item(i);
                if (genlist != string.Empty) genlist += ",";
                genlist += item.ItemId + "=";
                int flag = 0;
                if (item.ItemGen) flag |= 1;
                if (item.ItemSkipHeaderFooter) flag |= 2;
                genlist += flag.ToString();
            }
            if (Project.OtherGenList != genlist) Project.OtherGenList = genlist;
        }

        /// <summary>
        /// Saves the gen list strings in their "2" copies and rebuilds the _ControlList copies for
        /// the project and each table. Only ItemId, ItemFn, ItemGen and ItemRemark are copied.
        /// Chart lists are saved only as their strings, and RestoreControlList reverses this.
        /// </summary>
        private void BackupControlList()
        {
            // Save control list
            Project._OtherGenList2 = Project.OtherGenList;
            Project._ControlList.Clear();
            for (int i = 1; i <= Project.ControlList.Count(); i++)
            {
                AGControlItem item = Project.ControlList.Item(i);
                Project._ControlList.Add(item.ItemId, item.ItemFn, item.ItemGen, item.ItemRemark);
            }

            for (int tno = 1; tno <= Project.DB.TableCount; tno++)
            { // Table (including dashboard)
                AGPTable tbl = Project.DB.TableSeq(tno);
                // Every table is backed up, whether or not it is selected for generation.
                tbl._TblGenList2 = tbl.TblGenList;

                // Save chart list
                for (int cno = 1; cno <= tbl.ChartCount; cno++)
                { // Chart
                    AGPChart cht = tbl.ChartSeq(cno);
                    cht._ChartGenList2 = cht.ChartGenList;
                }

                // Save control list
                tbl._ControlList.Clear();
                for (int i = 1; i <= tbl.ControlList.Count(); i++) {
                    AGControlItem item = tbl.ControlList.Item(i);
                    tbl._ControlList.Add(item.ItemId, item.ItemFn, item.ItemGen, item.ItemRemark);
                }
            }
        }

        /// <summary>
        /// Puts back the state saved by BackupControlList, which must have run first or the "2"
        /// fields and _ControlList are stale. Lists are rebuilt through Add with the four copied
        /// values, so header/footer, RTL and destination data set since then are not restored.
        /// </summary>
        private void RestoreControlList()
        {
            // Restore control list
            Project.OtherGenList = Project._OtherGenList2;
            Project.ControlList.Clear();
            for (int i = 1; i <= Project._ControlList.Count(); i++)
            {
                AGControlItem item = Project._ControlList.Item(i);
                Project.ControlList.Add(item.ItemId, item.ItemFn, item.ItemGen, item.ItemRemark);
            }

            for (int tno = 1; tno <= Project.DB.TableCount; tno++)
            { // Table (including dashboard)
                AGPTable tbl = Project.DB.TableSeq(tno);
                tbl.TblGenList = tbl._TblGenList2;

                // Restore chart list
                for (int cno = 1; cno <= tbl.ChartCount; cno++)
                { // Chart
                    AGPChart cht = tbl.ChartSeq(cno);
                    cht.ChartGenList = cht._ChartGenList2;
                }

                // Restore control list
                tbl.ControlList.Clear();
                for (int i = 1; i <= tbl._ControlList.Count(); i++)
                {
                    AGControlItem item = tbl._ControlList.Item(i);
                    tbl.ControlList.Add(item.ItemId, item.ItemFn, item.ItemGen, item.ItemRemark);
                }
            }
        }

        // Control ID
        private string CtrlItemId(AGPControl Ctrl)
        {
            // Builds the key used in every ControlList: the control id alone, or "id|tag" when
            // there is a tag extension, for example "custom|class". ControlIsRoute splits on the
            // same '|'.
            string ItemId = Ctrl.CtrlID; // Control ID
            if (!String.IsNullOrEmpty(Ctrl.CtrlTagExt)) // Tag extension
                ItemId += "|" + Ctrl.CtrlTagExt;
            return ItemId;
        }
    }
}
