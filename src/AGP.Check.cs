/*
 * Counts how far the project's tables, custom views, link tables and reports differ from a freshly
 * loaded database schema, and drives a full synchronization. ChkSchema loads the live schema into
 * Project.DBSchema and counts tables added, changed and deleted. The other Chk methods load
 * temporary schemas of their own. All of them share CompareTable and CompareFields, so each count
 * is a number of table and field differences. SynchronizeDB runs ChkSchema first and stops if
 * DBSchema is left null. It then runs the sync steps in a fixed order, and its finally block
 * always clears DBSchema, SyncType and the progress status.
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
        /// Loads the database schema into Project.DBSchema (read by SyncSchema) and counts the differences with the project
        /// </summary>
        /// <param name="TableName">Table name (empty = all tables)</param>
        public int ChkSchema(string TableName)
        {
            AGPDatabase Db = this.Project.DB;
            // Each call replaces Project.DBSchema with a new schema-only database and loads it
            // with every connection setting of the project database, passing the table name as the
            // filter.
            Func<string, int> load = name => (this.Project.DBSchema = new AGPDatabase { DBLoadSchema = true }).LoadDb(Db.DBName, Db.DBType, Db.DBPath, Db.DBPhyPath, Db.DBUseServerMapPath, Db.DBConnstr, Db.DBSchema,
                Db.DBHost, Db.DBPort, Db.DBUID, Db.DBPwd, Db.DBSID, Db.DBConnectionMethod, Db.DBURL, Db.DBEncoding, name, string.Empty);
            int rc = load(TableName);
            // ProjErr is cleared before the retry, so only the outcome of the retry decides
            // whether an error is reported.
            if (rc != 0 && !string.IsNullOrEmpty(TableName)) // a table the database no longer has fails alone: load them all, it counts as deleted below
            {
                this.Project.ProjErr = string.Empty;
                rc = load(string.Empty);
            }
            // On failure the method leaves the error text, the failing database id and a null
            // DBSchema, and returns 0. Callers must therefore test DBSchema or ProjErr to detect
            // failure; the count alone cannot show it.
            if (rc != 0)
            {
                this.Project.ProjErrDb = Db.DBID;
                if (string.IsNullOrEmpty(this.Project.ProjErr))
                    this.Project.ProjErr = "Load Database failed.";
                this.Project.DBSchema = null;
                return 0;
            }

            // Tables / views added or changed
            int n = 0;
            foreach (AGPTable SchemaTbl in this.Project.DBSchema._Tables)
            {
                // Only TABLE and VIEW entries are counted, and other schema types are ignored; an
                // empty TableName includes every such table.
                if ((string.IsNullOrEmpty(TableName) || TableName == SchemaTbl.TblName) && (SchemaTbl.TblType == "TABLE" || SchemaTbl.TblType == "VIEW"))
                {
                    AGPTable Tbl = Db._Tables.Find(t => t.TblName == SchemaTbl.TblName);
                    // A schema table that is missing from the project counts 1. A table that is
                    // present is compared only if it is loaded or its type changed, otherwise it
                    // counts 0. For example, a new table plus a loaded table with two changed
                    // fields gives 1 + 2 = 3.
                    n += (Tbl == null) ? 1 : (Tbl.TblLoaded || Tbl.TblType != SchemaTbl.TblType) ? CompareTable(Tbl, SchemaTbl) : 0;
                }
            }

            // Tables / views deleted
            return n + Db._Tables.Count(t => (string.IsNullOrEmpty(TableName) || TableName == t.TblName) && (t.TblType == "TABLE" || t.TblType == "VIEW") &&
                !this.Project.DBSchema._Tables.Exists(s => s.TblName == t.TblName));
        }

        /// <summary>
        /// Counts the differences of a custom view with its SQL
        /// </summary>
        /// <param name="TableName">Table name</param>
        public int ChkCustom(string TableName)
        {
            AGPDatabase Db = this.Project.DB;
            // The table is found by exact name, and its stored custom SQL is what the temporary
            // schema is loaded from.
            AGPTable Tbl = Db._Tables.Find(t => t.TblName == TableName);
            var Schema = new AGPDatabase { DBLoadSchema = true };
            int rc = Schema.LoadCustomView(Db.DBName, Db.DBType, Db.DBPath, Db.DBPhyPath, Db.DBUseServerMapPath, Db.DBConnstr, Db.DBSchema,
                Db.DBHost, Db.DBPort, Db.DBUID, Db.DBPwd, Db.DBSID, Db.DBConnectionMethod, Db.DBURL, Db.DBEncoding, TableName, Tbl.TblCustomSQL);
            // A view whose SQL no longer loads counts as one difference, and its error is cleared
            // from ProjErr so the check itself does not report a failure.
            if (rc != 0)
            {
                this.Project.ProjErr = string.Empty;
                return 1;
            }
            return CompareTable(Tbl, Schema.TableSeq(1));
        }

        /// <summary>
        /// Counts the differences of the link tables of a link database
        /// </summary>
        public int ChkLinkTables(string Dbid, List<AGPLinkTable> LinkTables)
        {
            // An unknown link database id counts no differences.
            if (!this.Project.LinkDBExist(Dbid))
                return 0;
            AGPLinkDatabase LinkDb = this.Project.LinkDBItem(Dbid);
            var Schema = new AGPDatabase { DBLoadSchema = true, DBLinkTableList = LinkTables };
            // The filter passed for both table and view lists is "@" when no link tables are given
            // and "#" otherwise; the list itself travels in DBLinkTableList.
            string s = (LinkTables.Count == 0) ? "@" : "#";
            int rc = Schema.LoadDb(LinkDb.DBName, LinkDb.DBType, LinkDb.DBPath, LinkDb.DBPhyPath, LinkDb.DBUseServerMapPath, LinkDb.DBConnstr, LinkDb.DBSchema,
                LinkDb.DBHost, LinkDb.DBPort, LinkDb.DBUID, LinkDb.DBPwd, LinkDb.DBSID, LinkDb.DBConnectionMethod, LinkDb.DBURL, LinkDb.DBEncoding, s, s);
            // If the link database cannot be loaded, each listed link table counts as one
            // difference and the error is cleared from ProjErr.
            if (rc != 0)
            {
                this.Project.ProjErr = string.Empty;
                return LinkTables.Count;
            }
            int n = 0;
            foreach (AGPLinkTable LinkTbl in LinkTables)
            {
                AGPTable Tbl = this.Project.DB._Tables.Find(t => t.TblName == LinkTbl.ProjectTableName);
                AGPTable SchemaTbl = Schema._Tables.Find(t => t.TblName == LinkTbl.ProjectTableName);
                // A link table with no matching project table is skipped; a project table that is
                // absent from the loaded schema counts 1.
                if (Tbl != null)
                    n += (SchemaTbl == null) ? 1 : CompareTable(Tbl, SchemaTbl);
            }
            return n;
        }

        public int ChkAllCustoms()
        {
            // Each custom view is checked by its name, so every view loads its own temporary
            // schema.
            return this.Project.DB._Tables.Where(t => t.TblType == "CUSTOMVIEW").Sum(t => ChkCustom(t.TblName));
        }

        public int ChkAllLinkTables()
        {
            // Link tables are grouped by link database id, so each link database is loaded once.
            // Each member maps its LinkTableName to its project table name.
            return this.Project.DB._Tables.Where(t => t.TblType == "LINKTABLE").GroupBy(t => t.LinkDBID)
                .Sum(g => ChkLinkTables(g.Key, g.Select(t => new AGPLinkTable { TableName = t.LinkTableName, ProjectTableName = t.TblName }).ToList()));
        }

        public int ChkAllReports()
        {
            int n = 0;
            foreach (AGPTable Tbl in this.Project.DB._Tables)
            {
                // Custom and dashboard reports are skipped. Every other report compares its fields
                // with its source table, and a missing source table counts 1.
                if (Tbl.TblType == "REPORT" && Tbl.TblReportType != "custom" && Tbl.TblReportType != "dashboard")
                {
                    AGPTable SrcTbl = this.Project.DB._Tables.Find(t => t.TblName == Tbl.TblRptSrc);
                    n += (SrcTbl == null) ? 1 : CompareFields(Tbl, SrcTbl);
                }
            }
            return n;
        }

        // Count differences of a project table with the schema table (as SyncSchema / SyncCustom / SyncLinkTable apply them)
        private int CompareTable(AGPTable Tbl, AGPTable SchemaTbl)
        {
            // A change of type counts as a single difference, and the fields are not compared.
            if (Tbl.TblType != SchemaTbl.TblType)
                return 1;
            // Keys are compared after both go through common.SortKey, and only for TABLE entries,
            // so a view never counts a key difference.
            int n = (Tbl.TblType == "TABLE" && common.SortKey(Tbl.TblKey) != common.SortKey(SchemaTbl.TblKey)) ? 1 : 0;
            return n + CompareFields(Tbl, SchemaTbl);
        }

        // Count fields added, deleted (except custom fields) or changed (as CopyFieldSchema reports them)
        private int CompareFields(AGPTable Tbl, AGPTable SchemaTbl)
        {
            // Each project field that is missing from the schema counts 1, unless it is marked
            // custom.
            int n = Tbl._Fields.Count(f => !f.FldIsCustom && !SchemaTbl._Fields.Exists(s => s.FldName == f.FldName));
            foreach (AGPField SchemaFld in SchemaTbl._Fields)
            {
                AGPField Fld = Tbl._Fields.Find(f => f.FldName == SchemaFld.FldName);
                // Each schema field counts 1 when it is new to the project or when any listed
                // property differs. A null default and an empty default count as equal. A field
                // whose size and type both change still counts only once.
                if (Fld == null || Fld.NativeDataType != SchemaFld.NativeDataType || Fld.FldSize != SchemaFld.FldSize || Fld.FldUniqueIdx != SchemaFld.FldUniqueIdx ||
                    Fld.FldAutoIncrement != SchemaFld.FldAutoIncrement || Fld.FldAttribute != SchemaFld.FldAttribute ||
                    (Fld.FldDbDefault ?? string.Empty) != (SchemaFld.FldDbDefault ?? string.Empty) || Fld.FldUserDefinedTypeName != SchemaFld.FldUserDefinedTypeName)
                    n++;
            }
            return n;
        }

        /// <summary>
        /// Synchronizes the project with the database
        /// </summary>
        /// <param name="SyncAll">Also synchronize custom views, link tables and reports</param>
        /// <param name="WriteLog">Write the sync log</param>
        public void SynchronizeDB(bool SyncAll, bool WriteLog)
        {
            try
            {
                // SyncList is emptied first, so the count tested before writing the log reflects
                // only this run.
                this.SyncList.Clear();
                AGPVars.SyncType = "ALL";
                // An empty name loads every table. The returned count is discarded; only the
                // loaded DBSchema is used.
                this.ChkSchema(""); // Load the schema afresh
                if (this.Project.DBSchema == null) // Load failed, ProjErr set
                    return;
                this.SyncSchema();
                if (SyncAll)
                {
                    this.SyncAllCustoms();
                    this.SyncAllLinkTables();
                    this.SyncAllReports();
                }
                // The master/detail, lookup and menu steps run after the table steps, with
                // CheckTblVar last, whether or not SyncAll is set.
                this.SyncMasterDetails();
                this.SyncLookup();
                this.SyncMenu();
                this.CheckTblVar(false);
                // The log is written only when it was requested and at least one entry was
                // recorded.
                if (WriteLog && this.SyncList.Count > 0)
                    this.WriteSyncLog();
            }
            finally
            {
                // Clearing here keeps a schema from outliving the run, even when one of the steps
                // throws.
                this.Project.DBSchema = null;
                AGPVars.SyncType = string.Empty;
                this.Progress.CloseStatus();
            }
        }

        private string GetFldTagValues(string TableName, string FieldName)
        {
            AGPTable Tbl = this.Project.DB._Tables.Find(t => t.TblName == TableName);
            AGPField Fld = (Tbl == null) ? null : Tbl._Fields.Find(f => f.FldName == FieldName);
            // Returns empty when the table or the field is not in the project.
            return (Fld == null) ? string.Empty : Fld.FldTagValues;
        }

        // Keep the values (and order) of the database, reuse the project item (with its label) of the same value
        private string MergeTagValues(string NewValues, string OldValues)
        {
            // Example: new values "1|2|3" with old values "2,Two|4,Four" give "1|2,Two|3". An item
            // keeps its old text when the part before the first comma matches, old items that are
            // not in the new list are dropped, and empty segments are skipped.
            List<string> OldItems = (OldValues ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            return string.Join("|", NewValues.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => OldItems.Find(o => o.Split(',')[0] == v.Split(',')[0]) ?? v));
        }

        private void SetTblCustomError(List<AGPLinkTable> LinkTables, string ErrMsg)
        {
            // Link tables with no matching project table are skipped; for the others the message
            // goes to both the custom error and the sync message.
            foreach (AGPLinkTable LinkTbl in LinkTables)
            {
                AGPTable Tbl = this.Project.DB._Tables.Find(t => t.TblName == LinkTbl.ProjectTableName);
                if (Tbl != null)
                {
                    Tbl.TblCustomError = ErrMsg;
                    Tbl.TblSyncMessage = ErrMsg;
                }
            }
        }
    }
}
#pragma warning restore 1591
