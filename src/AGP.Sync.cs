/*
 * Brings the project's tables, views, custom views, link tables and their fields in line with
 * freshly loaded database schemas, and records each addition, change and deletion in SyncList
 * through AddSyncItem. The sync passes share a mark-and-sweep pattern. FldSync (and TblSync for
 * tables) is reset, with custom fields starting marked. Each matched or newly added entry is then
 * marked, and whatever stays unmarked is logged with action D and deleted after the loop.
 * CopyTableSchema and CopyFieldSchema do the per-object copying, and their bInit flag separates
 * new objects, which take defaults, from existing ones, whose user settings are kept where
 * possible. Link tables first pass through SyncLinkDialogue so renamed columns can be mapped to
 * old fields before matching by name.
 */
#pragma warning disable 1591
namespace DORLERO
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class AGP
    {
        /// <summary>
        /// Offers the user a rename mapping before a link table is matched by name. Schema fields
        /// with no same-named project field are the new names, and non-custom project fields with
        /// no same-named schema field are the old candidates. Example: the schema has CustName and
        /// the project has CustomerName, and the user maps CustomerName to CustName. ChangeField
        /// renames the field, and the later name match in SyncLinkTable keeps that field's settings
        /// instead of deleting it and adding a fresh one.
        /// </summary>
        private void SyncLinkDialogue(ref AGPTable Tbl, AGPTable SchemaTbl)
        {
            var ProjectFieldNameList = new List<string>();
            var SchemaFieldNameList = new List<string>();

            // Nothing happens unless the table's fields are loaded and a schema table is given.
            if (Tbl != null && Tbl.TblLoaded && SchemaTbl != null)
            {
                // Save changes & clear fldsync flag
                foreach (AGPField Fld in Tbl._Fields)
                {
                    // Custom fields count as matched from the start, so they never appear in the
                    // old-field list offered to the user.
                    if (Fld.FldIsCustom)
                        Fld.FldSync = true;
                    else
                        Fld.FldSync = false;
                }

                SchemaFieldNameList.Clear();
                ProjectFieldNameList.Clear();

                // Determine new field name and old field name
                foreach (AGPField SchemaFld in SchemaTbl._Fields)
                {
                    // A name match marks the project field as accounted for; a schema name without
                    // a match becomes a new-field candidate, kept in schema order.
                    if (Tbl.FieldExist(SchemaFld.FldName))
                        Tbl.FieldItem(SchemaFld.FldName).FldSync = true;
                    else
                        SchemaFieldNameList.Add(SchemaFld.FldName);
                }

                foreach (AGPField ProjectFld in Tbl._Fields)
                {
                    // Fields still unmarked are non-custom project fields that no schema field
                    // names, the possible old names of renamed columns.
                    if (!ProjectFld.FldSync)
                        ProjectFieldNameList.Add(ProjectFld.FldName);
                }

                // The dialog appears only when both sides have candidates; with only new or only
                // old fields there is nothing to map, and SyncLinkTable later adds or deletes
                // them.
                if (SchemaFieldNameList.Count > 0 && ProjectFieldNameList.Count > 0) // Field names are changed
                {
                    var caption = "Link Table: " + Tbl.TblName + " - New fields found in schema";
                    var title = "To use old settings, please select the old fields which you would like to map to the new fields";
                    var leftColumnCaption = "New field";
                    var rightColumnCaption = "Old field";
                    // results is index-aligned with SchemaFieldNameList: entry i is either the
                    // chosen old field name or the new name itself when nothing was chosen, and
                    // the whole list equals the new names if the dialog is cancelled.
                    var results = MatchNewNames(caption, title, leftColumnCaption, rightColumnCaption, SchemaFieldNameList, ProjectFieldNameList).ToArray();
                    // The new names are taken as an array so each position can be compared with
                    // the same position in results.
                    var origSchemaFieldNameArray = SchemaFieldNameList.ToArray();
                    for (int i = 0; i < origSchemaFieldNameArray.Length; i++)
                    {
                        // check if user mapped old name to new field
                        if (results[i] != origSchemaFieldNameArray[i])
                        {
                            // rename old field name to new field name
                            Tbl.ChangeField(results[i], origSchemaFieldNameArray[i]);

                            // log the changes
                            if (Tbl.FieldExist(origSchemaFieldNameArray[i]))
                            {
                                // Logged only when a field now exists under the new name; the old
                                // name goes in FieldName and the new one in the
                                // NewTableName/NewFieldName slots of the sync item.
                                AddSyncItem("C", "Field", Tbl.TblName, results[i], "Rename " + results[i] + " to " + origSchemaFieldNameArray[i], Tbl.TblName, origSchemaFieldNameArray[i]);
                            }

                            // rename field in master detail
                            foreach (AGPMasterDetail MasterDetail in this.Project.MasterDetails)
                            {
                                // Relations are repointed wherever this table is the master or the
                                // detail, so master/detail links keep naming the renamed field.
                                if (MasterDetail.MasterTable == Tbl.TblName)
                                {
                                    foreach (AGPRelation Rel in MasterDetail.Relations)
                                    {
                                        if (Rel.MasterField == results[i])
                                            Rel.MasterField = origSchemaFieldNameArray[i];

                                        if (Rel.DetailField == results[i])
                                            Rel.DetailField = origSchemaFieldNameArray[i];
                                    }
                                }

                                if (MasterDetail.DetailTable == Tbl.TblName)
                                {
                                    foreach (AGPRelation Rel in MasterDetail.Relations)
                                    {
                                        if (Rel.MasterField == results[i])
                                            Rel.MasterField = origSchemaFieldNameArray[i];

                                        if (Rel.DetailField == results[i])
                                            Rel.DetailField = origSchemaFieldNameArray[i];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a MappingForm with the new names as items and the old names as options, and
        /// returns one string per new name in the same order. Example: new [CustName, Phone] and
        /// old [CustomerName]; if the user picks CustomerName for CustName only, the result is
        /// [CustomerName, Phone], so the caller sees a mapping only at index 0.
        /// </summary>
        private List<string> MatchNewNames(string caption, string title, string leftColumnCaption, string rightColumnCaption, List<string> newNameList, List<string> oldNameList)
        {
            var dlg = new MappingForm();
            dlg.Caption = caption;
            dlg.Title = title;
            dlg.LeftColumnCaption = leftColumnCaption;
            dlg.RightColumnCaption = rightColumnCaption;

            for (int i = 0; i < newNameList.Count; i++)
                dlg.AddItem(newNameList.ElementAt(i));

            for (int i = 0; i < oldNameList.Count; i++)
                dlg.AddOption(oldNameList.ElementAt(i));

            // When Execute returns false the input list itself is returned unchanged, which the
            // caller reads as no mapping at all.
            if (dlg.Execute())
            {
                // get results
                var results = new List<string>();
                for (int i = 0; i < newNameList.Count; i++)
                {
                    var option = (string)dlg.GetItem(newNameList.ElementAt(i));
                    // A null or empty selection falls back to the new name, keeping results as
                    // long as newNameList and making an unmapped entry detectable by equality.
                    if (!String.IsNullOrEmpty(option))
                        results.Add(option);
                    else
                        results.Add(newNameList.ElementAt(i));
                }
                dlg = null;
                return results;
            }
            else
            {
                dlg = null;
                return newNameList;
            }
        }

        /// <summary>
        /// Synchronizes plain tables and views (TblType TABLE or VIEW) against Project.DBSchema,
        /// all of them when TableName is empty or only the one named. The phases run in order:
        /// reset flags, match and add, delete unmatched tables, delete unmatched fields, renumber.
        /// Custom views, link tables and reports fall outside the type filter used by every phase.
        /// </summary>
        private void SyncSchema(string TableName = "")
        {
            // Synchronize tables
            if ((string.IsNullOrEmpty(this.Project.DB.DBHost)) && (!string.IsNullOrEmpty(this.Project.DBSchema.DBHost)))
                this.Project.DB.DBHost = this.Project.DBSchema.DBHost;

            // A non-empty DBMS version from the schema replaces the project's, while the host just
            // above is filled in only when the project has none.
            if (!string.IsNullOrEmpty(this.Project.DBSchema.DBDBMSVer))
                this.Project.DB.DBDBMSVer = this.Project.DBSchema.DBDBMSVer;

            bool SyncAll = string.IsNullOrEmpty(TableName);
            // A full sync copies host and version unconditionally, even empty schema values, and
            // shows a progress status; a single-table sync does neither.
            if (SyncAll)
            {
                this.Project.DB.DBHost = this.Project.DBSchema.DBHost;
                this.Project.DB.DBDBMSVer = this.Project.DBSchema.DBDBMSVer;
                this.Progress.ShowStatus2("Synchronizing Tables and Views. Please wait...");
            }

            // Initialize all Tbl_Sync
            foreach (AGPTable Tbl in this.Project.DB._Tables)
            {
                // The same scope filter recurs in each phase below. TblSync false here means the
                // table has not yet been found in the schema.
                if ((string.IsNullOrEmpty(TableName) || TableName == Tbl.TblName) && (Tbl.TblType == "TABLE" || Tbl.TblType == "VIEW"))
                {
                    Tbl.TblSync = false;
                    Tbl.TblSyncMessage = string.Empty;

                    // Save changes & clear fldsync flag
                    foreach (AGPField Fld in Tbl._Fields)
                    {
                        // Custom fields start marked so the delete phase keeps them, and all
                        // others must be matched again; old sync messages are cleared so only this
                        // pass's notes remain.
                        if (Fld.FldIsCustom)
                            Fld.FldSync = true;
                        else
                            Fld.FldSync = false;
                        Fld.FldSyncMessage = string.Empty;
                    }
                }
            }

            // Match tables & fields
            foreach (AGPTable SchemaTbl in this.Project.DBSchema._Tables)
            {
                if ((string.IsNullOrEmpty(TableName) || TableName == SchemaTbl.TblName) && (SchemaTbl.TblType == "TABLE" || SchemaTbl.TblType == "VIEW"))
                {
                    // A match needs both the same name and the same type; a table that switched
                    // between TABLE and VIEW falls to the else branch.
                    AGPTable Tbl = this.Project.DB._Tables.Find(t => t.TblName == SchemaTbl.TblName && t.TblType == SchemaTbl.TblType);
                    if (Tbl != null)
                    {
                        Tbl.TblSync = true;
                        // A matched table whose fields are not loaded only gets TblSync set, so it
                        // survives deletion without its fields being touched.
                        if (Tbl.TblLoaded) // Already loaded schema
                        {
                            // With bInit false the project's key is kept unless it is empty.
                            CopyTableSchema(ref Tbl, SchemaTbl, false);

                            // Update the fields
                            foreach (AGPField SchemaFld in SchemaTbl._Fields)
                            {
                                AGPField Fld = Tbl._Fields.Find(f => f.FldName == SchemaFld.FldName);
                                if (Fld != null) // Field exists
                                {
                                    Fld.FldSync = true;
                                    // A custom field that now exists in the schema stops being
                                    // custom, so a later sync deletes it if the column disappears.
                                    if (Fld.FldIsCustom)
                                        Fld.FldIsCustom = false;
                                    // The type is saved before CopyFieldSchema overwrites FldType,
                                    // so the comparison below sees old against new.
                                    int FldDataType = Fld.FldType;
                                    Dictionary<string, string> dict = CopyFieldSchema(SchemaFld, ref Fld, false);
                                    if (dict.Count > 0) // Changed
                                    {
                                        // Joins the change report into one message, e.g. "Size (50
                                        // to 100), UniqueIdx (False to True)"; Aggregate without a
                                        // seed throws on an empty sequence, which the Count check
                                        // rules out.
                                        Fld.FldSyncMessage = dict.Select(x => x.Key + " (" + x.Value + ")").Aggregate((s1, s2) => s1 + ", " + s2);
                                        AddSyncItem("C", "Field", Tbl.TblName, Fld.FldName, Fld.FldSyncMessage);
                                    }

                                    // Defaults are reloaded only when GetFieldType gives different
                                    // results for the old and new type codes, so type changes it
                                    // treats as equal keep the user's edit and filter settings.
                                    if (AGPVars.GetFieldType(SchemaFld.FldType) != AGPVars.GetFieldType(FldDataType)) // Field type changed
                                    {
                                        Fld.LoadFldDataTypeDefault(); // Update Field Edit and Field Filter
                                    }
                                }
                                else // Add field
                                {
                                    // When AddField returns false the schema field is neither
                                    // added, logged nor marked.
                                    if (Tbl.AddField(SchemaFld.FldName))
                                    {
                                        Fld = Tbl.FieldItem(SchemaFld.FldName);
                                        Fld.FldSyncMessage = "Added field";
                                        AddSyncItem("A", "Field", Tbl.TblName, Fld.FldName, Fld.FldSyncMessage);
                                        Fld.FldSync = true;
                                        // bInit true makes CopyFieldSchema copy caption and tag
                                        // values and load field defaults; its change report is not
                                        // used for a new field.
                                        var dict = CopyFieldSchema(SchemaFld, ref Fld, true);
                                        AddFieldToExtensions(Tbl.TblName, Fld.FldName);
                                    }
                                }
                            }

                            // Field order is renumbered from 1 after any additions.
                            Tbl.SetFieldSeq(1);

                            if (Tbl.TblType == "TABLE")
                            {
                                // Both keys pass through common.SortKey before comparing; only a
                                // difference there prompts the user.
                                if (common.SortKey(Tbl.TblKey) != common.SortKey(SchemaTbl.TblKey)) // Key changed
                                {
                                    int i = Progress.ShowStatus3("Primary key for '" + Tbl.TblName + "' has been modified", "Do you want to keep or update the primary key?", "Keep,Update");
                                    // Index 1 is taken as the Update choice of "Keep,Update"; the
                                    // message is built before TblKey is overwritten so it shows
                                    // the old and new keys. Any other answer keeps the project's
                                    // key.
                                    if (i == 1) // Key changed
                                    {
                                        Tbl.TblSyncMessage = "Changed key from " + Convert.ToString(Tbl.TblKey) + " to " + Convert.ToString(SchemaTbl.TblKey);
                                        AddSyncItem("C", Tbl.TblType, Tbl.TblName, string.Empty, Tbl.TblSyncMessage);
                                        Tbl.TblKey = SchemaTbl.TblKey;
                                    }
                                }
                            }

                            // Runs after the key decision so it works from the final TblKey, for
                            // views as well as tables.
                            SetFldFromTblKey(Tbl.TblName);
                        }
                    }
                    else // Table of the same name and type not found
                    {
                        // Initialize
                        bool Changed = false;

                        // Check if type changed
                        Tbl = this.Project.DB.TableItem(SchemaTbl.TblName);
                        if (Tbl != null)
                        {
                            // A same-named table of a different type is reused: the type change is
                            // logged and its fields are cleared so they can be rebuilt below.
                            if (Tbl.TblType != SchemaTbl.TblType) // Table type changed
                            {
                                Tbl.TblSyncMessage = "Changed type from " + Tbl.TblType + " to " + SchemaTbl.TblType;
                                AddSyncItem("C", Tbl.TblType, Tbl.TblName, string.Empty, Tbl.TblSyncMessage);
                                Changed = true;

                                // Clear old table
                                Tbl._Fields.Clear();
                            }
                        }
                        else
                        {
                            // Add table
                            if (this.Project.DB.AddTable(SchemaTbl.TblName))
                            {
                                // Only a successful AddTable sets Changed; if it fails, Tbl stays
                                // null and the block below is skipped.
                                Tbl = this.Project.DB.TableItem(SchemaTbl.TblName);
                                Tbl.TblSyncMessage = "Add " + SchemaTbl.TblType;
                                AddSyncItem("A", SchemaTbl.TblType, Tbl.TblName, string.Empty, Tbl.TblSyncMessage);
                                Tbl.TblSchema = SchemaTbl.TblSchema;
                                Changed = true;
                            }
                        }

                        // Handles both the re-typed table and the newly added one.
                        if (Changed)
                        {
                            Tbl.TblSync = true;
                            Tbl.TblType = SchemaTbl.TblType;
                            // With dynamic loading the table is registered as unloaded and not
                            // generated, and no fields are copied.
                            if (this.Project.DynamicLoadDB) // Dynamic load db
                            {
                                Tbl.TblLoaded = false;
                                Tbl.TblGen = false;
                            }
                            else
                            {
                                // Copy table schema
                                Tbl.TblLoaded = true;
                                Tbl.TblGen = true;
                                // bInit true copies type and key from the schema and loads table
                                // defaults, since there are no project settings to keep.
                                CopyTableSchema(ref Tbl, SchemaTbl, true);

                                // Copy fields
                                foreach (AGPField SchemaFld in SchemaTbl._Fields)
                                {
                                    if (Tbl.AddField(SchemaFld.FldName))
                                    {
                                        AGPField Fld = Tbl.FieldItem(SchemaFld.FldName);
                                        Fld.FldSyncMessage = "New field";
                                        AddSyncItem("A", "Field", Tbl.TblName, Fld.FldName, Fld.FldSyncMessage);
                                        var dict = CopyFieldSchema(SchemaFld, ref Fld, true);
                                        Fld.FldSync = true;
                                    }
                                }
                                // The extensions are informed of the new table only on this
                                // non-dynamic path.
                                AddTableToExtensions(Tbl.TblName);
                            }
                        }
                    }
                }
            }

            // Delete unused tables / views
            var DelTableList = new List<string>();
            // An in-scope table or view still unmarked has no schema counterpart; each of its
            // fields is logged before the table itself is removed.
            foreach (AGPTable Tbl in this.Project.DB._Tables)
            {
                if ((string.IsNullOrEmpty(TableName) || Tbl.TblName == TableName) && (Tbl.TblType == "TABLE" || Tbl.TblType == "VIEW"))
                {
                    if (!Tbl.TblSync)
                    {
                        AddSyncItem("D", Tbl.TblType, Tbl.TblName, string.Empty, "Delete table");
                        foreach (AGPField Fld in Tbl._Fields)
                        {
                            AddSyncItem("D", "Field", Tbl.TblName, Fld.FldName, "Delete field");
                        }
                        DelTableList.Add(Tbl.TblName);
                    }
                }
            }
            // Deletion happens after the loop so _Tables is not altered while it is being
            // enumerated.
            foreach (string sTableName in DelTableList)
                this.Project.DB.DeleteTable(sTableName);

            // Delete unused fields/columns
            foreach (AGPTable Tbl in this.Project.DB._Tables)
            {
                // DelTableList is reused for field names and cleared per table; non-custom fields
                // left unmarked after matching are logged and deleted.
                if ((string.IsNullOrEmpty(TableName) || Tbl.TblName == TableName) && (Tbl.TblType == "TABLE" || Tbl.TblType == "VIEW"))
                {
                    DelTableList.Clear();
                    foreach (AGPField Fld in Tbl._Fields)
                    {
                        if (!Fld.FldSync)
                        {
                            AddSyncItem("D", "Field", Tbl.TblName, Fld.FldName, "Delete field");
                            DelTableList.Add(Fld.FldName);
                        }
                    }
                    foreach (string sFieldName in DelTableList)
                        Tbl.DeleteField(sFieldName);
                }
            }

            // Fix table seq
            this.Project.DB.SetTableSeq(1);
        }

        /// <summary>
        /// Appends one entry to SyncList. In this code Action is A, C or D for add, change and
        /// delete, and ItemType is "Field" or the table's type. The New* names are filled only by
        /// the rename path in SyncLinkDialogue.
        /// </summary>
        private void AddSyncItem(string Action, string ItemType, string TableName, string FieldName, string ItemMessage, string NewTableName = "", string NewFieldName = "")
        {
            var item = new AGSyncItem();
            item.ItemAction = Action;
            item.ItemType = ItemType;
            item.ItemTableName = TableName;
            item.ItemFieldName = FieldName;
            item.ItemMessage = ItemMessage;
            item.ItemNewTableName = NewTableName;
            item.ItemNewFieldName = NewFieldName;
            this.SyncList.Add(item);
        }

        /// <summary>
        /// Copies the updatable flag and SQL in every case. With bInit the schema's type and key
        /// replace the project's and table defaults are loaded; without it the project key is kept
        /// unless it is empty.
        /// </summary>
        private void CopyTableSchema(ref AGPTable Tbl, AGPTable SchemaTbl, bool bInit)
        {
            Tbl.TblUpdatable = SchemaTbl.TblUpdatable;
            Tbl.TblSQL = SchemaTbl.TblSQL;
            if (bInit)
            {
                Tbl.TblType = SchemaTbl.TblType;
                Tbl.TblKey = SchemaTbl.TblKey;
                Tbl.LoadTableDefault();
            }
            else
            {
                if (string.IsNullOrEmpty(Tbl.TblKey))
                    Tbl.TblKey = SchemaTbl.TblKey;
            }
        }

        /// <summary>
        /// Reports, then applies, schema differences for one field. The returned dictionary maps a
        /// property label to "old to new" text and is built before any copying, so it shows the
        /// project's previous values. It is empty when nothing reported changed, and also when
        /// either field is null.
        /// </summary>
        private Dictionary<string, string> CopyFieldSchema(AGPField SrcFld, ref AGPField DestFld, bool bInit)
        {
            var dict = new Dictionary<string, string>();
            if (SrcFld == null)
                return dict;
            if (DestFld == null)
                return dict;

            // Report changes
            if (SrcFld.NativeDataType != DestFld.NativeDataType)
                dict.Add("NativeDataType", Convert.ToString(DestFld.NativeDataType) + " to " + Convert.ToString(SrcFld.NativeDataType));
            if (SrcFld.FldSize != DestFld.FldSize)
                dict.Add("Size", Convert.ToString(DestFld.FldSize) + " to " + Convert.ToString(SrcFld.FldSize));
            if (SrcFld.FldUniqueIdx != DestFld.FldUniqueIdx)
                dict.Add("UniqueIdx", Convert.ToString(DestFld.FldUniqueIdx) + " to " + Convert.ToString(SrcFld.FldUniqueIdx));
            if (SrcFld.FldAutoIncrement != DestFld.FldAutoIncrement)
                dict.Add("AutoIncrement", Convert.ToString(DestFld.FldAutoIncrement) + " to " + Convert.ToString(SrcFld.FldAutoIncrement));
            if (SrcFld.FldAttribute != DestFld.FldAttribute)
                dict.Add("Attribute", Convert.ToString(DestFld.FldAttribute) + " to " + Convert.ToString(SrcFld.FldAttribute));
            // Null and empty DB defaults compare equal here, so a change between them is not
            // reported.
            if ((SrcFld.FldDbDefault ?? string.Empty) != (DestFld.FldDbDefault ?? string.Empty))
                dict.Add("DbDefault", Convert.ToString(DestFld.FldDbDefault) + " to " + Convert.ToString(SrcFld.FldDbDefault));
            if (SrcFld.FldUserDefinedTypeName != DestFld.FldUserDefinedTypeName)
                dict.Add("FldUserDefinedTypeName", DestFld.FldUserDefinedTypeName + " to " + SrcFld.FldUserDefinedTypeName);

            // Synchronize
            DestFld.FldType = SrcFld.FldType;
            DestFld.FldTypeName = SrcFld.FldTypeName;
            DestFld.FldUserDefinedTypeName = SrcFld.FldUserDefinedTypeName;
            DestFld.NativeDataType = SrcFld.NativeDataType;
            DestFld.FldSupport = SrcFld.FldSupport;
            // Generation follows support, so a field the schema marks unsupported is also not
            // generated.
            DestFld.FldGenerate = DestFld.FldSupport;
            DestFld.FldIsPrimaryKey = SrcFld.FldIsPrimaryKey;

            // Update field for auto-increment
            if (!DestFld.FldAutoIncrement && SrcFld.FldAutoIncrement) // Changed to auto-increment
            {
                // On switching to auto-increment, adding, add option and multi-update are turned
                // off and the HTML tag becomes NO; an unchanged auto-increment state leaves these
                // user settings alone.
                DestFld.FldAdd = false;
                DestFld.FldAddOpt = false;
                DestFld.FldMultiUpdate = false;
                DestFld.FldHtmlTag = "NO";
            }
            else if (DestFld.FldAutoIncrement && !SrcFld.FldAutoIncrement) // Changed from auto-increment
            {
                // On switching away from auto-increment, those settings are switched back on with
                // a TEXT tag.
                DestFld.FldAdd = true;
                DestFld.FldAddOpt = true;
                DestFld.FldMultiUpdate = true;
                DestFld.FldHtmlTag = "TEXT";
            }
            // Copied only after the transition checks above, which need the old value.
            DestFld.FldAutoIncrement = SrcFld.FldAutoIncrement;
            DestFld.FldAttribute = SrcFld.FldAttribute;

            DestFld.FldReq = SrcFld.FldReq;
            // A size change clamps the tag max length, e.g. size 255 to 100 with max length 200
            // gives 100; a non-zero max length from the schema then overrides it.
            if (DestFld.FldSize != SrcFld.FldSize)
            {
                DestFld.FldSize = SrcFld.FldSize;
                if (DestFld.FldTagMaxLength > DestFld.FldSize)
                    DestFld.FldTagMaxLength = DestFld.FldSize;
            }
            if (DestFld.FldTagMaxLength != SrcFld.FldTagMaxLength && SrcFld.FldTagMaxLength != 0L)
                DestFld.FldTagMaxLength = SrcFld.FldTagMaxLength;
            DestFld.FldUniqueIdx = SrcFld.FldUniqueIdx;
            DestFld.FldQuoteS = SrcFld.FldQuoteS;
            DestFld.FldQuoteE = SrcFld.FldQuoteE;

            // Update FldDefault
            if (DestFld.FldDefault == DestFld.FldDbDefault || DestFld.FldDefault == common.GetDefaultValue(DestFld))
                DestFld.FldDefault = common.GetDefaultValue(SrcFld); 

            // The default was replaced above only while it still equalled the old DB default or
            // the computed default, so a user-entered default survives. This assignment must
            // follow that check, which reads the old DB default.
            DestFld.FldDbDefault = SrcFld.FldDbDefault;
            // New fields take tag values and caption from the schema and load defaults; existing
            // fields keep their caption.
            if (bInit) // New field
            {
                DestFld.FldTagValues = SrcFld.FldTagValues;
                DestFld.FldCaption = SrcFld.FldCaption;
                DestFld.LoadFldDefault(); // Load defaults
            }
            else
            {
                // For existing MySQL ENUM or SET fields, the value list comes from the source
                // table and field when both are set, otherwise from the schema field. It is merged
                // into the project's list rather than replacing it, and an empty list leaves that
                // list unchanged.
                if (SrcFld.NativeDataType == (int)MySqlDbType.Enum || SrcFld.NativeDataType == (int)MySqlDbType.Set) // Enum / Set
                {
                    string sTagValues = string.Empty;
                    if (!string.IsNullOrEmpty(SrcFld.FldSourceTable) && !string.IsNullOrEmpty(SrcFld.FldSourceField)) // Get from the source table
                        sTagValues = GetFldTagValues(SrcFld.FldSourceTable, SrcFld.FldSourceField);
                    else // Get from field
                        sTagValues = SrcFld.FldTagValues;
                    if (!string.IsNullOrEmpty(sTagValues)) // Merge
                        DestFld.FldTagValues = MergeTagValues(sTagValues, DestFld.FldTagValues);
                }
            }
            return dict;
        }

        /// <summary>
        /// Resyncs every CUSTOMVIEW table through SyncCustom, then renumbers table order from 1.
        /// </summary>
        private void SyncAllCustoms()
        {
            this.Progress.ShowStatus2("Synchronizing Custom Views. Please wait...");
            foreach (AGPTable Tbl in this.Project.DB._Tables)
            {
                if (Tbl.TblType == "CUSTOMVIEW")
                {
                    SyncCustom(Tbl.TblName);
                }
            }

            this.Project.DB.SetTableSeq(1); // Fix table seq
        }

        /// <summary>
        /// Synchronizes a custom view
        /// </summary>
        /// <param name="sTable">Table name</param>
        public void SyncCustom(string sTable)
        {
            // Nothing is done when DBCnt is zero or the table name is unknown.
            if (DBCnt == 0)
                return;

            AGPTable Tbl = this.Project.DB.TableItem(sTable);
            if (Tbl == null)
                return;

            // A fresh schema object is created per call; LoadCustomView receives the project
            // database's connection settings plus the table name and its custom SQL, and a return
            // of 0 is treated as success.
            this.Project.CustomViewSchema = new AGPDatabase();
            this.Project.CustomViewSchema.DBLoadSchema = true;

            int rc = this.Project.CustomViewSchema.LoadCustomView(this.Project.DB.DBName, this.Project.DB.DBType, this.Project.DB.DBPath,
                this.Project.DB.DBPhyPath, this.Project.DB.DBUseServerMapPath, this.Project.DB.DBConnstr, this.Project.DB.DBSchema,
                this.Project.DB.DBHost, this.Project.DB.DBPort, this.Project.DB.DBUID, this.Project.DB.DBPwd, this.Project.DB.DBSID,
                this.Project.DB.DBConnectionMethod, this.Project.DB.DBURL, this.Project.DB.DBEncoding, sTable, Tbl.TblCustomSQL);
            // On failure the project error text becomes the table's custom error and sync message
            // and is logged as a change; ProjErr is then cleared for the next call.
            if (rc != 0)
            {
                Tbl.TblCustomError = this.Project.ProjErr;
                Tbl.TblSyncMessage = Tbl.TblCustomError;
                AddSyncItem("C", Tbl.TblType, Tbl.TblName, string.Empty, Tbl.TblSyncMessage);
                this.Project.ProjErr = string.Empty;
            }
            else
            {
                Tbl.TblCustomError = string.Empty;
                // The loaded custom view is taken as the first table of the schema.
                AGPTable SchemaTbl = this.Project.CustomViewSchema.TableSeq(1);

                // Save changes & clear fldsync flag
                foreach (AGPField Fld in Tbl._Fields)
                {
                    if (Fld.FldIsCustom)
                        Fld.FldSync = true;
                    else
                        Fld.FldSync = false;
                }

                // Unlike SyncSchema, this path leaves FldIsCustom as it is on matched fields.
                CopyTableSchema(ref Tbl, SchemaTbl, false);

                // Update the fields
                foreach (AGPField SchemaFld in SchemaTbl._Fields)
                {
                    AGPField Fld = Tbl._Fields.Find(f => f.FldName == SchemaFld.FldName);
                    if (Fld != null) // Field exists
                    {
                        Fld.FldSync = true;
                        int FldDataType = Fld.FldType;
                        var dict = CopyFieldSchema(SchemaFld, ref Fld, false);
                        if (dict.Count > 0) // Changed
                        {
                            Fld.FldSyncMessage = dict.Select(x => x.Key + " (" + x.Value + ")").Aggregate((s1, s2) => s1 + ", " + s2);
                            AddSyncItem("C", "Field", Tbl.TblName, Fld.FldName, Fld.FldSyncMessage);
                        }

                        if (AGPVars.GetFieldType(SchemaFld.FldType) != AGPVars.GetFieldType(FldDataType)) // Field type changed
                        {
                            Fld.LoadFldDataTypeDefault(); // Update Field Edit and Field Filter
                        }
                    }
                    else // Add field
                    {
                        if (Tbl.AddField(SchemaFld.FldName))
                        {
                            Fld = Tbl.FieldItem(SchemaFld.FldName);
                            Fld.FldSyncMessage = "Add field";
                            AddSyncItem("A", "Field", Tbl.TblName, Fld.FldName, Fld.FldSyncMessage);
                            Fld.FldSync = true;
                            var dict = CopyFieldSchema(SchemaFld, ref Fld, true);
                            AddFieldToExtensions(Tbl.TblName, Fld.FldName);
                        }
                    }
                }
            }

            // Delete unused fields/columns
            var DelTableList = new List<string>();
            // Fields are collected first and removed after the loop, leaving _Fields unchanged
            // during enumeration.
            foreach (AGPField Fld in Tbl._Fields)
            {
                if (!Fld.FldSync)
                {
                    AddSyncItem("D", "Field", Tbl.TblName, Fld.FldName, "Delete field");
                    DelTableList.Add(Fld.FldName);
                }
            }
            foreach (string sFieldName in DelTableList)
                Tbl.DeleteField(sFieldName);

            // SetFldFromTblKey is skipped when the view has no key.
            if (!string.IsNullOrEmpty(Tbl.TblKey))
                SetFldFromTblKey(Tbl.TblName);

            // Parse custom SQL
            Tbl.ParseCustomSql();

            // Fix field seq
            Tbl.SetFieldSeq(1);

            // Sync reports
            if (AGPVars.SyncType != "ALL")
            {
                // Outside a full sync, reports whose TblRptSrc names this view are resynced here
                // as well, since their source columns may have changed.
                foreach (AGPTable Tbl2 in this.Project.DB._Tables)
                {
                    if (Tbl2.TblType == "REPORT" && Tbl2.TblRptSrc == Tbl.TblName)
                        SyncReport(Tbl2.TblName);
                }
            }

            // Clean up
            this.Project.CustomViewSchema = null;
        }

        /// <summary>
        /// Groups LINKTABLE entries by LinkDBID so each link database is loaded once for all its
        /// tables. Example: tables A and B on db1 and C on db2 give two SyncLinkTables calls, db1
        /// with [A, B] and db2 with [C].
        /// </summary>
        private void SyncAllLinkTables()
        {
            this.Progress.ShowStatus2("Synchronizing Link Tables. Please wait...");
            var LinkTables = new Dictionary<string, List<AGPLinkTable>>();
            foreach (AGPTable Tbl in this.Project.DB._Tables)
            {
                if (Tbl.TblType == "LINKTABLE")
                {
                    if (!LinkTables.ContainsKey(Tbl.LinkDBID))
                        LinkTables.Add(Tbl.LinkDBID, new List<AGPLinkTable>());
                    LinkTables[Tbl.LinkDBID].Add(new AGPLinkTable { TableName = Tbl.LinkTableName, ProjectTableName = Tbl.TblName });
                }
            }
            foreach (KeyValuePair<string, List<AGPLinkTable>> kv in LinkTables)
            {
                SyncLinkTables(kv.Key, kv.Value);
            }
            this.Project.DB.SetTableSeq(1); // Fix table seq
        }

        /// <summary>
        /// Loads one link database schema for a list of link tables and syncs each project table
        /// against it. SrcLinkDb, when given, supplies the connection settings instead of the
        /// project's stored entry. CopySchema copies properties from the loaded schema back onto
        /// the project's link database entry.
        /// </summary>
        private void SyncLinkTables(string Dbid, List<AGPLinkTable> LinkTables, bool CopySchema = false, AGPLinkDatabase SrcLinkDb = null)
        {
            if (!this.Project.LinkDBExist(Dbid))
                return;

            AGPLinkDatabase LinkDb = (SrcLinkDb != null) ? SrcLinkDb : this.Project.LinkDBItem(Dbid);

            // Load schema
            this.Project.LinkDBSchema = new AGPDatabase();
            this.Project.LinkDBSchema.DBLoadSchema = true;
            this.Project.LinkDBSchema.DBLinkTableList = LinkTables;
            string sTableName = "#";
            string sProjTableName = "#";
            if (LinkTables.Count == 0)
            {
                sTableName = "@";
                sProjTableName = "@";
            }
            int rc = this.Project.LinkDBSchema.LoadDb(LinkDb.DBName, LinkDb.DBType, LinkDb.DBPath, LinkDb.DBPhyPath,
                LinkDb.DBUseServerMapPath, LinkDb.DBConnstr, LinkDb.DBSchema, LinkDb.DBHost, LinkDb.DBPort, LinkDb.DBUID,
                LinkDb.DBPwd, LinkDb.DBSID, LinkDb.DBConnectionMethod, LinkDb.DBURL, LinkDb.DBEncoding, sTableName, sProjTableName);
            // A load failure marks every table in the list with the same error and one change item
            // each; ProjErrDb records which link database failed.
            if (rc != 0)
            {
                // Handle error
                this.Project.ProjErrDb = Dbid;
                this.Project.ProjErr = "Load link database " + LinkDb.DBName + "(" + LinkDb.DBType + ") failed. Reason: " + this.Project.ProjErr;
                var errmsg = "Database (" + Dbid + "): " + this.Project.ProjErr;
                SetTblCustomError(LinkTables, errmsg);
                foreach (AGPLinkTable kvt in LinkTables)
                {
                    AddSyncItem("C", "LINKTABLE", kvt.ProjectTableName, string.Empty, errmsg);
                }
                this.Project.ProjErr = string.Empty;
            }
            else
            {
                if (CopySchema)
                {
                    // Copy link db properties from schema to project
                    AGPLinkDatabase ProjLinkDb = this.Project.LinkDBItem(Dbid);
                    CopyLinkDBPrps(this.Project.LinkDBSchema, ref ProjLinkDb);
                }

                // Process the link tables
                foreach (AGPLinkTable LinkTbl in LinkTables)
                {
                    string TableName = LinkTbl.ProjectTableName;
                    // Project tables that no longer exist are skipped without logging.
                    if (!this.Project.DB.TableExist(TableName))
                        continue;
                    AGPTable Tbl = this.Project.DB.TableItem(TableName);

                    // The loaded schema is looked up by the project table name; a miss records an
                    // error on the table and leaves its fields untouched.
                    if (!this.Project.LinkDBSchema.TableExist(TableName))
                    {
                        Tbl.TblCustomError = "Table not found in link database (" + LinkDb.DBName + ")";
                        Tbl.TblSyncMessage = Tbl.TblCustomError;
                        AddSyncItem("C", Tbl.TblType, Tbl.TblName, string.Empty, Tbl.TblSyncMessage);
                        continue;
                    }

                    AGPTable SchemaTbl = this.Project.LinkDBSchema.TableItem(TableName);
                    SyncLinkTable(ref Tbl, SchemaTbl);
                }

                // Clean up
                this.Project.LinkDBSchema = null;
            }
        }

        /// <summary>
        /// Runs the rename dialog first so renamed columns match by name, then applies the same
        /// reset, update, add and delete steps as a custom view. TblCustomError is cleared at the
        /// start so a successful sync removes an earlier error.
        /// </summary>
        private void SyncLinkTable(ref AGPTable Tbl, AGPTable TblSchema)
        {
            Tbl.TblCustomError = string.Empty;
            SyncLinkDialogue(ref Tbl, TblSchema);

            // Save changes & clear fldsync flag
            foreach (AGPField Fld in Tbl._Fields)
            {
                // Flags are reset again because SyncLinkDialogue set them for its own matching.
                if (Fld.FldIsCustom)
                    Fld.FldSync = true;
                else
                    Fld.FldSync = false;
            }
            CopyTableSchema(ref Tbl, TblSchema, false);

            // Update fields
            foreach (AGPField FldSchema in TblSchema._Fields)
            {
                AGPField Fld = Tbl._Fields.Find(f => f.FldName == FldSchema.FldName);
                if (Fld != null) // Field exists
                {
                    Fld.FldSync = true;
                    int FldDataType = Fld.FldType;
                    var dict = CopyFieldSchema(FldSchema, ref Fld, false);
                    if (dict.Count > 0) // Changed
                    {
                        Fld.FldSyncMessage = dict.Select(x => x.Key + " (" + x.Value + ")").Aggregate((s1, s2) => s1 + ", " + s2);
                        AddSyncItem("C", "Field", Tbl.TblName, Fld.FldName, Fld.FldSyncMessage);
                    }

                    if (AGPVars.GetFieldType(FldSchema.FldType) != AGPVars.GetFieldType(FldDataType)) // Field type changed
                    {
                        Fld.LoadFldDataTypeDefault(); // Update Field Edit and Field Filter
                    }
                }
                else // Add field
                {
                    if (Tbl.AddField(FldSchema.FldName))
                    {
                        Fld = Tbl.FieldItem(FldSchema.FldName);
                        Fld.FldSyncMessage = "Add field";
                        AddSyncItem("A", "Field", Tbl.TblName, Fld.FldName, Fld.FldSyncMessage);
                        Fld.FldSync = true;
                        var dict = CopyFieldSchema(FldSchema, ref Fld, true);
                        AddFieldToExtensions(Tbl.TblName, Fld.FldName);
                    }
                }
            }
            // Delete unused fields/columns
            var DeleteFieldList = new List<string>();
            foreach (AGPField Fld in Tbl._Fields)
            {
                if (!Fld.FldSync)
                {
                    AddSyncItem("D", "Field", Tbl.TblName, Fld.FldName, "Delete field");
                    DeleteFieldList.Add(Fld.FldName);
                }
            }
            foreach (string sFieldName in DeleteFieldList)
                Tbl.DeleteField(sFieldName);

            if (!string.IsNullOrEmpty(Tbl.TblKey))
                SetFldFromTblKey(Tbl.TblName);

            // Fix field seq
            Tbl.SetFieldSeq(1);
        }

        /// <summary>
        /// Synchronizes a link table
        /// </summary>
        /// <param name="sTable">Table name</param>
        public void SyncLinkTable(string sTable)
        {
            // Returns early when DBCnt is zero, the table is unknown or its link database is not
            // registered.
            if (DBCnt == 0)
                return;

            AGPTable Tbl = this.Project.DB.TableItem(sTable);
            if (Tbl == null)
                return;

            if (!this.Project.LinkDBExist(Tbl.LinkDBID))
                return;
            AGPLinkDatabase LinkDb = this.Project.LinkDBItem(Tbl.LinkDBID);

            // Load schema
            this.Project.LinkDBSchema = new AGPDatabase();
            this.Project.LinkDBSchema.DBLoadSchema = true;
            // Loads only this table, passing both its name in the link database and its project
            // name.
            int rc = this.Project.LinkDBSchema.LoadDb(LinkDb.DBName, LinkDb.DBType, LinkDb.DBPath, LinkDb.DBPhyPath, LinkDb.DBUseServerMapPath, LinkDb.DBConnstr, LinkDb.DBSchema,
                LinkDb.DBHost, LinkDb.DBPort, LinkDb.DBUID, LinkDb.DBPwd, LinkDb.DBSID, LinkDb.DBConnectionMethod, LinkDb.DBURL, LinkDb.DBEncoding, Tbl.LinkTableName, sTable);
            if (rc != 0)
            {
                // Handle error
                this.Project.ProjErr = "Load link database " + LinkDb.DBName + "(" + LinkDb.DBType + ") failed. Reason: " + this.Project.ProjErr;
                Tbl.TblCustomError = "Database (" + Tbl.LinkDBID + "): " + this.Project.ProjErr;
                Tbl.TblSyncMessage = Tbl.TblCustomError;
                AddSyncItem("C", Tbl.TblType, Tbl.TblName, string.Empty, Tbl.TblSyncMessage);
                this.Project.ProjErr = string.Empty;
            }
            else
            {
                // A successful load with no tables means the source table was not found.
                if (this.Project.LinkDBSchema.TableCount < 1) // Not found
                {
                    Tbl.TblCustomError = "Table not found in link database (" + LinkDb.DBName + ")";
                    Tbl.TblSyncMessage = Tbl.TblCustomError;
                    AddSyncItem("C", Tbl.TblType, Tbl.TblName, string.Empty, Tbl.TblSyncMessage);
                }
                else
                {
                    // The single loaded table is the first in the schema.
                    AGPTable SchemaTbl = this.Project.LinkDBSchema.TableSeq(1);
                    this.SyncLinkTable(ref Tbl, SchemaTbl);
                    // Same dependent-report resync as in SyncCustom, done only when not in a full
                    // sync.
                    if (AGPVars.SyncType != "ALL") // Single
                    {
                        foreach (AGPTable Tbl2 in this.Project.DB._Tables)
                        {
                            if (Tbl2.TblType == "REPORT" && Tbl2.TblRptSrc == Tbl.TblName)
                                SyncReport(Tbl2.TblName);
                        }
                    }

                    // Clean up
                    this.Project.LinkDBSchema = null;
                }
            }
        }

        /// <summary>
        /// Resyncs every REPORT table through SyncReport, then renumbers table order from 1.
        /// </summary>
        private void SyncAllReports()
        {
            this.Progress.ShowStatus2("Synchronizing Reports. Please wait...");
            foreach (AGPTable Tbl in this.Project.DB._Tables)
            {
                if (Tbl.TblType == "REPORT")
                {
                    SyncReport(Tbl.TblName);
                }
            }

            this.Project.DB.SetTableSeq(1); // Fix table seq
        }
    }
}
#pragma warning restore 1591
