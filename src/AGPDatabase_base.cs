/*
 * Keeps the connection settings of one database as XML attributes of the project file. These cover
 * identity, type, location, server, credentials, encoding, DBMS name and version, and the two
 * quote strings. Every persisted setter raises the shared AGPVars.IsDirty flag and turns null into
 * an empty string, so these values are never null after assignment. A second group of plain
 * properties is excluded from XML and JSON: they are never saved, setting them does not mark the
 * project dirty, and they last only while the object is in memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace DORLERO
{
    // Connection properties shared by the project database (AGPDatabase) and the link databases (AGPLinkDatabase)
    [Serializable]
    public class AGPDatabase_base
    {
        /// <summary>
        /// DefaultValue("") makes XmlSerializer leave out the attribute whenever the value is
        /// empty, so an unset field leaves no trace in the file and reads back as an empty string.
        /// </summary>
        [XmlAttribute("DBID"), DefaultValue("")]
        public string DBID { get => _DBID; set { AGPVars.IsDirty = true; _DBID = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBID = string.Empty;

        [XmlAttribute("DBName"), DefaultValue("")]
        public string DBName { get => _DBName; set { AGPVars.IsDirty = true; _DBName = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBName = string.Empty;

        [XmlAttribute("DBType"), DefaultValue("")]
        public string DBType { get => _DBType; set { AGPVars.IsDirty = true; _DBType = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBType = string.Empty;

        [XmlAttribute("DBPath"), DefaultValue("")]
        public string DBPath { get => _DBPath; set { AGPVars.IsDirty = true; _DBPath = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBPath = string.Empty;

        [XmlAttribute("DBPhyPath"), DefaultValue("")]
        public string DBPhyPath { get => _DBPhyPath; set { AGPVars.IsDirty = true; _DBPhyPath = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBPhyPath = string.Empty;

        [XmlAttribute("DBConnstr"), DefaultValue("")]
        public string DBConnstr { get => _DBConnstr; set { AGPVars.IsDirty = true; _DBConnstr = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBConnstr = string.Empty;

        [XmlAttribute("DBSchema"), DefaultValue("")]
        public string DBSchema { get => _DBSchema; set { AGPVars.IsDirty = true; _DBSchema = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBSchema = string.Empty;

        [XmlAttribute("DBHost"), DefaultValue("")]
        public string DBHost { get => _DBHost; set { AGPVars.IsDirty = true; _DBHost = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBHost = string.Empty;

        /// <summary>
        /// The port is kept as text; an empty string means no port was given, and nothing here
        /// checks that the text is numeric.
        /// </summary>
        [XmlAttribute("DBPort"), DefaultValue("")]
        public string DBPort { get => _DBPort; set { AGPVars.IsDirty = true; _DBPort = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBPort = string.Empty;

        [XmlAttribute("DBUID"), DefaultValue("")]
        public string DBUID { get => _DBUID; set { AGPVars.IsDirty = true; _DBUID = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBUID = string.Empty;

        [XmlAttribute("DBPwd"), DefaultValue("")]
        public string DBPwd { get => _DBPwd; set { AGPVars.IsDirty = true; _DBPwd = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBPwd = string.Empty;

        [XmlAttribute("DBSID"), DefaultValue("")]
        public string DBSID { get => _DBSID; set { AGPVars.IsDirty = true; _DBSID = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBSID = string.Empty;

        [XmlAttribute("DBConnectionMethod"), DefaultValue("")]
        public string DBConnectionMethod { get => _DBConnectionMethod; set { AGPVars.IsDirty = true; _DBConnectionMethod = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBConnectionMethod = string.Empty;

        [XmlAttribute("DBURL"), DefaultValue("")]
        public string DBURL { get => _DBURL; set { AGPVars.IsDirty = true; _DBURL = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBURL = string.Empty;

        [XmlAttribute("DBEncoding"), DefaultValue("")]
        public string DBEncoding { get => _DBEncoding; set { AGPVars.IsDirty = true; _DBEncoding = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBEncoding = string.Empty;

        [XmlAttribute("DBDBMSName"), DefaultValue("")]
        public string DBDBMSName { get => _DBDBMSName; set { AGPVars.IsDirty = true; _DBDBMSName = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBDBMSName = string.Empty;

        [XmlAttribute("DBDBMSVer"), DefaultValue("")]
        public string DBDBMSVer { get => _DBDBMSVer; set { AGPVars.IsDirty = true; _DBDBMSVer = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBDBMSVer = string.Empty;

        [XmlAttribute("DBQuoteS"), DefaultValue("")]
        public string DBQuoteS { get => _DBQuoteS; set { AGPVars.IsDirty = true; _DBQuoteS = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBQuoteS = string.Empty;

        [XmlAttribute("DBQuoteE"), DefaultValue("")]
        public string DBQuoteE { get => _DBQuoteE; set { AGPVars.IsDirty = true; _DBQuoteE = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _DBQuoteE = string.Empty;

        [XmlIgnore]
        public bool DBUseServerMapPath { get => _DBUseServerMapPath; set { AGPVars.IsDirty = true; _DBUseServerMapPath = value; } }
        private bool _DBUseServerMapPath = false;
        /// <summary>
        /// Only the exact text "1" reads as true, so "true", "yes" or a missing attribute all give
        /// false. The value is written back as "1" or "0", and DefaultValue("0") lets the
        /// serializer omit it when false. The setter goes through DBUseServerMapPath and so also
        /// raises IsDirty.
        /// </summary>
        [JsonIgnore]
        [XmlAttribute("DBUseServerMapPath"), DefaultValue("0")]
        public string DBUseServerMapPath_Serialized
        {
            get { return DBUseServerMapPath ? "1" : "0"; }
            set { DBUseServerMapPath = value == "1"; }
        }

        // In memory only
        [JsonIgnore, XmlIgnore]
        public int DBSeq { get; set; }

        // Database variable name, the DBID until set
        [JsonIgnore, XmlIgnore]
        public string DBVar { get => string.IsNullOrEmpty(_DBVar) ? DBID : _DBVar; set => _DBVar = value; }
        /// <summary>
        /// Backing value for DBVar. While it is null or empty, DBVar returns DBID: with DBID "DB"
        /// and no DBVar set, DBVar gives "DB", and assigning "" later makes it follow DBID again.
        /// Unlike the persisted setters, the DBVar setter neither raises IsDirty nor replaces null.
        /// </summary>
        private string _DBVar = string.Empty;

        /// <summary>
        /// Like the other in-memory properties, this auto-property is never saved or loaded, and
        /// setting it leaves IsDirty untouched.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public bool DBDataTypeCompat { get; set; }

        // Loading a schema copy (synchronize)
        [JsonIgnore, XmlIgnore]
        public bool DBLoadSchema { get; set; }

        // Tables to load from a link database (TableName = name in the database, ProjectTableName = name in the project)
        [JsonIgnore, XmlIgnore]
        public List<AGPLinkTable> DBLinkTableList { get; set; } = new List<AGPLinkTable>();
    }
}
