using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using static DORLERO.AGPVars;

namespace DORLERO { 
  public partial class AGP
  {
  // Master-Detail
  /// <summary>
  /// Delete Master-Detail
  /// </summary>
  /// <param name="sMasterTable">Master table name</param>
  /// <param name="sDetailTable">Detail table name</param>
  /// <returns>True if successful</returns>
  public bool DeleteMasterDetail(string sMasterTable, string sDetailTable)
  {
    // Returns true whether or not anything was deleted. Empty names are simply ignored.
    if (!string.IsNullOrEmpty(sMasterTable) && !string.IsNullOrEmpty(sDetailTable))
    {
      Project.DeleteMasterDetail(sMasterTable, sDetailTable);
    }
    return true;
  }

  /// <summary>
  /// Delete Master-Detail relation
  /// </summary>
  /// <param name="sMasterTable">Master table name</param>
  /// <param name="sDetailTable">Detail table name</param>
  /// <param name="sMasterField">Master table field</param>
  /// <param name="sDetailField">Detail table field</param>
  /// <returns>True if successful</returns>
  public bool DeleteMasterDetailRelation(string sMasterTable, string sDetailTable, string sMasterField, string sDetailField)
  {
    if (!(string.IsNullOrEmpty(sMasterTable) || string.IsNullOrEmpty(sDetailTable) || string.IsNullOrEmpty(sMasterField) || string.IsNullOrEmpty(sDetailField)))
    {
      // If no such master-detail exists, nothing changes and the result is still true.
      if (Project.MasterDetailExist(sMasterTable, sDetailTable))
      {
        Project.MasterDetailItem(sMasterTable, sDetailTable).DeleteRelation(sMasterField, sDetailField);
      }
    }
    return true;
  }

  // Custom scripts
  /// <summary>
  /// Add custom script
  /// </summary>
  /// <param name="sScriptType">
  /// The script type
  /// <list type="bullet">
  /// <item><description>Project Programming</description></item>
  /// </list>
  ///</param>
  /// <param name="sCodeType">
  /// The code type
  /// <list type="bullet">
  /// <item><description>Project Programming: Project</description></item>
  /// <item><description>                      Global</description></item>
  /// </list>
  /// </param>
  /// <param name="sName">For Code type = Project: User</param>
  /// <param name="sCtrlID">Leave empty</param>
  /// <param name="sL1Key">Leave empty</param>
  /// <param name="sL2Key">Leave empty</param>
  /// <param name="sCode">Script to add</param>
  /// <returns>True if successful</returns>
  public bool AddCustomScript(string sScriptType, string sCodeType, string sName, string sCtrlID, string sL1Key, string sL2Key, string sCode)
  {
    // The code is written only when AddScript succeeds. Otherwise no code is set and the result is
    // false.
    if (Project.AddScript(sScriptType, sCodeType, sName, sCtrlID, sL1Key, sL2Key))
    {
      Project.ScriptItem(sScriptType, sCodeType, sName, sCtrlID, sL1Key, sL2Key).ScriptCode = sCode;
      return true;
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Get custom script
  /// </summary>
  /// <param name="sScriptType">
  /// The script type
  /// <list type="bullet">
  /// <item><description>Project Programming</description></item>
  /// </list>
  ///</param>
  /// <param name="sCodeType">
  /// The code type
  /// <list type="bullet">
  /// <item><description>Project Programming: Project</description></item>
  /// <item><description>                      Global</description></item>
  /// </list>
  /// </param>
  /// <param name="sName">For Code type = Project: User</param>
  /// <param name="sCtrlID">Leave empty</param>
  /// <param name="sL1Key">Leave empty</param>
  /// <param name="sL2Key">Leave empty</param>
  /// <returns>The custom script code</returns>
  public string GetCustomScript(string sScriptType, string sCodeType, string sName, string sCtrlID, string sL1Key, string sL2Key)
  {
    if (Project.ScriptExist(sScriptType, sCodeType, sName, sCtrlID, sL1Key, sL2Key))
    {
      return Project.ScriptItem(sScriptType, sCodeType, sName, sCtrlID, sL1Key, sL2Key).ScriptCode;
    }
    else
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// Update custom script
  /// </summary>
  /// <param name="sScriptType">
  /// The script type
  /// <list type="bullet">
  /// <item><description>Project Programming</description></item>
  /// </list>
  ///</param>
  /// <param name="sCodeType">
  /// The code type
  /// <list type="bullet">
  /// <item><description>Project Programming: Project</description></item>
  /// <item><description>                      Global</description></item>
  /// </list>
  /// </param>
  /// <param name="sName">For Code type = Project: User</param>
  /// <param name="sCtrlID">Leave empty</param>
  /// <param name="sL1Key">Leave empty</param>
  /// <param name="sL2Key">Leave empty</param>
  /// <param name="sCode">The script to update</param>
  /// <returns>True if successful</returns>
  public bool UpdateCustomScript(string sScriptType, string sCodeType, string sName, string sCtrlID, string sL1Key, string sL2Key, string sCode)
  {
    if (Project.ScriptExist(sScriptType, sCodeType, sName, sCtrlID, sL1Key, sL2Key))
    {
      Project.ScriptItem(sScriptType, sCodeType, sName, sCtrlID, sL1Key, sL2Key).ScriptCode = sCode;
      return true;
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Delete custom script
  /// </summary>
  /// <param name="sScriptType">
  /// The script type
  /// <list type="bullet">
  /// <item><description>Project Programming</description></item>
  /// </list>
  ///</param>
  /// <param name="sCodeType">
  /// The code type
  /// <list type="bullet">
  /// <item><description>Project Programming: Project</description></item>
  /// <item><description>                      Global</description></item>
  /// </list>
  /// </param>
  /// <param name="sName">For Code type = Project: User</param>
  /// <param name="sCtrlID">Leave empty</param>
  /// <param name="sL1Key">Leave empty</param>
  /// <param name="sL2Key">Leave empty</param>
  /// <returns>True if successful</returns>
  public bool DeleteCustomScript(string sScriptType, string sCodeType, string sName, string sCtrlID, string sL1Key, string sL2Key)
  {
    return Project.DeleteScript(sScriptType, sCodeType, sName, sCtrlID, sL1Key, sL2Key);
  }

  /// <summary>
  /// Load custom template code
  /// </summary>
  /// <param name="scriptType">Script Type</param>
  /// <param name="codeType">Code Type</param>
  /// <param name="name">Name (for User Function)</param>
  /// <param name="langId">Language Id</param>
  public string LoadCodeBase(string scriptType, string codeType, string name, string langId = "")
  {
    // The code base is loaded before each lookup, so Project.CodeBase is populated before it is
    // queried.
    common.LoadCodeBase();
    return Project.CodeBase.CodeSource(scriptType, codeType, name, langId);
  }

  /// <summary>
  /// Custom template code exists
  /// </summary>
  /// <param name="scriptType">Script Type</param>
  /// <param name="codeType">Code Type</param>
  /// <param name="name">Name (for User Function)</param>
  /// <param name="langId">Language Id</param>
  public bool CodeBaseExist(string scriptType, string codeType, string name, string langId = "")
  {
    common.LoadCodeBase();
    return Project.CodeBase.CodeExist(scriptType, codeType, name, langId);
  }

  /// <summary>
  /// Set Custom code for Generate Custom
  /// </summary>
  /// <param name="name">Name of code block</param>
  /// <param name="code">Code block to generate</param>
  /// <returns>True if successful</returns>
  public bool SetGenerateCode(string name, string code)
  {
    // Generated code is stored with script type "User" and code type "Project".
    return SetCustomScriptCode("User", "Project", name, code, "", "", "");
  }

  /// <summary>
  /// Get Custom code for Generate Custom
  /// </summary>
  /// <param name="name">Name of code block</param>
  /// <param name="code">Code block to generate</param>
  /// <returns>True if successful</returns>
  public string GetGenerateCode(string name, string code)
  {
    return GetCustomScriptCode("User", "Project", name, "", "", "");
  }

  /// <summary>
  /// Set Custom Script by type and name
  /// </summary>
  /// <param name="scriptType">Script Type</param>
  /// <param name="codeType">Code Type</param>
  /// <param name="name">Name of code block</param>
  /// <param name="code">Code block to generate</param>
  /// <returns>True if successful</returns>
  public bool SetCustomScriptCode(string scriptType, string codeType, string name, string code, string ctrlId = "", string l1Key = "", string l2Key = "")
  {
    // This creates the script if it does not exist yet. The result is false only when it is
    // neither found nor added.
    AGPCustomScript scp = Project.ScriptItem(scriptType, codeType, name, ctrlId, l1Key, l2Key);
    if (scp == null)
    {
      if (Project.AddScript(scriptType, codeType, name, ctrlId, l1Key, l2Key)) scp = Project.ScriptItem(scriptType, codeType, name, ctrlId, l1Key, l2Key);
    }
    if (scp == null) return false;
    scp.ScriptCode = code;
    return true;
  }

  /// <summary>
  /// Get Custom Script by type and name
  /// </summary>
  /// <param name="scriptType">Script Type</param>
  /// <param name="codeType">Code Type</param>
  /// <param name="name">Name of code block</param>
  /// <returns>True if successful</returns>
  public string GetCustomScriptCode(string scriptType, string codeType, string name, string ctrlId = "", string l1Key = "", string l2Key = "")
  {
    AGPCustomScript scp = Project.ScriptItem(scriptType, codeType, name, ctrlId, l1Key, l2Key);
    // Returns an empty string when the script is missing or its code is null.
    return scp?.ScriptCode ?? "";
  }

  /// <summary>
  /// Load Database
  /// </summary>
  /// <remarks>
  /// <para>This action loads all the tables with their structures defined.</para>
  /// <para>It also loads extensions that are pre-selected.</para>
  /// </remarks>
  public void LoadDb(string sDbName, string sDbType, string sPath, string sPhyPath, bool bUseServerMapPath, string sConnStr, string sSchema, string sHost, string sPort, string sUID, string sPwd, string sSID, string sMethod, string sUrl, string sEncoding)
  {
    // Only one main database can be loaded. A loaded one must not be replaced here.
    if (DBCnt != 0)
    {
      Project.ProjErr = "Database already loaded.";
      return;
    }

    string projName = string.Empty;
    switch (sDbType.ToUpperInvariant())
    {
      case "MYSQL":
      case "POSTGRESQL":
      case "ORACLE":
        if (string.IsNullOrEmpty(sDbName))
        {
          Project.ProjErr = "Invalid DBName specified.";
          return;
        }
        break;
      case "ACCESS":
        if (string.IsNullOrEmpty(sPhyPath))
        {
          Project.ProjErr = "Invalid database path.";
          return;
        }
        // Access and SQLite projects are named after the file, e.g. "data/shop.db" gives "shop".
        projName = common.GetFileNameWithoutExtension(sPhyPath);
        break;
      case "SQLITE":
        if (string.IsNullOrEmpty(sPhyPath))
        {
          Project.ProjErr = "Invalid database path.";
          return;
        }
        projName = common.GetFileNameWithoutExtension(sPhyPath);
        break;
      case "ODBC":
        projName = string.IsNullOrEmpty(sDbName) ? "ODBC" : sDbName;
        // A DSN connection string is built only when none was given.
        if (string.IsNullOrEmpty(sConnStr)) sConnStr = "dsn=" + sDbName + ";uid=" + sUID + ";pwd=" + sPwd;
        break;
      default:
        // Other types fall back to "DB" when no name is given.
        projName = string.IsNullOrEmpty(sDbName) ? "DB" : sDbName;
        break;
    }

    LoadBootstrapSettings(true, "");

    Project.DB.DBID = "DB";
    Project.DB.DBName = projName;
    Project.DB.DBType = sDbType;
    Project.XMLEncoding = sEncoding;

    // The status message is shown only when the database is not loaded dynamically.
    if (!Project.DynamicLoadDB) Progress.ShowStatus2("Loading database schema. Please wait...");
    int nLoadResult = Project.DB.LoadDb(sDbName, sDbType, sPath, sPhyPath, bUseServerMapPath, sConnStr, sSchema, sHost, sPort, sUID, sPwd, sSID, sMethod, sUrl, sEncoding, "", "");
    // On failure the id and name are reset, so the project does not look loaded. A message already
    // set by the load is kept.
    if (nLoadResult != 0)
    {
      Project.DB.DBID = "";
      Project.DB.DBName = "";
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load Database failed.";
    }
    else
    {
      LoadDefaultExtensions();  // Set up default extensions
      SyncMenu();               // Table menu sync
      CheckTblVar(false);       // Sync table variables and names
      // Cleared last, so any message left by the steps above does not read as a failed load.
      Project.ProjErr = string.Empty;
    }
  }

  /// <summary>
  /// Load Link Database
  /// </summary>
  /// <param name="sDbName">Specify Database Name (MySQL, PostgreSQL, Oracle) or ODBC DSN (ODBC)</param>
  /// <param name="sDbType">Database Type</param>
  /// <param name="sPath">Server path</param>
  /// <param name="sPhyPath">Physical path (Access, SQLite)</param>
  /// <param name="bDBUseServerMapPath">Use Server.MapPath</param>
  /// <param name="sConnStr">Connection String</param>
  /// <param name="sSchema">Schema</param>
  /// <param name="sHost">Host server name (MySQL, PostgreSQL, Oracle, ODBC, RESTful API)</param>
  /// <param name="sPort">Host server port (MySQL, PostgreSQL, ODBC, RESTful API)</param>
  /// <param name="sUID">User id</param>
  /// <param name="sPwd">Password</param>
  /// <param name="sSID">Database service (for Oracle only)</param>
  /// <param name="sUrl">Url (for RESTful API only)</param>
  /// <param name="sMethod">Connection Method (Access only, default is "DAO")</param>
  /// <param name="sEncoding">Database Encoding</param>
  /// <returns>Database Id</returns>
  public string LoadLinkDb(string sDbName, string sDbType, string sPath, string sPhyPath, bool bDBUseServerMapPath, string sConnStr, string sSchema, string sHost, string sPort, string sUID, string sPwd, string sSID, string sMethod, string sUrl, string sEncoding)
  {
    // This must be cleared first, because a non-empty ProjErr after AddLinkDb is the only failure
    // signal checked below.
    Project.ProjErr = string.Empty;
    string sDBID = sDbName;
    // Everything from the first dot on is dropped, e.g. "shop.sqlite" gives "shop". A name without
    // a dot is kept whole.
    if (!(sDBID.IndexOf(".") < 0)) sDBID = sDBID.Substring(0, sDBID.IndexOf("."));
    sDBID = AGPVars.strfieldName(sDBID, string.Empty);

    sDBID = GetDBID(sDBID);

    // Add link database
    Project.AddLinkDb(sDBID);
    if (!string.IsNullOrEmpty(Project.ProjErr))
    {
      Project.ProjErr = "Add link database " + sDBID + " failed";
      return string.Empty;
    }

    AGPLinkDatabase LinkDB = Project.LinkDBItem(sDBID);
    LinkDB.DBName = sDbName;
    LinkDB.DBVar = sDBID;
    if (sDbType == "ODBC") {
      // The DSN name defaults before the connection string is built, so an empty name yields
      // dsn=ODBC.
      if (string.IsNullOrEmpty(sDbName)) sDbName = "ODBC";
      if (string.IsNullOrEmpty(sConnStr)) sConnStr = "dsn=" + sDbName + ";uid=" + sUID + ";pwd=" + sPwd; 
    }

    // The schema is loaded into a separate database object so the project's main database is
    // untouched. Only on success are its properties copied onto the link database entry.
    AGPDatabase TempDB = new AGPDatabase();
    int nLoadResult = TempDB.LoadDb(sDbName, sDbType, sPath, sPhyPath, bDBUseServerMapPath, sConnStr, sSchema, sHost, sPort, sUID, sPwd, sSID, sMethod, sUrl, sEncoding, "@", "@");
    if (nLoadResult == 0)
    {
      CopyLinkDBPrps(TempDB, ref LinkDB);
    }
    else
    {
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load link database " + sDBID + " failed";
      // On failure the link database entry added above is removed, so no half-configured entry is
      // left behind.
      Project.DeleteLinkDb(sDBID);
    }
    TempDB = null;

    return nLoadResult == 0 ? sDBID : string.Empty;
  }

  private void CopyLinkDBPrps(AGPDatabase db, ref AGPLinkDatabase linkdb)
  {
    PropertyInfo[] objInfo = db.GetType().GetProperties();
    foreach (var objProp in objInfo)
    {
      // Properties named in LinkDbCopyExceptionList and any whose name ends in "_Serialized" are
      // never copied. Only same-named, writable properties on the link database receive a value.
      if (!AGPVars.LinkDbCopyExceptionList.Contains(objProp.Name) && !objProp.Name.EndsWith("_Serialized"))
      {
        var prp = linkdb.GetType().GetProperty(objProp.Name);
        if (prp != null && prp.CanWrite)
        {
          var val = objProp.GetValue(db, null);
          // A null source value leaves the link database's current value, such as DBName or DBVar
          // set by LoadLinkDb, in place.
          if (val != null) prp.SetValue(linkdb, val, null);
        }
      }
    }
  }

  /// <summary>
  /// Synchronize link database
  /// </summary>
  /// <param name="sDbID">Link database id</param>
  /// <param name="sDbName">Specify Database Name (MySQL, PostgreSQL, Oracle) or ODBC DSN (ODBC)</param>
  /// <param name="sDbType">Database Type</param>
  /// <param name="sPath">Server path</param>
  /// <param name="sPhyPath">Physical path (Access, SQLite)</param>
  /// <param name="bDBUseServerMapPath">Use Server.MapPath</param>
  /// <param name="sConnStr">Connection String</param>
  /// <param name="sSchema">Schema</param>
  /// <param name="sHost">Host server name (MySQL, PostgreSQL, Oracle, ODBC, RESTful API)</param>
  /// <param name="sPort">Host server port (MySQL, PostgreSQL, ODBC, RESTful API)</param>
  /// <param name="sUID">User id</param>
  /// <param name="sPwd">Password</param>
  /// <param name="sSID">Database service (for Oracle only)</param>
  /// <param name="sUrl">Url (for RESTful API only)</param>
  /// <param name="sMethod">Connection Method (Access only, default is "DAO")</param>
  /// <param name="sEncoding">Database Encoding</param>
  /// <returns>True if successful</returns>
  /// <remarks>Load tables from the link database that were not loaded to the project again.</remarks>
  public bool SyncLinkDb(string sDbID,
    string sDbName, string sDbType, string sPath, string sPhyPath, bool bDBUseServerMapPath, string sConnStr, string sSchema,
    string sHost, string sPort, string sUID, string sPwd, string sSID, string sMethod, string sUrl, string sEncoding)
  {
    if (!Project.LINKDBS.DBExist(sDbID))
    {
      Project.ProjErr = "Link Database (" + sDbID + ") not found";
      return false;
    }

    // Collect the tables already loaded from this link database, each with its source name and its
    // project name, so the sync can reload them.
    List<AGPLinkTable> tables = new List<AGPLinkTable>();
    foreach (AGPTable tbl in Project.DB._Tables)
    {
      if (tbl.TblType == "LINKTABLE" && tbl.LinkDBID == sDbID)
      {
        tables.Add(new AGPLinkTable() { TableName = tbl.LinkTableName, ProjectTableName = tbl.TblName });
      }
    }
    // Only errors raised during this sync decide the result.
    Project.ProjErrDb = string.Empty;

    AGPLinkDatabase LinkDB = new AGPLinkDatabase();
    LinkDB.DBName = sDbName;
    LinkDB.DBType = sDbType;
    LinkDB.DBPath = sPath;
    LinkDB.DBPhyPath = sPhyPath;
    LinkDB.DBUseServerMapPath = bDBUseServerMapPath;
    LinkDB.DBConnstr = sConnStr;
    LinkDB.DBSchema = sSchema;
    LinkDB.DBHost = sHost;
    LinkDB.DBPort = sPort;
    LinkDB.DBUID = sUID;
    LinkDB.DBPwd = sPwd;
    LinkDB.DBSID = sSID;
    LinkDB.DBConnectionMethod = sMethod;
    LinkDB.DBURL = sUrl;
    LinkDB.DBEncoding = sEncoding;
    SyncLinkTables(sDbID, tables, true, LinkDB);
    LinkDB = null;

    // The table sequence is reset only when the sync raised no error.
    if (string.IsNullOrEmpty(Project.ProjErrDb))
    {
      Project.DB.SetTableSeq(1);
      Project.ProjErr = string.Empty;
      return true;
    }
    else
    {
      Project.ProjErr = "Load link database (" + sDbID + ") failed.";
      return false;
    }
  }

  /// <summary>
  /// Unload Link Database
  /// </summary>
  /// <param name="sDbID">Link database id</param>
  /// <returns>True if successful</returns>
  /// <remarks>All the linked tables will also be unloaded.</remarks>
  public bool UnloadLinkDB(string sDbID)
  {
    if (!Project.LinkDBExist(sDbID))
    {
      Project.ProjErr = "Link Database with id '" + sDbID + "' not found";
      return false;
    }
    // Collect the names first and delete afterwards, because deleting inside the loop would change
    // _Tables while it is being enumerated. Tables are matched on LinkDBID alone.
    Project.DeleteLinkDb(sDbID);
    List<string> tables = new List<string>();
    foreach (AGPTable t in Project.DB._Tables)
    {
      if (t.LinkDBID == sDbID) tables.Add(t.TblName);
    }
    foreach (var t in tables) Project.DB.DeleteTable(t);
    return true;
  }

  private string GetDBID(string sDBID)
  {
    string wrkstr = sDBID;
    List<string> lst = new List<string>();
    lst.Add(Project.DB.DBVar);
    foreach (AGPLinkDatabase l in Project.LinkDBs)
    {
      lst.Add(l.DBID);
    }
    int nI = 1;
    // Append a counter to the base id until it is unused, e.g. with "sales" and "sales1" taken the
    // result is "sales2". The counter is always added to the original id, never to the previous
    // candidate.
    while (lst.Find(s => s == wrkstr) != null)
    {
      wrkstr = sDBID + nI.ToString();
      nI++;
    }
    return wrkstr;
  }

  /// <summary>
  /// Load Link Table from Link Database
  /// </summary>
  /// <param name="sLinkDBID">Link Database Id</param>
  /// <param name="sTableName">Source Table Name</param>
  /// <param name="sProjTableName">Destination Table Name</param>
  public void LoadLinkTable(string sLinkDBID, string sTableName, string sProjTableName)
  {
    if (DBCnt != 1)
    {
      Project.ProjErr = "Database not loaded.";
      return;
    }

    if (string.IsNullOrEmpty(sTableName))
    {
      Project.ProjErr = "Table name is empty.";
      return;
    }

    if (string.IsNullOrEmpty(sProjTableName))
    {
      Project.ProjErr = "Project table name is empty.";
      return;
    }

    // A non-empty result means the name is already taken, ignoring case.
    if (!string.IsNullOrEmpty(Project.DB.TableExistWithDifferentCase(sProjTableName)))
    {
      Project.ProjErr = "Table '" + sProjTableName + "' already exists.";
      return;
    }

    if (!Project.LinkDBExist(sLinkDBID))
    {
      Project.ProjErr = "Link database '" + sLinkDBID + "' not found.";
      return;
    }

    var ldb = Project.LinkDBItem(sLinkDBID);
    int nLoadResult = Project.DB.LoadDb(ldb.DBName, ldb.DBType, ldb.DBPath, ldb.DBPhyPath, ldb.DBUseServerMapPath, ldb.DBConnstr, ldb.DBSchema, ldb.DBHost, ldb.DBPort, ldb.DBUID, ldb.DBPwd, ldb.DBSID, ldb.DBConnectionMethod, ldb.DBURL, ldb.DBEncoding, sTableName, sProjTableName);

    // Success needs both a zero result and the table present under its project name.
    if (nLoadResult == 0 && Project.DB.TableExist(sProjTableName))
    {
      AGPTable t = Project.DB.TableItem(sProjTableName);
      // SyncLinkDb and UnloadLinkDB find a link table by LinkDBID, so both values must be recorded
      // here.
      t.LinkDBID = sLinkDBID;
      t.LinkTableName = sTableName;
      SyncMenu();             // Table menu sync
      CheckTblVar(false);     // Sync table variables and names
      Project.ProjErr = string.Empty;
    }
    else
    {
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load link table '" + sTableName + "' (dbid: '" + sLinkDBID + "') failed.";
    }
  }

  /// <summary>
  /// Add custom field
  /// </summary>
  /// <param name="sTableName">Table name</param>
  /// <param name="sFieldName">Field name</param>
  /// <param name="sSQL">Custom SQL (e.g. SELECT field_name FROM table_name)</param>
  /// <returns>True if successful</returns>
  public bool LoadCustomField(string sTableName, string sFieldName, string sSQL)
  {
    if (DBCnt != 1)
    {
      Project.ProjErr = "Database not loaded.";
      return false;
    }

    if (string.IsNullOrEmpty(sTableName) || string.IsNullOrEmpty(sFieldName))
    {
      Project.ProjErr = "Table/field name is empty.";
      return false;
    }

    if (!Project.DB.TableExist(sTableName))
    {
      Project.ProjErr = "Table '" + sTableName + "' not exists.";
      return false;
    }

    AGPTable t = Project.DB.TableItem(sTableName);
    if (t.FieldExist(sFieldName))
    {
      Project.ProjErr = "Field '" + sFieldName + "' already exists.";
      return false;
    }

    // Cleared so that a message set by AddField or the probe survives. The fallback messages below
    // are used only when nothing more specific was set.
    Project.ProjErr = string.Empty;
    if (t.AddField(sFieldName))
    {
      AGPField f = t.FieldItem(sFieldName);
      f.FldSQL = sSQL;
      f.FldIsCustom = true;
      // The SQL is tried as given first, then wrapped in parentheses. The field counts as
      // supported only after one of the probes succeeds.
      if (LoadCustomFieldAttr(f, sTableName, sFieldName, sSQL))
      {
        f.FldSupport = true;
        f.LoadFldDefault();
        Project.DB.SetTableItem(t.TblName);
        Project.ProjErr = string.Empty;
        return true;
      }
      else
      {
        // Try with brackets
        string sql = "(" + sSQL + ")";
        f.FldSQL = sql;
        if (LoadCustomFieldAttr(f, sTableName, sFieldName, sql))
        {
          f.FldSupport = true;
          f.LoadFldDefault();
          Project.DB.SetTableItem(t.TblName);
          Project.ProjErr = string.Empty;
          return true;
        }
        else
        {
          // Both attempts failed, so the field added above is removed and the table keeps no
          // half-defined custom field.
          t.DeleteField(sFieldName);
          if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Invalid custom field SQL: '" + sSQL + "'.";
          return false;
        }
      }
    }
    else
    {
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Add custom field '" + sFieldName + "' failed.";
      return false;
    }
  }


  /// <summary>
  /// Rename a custom field from a table
  /// </summary>
  /// <param name="tableName">Table name</param>
  /// <param name="oldFieldName">Old field name</param>
  /// <param name="newFieldName">New field name</param>
  /// <returns>True if successful</returns>
  public bool RenameCustomField(string tableName, string oldFieldName, string newFieldName)
  {
    if (DBCnt != 1)
    {
      Project.ProjErr = "Database not loaded.";
      return false;
    }

    if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(oldFieldName) || string.IsNullOrEmpty(newFieldName))
    {
      Project.ProjErr = "Table/field name is empty.";
      return false;
    }

    if (!Project.DB.TableExist(tableName))
    {
      Project.ProjErr = "Table '" + tableName + "' not exists.";
      return false;
    }

    AGPTable t = Project.DB.TableItem(tableName);
    if (!t.FieldExist(oldFieldName))
    {
      Project.ProjErr = "Field '" + oldFieldName + "' does not exist.";
      return false;
    }

    AGPField f = t.FieldItem(oldFieldName);
    if (!f.FldIsCustom)
    {
      Project.ProjErr = "Field '" + oldFieldName + "' is not a Custom Field.";
      return false;
    }

    Project.ProjErr = string.Empty;
    // The result of ChangeField is returned as is, and any message it sets is kept.
    return t.ChangeField(oldFieldName, newFieldName);
  }

  private bool LoadCustomFieldAttr(AGPField Fld, string sTableName, string sFieldName, string sSQL)
  {
    // Load field from table; use our own database object
    if (DBCnt != 1) return false;
    if (!Project.DB.TableExist(sTableName)) return false;
    AGPTable t = Project.DB.TableItem(sTableName);
    if (!t.FieldExist(sFieldName) || Fld == null) return false;

    // Validate if custom SQL is valid
    string sqs = Project.DB.DBQuoteS;
    string sqe = Project.DB.DBQuoteE;
    AGPLinkDatabase ldb = null;
    // A link table is probed through its link database, with that database's quote characters and
    // connection settings.
    if (t.TblType == "LINKTABLE")
    {
      ldb = Project.LinkDBItem(t.LinkDBID);
      sqs = ldb.DBQuoteS;
      sqe = ldb.DBQuoteE;
    }

    // Any name works, as long as the lookups after the load use the same one.
    string sTempTblVar = "TEMP"; // needs any name
    string wrkstr = string.Empty;
    if (t.TblType == "CUSTOMVIEW")
    {
      // A custom view is probed as a derived table built from its own SQL, aliased EW_TMP_TABLE.
      wrkstr = "(" + t.TblCustomSQL + ") EW_TMP_TABLE";
    }
    else
    {
      // A link table is queried by its source name in the link database, not by its project name.
      // The schema prefix is added only when one is set.
      wrkstr = AGPVars.QuotedName(ldb != null ? t.LinkTableName : t.TblName, sqs, sqe);
      if (!string.IsNullOrEmpty(t.TblSchema)) wrkstr = AGPVars.QuotedName(t.TblSchema, sqs, sqe) + "." + wrkstr;
    }
    // An empty expression becomes '' so the SELECT list is never empty.
    if (string.IsNullOrEmpty(sSQL)) sSQL = "''";
    wrkstr = "SELECT " + sSQL + " AS " + AGPVars.QuotedName(sFieldName, sqs, sqe) + " FROM " + wrkstr;
    // The probe only needs column metadata, so no rows should come back: SQLite gets LIMIT 1 and
    // every other type gets WHERE 0=1. Example: SELECT (price*qty) AS "total" FROM "orders" WHERE
    // 0=1.
    if ((ldb?.DBType ?? Project.DB.DBType)?.ToUpperInvariant() == "SQLITE") wrkstr += " LIMIT 1"; else wrkstr += " WHERE 0=1";
    AGPDatabase db = new AGPDatabase();
    int nLoadResult = 0;
    if (t.TblType == "LINKTABLE")
    {
      nLoadResult = db.LoadCustomView(ldb.DBName, ldb.DBType, ldb.DBPath, ldb.DBPhyPath, ldb.DBUseServerMapPath, ldb.DBConnstr, ldb.DBSchema, ldb.DBHost, ldb.DBPort, ldb.DBUID, ldb.DBPwd, ldb.DBSID, ldb.DBConnectionMethod, ldb.DBURL, ldb.DBEncoding, sTempTblVar, wrkstr);
    }
    else
    {
      nLoadResult = db.LoadCustomView(Project.DB.DBName, Project.DB.DBType, Project.DB.DBPath, Project.DB.DBPhyPath, Project.DB.DBUseServerMapPath, Project.DB.DBConnstr, Project.DB.DBSchema, Project.DB.DBHost, Project.DB.DBPort, Project.DB.DBUID, Project.DB.DBPwd, Project.DB.DBSID, Project.DB.DBConnectionMethod, Project.DB.DBURL, Project.DB.DBEncoding, sTempTblVar, wrkstr);
    }

    if (nLoadResult == 0)
    {
      if (db.TableExist(sTempTblVar))
      {
        AGPTable tbl = db.TableItem(sTempTblVar);
        if (tbl.FieldExist(sFieldName))
        {
          AGPField dfld = tbl.FieldItem(sFieldName);
          Fld.FldType = dfld.FldType;
          Fld.FldTypeName = dfld.FldTypeName;
          Fld.FldUserDefinedTypeName = dfld.FldUserDefinedTypeName;
          Fld.NativeDataType = dfld.NativeDataType;
          Fld.FldAttribute = dfld.FldAttribute;
          // Bits 4 and 8 are added after the probed attributes are copied, so they are set
          // whatever the probe returned.
          Fld.FldAttribute |= 4L | 8L; // for custom field
          if (Fld.FldSize != dfld.FldSize)
          {
            Fld.FldSize = dfld.FldSize;
          }
          // A zero tag max length from the probe never overwrites the current value.
          if (Fld.FldTagMaxLength != dfld.FldTagMaxLength && dfld.FldTagMaxLength != 0) Fld.FldTagMaxLength = dfld.FldTagMaxLength;
          Fld.FldQuoteS = dfld.FldQuoteS;
          Fld.FldQuoteE = dfld.FldQuoteE;
          Project.ProjErr = string.Empty;
        }
        else
        {
          if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load custom field failed. Table " + sTempTblVar + " field " + sFieldName + " not found.";
          // The query ran but the expected column or table is missing, so the result is forced to
          // failure.
          nLoadResult = 1;
        }
      }
      else
      {
        if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load custom field failed. Table " + sTempTblVar + " not found.";
        nLoadResult = 1;
      }
    }
    else
    {
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load custom field failed.";
    }
    db = null;

    return nLoadResult == 0;
  }

  /// <summary>
  /// Update custom field on the fly
  /// </summary>
  /// <param name="sTableName">Table name</param>
  /// <param name="sFieldName">Field name</param>
  /// <param name="sSQL">Custom field SQL</param>
  /// <returns>True if successful</returns>
  public bool ChangeCustomField(string sTableName, string sFieldName, string sSQL)
  {
    if (DBCnt != 1)
    {
      Project.ProjErr = "Database not loaded.";
      return false;
    }

    if (string.IsNullOrEmpty(sTableName) || string.IsNullOrEmpty(sFieldName))
    {
      Project.ProjErr = "Table/field name is empty.";
      return false;
    }

    if (!Project.DB.TableExist(sTableName))
    {
      Project.ProjErr = "Fable '" + sTableName + "' not exists.";
      return false;
    }

    AGPTable t = Project.DB.TableItem(sTableName);
    if (!t.FieldExist(sFieldName))
    {
      Project.ProjErr = "Field '" + sFieldName + "' not exists.";
      return false;
    }

    AGPField f = t.FieldItem(sFieldName);
    if (!f.FldIsCustom)
    {
      Project.ProjErr = "Field '" + sFieldName + "' is not a custom field.";
      return false;
    }

    // FldSQL is replaced only after a successful probe. If both attempts fail, the field keeps its
    // old SQL.
    if (LoadCustomFieldAttr(f, sTableName, sFieldName, sSQL))
    {
      f.FldSQL = sSQL;
      f.LoadFldDefault();
      Project.ProjErr = string.Empty;
      Project.DB.SetTableItem(t.TblName);
      return true;
    }
    else
    {
      // Try with brackets
      string sql = "(" + sSQL + ")";
      if (LoadCustomFieldAttr(f, sTableName, sFieldName, sql))
      {
        f.FldSQL = sql;
        f.LoadFldDefault();
        Project.ProjErr = string.Empty;
        Project.DB.SetTableItem(t.TblName);
        return true;
      }
      else
      {
        if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Invalid custom field SQL: '" + sSQL + "'.";
        return false;
      }
    }

  }

  /// <summary>
  /// Unload custom field
  /// </summary>
  /// <param name="sTableName">Table name</param>
  /// <param name="sFieldName">Field name</param>
  /// <returns>True if successful</returns>
  public bool UnloadCustomField(string sTableName, string sFieldName)
  {
    if (DBCnt != 1)
    {
      Project.ProjErr = "Database not loaded.";
      return false;
    }

    if (string.IsNullOrEmpty(sTableName) || string.IsNullOrEmpty(sFieldName))
    {
      Project.ProjErr = "Table/field name is empty.";
      return false;
    }

    if (!Project.DB.TableExist(sTableName))
    {
      Project.ProjErr = "Table '" + sTableName + "' not exists.";
      return false;
    }

    AGPTable t = Project.DB.TableItem(sTableName);
    if (!t.FieldExist(sFieldName))
    {
      Project.ProjErr = "Field '" + sFieldName + "' not exists.";
      return false;
    }

    AGPField f = t.FieldItem(sFieldName);
    if (!f.FldIsCustom)
    {
      Project.ProjErr = "Field '" + sFieldName + "' is not a custom field.";
      return false;
    }

    if (t.DeleteField(sFieldName))
    {
      Project.ProjErr = string.Empty;
      return true;
    }
    else
    {
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "remove custom field '" + sFieldName + "' failed.";
      return false;
    }
  }

  /// <summary>
  /// Load Table
  /// </summary>
  /// <param name="sTableName">The table name to be loaded</param>
  /// <remarks>Detailed attributes of the specified table will be loaded.</remarks>
  public void LoadTable(string sTableName)
  {
    if (DBCnt != 1)
    {
      Project.ProjErr = "Database not loaded.";
      return;
    }

    // A table not yet known is added as an entry that is neither generated nor loaded, and is then
    // loaded below.
    AGPTable t = Project.DB.TableItem(sTableName);
    if (t == null)
    {
      if (Project.DB.AddTable(sTableName))
      {
        t = Project.DB.TableItem(sTableName);
        t.TblGen = false;
        t.TblLoaded = false;
      }
      else
      {
        Project.ProjErr = "Table '" + sTableName + "' cannot be added.";
        return;
      }
    }

    if (t.TblLoaded)
    {
      Project.ProjErr = "Table '" + sTableName + "' already loaded.";
      return;
    }

    // Let the UI process pending messages before the blocking load.
    Application.DoEvents();

    Progress.ShowStatus2("Loading " + sTableName + ". Please wait...");

    int nLoadResult = Project.DB.LoadDb(Project.DB.DBName, Project.DB.DBType, Project.DB.DBPath, Project.DB.DBPhyPath, Project.DB.DBUseServerMapPath, Project.DB.DBConnstr, Project.DB.DBSchema, Project.DB.DBHost, Project.DB.DBPort, Project.DB.DBUID, Project.DB.DBPwd, Project.DB.DBSID, Project.DB.DBConnectionMethod, Project.DB.DBURL, Project.DB.DBEncoding, sTableName, string.Empty);
    // The status is closed whatever the load returned.
    Progress.CloseStatus();

    if (nLoadResult != 0)
    {
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load Database failed.";
    }
    else
    {
      // AddTableToExtensions returns early unless the table is loaded, so it must run only after a
      // successful load.
      AddTableToExtensions(sTableName);
      SyncMenu();
      CheckTblVar(false);
      Project.ProjErr = string.Empty;
    }
  }

  /// <summary>
  /// Unload Table
  /// </summary>
  /// <param name="sTableName">The table name to be unloaded</param>
  /// <remarks>Detailed attributes of the specified table will be cleared.</remarks>
  public void UnLoadTable(string sTableName)
  {
    if (DBCnt != 1)
    {
      Project.ProjErr = "database not loaded.";
    }
    else
    {
      AGPTable t = Project.DB.TableItem(sTableName);
      if (t == null)
      {
        Project.ProjErr = "Table " + sTableName + " not found.";
      }
      else if (!t.TblLoaded)
      {
        Project.ProjErr = "Table '" + sTableName + "' not loaded.";
      }
      else
      {
        // The table entry stays in the project with its fields and charts cleared. Resetting
        // TblLoaded lets LoadTable load it again.
        t._Charts.Clear();
        t._Fields.Clear();
        t.TblLoaded = false;
        t.TblGen = false;
        SyncMenu();
        Project.ProjErr = string.Empty;
      }
    }
  }

  /// <summary>
  /// Load Database Names from Database Server (Via ODBC only)
  /// </summary>
  /// <param name="sDbType">Database Type</param>
  /// <param name="sHost">Host server name (MySQL, PostgreSQL, Oracle, ODBC, RESTful API)</param>
  /// <param name="sPort">Host server port (MySQL, PostgreSQL, ODBC, RESTful API)</param>
  /// <param name="sUID">User id</param>
  /// <param name="sPwd">Password</param>
  /// <param name="sSID">Database service (for Oracle only)</param>
  /// <param name="sMethod">Connection Method (Access only, default is "DAO")</param>
  /// <param name="sUrl">Url (for RESTful API only)</param>
  /// <param name="sEncoding">Database Encoding</param>
  /// <param name="sOptions">ODBC Options</param>
  /// <returns>Database names delimited by comma</returns>
  public string LoadDatabaseNames(string sDbType, string sHost, string sPort, string sUID, string sPwd, string sSID, string sMethod, string sUrl, string sEncoding, string sOptions = "")
  {
    Project.ProjErr = string.Empty;
    MetaData dbMeta = null;
    try
    {
      sMethod = string.IsNullOrEmpty(sMethod) ? "DIRECT" : sMethod;
      dbMeta = new MetaData();
      // A connection-string database is read through ODBC.
      var serverType = sDbType.ToUpperInvariant() == "CONNECTIONSTRING" ? "ODBC" : sDbType;
      dbMeta.ServerType = serverType;
      var quoteChr = QuoteChr(sDbType, sMethod);
      // A quote character is passed only when QuoteChr returns a single character other than "NA".
      // Otherwise '\0' is used.
      char quote = quoteChr != "NA" && quoteChr.Length == 1 ? char.Parse(quoteChr) : '\0';
      int port = 0;
      // An empty or non-numeric port becomes 0.
      int.TryParse(sPort, out port);
      dbMeta.LoadDb(sHost, /* DB */ string.Empty, sUID, sPwd, port, sMethod, sUrl, sEncoding, quote, sOptions);
      Project.ProjErr = dbMeta.Error;
      var dbStr = dbMeta.DatabaseNames;
      dbMeta.UnLoadDb();
      dbMeta.Dispose();
      dbMeta = null;
      return dbStr;
    }
    catch (Exception e)
    {
      // Release the metadata object when an error escapes, then report the exception message.
      dbMeta?.Dispose();
      Project.ProjErr = e.Message;
      return string.Empty;
    }
  }

  /// <summary>
  /// Load Database (MySQL, PostgreSQL)
  /// </summary>
  /// <remarks>
  /// <para>This action loads all the tables with their structures defined.</para>
  /// <para>It also loads extensions that are pre-selected.</para>
  /// </remarks>  
  public void LoadDBMySQL(string sDbName, string sDbType, string sHost, string sPort, string sUID, string sPwd, string sSID, string sMethod, string sUrl, string sEncoding, string sOptions = "")
  {
    if (DBCnt != 0)
    {
      Project.ProjErr = "Database already loaded.";
      return;
    }

    {
      // Only MySQL and PostgreSQL are accepted, in any letter case, and both need a database name.
      switch (sDbType.ToLowerInvariant())
      {
        case "mysql":
        case "postgresql":
          if (string.IsNullOrEmpty(sDbName))
          {
            Project.ProjErr = "Invalid DBName specified.";
            return;
          }
          break;
        default:
          Project.ProjErr = "Invalid database type specified.";
          return;
      }
    }

    Application.DoEvents();

    LoadBootstrapSettings(true, "");

    Project.DB.DBID = "DB";
    Project.DB.DBName = sDbName;
    Project.DB.DBType = sDbType;
    Project.XMLEncoding = sEncoding;

    int nLoadResult = Project.DB.LoadewDb(sHost, sDbName, sDbType, sUID, sPwd, sPort, sSID, sMethod, sUrl, sEncoding, "", "", sOptions);
    if (nLoadResult != 0)
    {
      Project.DB.DBID = "";
      Project.DB.DBName = "";
      if (string.IsNullOrEmpty(Project.ProjErr)) Project.ProjErr = "Load Database failed.";
    }
    else
    {
      LoadDefaultExtensions();  // Set up default extensions
      SyncMenu();               // Table menu sync
      CheckTblVar(false);       // Sync table variables and names
      Project.ProjErr = string.Empty;
    }
  }

  /// <summary>
  /// Load Default Extensions
  /// </summary>
  private void LoadDefaultExtensions()
  {
    try
    {
      string strExtensions = common.reg_Section_Extensions;
      Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
      Microsoft.Win32.RegistryKey rsk = rk.OpenSubKey(strExtensions);
      if (rsk == null) return;
      // Reads the key's default value, a comma-separated list of extension ids.
      string e = rsk.GetValue("", string.Empty).ToString();
      rsk.Close();
      if (!string.IsNullOrEmpty(e))
      {
        string[] arext = e.Split(',');
        foreach (string ex in arext)
        {
          string f = common.GetExtensionXmlFile(ex); // XML file
          if (File.Exists(f))
          {
            // Loading the XML here means an extension whose XML file does not parse is skipped. A
            // failure in one extension does not stop the others.
            try
            {
              XmlDocument doc = new XmlDocument();
              doc.Load(f);
              XmlElement projnode = doc.DocumentElement;

              // The extension's name comes from the "name" entry of package.json in the same
              // folder as its XML file. Without that file or name the extension is not added.
              string json = Path.Combine(Path.GetDirectoryName(f), "package.json");
              if (File.Exists(json))
              {
                string jsonString = File.ReadAllText(json);
                string extname = string.Empty;
                JObject pdata = JObject.Parse(jsonString);
                foreach (KeyValuePair<string, JToken> entry in pdata)
                {
                  if (entry.Key == "name") extname = entry.Value.ToString();
                }
                if (!string.IsNullOrEmpty(extname)) AddExtension(extname, extname, ex);
              }
            }
            catch (Exception) { }
          }
        }
      }
    }
    catch (Exception) { }
  }

  /// <summary>
  /// Addtable into Extended table
  /// </summary>
  /// <param name="sTableName">Source Table</param>
  private void AddTableToExtensions(string sTableName)
  {
    if (DBCnt == 0) return;

    AGPTable t = Project.DB.TableItem(sTableName);
    if (t == null) return;
    if (!t.TblLoaded) return;

    // Check extension files if qualify
    foreach (AGPExtension e in Project._Extensions)
    {
      if (!string.IsNullOrEmpty(e.XmlFile))  // Valid XML file
      {
        string f = common.CombinePath(e.Folder, e.XmlFile); // XML file
        try
        {
          XmlDocument doc = new XmlDocument();
          doc.Load(f);
          XmlNode projnode = doc.DocumentElement;
          // The // path matches a Table node anywhere in the document. Only extensions whose XML
          // has one get the table added.
          XmlNode sourcenode = common.SelectSingleNode((XmlElement)projnode, "//Project/Database/Table"); // Source table node
          if (sourcenode != null)
          {
            AddExtendedTable(e.Name, t.TblName, projnode);
          }
        }
        catch
        {
          // Ignored
        }
      }
    }
  }
  }
}
