/*
 * Keeps one project's database settings and its list of table definitions, and fills that list
 * from a live database through MetaData. Every property setter sets AGPVars.IsDirty, and
 * string-typed wrappers carry the int and bool values into XML attributes. Tables are looked up by
 * exact name or by 1-based position, and each successful lookup moves a current-table cursor (name
 * plus TblSeq) that CurrentTableItem reads back. LoadDb and LoadCustomView route connection
 * arguments by database type into LoadewDb and LoadewCustomView. Those open a MetaData connection,
 * copy connection details into the DB* settings, add or refresh AGPTable entries, and report
 * failures through AGPVars.PROJ.ProjErr and a numeric return code. Renaming or deleting a table
 * also updates the language phrases, menu items, extensions and custom scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Reflection;
using System.Xml.Serialization;
using System.ComponentModel;

namespace DORLERO
{
    /// <summary>
    /// Serializable so the whole configuration, tables included, can be written out; the
    /// XmlAttribute, XmlElement and JsonProperty attributes on each member choose the names used.
    /// </summary>
    [Serializable]
    public class AGPDatabase : AGPDatabase_base
    {
        // Properties
        private string _SecUserLevelFld = string.Empty;
        private string _SecDefault = string.Empty;
        private string _SecuUserIDFld = string.Empty;
        private string _SecUserProfileFld = string.Empty;
        private bool _UseDynamicUserLevel = false;
        private string _UserLevelTbl = string.Empty;
        private string _UserLevelIdFld = string.Empty;
        private string _UserLevelNameFld = string.Empty;
        private string _UserLevelPrivTbl = string.Empty;
        private string _UserLevelPrivTblNameFld = string.Empty;
        private string _UserLevelPrivUserLevelFld = string.Empty;
        private string _UserLevelPrivPrivFld = string.Empty;
        private string _SecuParentUserIDFld = string.Empty;

        /// <summary>
        /// Held as an int and starts at 0; XML reads and writes it only through
        /// MaxUploadSize_Serialized.
        /// </summary>
        private int _MaxUploadSize;
        /// <summary>
        /// Left out of XML because the string wrapper below carries the value; JSON still writes
        /// this int form.
        /// </summary>
        [XmlIgnore]
        public int MaxUploadSize
        {
            get { return _MaxUploadSize; }
            set
            {
                AGPVars.IsDirty = true;
                _MaxUploadSize = value;
            }
        }
        /// <summary>
        /// The string form for XML. An empty string is read as "0", and a non-numeric value makes
        /// Convert.ToInt32 throw. Example: "2048" gives 2048. With DefaultValue("0") the serializer
        /// leaves the attribute out when the size is 0.
        /// </summary>
        [JsonIgnore]
        [XmlAttribute("MaxUploadSize"), DefaultValue("0")]
        public string MaxUploadSize_Serialized
        {
            get { return MaxUploadSize.ToString(); }
            set { MaxUploadSize = Convert.ToInt32(value != String.Empty ? value : "0"); }
        }
        /// <summary>
        /// The setter marks the project dirty on every assignment, even when the value does not
        /// change; the same holds for every setter below.
        /// </summary>
        [XmlAttribute("SecUserLevelFld"), DefaultValue("")]
        public string SecUserLevelFld
        {
            get { return _SecUserLevelFld; }
            set
            {
                AGPVars.IsDirty = true;
                _SecUserLevelFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("SecDefault"), DefaultValue("")]
        public string SecDefault
        {
            get { return _SecDefault; }
            set
            {
                AGPVars.IsDirty = true;
                _SecDefault = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("SecuUserIDFld"), DefaultValue("")]
        public string SecuUserIDFld
        {
            get { return _SecuUserIDFld; }
            set
            {
                AGPVars.IsDirty = true;
                _SecuUserIDFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("SecUserProfileFld"), DefaultValue("")]
        public string SecUserProfileFld
        {
            get { return _SecUserProfileFld; }
            set
            {
                AGPVars.IsDirty = true;
                _SecUserProfileFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        /// <summary>
        /// Kept out of XML as a bool; UseDynamicUserLevel_Serialized stores it as "1" or "0".
        /// </summary>
        [XmlIgnore]
        public bool UseDynamicUserLevel
        {
            get { return _UseDynamicUserLevel; }
            set
            {
                AGPVars.IsDirty = true;
                _UseDynamicUserLevel = value;
            }
        }
        /// <summary>
        /// Only the exact text "1" reads back as true, so "true", "True" or "yes" all turn the flag
        /// off.
        /// </summary>
        [JsonIgnore]
        [XmlAttribute("UseDynamicUserLevel"), DefaultValue("0")]
        public string UseDynamicUserLevel_Serialized
        {
            get { return UseDynamicUserLevel ? "1" : "0"; }
            set { UseDynamicUserLevel = value == "1"; }
        }
        [XmlAttribute("UserLevelTbl"), DefaultValue("")]
        public string UserLevelTbl
        {
            get { return _UserLevelTbl; }
            set
            {
                AGPVars.IsDirty = true;
                _UserLevelTbl = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("UserLevelIdFld"), DefaultValue("")]
        public string UserLevelIdFld
        {
            get { return _UserLevelIdFld; }
            set
            {
                AGPVars.IsDirty = true;
                _UserLevelIdFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("UserLevelNameFld"), DefaultValue("")]
        public string UserLevelNameFld
        {
            get { return _UserLevelNameFld; }
            set
            {
                AGPVars.IsDirty = true;
                _UserLevelNameFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("UserLevelPrivTbl"), DefaultValue("")]
        public string UserLevelPrivTbl
        {
            get { return _UserLevelPrivTbl; }
            set
            {
                AGPVars.IsDirty = true;
                _UserLevelPrivTbl = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("UserLevelPrivTblNameFld"), DefaultValue("")]
        public string UserLevelPrivTblNameFld
        {
            get { return _UserLevelPrivTblNameFld; }
            set
            {
                AGPVars.IsDirty = true;
                _UserLevelPrivTblNameFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("UserLevelPrivUserLevelFld"), DefaultValue("")]
        public string UserLevelPrivUserLevelFld
        {
            get { return _UserLevelPrivUserLevelFld; }
            set
            {
                AGPVars.IsDirty = true;
                _UserLevelPrivUserLevelFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("UserLevelPrivPrivFld"), DefaultValue("")]
        public string UserLevelPrivPrivFld
        {
            get { return _UserLevelPrivPrivFld; }
            set
            {
                AGPVars.IsDirty = true;
                _UserLevelPrivPrivFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }
        [XmlAttribute("SecuParentUserIDFld"), DefaultValue("")]
        public string SecuParentUserIDFld
        {
            get { return _SecuParentUserIDFld; }
            set
            {
                AGPVars.IsDirty = true;
                _SecuParentUserIDFld = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }

        /// <summary>
        /// Reads any public instance property by its exact, case-sensitive name through reflection,
        /// inherited ones included. An unknown name returns an empty string, not null, so callers
        /// can't tell a missing property from an empty value. Public fields such as Tables are not
        /// properties, so their names also give an empty string.
        /// </summary>
        public object GetV(string Name)
        {
            PropertyInfo pi = GetType().GetProperty(Name);
            if (pi != null)
            {
                return pi.GetValue(this, null);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// The list that holds the table definitions and gets serialized. Integer lookups use list
        /// position, while AddTable and DeleteTable keep each TblSeq running from 1 to Count
        /// alongside it.
        /// </summary>
        [JsonProperty("Tables")]
        [XmlElement("Table")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPTable> _Tables = new List<AGPTable>();

        /// <summary>
        /// Not serialized, and no method in this class reads or writes it.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public AGPTables Tables = new AGPTables();

        #region ----- Wrapper for _Tables (List<AGPTable>) ------ 040210

        /// <summary>
        /// The cursor that TableItem, TableSeq, AddTable and ChangeTable set on success; a failed
        /// lookup leaves it as it was.
        /// </summary>
        private string m_CurrentTblName = string.Empty;
        private int m_CurrentTblSeq = 0;

        [XmlIgnore]
        public string CurrentTableName
        {
            get { return m_CurrentTblName; }
        }

        [XmlIgnore]
        public int CurrentTableSequence
        {
            get { return m_CurrentTblSeq; }
        }

        [JsonIgnore]
        [XmlIgnore]
        public int TableCount
        {
            get
            {
                return _Tables.Count;
            }
        }

        /// <summary>
        /// A string index must match TblName exactly, case included. An Int16 or int index is only
        /// range-checked against 1..TableCount. Any other type, a long or null among them, gives
        /// false. Example with three tables: 0 gives false, 3 gives true, 4 gives false.
        /// </summary>
        public bool TableExist(object Index)
        {
            if (Index is string)
            {
                return _Tables.Exists(delegate (AGPTable Tbl) { return Tbl.TblName == (string)Index; });
            }
            else if (Index is Int16 || Index is int)
            {
                int i = Convert.ToInt32(Index);
                return i >= 1 && i <= TableCount;
            }
            return false;
        }

        /// <summary>
        /// Same dispatch as TableExist, but returns the matching table's TblLoaded flag and false
        /// when nothing matches; it does not move the cursor.
        /// </summary>
        public bool TableLoaded(object Index)
        {
            if (Index is string)
            {
                AGPTable tbl = _Tables.Find(delegate (AGPTable Tbl) { return Tbl.TblName == (string)Index; });
                if (tbl != null)
                    return tbl.TblLoaded;
            }
            else if (Index is Int16 || Index is int)
            {
                int i = Convert.ToInt32(Index);
                if (i > 0 && i <= TableCount)
                {
                    AGPTable tbl = _Tables.ElementAt(i - 1);
                    if (tbl != null)
                        return tbl.TblLoaded;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the table by TblSeq, not by list position. The getter first resets an out-of-range
        /// cursor to 1, so reading it can change CurrentTableSequence. With an empty list the
        /// cursor becomes 1 and the result is null.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public AGPTable CurrentTableItem
        {
            get
            {
                if (m_CurrentTblSeq <= 0 || m_CurrentTblSeq > TableCount)
                    m_CurrentTblSeq = 1;
                return _Tables.Find(delegate (AGPTable Tbl) { return Tbl.TblSeq == m_CurrentTblSeq; });
            }
        }

        /// <summary>
        /// Public entry point that picks the name or position overload by runtime type; any other
        /// type returns null and leaves the cursor alone.
        /// </summary>
        public AGPTable TableItem(object Index)
        {
            if (Index is string)
                return TableItem((string)Index);
            else if (Index is Int16 || Index is int)
                return TableItem(Convert.ToInt32(Index));
            else
                return null;
        }

        /// <summary>
        /// Case-sensitive name lookup that returns the first match and makes it current.
        /// </summary>
        private AGPTable TableItem(string Index)
        {
            AGPTable tbl = _Tables.Find(delegate (AGPTable Tbl) { return Tbl.TblName == Index; });
            if (tbl != null)
            {
                m_CurrentTblName = tbl.TblName;
                m_CurrentTblSeq = tbl.TblSeq;
                return tbl;
            }
            else
                return null;
        }

        /// <summary>
        /// Position is 1-based, so Index 1 reads _Tables[0]; the cursor takes that entry's own
        /// TblSeq, which is not always equal to its position.
        /// </summary>
        private AGPTable TableItem(int Index)
        {
            if (Index >= 1 && Index <= _Tables.Count)
            {
                AGPTable tbl = _Tables.ElementAt(Index - 1);
                m_CurrentTblName = tbl.TblName;
                m_CurrentTblSeq = tbl.TblSeq;
                return tbl;
            }
            else
                return null;
        }

        /// <summary>
        /// Moves the cursor only and discards the table found; an unknown name or position is
        /// ignored without any signal.
        /// </summary>
        public void SetTableItem(object Index)
        {
            if (Index is string)
                SetTableItem((string)Index);
            else if (Index is Int16 || Index is int)
                SetTableItem(Convert.ToInt32(Index));

        }

        /// <summary>
        /// Called only for the cursor change that TableItem makes.
        /// </summary>
        private void SetTableItem(string Index)
        {
            AGPTable tbl = TableItem(Index);
            tbl = null;
        }

        private void SetTableItem(int Index)
        {
            AGPTable tbl = TableItem(Index);
            tbl = null;
        }

        /// <summary>
        /// Looks up by TblSeq instead of list position and makes the match current; returns null
        /// when no table has that sequence.
        /// </summary>
        public AGPTable TableSeq(int Index)
        {
            AGPTable tbl = _Tables.Find(delegate (AGPTable Tbl) { return Tbl.TblSeq == Index; });
            if (tbl != null)
            {
                m_CurrentTblName = tbl.TblName;
                m_CurrentTblSeq = tbl.TblSeq;
                return tbl;
            }
            else
                return null;
        }

        /// <summary>
        /// Cursor-only form of TableSeq.
        /// </summary>
        public void SetTableSeq(int Index)
        {
            AGPTable tbl = TableSeq(Index);
            tbl = null;
        }

        /// <summary>
        /// Returns true in three cases. An exact name match is simply made current. A name that
        /// differs only in case renames the stored table through ChangeTable, so the project keeps
        /// one entry per name; for example, adding "orders" when "Orders" exists renames it. Any
        /// other name appends a new table and makes it current. Null or empty names return false.
        /// </summary>
        public bool AddTable(string Name)
        {
            if (string.IsNullOrEmpty(Name))
                return false;
            if (TableExist(Name))
            {
                SetTableItem(Name);
                return true;
            }
            string foundTable = TableExistWithDifferentCase(Name);
            if (!string.IsNullOrEmpty(foundTable))
            {
                if (ChangeTable(foundTable, Name))
                {
                    SetTableItem(Name);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                AGPTable tbl = new AGPTable();
                tbl.TblName = Name;
                // Assumes sequences run from 1 to Count with no gaps: with two tables the new one
                // gets sequence 3.
                tbl.TblSeq = _Tables.Count + 1;
                _Tables.Add(tbl);
                m_CurrentTblName = tbl.TblName;
                m_CurrentTblSeq = tbl.TblSeq;
                return true;
            }
        }
        /// <summary>
        /// Case-insensitive search that uses invariant lower-casing. It returns the stored
        /// spelling, or string.Empty when there is no match. An exact match is returned as well.
        /// </summary>
        internal string TableExistWithDifferentCase(string Index)
        {
            AGPTable tbl = _Tables.Find(delegate (AGPTable Tbl) { return Tbl.TblName.ToLowerInvariant() == Index.ToLowerInvariant(); });
            if (tbl != null)
                return tbl.TblName;
            else
                return string.Empty;
        }

        /// <summary>
        /// Renames a table and carries the new name into every place that refers to it. A rename is
        /// allowed when the old name exists, exact case, and either the two names differ only in
        /// case or the new name is not already taken. Example: "Items" to "Orders" is refused while
        /// "Orders" exists, but "Orders" to "orders" goes ahead. Equal names return true and change
        /// nothing.
        /// </summary>
        public bool ChangeTable(string OldName, string NewName)
        {
            if (string.IsNullOrEmpty(OldName) || string.IsNullOrEmpty(NewName))
                return false;
            if (OldName == NewName)
                return true;

            if (TableExist(OldName) && ((OldName.ToLowerInvariant() == NewName.ToLowerInvariant()) || (OldName.ToLowerInvariant() != NewName.ToLowerInvariant() && !TableExist(NewName))))
            {
                // TableItem makes the old table current before the rename; the cursor is set to
                // the new name afterwards.
                AGPTable tbl = TableItem(OldName);
                tbl.TblName = NewName;

                // cascade name changes to LnkTbl properties in lookup, foreign key, and crosstable fields in other tables
                foreach (AGPTable table in _Tables)
                {
                    // Only loaded tables have their fields scanned, and the link-table name must
                    // match exactly, so unloaded tables keep the old FldTagLnkTbl.
                    if (table.TblLoaded)
                    {
                        foreach (AGPField field in table._Fields)
                        {
                            if (!string.IsNullOrEmpty(field.FldTagLnkTbl))
                                if (OldName == field.FldTagLnkTbl)
                                    field.FldTagLnkTbl = NewName;
                        }
                    }
                }

                m_CurrentTblName = NewName;
                m_CurrentTblSeq = tbl.TblSeq;
                // These follow-up updates run after the in-memory rename has been applied, so the
                // list already holds NewName when they run.
                common.RenameTableInExtensions(OldName, NewName);
                // rename table in locale
                AGPVars.PROJ.Language.RenameTable(OldName, NewName);
                // cascade name changes to table name in menu
                if (AGPVars.PROJ.MenuHasTable("", OldName))
                {
                    // Only the one item returned by GetMenuItemByTableName gets the new MenuUrl.
                    AGPVars.PROJ.GetMenuItemByTableName("", OldName).MenuUrl = NewName;
                }

                // cascade name change in custom scripts
                AGPVars.m_CustomScripts.Change(OldName, NewName);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes a table found by exact name and returns false when the name is empty or not
        /// present. Its language phrases and charts are cleared first, then sequences are closed
        /// up. The extension, custom-script and menu cleanups receive the requested name, which
        /// matches TblName because the lookup was exact. The result is List.Remove's.
        /// </summary>
        public bool DeleteTable(string Index)
        {
            if (string.IsNullOrEmpty(Index))
                return false;
            if (!TableExist(Index))
                return false;
            AGPTable tbl = TableItem(Index);
            AGPVars.PROJ.Language.DeleteTablePhrase(tbl.TblName);
            tbl._Charts.Clear();
            // Every table at or after the deleted sequence, the deleted one included, moves down
            // by one. Example: sequences 1,2,3 with 2 deleted become 1,1,2, and once the entry is
            // removed they read 1,2.
            int Seq = tbl.TblSeq;
            foreach (AGPTable item in _Tables)
                if (item.TblSeq >= Seq) item.TblSeq--;
            common.RemoveTableFromExtensions(Index);
            common.RemoveTableFromCustomScripts(Index);
            AGPVars.PROJ.DeleteMenuByTableName(Index);
            return _Tables.Remove(tbl);
        }
        #endregion ----- Wrapper for _Tables (List<AGPTable>) -------
        private object sSQLDB = null;
        private string sSQLServer = String.Empty;
        private bool bTrustedConnection = false;
        private string sOracleSchema = String.Empty;
        private string[] arrOracleSchemaList = null;
        private string sOraServer = String.Empty;

        /// <summary>
        /// Internal, so instances come from inside the assembly. Registry defaults are applied
        /// first, and sOracleSchema is cleared after them.
        /// </summary>
        internal AGPDatabase()
        { // constructor module level
            LoadDefault();
            sOracleSchema = "";
        }

        /// <summary>
        /// Copies each value under the current user's Database settings key onto the public
        /// property with the same name, through reflection. Boolean, Int32 and Int64 properties are
        /// converted with Convert, and other types get the raw registry object. A conversion or
        /// type mismatch is swallowed, and values with no matching property are skipped. Example: a
        /// DWORD named MaxUploadSize holding 1024 sets MaxUploadSize to 1024 and marks the project
        /// dirty.
        /// </summary>
        private void LoadDefault()
        {
            RegistryKey rk = Registry.CurrentUser;
            string sKey = common.reg_Section_Settings + "\\" + "Database";
            RegistryKey rkSub = rk.OpenSubKey(sKey);
            if (rkSub != null)
            {
                foreach (string ValueName in rkSub.GetValueNames())
                {
                    object objValue = rkSub.GetValue(ValueName);
                    RegistryValueKind rvk = rkSub.GetValueKind(ValueName);
                    PropertyInfo pi = GetType().GetProperty(ValueName);
                    if (pi != null)
                    {
                        try
                        {
                            if (pi.PropertyType == typeof(Boolean))
                                pi.SetValue(this, Convert.ToBoolean(objValue), null);
                            else if (pi.PropertyType == typeof(Int32))
                                pi.SetValue(this, Convert.ToInt32(objValue), null);
                            else if (pi.PropertyType == typeof(Int64))
                                pi.SetValue(this, Convert.ToInt64(objValue), null);
                            else
                                pi.SetValue(this, objValue, null);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                rkSub.Close();
            }
        }
        // Methods

        public int LoadDb(string sDbName, string sDbType, string sPath, string sPhyPath, bool bUseServerMapPath, string sConnStr, string sSchema, // legacy
            string sHost, string sPort, string sUID, string sPwd, string sSID, string sMethod, string sUrl, string sEncoding, string sTableName, string sProjTableName)
        {
            // Chooses which location becomes the host passed to LoadewDb. MySQL, Oracle and
            // PostgreSQL use sHost, and sSchema fills an empty sSID. Access and SQLite use the
            // physical path. ODBC and unmatched types may fall back to the connection string. The
            // return code is LoadewDb's.
            switch (sDbType.ToUpperInvariant())
            {
                case "MYSQL":
                case "ORACLE":
                case "POSTGRESQL":
                    if (string.IsNullOrEmpty(sSID) && !string.IsNullOrEmpty(sSchema)) sSID = sSchema;
                    return LoadewDb(sHost, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sProjTableName, sConnStr);
                case "ACCESS":
                    // DBPath changes only on a full load (empty table name or "@"/"@"), so loading
                    // a single or link table keeps the project's database path.
                    if (string.IsNullOrEmpty(sTableName) || (sTableName == "@" && sProjTableName == "@")) DBPath = sPath;
                    return LoadewDb(sPhyPath, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sProjTableName, sConnStr);
                case "SQLITE":
                    return LoadewDb(sPhyPath, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sProjTableName, sConnStr);
                case "ODBC":
                    // On a full load the connection string becomes both the saved DBConnstr and
                    // the host; the next check also covers partial loads made without a host.
                    if (string.IsNullOrEmpty(sTableName) || (sTableName == "@" && sProjTableName == "@")) { DBConnstr = sConnStr; sHost = sConnStr; }
                    if (string.IsNullOrEmpty(sHost)) { sDbType = "ODBC"; sHost = sConnStr; }
                    return LoadewDb(sHost, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sProjTableName, sConnStr);
                default:
                    if (string.IsNullOrEmpty(sTableName) || (sTableName == "@" && sProjTableName == "@")) DBConnstr = sConnStr;

                    // For SQL Server the host and port parsed from the connection string replace
                    // the ones passed in whenever the parsed host is non-empty. Example: a parse
                    // result of {"srv","5000"} sets sHost to "srv" and sPort to "5000".
                    if (sDbType.ToUpperInvariant().Contains("MICROSOFT SQL SERVER"))
                    {
                        string[] arConnStr = AGPVars.GetHostPortFromConnstr(sConnStr);
                        if (arConnStr.Length >= 2 && !string.IsNullOrEmpty(arConnStr[0]))
                        {
                            if (arConnStr[0] != sHost)
                                sHost = arConnStr[0];
                            if (arConnStr[1] != sPort)
                                sPort = arConnStr[1];
                        }
                    }
                    // With still no host, the type becomes ODBC and the connection string is used
                    // as the host.
                    if (string.IsNullOrEmpty(sHost))
                    {
                        sDbType = "ODBC";
                        sHost = sConnStr;
                    }
                    // required for reading main's procedures
                    if (string.IsNullOrEmpty(sSID) && !string.IsNullOrEmpty(sSchema))
                        sSID = sSchema;
                    return LoadewDb(sHost, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sProjTableName, sConnStr);
            }
        }

        public int LoadCustomView(string sDbName, string sDbType, string sPath, string sPhyPath, bool bDBUseServerMapPath, string sConnStr, string sSchema,
            string sHost, string sPort, string sUID, string sPwd, string sSID, string sMethod, string sUrl, string sEncoding, string sTableName, string sCustomSQL)
        {
            // Routes arguments like LoadDb, with three differences. ODBC always uses the
            // connection string as host. The default branch parses the connection string only when
            // sHost is empty. DBPath and DBConnstr are never set here.
            switch (sDbType.ToUpperInvariant())
            {
                case "MYSQL":
                case "ORACLE":
                case "POSTGRESQL":
                    return LoadewCustomView(sHost, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sCustomSQL, sConnStr);
                case "ACCESS":
                    return LoadewCustomView(sPhyPath, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sCustomSQL, sConnStr);
                case "SQLITE":
                    return LoadewCustomView(sPhyPath, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sCustomSQL, sConnStr);
                case "ODBC":
                    return LoadewCustomView(sConnStr, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sCustomSQL, sConnStr);
                default:
                    if (string.IsNullOrEmpty(sHost))
                    {
                        if (sDbType.ToUpperInvariant().Contains("MICROSOFT SQL SERVER"))
                        {
                            string[] arConnStr = AGPVars.GetHostPortFromConnstr(sConnStr);
                            // Parsed elements are used even when empty, so an empty parsed host
                            // falls through to the ODBC fallback below.
                            if (arConnStr.Length >= 1) sHost = arConnStr[0];
                            if (arConnStr.Length >= 2) sPort = arConnStr[1];
                        }

                        if (string.IsNullOrEmpty(sHost))
                        {
                            sDbType = "ODBC";
                            sHost = sConnStr;
                        }
                    }
                    // required for reading main's procedures
                    if (string.IsNullOrEmpty(sSID) && !string.IsNullOrEmpty(sSchema))
                        sSID = sSchema;
                    return LoadewCustomView(sHost, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, sTableName, sCustomSQL, sConnStr);
            }
        }

        /// <summary>
        /// The table arguments choose the mode. An empty sTableName loads every table. "@"/"@"
        /// connects and stores settings only. "#"/"#" links the tables already in DBLinkTableList.
        /// Two non-empty names link one table under a project name. A table name with an empty
        /// project name reloads that one table. Returns 0 on success and 3 when ProjErr is set or
        /// an exception is caught.
        /// </summary>
        public int LoadewDb(string sHost, string sDbName, string sDbType, string sUID, string sPwd, string sPort, string sSID, string sMethod, string sUrl, string sEncoding, string sTableName, string sProjTableName, string sOptions = "")
        {
            // dynDB@020120 ----------------------
            // if project has dynDB true AND sTableName is empty then show progress bar for dynamic load
            bool bLoadSingleTable = string.IsNullOrEmpty(sTableName);
            bool bAllTables = sTableName == "@" && sProjTableName == "@";
            bool bMultipleTables = false;
            if (!bAllTables)
            {
                if (sTableName == "#" && sProjTableName == "#")
                {
                    bMultipleTables = true;
                }
                else if (!string.IsNullOrEmpty(sTableName) && !string.IsNullOrEmpty(sProjTableName))
                {
                    bMultipleTables = true;
                    // A single link request replaces the whole link list with its one entry.
                    DBLinkTableList.Clear();
                    DBLinkTableList.Add(new AGPLinkTable() { TableName = sTableName, ProjectTableName = sProjTableName });
                }
            }
            // On a dynamic full load only table names are read and a status message is shown; a
            // normal full load shows a progress bar instead.
            bool bInit = AGPVars.PROJ.DynamicLoadDB && bLoadSingleTable && !bMultipleTables;
            if (bInit)
                AGPVars._STATUS.ShowStatus2("Loading database schema. Please wait...");
            else
            if (bLoadSingleTable)
                AGPVars._STATUS.ShowProgress("");
            // ---------- DYN-DB@020412

            MetaData myDB = null;
            try
            {
                #region --------- Load
                myDB = new MetaData();
                // An empty connection method falls back to "DIRECT".
                sMethod = string.IsNullOrEmpty(sMethod) ? "DIRECT" : sMethod;
                // A "CONNECTIONSTRING" type is passed to MetaData as ODBC.
                string sServerType = sDbType.ToUpperInvariant() == "CONNECTIONSTRING" ? "ODBC" : sDbType;
                myDB.ServerType = sServerType;
                string sDBSchema = string.Empty;
                // Oracle treats the database name as the schema; every other type uses sSID.
                sDBSchema = (sDbType.ToLowerInvariant() == "oracle") ? sDbName : (sDbType.ToLowerInvariant() == "postgresql" ? sSID : sSID);

                if (!string.IsNullOrEmpty(sDBSchema)) myDB.Schema = sDBSchema;
                // For ODBC the data source name is turned into its registered driver name, which
                // then picks the quote character; other types pass the type itself.
                string sODBCDriver = sDbType.ToLowerInvariant() == "odbc" ? GetODBCDriver(sDbName) : sDbType;
                string chr = AGPVars.QuoteChr(sODBCDriver, sMethod); // was fail for ODBC/SQL Native client
                // A quote character is used only when the returned text is exactly one character
                // and not "NA". Example: "[" gives '[', while "NA" or "" gives '\0'.
                char cQuote = (chr != "NA" && chr.Length == 1) ? char.Parse(chr) : '\0';
                // An empty port becomes 0. A non-numeric port throws, is caught below, and returns
                // 3.
                int iPort = string.IsNullOrEmpty(sPort) ? 0 : Convert.ToInt32(sPort);
                myDB.LoadDb(sHost, sDbName, sUID, sPwd, iPort, sMethod, sUrl, sEncoding, cQuote, sOptions);
                // ProjErr is overwritten with MetaData's error; empty means the connection
                // succeeded.
                AGPVars.PROJ.ProjErr = myDB.Error;
                //u041210 - begin --------------------
                if (string.IsNullOrEmpty(AGPVars.PROJ.ProjErr))
                {
                    AGPVars.CurrentDBMSType = AGPVars.DBMSType(sDbType);
                    // Set the current database for Utility
                    if (bLoadSingleTable || bAllTables || string.IsNullOrEmpty(DBType))
                    {
                        DBName = string.IsNullOrEmpty(sDbName) ? DBName : sDbName; // keep the project name AGP.LoadDb set (SQLite, Access)
                        DBType = sDbType;
                        // For Access and SQLite the host argument is the file path, so it goes to
                        // DBPhyPath and the host is cleared.
                        if (sDbType?.ToLowerInvariant() == "access" || sDbType?.ToLowerInvariant() == "sqlite")
                        {
                            DBHost = string.Empty;
                            DBPhyPath = sHost;
                        }
                        else
                        {
                            DBHost = sHost;
                            DBPhyPath = string.Empty;
                        }
                        DBPort = sPort;
                        DBUID = sUID;
                        DBPwd = sPwd;
                        DBSID = sSID;
                        DBConnectionMethod = sMethod;
                        DBURL = sUrl;
                        DBEncoding = sEncoding;
                        DBDBMSName = sODBCDriver;
                        DBDBMSVer = Convert.ToString(myDB.ServerVersion); // 060821 !!!
                        DBSchema = sDBSchema;
                        DBConnstr = sOptions;
                        // "[" pairs with "]", and any other character serves as both start and end
                        // quote. When QuoteChr gave "NA" or nothing, MetaData's own QuoteChr is
                        // used. Example: "`" sets both DBQuoteS and DBQuoteE to "`".
                        if (chr != "NA" && chr != string.Empty)
                        {
                            DBQuoteS = chr;
                            DBQuoteE = (chr == "[") ? "]" : chr;
                        }
                        else
                        {
                            chr = Convert.ToString(myDB.QuoteChr);
                            DBQuoteS = chr;
                            DBQuoteE = (chr == "[") ? "]" : chr;
                        }
                    }
                    // A connect-only call stops here without touching the table list.
                    if (!bAllTables)
                    {
                        // Picks where table names come from. Link mode and a normal full load take
                        // all of MetaData's TblList. A named reload takes just that table. A
                        // dynamic load takes only a count and reads each name by index, leaving
                        // arTables null.
                        int iTables = 0; int prog = 0; List<SqlTable> arTables = null;
                        if (bMultipleTables)
                        {
                            arTables = myDB.TblList;
                            iTables = arTables.Count;
                        }
                        else if (!string.IsNullOrEmpty(sTableName))
                        {
                            // An existing project table's saved schema is used for the lookup, so
                            // it is found in the right schema.
                            if (TableExist(sTableName))
                            {
                                if (!string.IsNullOrEmpty(TableItem(sTableName).TblSchema))
                                    myDB.Schema = TableItem(sTableName).TblSchema;
                            }
                            // When the exact name is not found, the lower-cased name is tried, and
                            // on success the project entry is renamed to match. Example: "Orders"
                            // is missing, "orders" is found, so the entry and sTableName both
                            // become "orders".
                            SqlTable dbTable = myDB.GetTable(sTableName);
                            if (dbTable == null)
                            {
                                dbTable = myDB.GetTable(sTableName.ToLowerInvariant());
                                if (dbTable != null)
                                {
                                    ChangeTable(sTableName, sTableName.ToLowerInvariant());
                                    sTableName = sTableName.ToLowerInvariant();
                                }
                            }
                            // A table that is not found leaves an empty list, so the loop is
                            // skipped and the method returns 3 with this message.
                            if (dbTable == null)
                                AGPVars.PROJ.ProjErr = "Table '" + sTableName + "' not found.";
                            arTables = dbTable == null ? new List<SqlTable>() : new List<SqlTable> { dbTable };
                            iTables = arTables.Count;
                        }
                        else if (bInit)
                        {
                            iTables = myDB.TableCount();
                        }
                        else
                        {
                            arTables = myDB.TblList;
                            iTables = arTables.Count;
                        }

                        // Load table details
                        SqlTable dbTbl = null;
                        int i = 0;
                        for (i = 0; i < iTables; i++)
                        {
                            string wrkTableName = string.Empty;
                            string wrkTableType = string.Empty;
                            if (arTables == null)
                            {
                                wrkTableName = myDB.TableName(i);
                                wrkTableType = myDB.TableType(i);
                            }
                            else
                            {
                                dbTbl = arTables[i];
                                wrkTableName = dbTbl.Name;
                                wrkTableType = dbTbl.Type;
                            }
                            // In a reload only the table with the requested name is processed;
                            // full and link loads take each one.
                            if (bLoadSingleTable || bMultipleTables || sTableName == wrkTableName)
                            {
                                // Only TABLE and VIEW entries become project tables; other types
                                // are skipped but still count toward progress.
                                if (wrkTableType == "TABLE" || wrkTableType == "VIEW")
                                {
                                    if (bMultipleTables)
                                    {
                                        // A link entry matches a plain table name or, when a
                                        // schema is known, any quoted or unquoted schema-qualified
                                        // form. Each matching entry creates its own project table,
                                        // so one database table can appear under several project
                                        // names.
                                        List<AGPLinkTable> lst = DBLinkTableList.FindAll((AGPLinkTable l) => l.TableName == wrkTableName || (!string.IsNullOrEmpty(sDBSchema) && MatchSchemaTable(l.TableName, sDBSchema, wrkTableName, DBQuoteS, DBQuoteE)));
                                        if (lst != null && lst.Count > 0)
                                        {
                                            foreach (AGPLinkTable lk in lst)
                                            {
                                                wrkTableName = lk.ProjectTableName;
                                                if (AddTable(wrkTableName))
                                                {
                                                    AGPTable tbl = TableItem(wrkTableName);
                                                    // Marked as a link table, with the real database
                                                    // type kept in LinkTableType; its schema and columns
                                                    // come from the current list entry.
                                                    tbl.TblType = "LINKTABLE";
                                                    tbl.LinkTableType = wrkTableType;
                                                    tbl.TblSchema = dbTbl.Schema;
                                                    tbl.TblLoaded = false;
                                                    SqlTable foundSqlTable = myDB.GetTable(dbTbl.Name);
                                                    if (foundSqlTable != null)
                                                        tbl.Load_ewDB(foundSqlTable);
                                                }
                                            }
                                        }
                                    }
                                    else if (AddTable(wrkTableName))
                                    {
                                        AGPTable tbl = TableItem(wrkTableName);
                                        tbl.TblType = wrkTableType;
                                        // A dynamic load creates name-only entries that are
                                        // neither generated nor loaded. When DBLoadSchema is set,
                                        // a table already loaded in the project's DB list has its
                                        // columns read again. If the lookup fails, MetaData's
                                        // error is stored on the table.
                                        if (bInit)
                                        {
                                            tbl._TblGen = false;
                                            tbl.TblLoaded = false;
                                            if (DBLoadSchema)
                                            {
                                                bool bTblExist = AGPVars.PROJ.DB._Tables.Find((AGPTable t) => t.TblName.Equals(wrkTableName, StringComparison.InvariantCultureIgnoreCase) && t.TblLoaded) != null;
                                                if (bTblExist)
                                                {
                                                    SqlTable foundSqlTable = myDB.GetTable(wrkTableName);
                                                    var error = myDB.Error;
                                                    if (foundSqlTable != null)
                                                    {
                                                        tbl.TblSchema = foundSqlTable.Schema;
                                                        tbl.Load_ewDB(foundSqlTable);
                                                    }
                                                    else if (!string.IsNullOrEmpty(error))
                                                    {
                                                        tbl.TblCustomError = error;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A normal load takes the schema from the list entry
                                            // and the columns from a lookup by name.
                                            tbl.TblSchema = dbTbl.Schema;
                                            SqlTable foundSqlTable = myDB.GetTable(wrkTableName);
                                            if (foundSqlTable != null)
                                                tbl.Load_ewDB(foundSqlTable);
                                        }
                                    }
                                    // Only tables that ended up loaded get this post-processing:
                                    // Oracle views are flagged TblView, and the PostgreSQL version
                                    // check may clear the schema.
                                    if (TableExist(wrkTableName) && TableItem(wrkTableName).TblLoaded)
                                    {
                                        AGPTable tableItem = TableItem(wrkTableName);
                                        if (wrkTableType == "VIEW" && sDbType.ToLowerInvariant() == "oracle") tableItem.TblView = true;
                                        // for openPuls POSTGRESQL version < 7.3 remove default schema "Public"
                                        if (sDbType.ToLowerInvariant() == "postgresql")
                                        {
                                            // The first three characters of the server version are
                                            // parsed as an integer. Example: "70204" gives 702,
                                            // which is below 703, so a "public" schema is cleared.
                                            // Text that does not parse leaves the schema
                                            // unchanged.
                                            int numVer = 0;
                                            string verStr = Convert.ToString(myDB.ServerVersion);
                                            if (verStr.Length > 3) { verStr = verStr.Substring(0, 3); }
                                            if (int.TryParse(verStr, out numVer) && numVer < 703)
                                            {
                                                if (tableItem.TblSchema == "public") tableItem.TblSchema = string.Empty;
                                            }
                                        }
                                    }
                                }
                            }
                            // Progress is shown only on a full load, as prog*100/iTables in
                            // integer math. Example: four tables report 25, 50, 75 and 100.
                            // iTables is at least 1 inside the loop, so there is no division by
                            // zero.
                            prog++;
                            if (bLoadSingleTable)
                            {
                                AGPVars._STATUS.SetProgress(prog * 100 / iTables, 0);
                                AGPVars._STATUS.ShowStatus2("Reading " + wrkTableName + "...");
                            }
                        }
                    }
                }

                myDB.UnLoadDb();
                myDB.Dispose();
                myDB = null;

                if (bInit)
                    AGPVars._STATUS.CloseStatus();
                else
                if (bLoadSingleTable)
                {
                    AGPVars._STATUS.CloseProgress();
                }

                // ProjErr may hold a connection error or the table-not-found message; either one
                // returns 3.
                if (!string.IsNullOrEmpty(AGPVars.PROJ.ProjErr))
                    return 3;

                #endregion
                return 0;
            }
            catch (Exception exc)
            {
                // Only Dispose is called on this path, then the same status UI picked at the start
                // is closed, and the exception message goes into ProjErr.
                myDB?.Dispose();
                if (bInit) AGPVars._STATUS.CloseStatus();
                else if (bLoadSingleTable) AGPVars._STATUS.CloseProgress();
                AGPVars.PROJ.ProjErr = exc.Message;
                return 3;
            }
        }

        /// <summary>
        /// Compares case-sensitively against the schema-qualified name, with each part quoted or
        /// not. Example: schema "dbo", table "Orders" and quotes "[" "]" match "dbo.Orders",
        /// "[dbo].Orders", "dbo.[Orders]" and "[dbo].[Orders]". Without quote characters only
        /// "dbo.Orders" matches.
        /// </summary>
        private bool MatchSchemaTable(string name, string schema, string table, string quoteS, string quoteE)
        {
            if (string.IsNullOrEmpty(quoteS) || string.IsNullOrEmpty(quoteE))
                return name == schema + "." + table;
            else
                return name == schema + "." + table
                || name == quoteS + schema + quoteE + "." + table
                || name == schema + "." + quoteS + table + quoteE
                || name == quoteS + schema + quoteE + "." + quoteS + table + quoteE;
        }

        /// <summary>
        /// Looks up the data source name case-insensitively under the machine-wide ODBC Data
        /// Sources key, then under its WOW6432Node copy, and returns the registered driver name.
        /// Both views are read, so a match in the second one replaces a match in the first. Any
        /// registry exception returns whatever was found so far, possibly empty.
        /// </summary>
        private string GetODBCDriver(string sDbName)
        {
            string sKey = "Software" + "\\" + "ODBC" + "\\" + "ODBC.INI" + "\\" + "ODBC Data Sources";
            string retStr = string.Empty;
            try
            {
                for (int i2 = 0; i2 <= 1; i2++)
                {
                    string subKey = sKey;
                    RegistryKey rk = Registry.LocalMachine;
                    if (i2 > 0)
                    {
                        subKey = subKey.Replace("Software\\", "Software\\WOW6432Node\\");
                    }
                    RegistryKey key = rk.OpenSubKey(subKey);
                    if (key == null)
                    {
                        continue;
                    }
                    foreach (string valueName in key.GetValueNames())
                    {
                        if (sDbName.ToLowerInvariant() == valueName.ToLowerInvariant())
                        {
                            retStr = Convert.ToString(key.GetValue(valueName));
                            break;
                        }
                    }
                    key.Close();
                }
                return retStr;
            }
            catch (Exception)
            {
                return retStr;
            }
        }

        /// <summary>
        /// Adds a custom view whose columns are described by sSQL. Returns 0 when the view is
        /// added. It returns 1 when the connection fails, when the name is already used in any
        /// case, or when the SQL fails. It returns 2 for duplicate column names and 3 for an
        /// exception.
        /// </summary>
        public int LoadewCustomView(string sHost, string sDbName, string sDbType, string sUID, string sPwd, string sPort, string sSID, string sMethod, string sUrl, string sEncoding, string sTableName, string sSQL, string sOptions = "")
        {
            MetaData myDB = null;
            try
            {
                myDB = new MetaData();
                string sServerType = sDbType.ToUpperInvariant() == "CONNECTIONSTRING" ? "ODBC" : sDbType;
                myDB.ServerType = sServerType;
                string sDBSchema = string.Empty;
                sDBSchema = (sDbType.ToLowerInvariant() == "oracle") ? sDbName : (sDbType.ToLowerInvariant() == "postgresql" ? sSID : sSID);

                if (!string.IsNullOrEmpty(sDBSchema)) myDB.Schema = sDBSchema;
                // Unlike LoadewDb, the quote character is looked up with the raw type, without an
                // ODBC driver lookup.
                string chr = AGPVars.QuoteChr(sDbType, sMethod);
                char cQuote = (chr != "NA" && chr.Length == 1) ? char.Parse(chr) : '\0';
                int iPort = string.IsNullOrEmpty(sPort) ? 0 : Convert.ToInt32(sPort);
                myDB.LoadDb(sHost, sDbName, sUID, sPwd, iPort, sMethod, sUrl, sEncoding, cQuote, sOptions);
                AGPVars.PROJ.ProjErr = myDB.Error;
                //u041210 - begin --------------------
                if (string.IsNullOrEmpty(AGPVars.PROJ.ProjErr))
                {
                    // A new entry is created only when no table with this name exists in any case,
                    // so an existing table is never turned into a view.
                    if (string.IsNullOrEmpty(TableExistWithDifferentCase(sTableName)) && AddTable(sTableName))
                    {
                        AGPTable tbl = TableItem(sTableName);
                        tbl.TblLoaded = true; // required for Property grid
                        SqlTable dbTable = myDB.GetView(sTableName, sSQL);
                        AGPVars.PROJ.ProjErr = myDB.Error;
                        if (!string.IsNullOrEmpty(AGPVars.PROJ.ProjErr))
                        {
                            // AddTable appended the entry last, so removing it on failure leaves
                            // the other sequence numbers running from 1 to Count.
                            _Tables.Remove(tbl);
                            myDB.UnLoadDb();
                            myDB.Dispose();
                            return 1;
                        }
                        if (ewCheckDuplicate(dbTable) > 0)
                        {
                            _Tables.Remove(tbl);
                            myDB.UnLoadDb();
                            myDB.Dispose();
                            return 2;
                        }
                        // The SQL, columns and CUSTOMVIEW type are applied only after both checks
                        // pass.
                        tbl.TblCustomSQL = sSQL;
                        tbl.Load_ewDB(dbTable);
                        tbl.TblType = "CUSTOMVIEW";
                        myDB.UnLoadDb();
                        myDB.Dispose();
                        return 0;
                    }
                    else
                    {
                        // A name clash returns 1 with ProjErr still empty from the successful
                        // connection.
                        myDB.UnLoadDb();
                        myDB.Dispose();
                        myDB = null;
                        return 1;
                    }
                }

                // Reached only when connecting failed; ProjErr holds MetaData's error and the
                // result is 1.
                myDB.UnLoadDb();
                myDB.Dispose();
                myDB = null;
                return 1;
            }
            catch (Exception exc)
            {
                myDB?.Dispose();
                AGPVars.PROJ.ProjErr = exc.Message;
                return 3;
            }
        }
        /// <summary>
        /// Compares every pair of column names exactly, case included. The first repeated name sets
        /// ProjErr and returns 1; otherwise it returns 0. Example: columns id, name, id match at
        /// positions 0 and 2 on "id".
        /// </summary>
        private int ewCheckDuplicate(SqlTable sqlTable)
        {
            List<SqlField> columns = sqlTable.Fields;
            for (int i = 0; i < columns.Count; i++)
            {
                SqlField column = columns[i];
                string name = column.Name;
                for (int j = i + 1; j < columns.Count; j++)
                {
                    SqlField column2 = columns[j];
                    string name2 = column2.Name;
                    if (name == name2)
                    {
                        AGPVars.PROJ.ProjErr = "Columns with same field name: " + name + ". Please create Alias for the fields.";
                        return 1;
                    }
                }
            }
            return 0;
        }

        ~AGPDatabase()
        {
        }
    }
}
