/*
 * Holds one project's settings and collections, and maps them to and from XML and JSON. Every
 * scalar setting is a typed property whose setter raises the shared AGPVars.IsDirty flag and turns
 * null or empty strings into String.Empty. A bool, int or secret value also has a paired
 * _Serialized string property: that property carries the XML attribute form, and the typed
 * property carries the JSON form. Ordered lists of linked databases, extensions, master/detail
 * links, custom scripts and menus keep 1-based sequence numbers and a remembered current item
 * through their Add, Item and Delete helpers. GetV reads any setting by name, trying reflection,
 * then dynamic properties, then stored settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace DORLERO
{
    /// <summary>
    /// XmlSerializer writes this as the &lt;Project&gt; root element. It builds instances through
    /// the public parameterless constructor, so the constructor's generated ID, product and version
    /// are set first. Any attributes present in the XML then overwrite them.
    /// </summary>
    [Serializable, XmlRoot("Project")]
    public class AGPProject
    {
        // Project properties
        [JsonIgnore, System.Xml.Serialization.XmlIgnore] public bool Cancelled { get; set; }
        /// <summary>
        /// Holds the last message written by AddLinkDb or LoadControls. AddLinkDb resets it to an
        /// empty string when the name is new. A successful LoadControls leaves any earlier message
        /// in place, so callers should read it only right after a false or failing result.
        /// </summary>
        [JsonIgnore, System.Xml.Serialization.XmlIgnore] public string ProjErr { get; set; }

        /// <summary>
        /// Product, Version, ProjID and ProjName carry no DefaultValue, so XmlSerializer always
        /// writes them as attributes. Their setters set AGPVars.IsDirty on every assignment, even
        /// when the new value equals the current one.
        /// </summary>
        [XmlAttribute("Product")]
        public string Product { get { return _Product; }
            // A null or empty value is stored as String.Empty, so the getter returns a non-null
            // string.
            set { AGPVars.IsDirty = true; _Product = (String.IsNullOrEmpty(value) ? String.Empty : value); } }
        [XmlAttribute("Version")]
        public string Version { get { return _Version; }
            set { AGPVars.IsDirty = true; _Version = (String.IsNullOrEmpty(value) ? String.Empty : value); } }
        [XmlAttribute("ProjID")]
        public string ProjID { get { return _ProjID; }
            set { AGPVars.IsDirty = true; _ProjID = (String.IsNullOrEmpty(value) ? String.Empty : value); } }
        [XmlAttribute("ProjName")]
        public string ProjName { get { return _ProjName; }
            set { AGPVars.IsDirty = true; _ProjName = (String.IsNullOrEmpty(value) ? String.Empty : value);
                // The derived value is computed from the normalized backing field, so a null name
                // is passed to strfieldName as String.Empty.
                ProjVar = AGPVars.strfieldName(_ProjName); } }
        private string _Product = String.Empty, _Version = String.Empty, _ProjID = String.Empty, _ProjName = String.Empty;
        /// <summary>
        /// ProjVar has a plain public setter. A direct assignment is overwritten the next time
        /// ProjName is set.
        /// </summary>
        [XmlIgnore] public string ProjVar { get; set; }
        /// <summary>
        /// Reports whether the main database or any linked database looks like MySQL. The test
        /// upper-cases DBType and DBDBMSName and searches them for the substring MYSQL.
        /// </summary>
        [XmlIgnore]
        public bool IsMySQL
        {
            get
            {
                // check main project
                string dbType = DB?.DBType.ToUpperInvariant() ?? String.Empty;
                string dbDbms = DB?.DBDBMSName.ToUpperInvariant() ?? String.Empty;
                // The test is a substring match on the upper-cased text. A type of "MySQL" and a
                // DBMS name such as "MariaDB/MySQL" both count as MySQL.
                bool result = dbType.Contains("MYSQL") || dbDbms.Contains("MYSQL");

                // check linked databases
                if (!result && LinkDBs is not null)
                {
                    foreach (var linkDb in LinkDBs)
                    {
                        dbType = linkDb.DBType.ToUpperInvariant();
                        dbDbms = linkDb.DBDBMSName.ToUpperInvariant();
                        // Reassigning result on each pass is safe because the loop breaks on the
                        // first true value. A false from one link never overwrites an earlier
                        // true.
                        result = dbType.Contains("MYSQL") || dbDbms.Contains("MYSQL");
                        if (result)
                            break;
                    }
                }

                return result;
            }
        }
        /// <summary>
        /// Decides whether ADOdb is in use. A main database that is not MySQL gives true at once. A
        /// MySQL main database defers to the dynamic "UseADOdb" property, and then to any linked
        /// database that is not MySQL.
        /// </summary>
        [XmlIgnore]
        public bool UseADOdb
        {
            get
            {
                string dbType = DB?.DBType.ToUpperInvariant() ?? String.Empty;
                string dbDbms = DB?.DBDBMSName.ToUpperInvariant() ?? String.Empty;
                // With no main database both strings are empty. IsMySql is then false, so result
                // starts out true.
                bool IsMySql = dbType.Contains("MYSQL") || dbDbms.Contains("MYSQL");
                bool result = !IsMySql;
                // Only a MySQL main database reaches this branch. If the dynamic "UseADOdb"
                // property exists, its stored value, converted by common.cData to its declared
                // type, decides the result. Otherwise result stays false.
                if (result == false)
                {
                    var p = PropertyItem("UseADOdb");
                    if (p != null) result = (bool)common.cData(p.Value, p.Type, true);
                }

                // Example: the main database is MySQL, the dynamic property is absent, and there
                // is one linked database of type SQL Server. result is false here, and the loop
                // finds the non-MySQL link and sets it to true.
                if (!result && LinkDBs is not null)
                {
                    foreach (AGPLinkDatabase Db in LinkDBs)
                    {
                        dbType = Db.DBType.ToUpperInvariant();
                        dbDbms = Db.DBDBMSName.ToUpperInvariant();
                        IsMySql = dbType.Contains("MYSQL") || dbDbms.Contains("MYSQL");
                        // The loop looks for the first link that is not MySQL. This is the
                        // opposite of the test in IsMySQL, which looks for the first link that is.
                        if (!IsMySql)
                        {
                            result = true;
                            break;
                        }
                    }
                }

                return result;
            }
        }
        /// <summary>
        /// Typed bool for code and JSON. XmlSerializer ignores it and uses MultiLanguage_Serialized
        /// instead.
        /// </summary>
        [XmlIgnore]
        public bool MultiLanguage
        {
            get { return _MultiLanguage; }
            set { AGPVars.IsDirty = true; _MultiLanguage = value; }
        }
        /// <summary>
        /// The XML form of a bool is "1" or "0". Reading sets true only for the exact string "1",
        /// so "true", "0" or an empty string all load as false. DefaultValue "0" makes
        /// XmlSerializer leave the attribute out when the value is false.
        /// </summary>
        [JsonIgnore]
        [XmlAttribute("MultiLanguage")]
        [System.ComponentModel.DefaultValue("0")]
        public string MultiLanguage_Serialized { get { return (MultiLanguage ? "1" : "0"); } set { MultiLanguage = value == "1"; } }
        /// <summary>
        /// Changing the default language file reloads the code base through common.LoadCodeBase.
        /// XML loading assigns this property through the setter, so a project that names a language
        /// file triggers that reload while it is being deserialized.
        /// </summary>
        [XmlAttribute("DefaultLanguageFile")]
        [System.ComponentModel.DefaultValue("")]
        public string DefaultLanguageFile
        {
            get { return _DefaultLanguageFile; }
            set
            {
                AGPVars.IsDirty = true;
                // The old value is captured before normalization so the comparison below sees the
                // stored form. Assigning null while the value is already empty counts as no change
                // and does not reload.
                String f = _DefaultLanguageFile;
                _DefaultLanguageFile = (String.IsNullOrEmpty(value) ? String.Empty : value);
                if (f != _DefaultLanguageFile)
                    common.LoadCodeBase();
            }
        }
        /// <summary>
        /// Follows the same pattern as DefaultLanguageFile: any real change to the list, including
        /// one made during XML load, calls common.LoadCodeBase.
        /// </summary>
        [XmlAttribute("LanguageFiles")]
        [System.ComponentModel.DefaultValue("")]
        public string LanguageFiles
        {
            get { return _LanguageFiles; }
            set
            {
                AGPVars.IsDirty = true;
                // The old value is kept so the reload runs only when the normalized string
                // differs. Repeated assignments of the same list still set IsDirty but do not
                // reload.
                String f = _LanguageFiles;
                _LanguageFiles = (String.IsNullOrEmpty(value) ? String.Empty : value);
                if (f != _LanguageFiles)
                    common.LoadCodeBase();
            }
        }
        /// <summary>
        /// Runtime-only text kept in memory. Neither serializer stores it.
        /// </summary>
        [JsonIgnore, System.Xml.Serialization.XmlIgnore] public string SyncLog { get; set; }
        [XmlAttribute("AppCssFolder")]
        [System.ComponentModel.DefaultValue("")]
        public string AppCssFolder
        {
            get { return _AppCssFolder; }
            set { AGPVars.IsDirty = true; _AppCssFolder = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AppChartCssFile")]
        [System.ComponentModel.DefaultValue("")]
        public string AppChartCssFile
        {
            get { return _AppChartCssFile; }
            set { AGPVars.IsDirty = true; _AppChartCssFile = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Typed bool behind the AppExportMenu attribute. It defaults to false, which matches the
        /// serialized DefaultValue "0".
        /// </summary>
        [XmlIgnore]
        public bool AppExportMenu
        {
            get { return _AppExportMenu; }
            set { AGPVars.IsDirty = true; _AppExportMenu = value; }
        }
        [JsonIgnore]
        [XmlAttribute("AppExportMenu")]
        [System.ComponentModel.DefaultValue("0")]
        public string AppExportMenu_Serialized { get { return (AppExportMenu ? "1" : "0"); } set { AppExportMenu = value == "1"; } }
        /// <summary>
        /// Integer settings follow one pattern: a typed int for code and JSON, and a _Serialized
        /// string for XML that converts with Convert.ToInt32.
        /// </summary>
        [XmlIgnore]
        public int AppCompatVersion
        {
            get { return _AppCompatVersion; }
            set { AGPVars.IsDirty = true; _AppCompatVersion = value; }
        }
        [JsonIgnore]
        [XmlAttribute("AppCompatVersion")]
        [System.ComponentModel.DefaultValue("0")]
        public string AppCompatVersion_Serialized { get { return AppCompatVersion.ToString(); } set { AppCompatVersion = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("AppRelatedProject")]
        [System.ComponentModel.DefaultValue("")]
        public string AppRelatedProject
        {
            get { return _AppRelatedProject; }
            set { AGPVars.IsDirty = true; _AppRelatedProject = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Stored as free text. The empty default matches DefaultValue "", so an unset value writes
        /// no attribute.
        /// </summary>
        [XmlAttribute("SQLQuote")]
        [System.ComponentModel.DefaultValue("")]
        public string SQLQuote
        {
            get { return _SQLQuote; }
            set { AGPVars.IsDirty = true; _SQLQuote = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public int CodePage
        {
            get { return _CodePage; }
            set { AGPVars.IsDirty = true; _CodePage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("CodePage")]
        [System.ComponentModel.DefaultValue("0")]
        public string CodePage_Serialized { get { return CodePage.ToString(); } set { CodePage = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        /// <summary>
        /// Cache is one of the few bools that start true. Its backing field defaults to true and
        /// its DefaultValue is "1", so only a disabled cache is written out.
        /// </summary>
        [XmlIgnore]
        public bool Cache
        {
            get { return _Cache; }
            set { AGPVars.IsDirty = true; _Cache = value; }
        }
        [JsonIgnore]
        [XmlAttribute("Cache")]
        [System.ComponentModel.DefaultValue("1")]
        public string Cache_Serialized { get { return (Cache ? "1" : "0"); } set { Cache = value == "1"; } }
        [XmlAttribute("CharSet")]
        [System.ComponentModel.DefaultValue("")]
        public string CharSet
        {
            get { return _CharSet; }
            set { AGPVars.IsDirty = true; _CharSet = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("CSS")]
        [System.ComponentModel.DefaultValue("")]
        public string CSS
        {
            get { return _CSS; }
            set { AGPVars.IsDirty = true; _CSS = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("OutputNameType")]
        [System.ComponentModel.DefaultValue("")]
        public string OutputNameType 
        { 
            get { return _OutputNameType; }
            set { AGPVars.IsDirty = true; _OutputNameType = (String.IsNullOrEmpty(value) ? String.Empty : value); } 
        }
        [XmlAttribute("OutputNameExt")]
        [System.ComponentModel.DefaultValue("")]
        public string OutputNameExt 
        {
            get { return _OutputNameExt; }
            set { AGPVars.IsDirty = true; _OutputNameExt = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Typed bool behind OutputNameLCase. It defaults to false, and false writes no XML
        /// attribute.
        /// </summary>
        [XmlIgnore]
        public bool OutputNameLCase
        {
            get { return _OutputNameLCase; }
            set { AGPVars.IsDirty = true; _OutputNameLCase = value; }
        }
        [JsonIgnore]
        [XmlAttribute("OutputNameLCase")]
        [System.ComponentModel.DefaultValue("0")]
        public string OutputNameLCase_Serialized { get { return OutputNameLCase ? "1" : "0"; } set { OutputNameLCase = value == "1"; } }
        
        [XmlAttribute("BodyTitle")]
        [System.ComponentModel.DefaultValue("")]
        public string BodyTitle
        {
            get { return _BodyTitle; }
            set { AGPVars.IsDirty = true; _BodyTitle = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BodyFont")]
        [System.ComponentModel.DefaultValue("")]
        public string BodyFont
        {
            get { return _BodyFont; }
            set { AGPVars.IsDirty = true; _BodyFont = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BodySize")]
        [System.ComponentModel.DefaultValue("")]
        public string BodySize
        {
            get { return _BodySize; }
            set { AGPVars.IsDirty = true; _BodySize = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BodyBgColor")]
        [System.ComponentModel.DefaultValue("")]
        public string BodyBgColor
        {
            get { return _BodyBgColor; }
            set { AGPVars.IsDirty = true; _BodyBgColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BodyTextColor")]
        [System.ComponentModel.DefaultValue("")]
        public string BodyTextColor
        {
            get { return _BodyTextColor; }
            set { AGPVars.IsDirty = true; _BodyTextColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BodyLnkColor")]
        [System.ComponentModel.DefaultValue("")]
        public string BodyLnkColor
        {
            get { return _BodyLnkColor; }
            set { AGPVars.IsDirty = true; _BodyLnkColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BodyVLnkColor")]
        [System.ComponentModel.DefaultValue("")]
        public string BodyVLnkColor
        {
            get { return _BodyVLnkColor; }
            set { AGPVars.IsDirty = true; _BodyVLnkColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BodyALnkColor")]
        [System.ComponentModel.DefaultValue("")]
        public string BodyALnkColor
        {
            get { return _BodyALnkColor; }
            set { AGPVars.IsDirty = true; _BodyALnkColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Margins, header height and table spacing are plain ints with a default of 0. An empty
        /// attribute also loads as 0.
        /// </summary>
        [XmlIgnore]
        public int BodyLeftMargin
        {
            get { return _BodyLeftMargin; }
            set { AGPVars.IsDirty = true; _BodyLeftMargin = value; }
        }
        [JsonIgnore]
        [XmlAttribute("BodyLeftMargin")]
        [System.ComponentModel.DefaultValue("0")]
        public string BodyLeftMargin_Serialized { get { return BodyLeftMargin.ToString(); } set { BodyLeftMargin = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public int BodyTopMargin
        {
            get { return _BodyTopMargin; }
            set { AGPVars.IsDirty = true; _BodyTopMargin = value; }
        }
        [JsonIgnore]
        [XmlAttribute("BodyTopMargin")]
        [System.ComponentModel.DefaultValue("0")]
        public string BodyTopMargin_Serialized { get { return BodyTopMargin.ToString(); } set { BodyTopMargin = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        
        [XmlAttribute("DocType")]
        [System.ComponentModel.DefaultValue("")]
        public string DocType
        {
            get { return _DocType; }
            set { AGPVars.IsDirty = true; _DocType = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ApplicationTheme")]
        [System.ComponentModel.DefaultValue("")]
        public string ApplicationTheme
        {
            get { return _ApplicationTheme; }
            set { AGPVars.IsDirty = true; _ApplicationTheme = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("HeaderColor")]
        [System.ComponentModel.DefaultValue("")]
        public string HeaderColor
        {
            get { return _HeaderColor; }
            set { AGPVars.IsDirty = true; _HeaderColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("HeaderLogo")]
        [System.ComponentModel.DefaultValue("")]
        public string HeaderLogo
        {
            get { return _HeaderLogo; }
            set { AGPVars.IsDirty = true; _HeaderLogo = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public int HeaderHeight
        {
            get { return _HeaderHeight; }
            set { AGPVars.IsDirty = true; _HeaderHeight = value; }
        }
        [JsonIgnore]
        [XmlAttribute("HeaderHeight")]
        [System.ComponentModel.DefaultValue("0")]
        public string HeaderHeight_Serialized { get { return HeaderHeight.ToString(); } set { HeaderHeight = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("MenuColor")]
        [System.ComponentModel.DefaultValue("")]
        public string MenuColor
        {
            get { return _MenuColor; }
            set { AGPVars.IsDirty = true; _MenuColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("FooterColor")]
        [System.ComponentModel.DefaultValue("")]
        public string FooterColor
        {
            get { return _FooterColor; }
            set { AGPVars.IsDirty = true; _FooterColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("FooterFontColor")]
        [System.ComponentModel.DefaultValue("")]
        public string FooterFontColor
        {
            get { return _FooterFontColor; }
            set { AGPVars.IsDirty = true; _FooterFontColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("FooterText")]
        [System.ComponentModel.DefaultValue("")]
        public string FooterText
        {
            get { return _FooterText; }
            set { AGPVars.IsDirty = true; _FooterText = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("TblWidth")]
        [System.ComponentModel.DefaultValue("")]
        public string TblWidth
        {
            get { return _TblWidth; }
            set { AGPVars.IsDirty = true; _TblWidth = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public int TblPadding
        {
            get { return _TblPadding; }
            set { AGPVars.IsDirty = true; _TblPadding = value; }
        }
        [JsonIgnore]
        [XmlAttribute("TblPadding")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblPadding_Serialized { get { return TblPadding.ToString(); } set { TblPadding = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public int TblBorder
        {
            get { return _TblBorder; }
            set { AGPVars.IsDirty = true; _TblBorder = value; }
        }
        [JsonIgnore]
        [XmlAttribute("TblBorder")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblBorder_Serialized { get { return TblBorder.ToString(); } set { TblBorder = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public int TblSpacing
        {
            get { return _TblSpacing; }
            set { AGPVars.IsDirty = true; _TblSpacing = value; }
        }
        [JsonIgnore]
        [XmlAttribute("TblSpacing")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblSpacing_Serialized { get { return TblSpacing.ToString(); } set { TblSpacing = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("TblBgColor")]
        [System.ComponentModel.DefaultValue("")]
        public string TblBgColor
        {
            get { return _TblBgColor; }
            set { AGPVars.IsDirty = true; _TblBgColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("TblHdrFontColor")]
        [System.ComponentModel.DefaultValue("")]
        public string TblHdrFontColor
        {
            get { return _TblHdrFontColor; }
            set { AGPVars.IsDirty = true; _TblHdrFontColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("TblHdrColor")]
        [System.ComponentModel.DefaultValue("")]
        public string TblHdrColor
        {
            get { return _TblHdrColor; }
            set { AGPVars.IsDirty = true; _TblHdrColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Alternate table row coloring defaults to on: the field starts true and DefaultValue is
        /// "1". A project file written while it was on carries no TblAltColor attribute.
        /// </summary>
        [XmlIgnore]
        public bool TblAltColor
        {
            get { return _TblAltColor; }
            set { AGPVars.IsDirty = true; _TblAltColor = value; }
        }
        [JsonIgnore]
        [XmlAttribute("TblAltColor")]
        [System.ComponentModel.DefaultValue("1")]
        public string TblAltColor_Serialized { get { return TblAltColor ? "1" : "0"; } set { TblAltColor = value == "1"; } }
        [XmlAttribute("TblAltColor1")]
        [System.ComponentModel.DefaultValue("")]
        public string TblAltColor1
        {
            get { return _TblAltColor1; }
            set { AGPVars.IsDirty = true; _TblAltColor1 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("TblAltColor2")]
        [System.ComponentModel.DefaultValue("")]
        public string TblAltColor2
        {
            get { return _TblAltColor2; }
            set { AGPVars.IsDirty = true; _TblAltColor2 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        
        [XmlAttribute("Template")]
        [System.ComponentModel.DefaultValue("")]
        public string Template
        {
            get { return _Template; }
            set { AGPVars.IsDirty = true; _Template = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("Destination")]
        [System.ComponentModel.DefaultValue("")]
        public string Destination
        {
            get { return _Destination; }
            set { AGPVars.IsDirty = true; _Destination = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        
        [XmlAttribute("SecType")]
        [System.ComponentModel.DefaultValue("")]
        public string SecType
        {
            get { return _SecType; }
            set { AGPVars.IsDirty = true; _SecType = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// The plain login ID is hidden from XML but visible to JSON. XML stores only the value
        /// passed through common.EncryptField, in SecLoginID_Serialized.
        /// </summary>
        [XmlIgnore]
        public string SecLoginID
        {
            get { return _SecLoginID; }
            set { AGPVars.IsDirty = true; _SecLoginID = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [JsonIgnore]
        [XmlAttribute("SecLoginID")]
        [System.ComponentModel.DefaultValue("")]
        public string SecLoginID_Serialized { get { return common.EncryptField(SecLoginID); } set { SecLoginID = common.DecryptField(value); } }
        /// <summary>
        /// Same encrypted split as SecLoginID: plain text in memory and in JSON, and the
        /// EncryptField form as the SecPasswd XML attribute.
        /// </summary>
        [XmlIgnore]
        public string SecPasswd
        {
            get { return _SecPasswd; }
            set { AGPVars.IsDirty = true; _SecPasswd = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [JsonIgnore]
        [XmlAttribute("SecPasswd")]
        [System.ComponentModel.DefaultValue("")]
        public string SecPasswd_Serialized { get { return common.EncryptField(SecPasswd); } set { SecPasswd = common.DecryptField(value); } }
        [XmlAttribute("SecTbl")]
        [System.ComponentModel.DefaultValue("")]
        public string SecTbl
        {
            get { return _SecTbl; }
            set { AGPVars.IsDirty = true; _SecTbl = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SecLoginIDFld")]
        [System.ComponentModel.DefaultValue("")]
        public string SecLoginIDFld
        {
            get { return _SecLoginIDFld; }
            set { AGPVars.IsDirty = true; _SecLoginIDFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SecPasswdFld")]
        [System.ComponentModel.DefaultValue("")]
        public string SecPasswdFld
        {
            get { return _SecPasswdFld; }
            set { AGPVars.IsDirty = true; _SecPasswdFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SecEmailFld")]
        [System.ComponentModel.DefaultValue("")]
        public string SecEmailFld
        {
            get { return _SecEmailFld; }
            set { AGPVars.IsDirty = true; _SecEmailFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// The security page, captcha, registration and modal flags from here down to
        /// ModalForgotPassword all default to false with DefaultValue "0". Only an enabled flag
        /// appears in the XML.
        /// </summary>
        [XmlIgnore]
        public bool SecForgetPwdPage
        {
            get { return _SecForgetPwdPage; }
            set { AGPVars.IsDirty = true; _SecForgetPwdPage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecForgetPwdPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecForgetPwdPage_Serialized { get { return (SecForgetPwdPage ? "1" : "0"); } set { SecForgetPwdPage = value == "1"; } }
        [XmlIgnore]
        public bool SecChangePwdPage
        {
            get { return _SecChangePwdPage; }
            set { AGPVars.IsDirty = true; _SecChangePwdPage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecChangePwdPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecChangePwdPage_Serialized { get { return (SecChangePwdPage ? "1" : "0"); } set { SecChangePwdPage = value == "1"; } }
        [XmlIgnore]
        public bool SecChangeEmail
        {
            get { return _SecChangeEmail; }
            set { AGPVars.IsDirty = true; _SecChangeEmail = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecChangeEmail")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecChangeEmail_Serialized { get { return (SecChangeEmail ? "1" : "0"); } set { SecChangeEmail = value == "1"; } }
        [XmlIgnore]
        public bool SecRegisterPage
        {
            get { return _SecRegisterPage; }
            set { AGPVars.IsDirty = true; _SecRegisterPage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecRegisterPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecRegisterPage_Serialized { get { return (SecRegisterPage ? "1" : "0"); } set { SecRegisterPage = value == "1"; } }
        [XmlAttribute("UserPhotoFld")]
        [System.ComponentModel.DefaultValue("")]
        public string UserPhotoFld
        {
            get { return _UserPhotoFld; }
            set { AGPVars.IsDirty = true; _UserPhotoFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RegisterReturnPage")]
        [System.ComponentModel.DefaultValue("")]
        public string RegisterReturnPage
        {
            get { return _RegisterReturnPage; }
            set { AGPVars.IsDirty = true; _RegisterReturnPage = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool RegisterMultiPage
        {
            get { return _RegisterMultiPage; }
            set { AGPVars.IsDirty = true; _RegisterMultiPage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("RegisterMultiPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string RegisterMultiPage_Serialized { get { return (RegisterMultiPage ? "1" : "0"); } set { RegisterMultiPage = value == "1"; } }
        [XmlIgnore]
        public bool SecRegisterConfirm
        {
            get { return _SecRegisterConfirm; }
            set { AGPVars.IsDirty = true; _SecRegisterConfirm = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecRegisterConfirm")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecRegisterConfirm_Serialized { get { return (SecRegisterConfirm ? "1" : "0"); } set { SecRegisterConfirm = value == "1"; } }
        [XmlIgnore]
        public bool SecRegisterCaptcha
        {
            get { return _SecRegisterCaptcha; }
            set { AGPVars.IsDirty = true; _SecRegisterCaptcha = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecRegisterCaptcha")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecRegisterCaptcha_Serialized { get { return (SecRegisterCaptcha ? "1" : "0"); } set { SecRegisterCaptcha = value == "1"; } }
        [XmlIgnore]
        public bool SecLogInOutAuditTrail
        {
            get { return _SecLogInOutAuditTrail; }
            set { AGPVars.IsDirty = true; _SecLogInOutAuditTrail = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecLogInOutAuditTrail")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecLogInOutAuditTrail_Serialized { get { return (SecLogInOutAuditTrail ? "1" : "0"); } set { SecLogInOutAuditTrail = value == "1"; } }
        [XmlIgnore]
        public bool SecLoginCaptcha
        {
            get { return _SecLoginCaptcha; }
            set { AGPVars.IsDirty = true; _SecLoginCaptcha = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecLoginCaptcha")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecLoginCaptcha_Serialized { get { return (SecLoginCaptcha ? "1" : "0"); } set { SecLoginCaptcha = value == "1"; } }
        [XmlIgnore]
        public bool SecForgotPwdCaptcha
        {
            get { return _SecForgotPwdCaptcha; }
            set { AGPVars.IsDirty = true; _SecForgotPwdCaptcha = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecForgotPwdCaptcha")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecForgotPwdCaptcha_Serialized { get { return (SecForgotPwdCaptcha ? "1" : "0"); } set { SecForgotPwdCaptcha = value == "1"; } }
        [XmlIgnore]
        public bool SecChangePwdCaptcha
        {
            get { return _SecChangePwdCaptcha; }
            set { AGPVars.IsDirty = true; _SecChangePwdCaptcha = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecChangePwdCaptcha")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecChangePwdCaptcha_Serialized { get { return (SecChangePwdCaptcha ? "1" : "0"); } set { SecChangePwdCaptcha = value == "1"; } }
        [XmlIgnore]
        public bool SecRegisterActivate
        {
            get { return _SecRegisterActivate; }
            set { AGPVars.IsDirty = true; _SecRegisterActivate = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecRegisterActivate")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecRegisterActivate_Serialized { get { return (SecRegisterActivate ? "1" : "0"); } set { SecRegisterActivate = value == "1"; } }
        /// <summary>
        /// Holds a field name used together with the SecRegisterActivate flag. Like the other
        /// field-name strings, it is stored verbatim after null-to-empty normalization.
        /// </summary>
        [XmlAttribute("SecRegisterActivateFld")]
        [System.ComponentModel.DefaultValue("")]
        public string SecRegisterActivateFld
        {
            get { return _SecRegisterActivateFld; }
            set { AGPVars.IsDirty = true; _SecRegisterActivateFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool SecRegisterEmail
        {
            get { return _SecRegisterEmail; }
            set { AGPVars.IsDirty = true; _SecRegisterEmail = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecRegisterEmail")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecRegisterEmail_Serialized { get { return (SecRegisterEmail ? "1" : "0"); } set { SecRegisterEmail = value == "1"; } }
        [XmlIgnore]
        public bool SecRegisterAutoLogin
        {
            get { return _SecRegisterAutoLogin; }
            set { AGPVars.IsDirty = true; _SecRegisterAutoLogin = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SecRegisterAutoLogin")]
        [System.ComponentModel.DefaultValue("0")]
        public string SecRegisterAutoLogin_Serialized { get { return (SecRegisterAutoLogin ? "1" : "0"); } set { SecRegisterAutoLogin = value == "1"; } }
        [XmlIgnore]
        public bool ModalLogin
        {
            get { return _ModalLogin; }
            set { AGPVars.IsDirty = true; _ModalLogin = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalLogin")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalLogin_Serialized { get { return (ModalLogin ? "1" : "0"); } set { ModalLogin = value == "1"; } }
        [XmlIgnore]
        public bool ModalRegister
        {
            get { return _ModalRegister; }
            set { AGPVars.IsDirty = true; _ModalRegister = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalRegister")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalRegister_Serialized { get { return (ModalRegister ? "1" : "0"); } set { ModalRegister = value == "1"; } }
        [XmlIgnore]
        public bool ModalChangePassword
        {
            get { return _ModalChangePassword; }
            set { AGPVars.IsDirty = true; _ModalChangePassword = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalChangePassword")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalChangePassword_Serialized { get { return (ModalChangePassword ? "1" : "0"); } set { ModalChangePassword = value == "1"; } }
        [XmlIgnore]
        public bool ModalForgotPassword
        {
            get { return _ModalForgotPassword; }
            set { AGPVars.IsDirty = true; _ModalForgotPassword = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalForgotPassword")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalForgotPassword_Serialized { get { return (ModalForgotPassword ? "1" : "0"); } set { ModalForgotPassword = value == "1"; } }
        [XmlAttribute("SecSenderEmail")]
        [System.ComponentModel.DefaultValue("")]
        public string SecSenderEmail
        {
            get { return _SecSenderEmail; }
            set { AGPVars.IsDirty = true; _SecSenderEmail = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SmtpServer")]
        [System.ComponentModel.DefaultValue("")]
        public string SmtpServer
        {
            get { return _SmtpServer; }
            set { AGPVars.IsDirty = true; _SmtpServer = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// The port is held as a long in memory.
        /// </summary>
        [XmlIgnore]
        public long SmtpServerPort
        {
            get { return _SmtpServerPort; }
            set { AGPVars.IsDirty = true; _SmtpServerPort = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SmtpServerPort")]
        [System.ComponentModel.DefaultValue("0")]
        public string SmtpServerPort_Serialized { get { return SmtpServerPort.ToString(); } set { SmtpServerPort = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("SmtpSecureOption")]
        [System.ComponentModel.DefaultValue("")]
        public string SmtpSecureOption
        {
            get { return _SmtpSecureOption; }
            set { AGPVars.IsDirty = true; _SmtpSecureOption = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool MemoCRLFReplace
        {
            get { return _MemoCRLFReplace; }
            set { AGPVars.IsDirty = true; _MemoCRLFReplace = value; }
        }
        [JsonIgnore]
        [XmlAttribute("MemoCRLFReplace")]
        [System.ComponentModel.DefaultValue("0")]
        public string MemoCRLFReplace_Serialized { get { return MemoCRLFReplace ? "1" : "0"; } set { MemoCRLFReplace = value == "1"; } }
        [XmlIgnore]
        public int TestWebServer
        {
            get { return _TestWebServer; }
            set { AGPVars.IsDirty = true; _TestWebServer = value; }
        }
        [JsonIgnore]
        [XmlAttribute("TestWebServer")]
        [System.ComponentModel.DefaultValue("0")]
        public string TestWebServer_Serialized { get { return TestWebServer.ToString(); } set { TestWebServer = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public int DefaultDateFormat
        {
            get { return _DefaultDateFormat; }
            set { AGPVars.IsDirty = true; _DefaultDateFormat = value; }
        }
        /// <summary>
        /// This getter reads the backing field directly rather than the property. Both give the
        /// same number, because the property getter has no logic.
        /// </summary>
        [JsonIgnore]
        [XmlAttribute("DefaultDateFormat")]
        [System.ComponentModel.DefaultValue("0")]
        public string DefaultDateFormat_Serialized { get { return _DefaultDateFormat.ToString(); } set { DefaultDateFormat = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("DateSeparator")]
        [System.ComponentModel.DefaultValue("")]
        public string DateSeparator
        {
            get { return _DateSeparator; }
            set { AGPVars.IsDirty = true; _DateSeparator = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// SetLocale, CGI and UseMySqli default to false, and each writes a "1" attribute only when
        /// turned on.
        /// </summary>
        [XmlIgnore]
        public bool SetLocale
        {
            get { return _SetLocale; }
            set { AGPVars.IsDirty = true; _SetLocale = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SetLocale")]
        [System.ComponentModel.DefaultValue("0")]
        public string SetLocale_Serialized { get { return SetLocale ? "1" : "0"; } set { SetLocale = value == "1"; } }
        [XmlAttribute("Locale")]
        [System.ComponentModel.DefaultValue("")]
        public string Locale
        {
            get { return _Locale; }
            set { AGPVars.IsDirty = true; _Locale = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool CGI
        {
            get { return _CGI; }
            set { AGPVars.IsDirty = true; _CGI = value; }
        }
        [JsonIgnore]
        [XmlAttribute("CGI")]
        [System.ComponentModel.DefaultValue("0")]
        public string CGI_Serialized { get { return CGI ? "1" : "0"; } set { CGI = value == "1"; } }
        [XmlAttribute("CGIPath")]
        [System.ComponentModel.DefaultValue("")]
        public string CGIPath
        {
            get { return _CGIPath; }
            set { AGPVars.IsDirty = true; _CGIPath = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool UseMySqli
        {
            get { return _UseMySqli; }
            set { AGPVars.IsDirty = true; _UseMySqli = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseMySqli")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseMySqli_Serialized { get { return UseMySqli ? "1" : "0"; } set { UseMySqli = value == "1"; } }
        [XmlAttribute("StartPage")]
        [System.ComponentModel.DefaultValue("")]
        public string StartPage
        {
            get { return _StartPage; }
            set { AGPVars.IsDirty = true; _StartPage = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("XMLEncoding")]
        [System.ComponentModel.DefaultValue("")]
        public string XMLEncoding
        {
            get { return _XMLEncoding; }
            set { AGPVars.IsDirty = true; _XMLEncoding = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("HighlightColor")]
        [System.ComponentModel.DefaultValue("")]
        public string HighlightColor
        {
            get { return _HighlightColor; }
            set { AGPVars.IsDirty = true; _HighlightColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SelectColor")]
        [System.ComponentModel.DefaultValue("")]
        public string SelectColor
        {
            get { return _SelectColor; }
            set { AGPVars.IsDirty = true; _SelectColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptColColor")]
        [System.ComponentModel.DefaultValue("")]
        public string RptColColor
        {
            get { return _RptColColor; }
            set { AGPVars.IsDirty = true; _RptColColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpColor1")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpColor1
        {
            get { return _RptGrpColor1; }
            set { AGPVars.IsDirty = true; _RptGrpColor1 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpColor2")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpColor2
        {
            get { return _RptGrpColor2; }
            set { AGPVars.IsDirty = true; _RptGrpColor2 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpColor3")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpColor3
        {
            get { return _RptGrpColor3; }
            set { AGPVars.IsDirty = true; _RptGrpColor3 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpColor4")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpColor4
        {
            get { return _RptGrpColor4; }
            set { AGPVars.IsDirty = true; _RptGrpColor4 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpSummaryColor1")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpSummaryColor1
        {
            get { return _RptGrpSummaryColor1; }
            set { AGPVars.IsDirty = true; _RptGrpSummaryColor1 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpSummaryColor2")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpSummaryColor2
        {
            get { return _RptGrpSummaryColor2; }
            set { AGPVars.IsDirty = true; _RptGrpSummaryColor2 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpSummaryColor3")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpSummaryColor3
        {
            get { return _RptGrpSummaryColor3; }
            set { AGPVars.IsDirty = true; _RptGrpSummaryColor3 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrpSummaryColor4")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrpSummaryColor4
        {
            get { return _RptGrpSummaryColor4; }
            set { AGPVars.IsDirty = true; _RptGrpSummaryColor4 = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptPageTotalColor")]
        [System.ComponentModel.DefaultValue("")]
        public string RptPageTotalColor
        {
            get { return _RptPageTotalColor; }
            set { AGPVars.IsDirty = true; _RptPageTotalColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RptGrandTotalColor")]
        [System.ComponentModel.DefaultValue("")]
        public string RptGrandTotalColor
        {
            get { return _RptGrandTotalColor; }
            set { AGPVars.IsDirty = true; _RptGrandTotalColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("EditBackColor")]
        [System.ComponentModel.DefaultValue("")]
        public string EditBackColor
        {
            get { return _EditBackColor; }
            set { AGPVars.IsDirty = true; _EditBackColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("EditForeColor")]
        [System.ComponentModel.DefaultValue("")]
        public string EditForeColor
        {
            get { return _EditForeColor; }
            set { AGPVars.IsDirty = true; _EditForeColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("PagerBackColor")]
        [System.ComponentModel.DefaultValue("")]
        public string PagerBackColor
        {
            get { return _PagerBackColor; }
            set { AGPVars.IsDirty = true; _PagerBackColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("FooterBackColor")]
        [System.ComponentModel.DefaultValue("")]
        public string FooterBackColor
        {
            get { return _FooterBackColor; }
            set { AGPVars.IsDirty = true; _FooterBackColor = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("UploadPath")]
        [System.ComponentModel.DefaultValue("")]
        public string UploadPath
        {
            get { return _UploadPath; }
            set { AGPVars.IsDirty = true; _UploadPath = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("UploadAllowedFileExt")]
        [System.ComponentModel.DefaultValue("")]
        public string UploadAllowedFileExt
        {
            get { return _UploadAllowedFileExt; }
            set { AGPVars.IsDirty = true; _UploadAllowedFileExt = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// UseCss starts true with DefaultValue "1", so the XML carries UseCss only when CSS is
        /// turned off.
        /// </summary>
        [XmlIgnore]
        public bool UseCss
        {
            get { return _UseCss; }
            set { AGPVars.IsDirty = true; _UseCss = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseCss")]
        [System.ComponentModel.DefaultValue("1")]
        public string UseCss_Serialized { get { return (UseCss ? "1" : "0"); } set { UseCss = value == "1"; } }
        [XmlAttribute("CssStyles")]
        [System.ComponentModel.DefaultValue("")]
        public string CssStyles
        {
            get { return _CssStyles; }
            set { AGPVars.IsDirty = true; _CssStyles = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// AutoSync also defaults to on: field true, DefaultValue "1".
        /// </summary>
        [XmlIgnore]
        public bool AutoSync
        {
            get { return _AutoSync; }
            set { AGPVars.IsDirty = true; _AutoSync = value; }
        }
        [JsonIgnore]
        [XmlAttribute("AutoSync")]
        [System.ComponentModel.DefaultValue("1")]
        public string AutoSync_Serialized { get { return (AutoSync ? "1" : "0"); } set { AutoSync = value == "1"; } }
        [XmlAttribute("AutoBrowseURL")]
        [System.ComponentModel.DefaultValue("")]
        public string AutoBrowseURL
        {
            get { return _AutoBrowseURL; }
            set { AGPVars.IsDirty = true; _AutoBrowseURL = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool AutoBrowse
        {
            get { return _AutoBrowse; }
            set { AGPVars.IsDirty = true; _AutoBrowse = value; }
        }
        [JsonIgnore]
        [XmlAttribute("AutoBrowse")]
        [System.ComponentModel.DefaultValue("0")]
        public string AutoBrowse_Serialized { get { return (AutoBrowse ? "1" : "0"); } set { AutoBrowse = value == "1"; } }
        [XmlAttribute("OtherGenList")]
        [System.ComponentModel.DefaultValue("")]
        public string OtherGenList
        {
            get { return _OtherGenList; }
            set { AGPVars.IsDirty = true; _OtherGenList = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Internal, so neither XmlSerializer nor Newtonsoft's default contract writes it. It lives
        /// only in memory, next to OtherGenList.
        /// </summary>
        internal string _OtherGenList2 = String.Empty;
        /// <summary>
        /// OtherGen defaults to true with DefaultValue "1". OtherExpanded, DynamicLoadDB and the
        /// password flags that follow default to false.
        /// </summary>
        [XmlIgnore]
        public bool OtherGen
        {
            get { return _OtherGen; }
            set { AGPVars.IsDirty = true; _OtherGen = value; }
        }
        [JsonIgnore]
        [XmlAttribute("OtherGen")]
        [System.ComponentModel.DefaultValue("1")]
        public string OtherGen_Serialized { get { return OtherGen ? "1" : "0"; } set { OtherGen = value == "1"; } }
        [XmlIgnore]
        public bool OtherExpanded
        {
            get { return _OtherExpanded; }
            set { AGPVars.IsDirty = true; _OtherExpanded = value; }
        }
        [JsonIgnore]
        [XmlAttribute("OtherExpanded")]
        [System.ComponentModel.DefaultValue("0")]
        public string OtherExpanded_Serialized { get { return OtherExpanded ? "1" : "0"; } set { OtherExpanded = value == "1"; } }
        [XmlIgnore]
        public bool DynamicLoadDB
        {
            get { return _DynamicLoadDB; }
            set { AGPVars.IsDirty = true; _DynamicLoadDB = value; }
        }
        [JsonIgnore]
        [XmlAttribute("DynamicLoadDB")]
        [System.ComponentModel.DefaultValue("0")]
        public string DynamicLoadDB_Serialized { get { return DynamicLoadDB ? "1" : "0"; } set { DynamicLoadDB = value == "1"; } }
        [XmlIgnore]
        public bool MD5Password
        {
            get { return _MD5Password; }
            set { AGPVars.IsDirty = true; _MD5Password = value; }
        }
        [JsonIgnore]
        [XmlAttribute("MD5Password")]
        [System.ComponentModel.DefaultValue("0")]
        public string MD5Password_Serialized { get { return MD5Password ? "1" : "0"; } set { MD5Password = value == "1"; } }
        [XmlIgnore]
        public bool CaseSensitivePassword
        {
            get { return _CaseSensitivePassword; }
            set { AGPVars.IsDirty = true; _CaseSensitivePassword = value; }
        }
        [JsonIgnore]
        [XmlAttribute("CaseSensitivePassword")]
        [System.ComponentModel.DefaultValue("0")]
        public string CaseSensitivePassword_Serialized { get { return CaseSensitivePassword ? "1" : "0"; } set { CaseSensitivePassword = value == "1"; } }
        [XmlIgnore]
        public bool ServerValidate
        {
            get { return _ServerValidate; }
            set { AGPVars.IsDirty = true; _ServerValidate = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ServerValidate")]
        [System.ComponentModel.DefaultValue("0")]
        public string ServerValidate_Serialized { get { return ServerValidate ? "1" : "0"; } set { ServerValidate = value == "1"; } }
        /// <summary>
        /// ClientValidate starts true, while ServerValidate above starts false. The DefaultValue
        /// strings "1" and "0" mirror those field defaults.
        /// </summary>
        [XmlIgnore]
        public bool ClientValidate
        {
            get { return _ClientValidate; }
            set { AGPVars.IsDirty = true; _ClientValidate = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ClientValidate")]
        [System.ComponentModel.DefaultValue("1")]
        public string ClientValidate_Serialized { get { return ClientValidate ? "1" : "0"; } set { ClientValidate = value == "1"; } }
        [XmlIgnore]
        public int RptIndent
        {
            get { return _RptIndent; }
            set { AGPVars.IsDirty = true; _RptIndent = value; }
        }
        [JsonIgnore]
        [XmlAttribute("RptIndent")]
        [System.ComponentModel.DefaultValue("0")]
        public string RptIndent_Serialized { get { return RptIndent.ToString(); } set { RptIndent = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public int RecPerPage
        {
            get { return _RecPerPage; }
            set { AGPVars.IsDirty = true; _RecPerPage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("RecPerPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string RecPerPage_Serialized { get { return RecPerPage.ToString(); } set { RecPerPage = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("RecPerPageList")]
        [System.ComponentModel.DefaultValue("")]
        public string RecPerPageList
        {
            get { return _RecPerPageList; }
            set { AGPVars.IsDirty = true; _RecPerPageList = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Groups per page starts at 1, not 0.
        /// </summary>
        [XmlIgnore]
        public int GrpPerPage
        {
            get { return _GrpPerPage; }
            set { AGPVars.IsDirty = true; _GrpPerPage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("GrpPerPage")]
        [System.ComponentModel.DefaultValue("1")]
        public string GrpPerPage_Serialized { get { return GrpPerPage.ToString(); } set { GrpPerPage = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("GrpPerPageList")]
        [System.ComponentModel.DefaultValue("")]
        public string GrpPerPageList
        {
            get { return _GrpPerPageList; }
            set { AGPVars.IsDirty = true; _GrpPerPageList = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool PrinterFriendly
        {
            get { return _PrinterFriendly; }
            set { AGPVars.IsDirty = true; _PrinterFriendly = value; }
        }
        [JsonIgnore]
        [XmlAttribute("PrinterFriendly")]
        [System.ComponentModel.DefaultValue("0")]
        public string PrinterFriendly_Serialized { get { return (PrinterFriendly ? "1" : "0"); } set { PrinterFriendly = value == "1"; } }
        /// <summary>
        /// The export format flags below all start false and write an attribute only when enabled.
        /// </summary>
        [XmlIgnore]
        public bool ExportHtml
        {
            get { return _ExportHtml; }
            set { AGPVars.IsDirty = true; _ExportHtml = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportHtml")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportHtml_Serialized { get { return (ExportHtml ? "1" : "0"); } set { ExportHtml = value == "1"; } }
        [XmlIgnore]
        public bool ExportWord
        {
            get { return _ExportWord; }
            set { AGPVars.IsDirty = true; _ExportWord = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportWord")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportWord_Serialized { get { return (ExportWord ? "1" : "0"); } set { ExportWord = value == "1"; } }
        [XmlIgnore]
        public bool ExportExcel
        {
            get { return _ExportExcel; }
            set { AGPVars.IsDirty = true; _ExportExcel = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportExcel")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportExcel_Serialized { get { return ExportExcel ? "1" : "0"; } set { ExportExcel = value == "1"; } }
        [XmlIgnore]
        public bool ExportXml
        {
            get { return _ExportXml; }
            set { AGPVars.IsDirty = true; _ExportXml = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportXml")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportXml_Serialized { get { return ExportXml ? "1" : "0"; } set { ExportXml = value == "1"; } }
        [XmlIgnore]
        public bool ExportCsv
        {
            get { return _ExportCsv; }
            set { AGPVars.IsDirty = true; _ExportCsv = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportCsv")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportCsv_Serialized { get { return ExportCsv ? "1" : "0"; } set { ExportCsv = value == "1"; } }
        [XmlIgnore]
        public bool ExportEmail
        {
            get { return _ExportEmail; }
            set { AGPVars.IsDirty = true; _ExportEmail = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportEmail")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportEmail_Serialized { get { return ExportEmail ? "1" : "0"; } set { ExportEmail = value == "1"; } }
        [XmlIgnore]
        public bool ExportPDF
        {
            get { return _ExportPDF; }
            set { AGPVars.IsDirty = true; _ExportPDF = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportPDF")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportPDF_Serialized { get { return ExportPDF ? "1" : "0"; } set { ExportPDF = value == "1"; } }
        [XmlAttribute("ExportType")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportType
        {
            get { return _ExportType; }
            set { AGPVars.IsDirty = true; _ExportType = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public int RecPerRow
        {
            get { return _RecPerRow; }
            set { AGPVars.IsDirty = true; _RecPerRow = value; }
        }
        [JsonIgnore]
        [XmlAttribute("RecPerRow")]
        [System.ComponentModel.DefaultValue("0")]
        public string RecPerRow_Serialized { get { return RecPerRow.ToString(); } set { RecPerRow = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public bool MultiDelete
        {
            get { return _MultiDelete; }
            set { AGPVars.IsDirty = true; _MultiDelete = value; }
        }
        [JsonIgnore]
        [XmlAttribute("MultiDelete")]
        [System.ComponentModel.DefaultValue("0")]
        public string MultiDelete_Serialized { get { return (MultiDelete ? "1" : "0"); } set { MultiDelete = value == "1"; } }
        [XmlIgnore]
        public int SortType
        {
            get { return _SortType; }
            set { AGPVars.IsDirty = true; _SortType = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SortType")]
        [System.ComponentModel.DefaultValue("0")]
        public string SortType_Serialized { get { return SortType.ToString(); } set { SortType = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public int PagerStyle
        {
            get { return _PagerStyle; }
            set { AGPVars.IsDirty = true; _PagerStyle = value; }
        }
        [JsonIgnore]
        [XmlAttribute("PagerStyle")]
        [System.ComponentModel.DefaultValue("0")]
        public string PagerStyle_Serialized { get { return PagerStyle.ToString(); } set { PagerStyle = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public bool TopPageLink
        {
            get { return _TopPageLink; }
            set { AGPVars.IsDirty = true; _TopPageLink = value; }
        }
        [JsonIgnore]
        [XmlAttribute("TopPageLink")]
        [System.ComponentModel.DefaultValue("0")]
        public string TopPageLink_Serialized { get { return TopPageLink ? "1" : "0"; } set { TopPageLink = value == "1"; } }
        [XmlIgnore]
        public bool BottomPageLink
        {
            get { return _BottomPageLink; }
            set { AGPVars.IsDirty = true; _BottomPageLink = value; }
        }
        /// <summary>
        /// BottomPageLink is on by default: field true, DefaultValue "1". TopPageLink above
        /// defaults to off.
        /// </summary>
        [JsonIgnore]
        [XmlAttribute("BottomPageLink")]
        [System.ComponentModel.DefaultValue("1")]
        public string BottomPageLink_Serialized { get { return BottomPageLink ? "1" : "0"; } set { BottomPageLink = value == "1"; } }
        [XmlIgnore]
        public bool ViewExport
        {
            get { return _ViewExport; }
            set { AGPVars.IsDirty = true; _ViewExport = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ViewExport")]
        [System.ComponentModel.DefaultValue("0")]
        public string ViewExport_Serialized { get { return ViewExport ? "1" : "0"; } set { ViewExport = value == "1"; } }
        [XmlIgnore]
        public bool ListExport
        {
            get { return _ListExport; }
            set { AGPVars.IsDirty = true; _ListExport = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ListExport")]
        [System.ComponentModel.DefaultValue("0")]
        public string ListExport_Serialized { get { return ListExport ? "1" : "0"; } set { ListExport = value == "1"; } }
        [XmlIgnore]
        public bool LinkOnLeft
        {
            get { return _LinkOnLeft; }
            set { AGPVars.IsDirty = true; _LinkOnLeft = value; }
        }
        [JsonIgnore]
        [XmlAttribute("LinkOnLeft")]
        [System.ComponentModel.DefaultValue("0")]
        public string LinkOnLeft_Serialized { get { return LinkOnLeft ? "1" : "0"; } set { LinkOnLeft = value == "1"; } }
        [XmlIgnore]
        public bool InlineDelete
        {
            get { return _InlineDelete; }
            set { AGPVars.IsDirty = true; _InlineDelete = value; }
        }
        [JsonIgnore]
        [XmlAttribute("InlineDelete")]
        [System.ComponentModel.DefaultValue("0")]
        public string InlineDelete_Serialized { get { return InlineDelete ? "1" : "0"; } set { InlineDelete = value == "1"; } }
        [XmlIgnore]
        public bool DetailViewPaging
        {
            get { return _DetailViewPaging; }
            set { AGPVars.IsDirty = true; _DetailViewPaging = value; }
        }
        [JsonIgnore]
        [XmlAttribute("DetailViewPaging")]
        [System.ComponentModel.DefaultValue("0")]
        public string DetailViewPaging_Serialized { get { return DetailViewPaging ? "1" : "0"; } set { DetailViewPaging = value == "1"; } }
        [XmlIgnore]
        public bool DetailEditPaging
        {
            get { return _DetailEditPaging; }
            set { AGPVars.IsDirty = true; _DetailEditPaging = value; }
        }
        [JsonIgnore]
        [XmlAttribute("DetailEditPaging")]
        [System.ComponentModel.DefaultValue("0")]
        public string DetailEditPaging_Serialized { get { return DetailEditPaging ? "1" : "0"; } set { DetailEditPaging = value == "1"; } }
        [XmlAttribute("BasicSearchType")]
        [System.ComponentModel.DefaultValue("")]
        public string BasicSearchType
        {
            get { return _BasicSearchType; }
            set { AGPVars.IsDirty = true; _BasicSearchType = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool ModalSearch
        {
            get { return _ModalSearch; }
            set { AGPVars.IsDirty = true; _ModalSearch = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalSearch")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalSearch_Serialized { get { return ModalSearch ? "1" : "0"; } set { ModalSearch = value == "1"; } }
        [XmlIgnore]
        public bool ModalAdd
        {
            get { return _ModalAdd; }
            set { AGPVars.IsDirty = true; _ModalAdd = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalAdd_Serialized { get { return ModalAdd ? "1" : "0"; } set { ModalAdd = value == "1"; } }
        [XmlIgnore]
        public bool ModalEdit
        {
            get { return _ModalEdit; }
            set { AGPVars.IsDirty = true; _ModalEdit = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalEdit_Serialized { get { return ModalEdit ? "1" : "0"; } set { ModalEdit = value == "1"; } }
        [XmlIgnore]
        public bool ModalUpdate
        {
            get { return _ModalUpdate; }
            set { AGPVars.IsDirty = true; _ModalUpdate = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalUpdate")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalUpdate_Serialized { get { return ModalUpdate ? "1" : "0"; } set { ModalUpdate = value == "1"; } }
        [XmlIgnore]
        public bool ModalView
        {
            get { return _ModalView; }
            set { AGPVars.IsDirty = true; _ModalView = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ModalView")]
        [System.ComponentModel.DefaultValue("0")]
        public string ModalView_Serialized { get { return ModalView ? "1" : "0"; } set { ModalView = value == "1"; } }
        [XmlIgnore]
        public int RepeatColumns
        {
            get { return _RepeatColumns; }
            set { AGPVars.IsDirty = true; _RepeatColumns = value; }
        }
        [JsonIgnore]
        [XmlAttribute("RepeatColumns")]
        [System.ComponentModel.DefaultValue("0")]
        public string RepeatColumns_Serialized { get { return RepeatColumns.ToString(); } set { RepeatColumns = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlAttribute("AppRootFolder")]
        [System.ComponentModel.DefaultValue("")]
        public string AppRootFolder
        {
            get { return _AppRootFolder; }
            set { AGPVars.IsDirty = true; _AppRootFolder = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RootRelativePath")]
        [System.ComponentModel.DefaultValue("")]
        public string RootRelativePath
        {
            get { return _RootRelativePath; }
            set { AGPVars.IsDirty = true; _RootRelativePath = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("EmailComponent")]
        [System.ComponentModel.DefaultValue("")]
        public string EmailComponent
        {
            get { return _EmailComponent; }
            set { AGPVars.IsDirty = true; _EmailComponent = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool DeleteUploadedFile
        {
            get { return _DeleteUploadedFile; }
            set { AGPVars.IsDirty = true; _DeleteUploadedFile = value; }
        }
        [JsonIgnore]
        [XmlAttribute("DeleteUploadedFile")]
        [System.ComponentModel.DefaultValue("0")]
        public string DeleteUploadedFile_Serialized { get { return DeleteUploadedFile ? "1" : "0"; } set { DeleteUploadedFile = value == "1"; } }
        [XmlAttribute("LogPath")]
        [System.ComponentModel.DefaultValue("")]
        public string LogPath
        {
            get { return _LogPath; }
            set { AGPVars.IsDirty = true; _LogPath = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("RecipientEmail")]
        [System.ComponentModel.DefaultValue("")]
        public string RecipientEmail
        {
            get { return _RecipientEmail; }
            set { AGPVars.IsDirty = true; _RecipientEmail = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public string SMTPServerUsername
        {
            get { return _SMTPServerUsername; }
            set { AGPVars.IsDirty = true; _SMTPServerUsername = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// The SMTP credentials use the encrypted pattern: plain text in memory and JSON, and
        /// common.EncryptField output in the XML attribute.
        /// </summary>
        [JsonIgnore]
        [XmlAttribute("SMTPServerUsername")]
        [System.ComponentModel.DefaultValue("")]
        public string SMTPServerUsername_Serialized { get { return common.EncryptField(SMTPServerUsername); } set { SMTPServerUsername = common.DecryptField(value); } }
        [XmlIgnore]
        public string SMTPServerPassword
        {
            get { return _SMTPServerPassword; }
            set { AGPVars.IsDirty = true; _SMTPServerPassword = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [JsonIgnore]
        [XmlAttribute("SMTPServerPassword")]
        [System.ComponentModel.DefaultValue("")]
        public string SMTPServerPassword_Serialized { get { return common.EncryptField(SMTPServerPassword); } set { SMTPServerPassword = common.DecryptField(value); } }
        [XmlAttribute("FavIcon")]
        [System.ComponentModel.DefaultValue("")]
        public string FavIcon
        {
            get { return _FavIcon; }
            set { AGPVars.IsDirty = true; _FavIcon = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("LoginOption")]
        [System.ComponentModel.DefaultValue("")]
        public string LoginOption
        {
            get { return _LoginOption; }
            set { AGPVars.IsDirty = true; _LoginOption = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool ChartMenuItems
        {
            get { return _ChartMenuItems; }
            set { AGPVars.IsDirty = true; _ChartMenuItems = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ChartMenuItems")]
        [System.ComponentModel.DefaultValue("0")]
        public string ChartMenuItems_Serialized { get { return ChartMenuItems ? "1" : "0"; } set { ChartMenuItems = value == "1"; } }
        [XmlIgnore]
        public bool BlankPage
        {
            get { return _BlankPage; }
            set { AGPVars.IsDirty = true; _BlankPage = value; }
        }
        [JsonIgnore]
        [XmlAttribute("BlankPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string BlankPage_Serialized { get { return BlankPage ? "1" : "0"; } set { BlankPage = value == "1"; } }
        [XmlIgnore]
        public bool UseButtonsForLinks
        {
            get { return _UseButtonsForLinks; }
            set { AGPVars.IsDirty = true; _UseButtonsForLinks = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseButtonsForLinks")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseButtonsForLinks_Serialized { get { return UseButtonsForLinks ? "1" : "0"; } set { UseButtonsForLinks = value == "1"; } }
        [XmlIgnore]
        public bool UseDropDownForAction
        {
            get { return _UseDropDownForAction; }
            set { AGPVars.IsDirty = true; _UseDropDownForAction = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseDropDownForAction")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseDropDownForAction_Serialized { get { return UseDropDownForAction ? "1" : "0"; } set { UseDropDownForAction = value == "1"; } }
        [XmlIgnore]
        public bool UseDropDownForListOptions
        {
            get { return _UseDropDownForListOptions; }
            set { AGPVars.IsDirty = true; _UseDropDownForListOptions = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseDropDownForListOptions")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseDropDownForListOptions_Serialized { get { return UseDropDownForListOptions ? "1" : "0"; } set { UseDropDownForListOptions = value == "1"; } }
        [XmlAttribute("MultiPageType")]
        [System.ComponentModel.DefaultValue("")]
        public string MultiPageType
        {
            get { return _MultiPageType; }
            set { AGPVars.IsDirty = true; _MultiPageType = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool UseDropDownForExport
        {
            get { return _UseDropDownForExport; }
            set { AGPVars.IsDirty = true; _UseDropDownForExport = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseDropDownForExport")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseDropDownForExport_Serialized { get { return UseDropDownForExport ? "1" : "0"; } set { UseDropDownForExport = value == "1"; } }
        [XmlIgnore]
        public bool CheckConcurrentUser
        {
            get { return _CheckConcurrentUser; }
            set { AGPVars.IsDirty = true; _CheckConcurrentUser = value; }
        }
        [JsonIgnore]
        [XmlAttribute("CheckConcurrentUser")]
        [System.ComponentModel.DefaultValue("0")]
        public string CheckConcurrentUser_Serialized { get { return CheckConcurrentUser ? "1" : "0"; } set { CheckConcurrentUser = value == "1"; } }
        /// <summary>
        /// Session count defaults to 1. The XML default "1" mirrors the field, so a project at the
        /// default omits the attribute.
        /// </summary>
        [XmlIgnore]
        public int ConcurrentUserSessionCount
        {
            get { return _ConcurrentUserSessionCount; }
            set { AGPVars.IsDirty = true; _ConcurrentUserSessionCount = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ConcurrentUserSessionCount")]
        [System.ComponentModel.DefaultValue("1")]
        public string ConcurrentUserSessionCount_Serialized { get { return ConcurrentUserSessionCount.ToString(); } set { ConcurrentUserSessionCount = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        /// <summary>
        /// Timeout defaults to 20. Like the other user-profile limits below, its DefaultValue
        /// string mirrors the field initializer.
        /// </summary>
        [XmlIgnore]
        public int UserProfileSessionTimeout
        {
            get { return _UserProfileSessionTimeout; }
            set { AGPVars.IsDirty = true; _UserProfileSessionTimeout = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UserProfileSessionTimeout")]
        [System.ComponentModel.DefaultValue("20")]
        public string UserProfileSessionTimeout_Serialized { get { return UserProfileSessionTimeout.ToString(); } set { UserProfileSessionTimeout = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public bool ResetConcurrentUser
        {
            get { return _ResetConcurrentUser; }
            set { AGPVars.IsDirty = true; _ResetConcurrentUser = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ResetConcurrentUser")]
        [System.ComponentModel.DefaultValue("0")]
        public string ResetConcurrentUser_Serialized { get { return ResetConcurrentUser ? "1" : "0"; } set { ResetConcurrentUser = value == "1"; } }
        [XmlIgnore]
        public bool ForceLogoutUser
        {
            get { return _ForceLogoutUser; }
            set { AGPVars.IsDirty = true; _ForceLogoutUser = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ForceLogoutUser")]
        [System.ComponentModel.DefaultValue("0")]
        public string ForceLogoutUser_Serialized { get { return ForceLogoutUser ? "1" : "0"; } set { ForceLogoutUser = value == "1"; } }
        [XmlIgnore]
        public bool ForceLogoutConcurrentUser
        {
            get { return _ForceLogoutConcurrentUser; }
            set { AGPVars.IsDirty = true; _ForceLogoutConcurrentUser = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ForceLogoutConcurrentUser")]
        [System.ComponentModel.DefaultValue("0")]
        public string ForceLogoutConcurrentUser_Serialized { get { return ForceLogoutConcurrentUser ? "1" : "0"; } set { ForceLogoutConcurrentUser = value == "1"; } }
        [XmlIgnore]
        public bool CheckLoginRetry
        {
            get { return _CheckLoginRetry; }
            set { AGPVars.IsDirty = true; _CheckLoginRetry = value; }
        }
        [JsonIgnore]
        [XmlAttribute("CheckLoginRetry")]
        [System.ComponentModel.DefaultValue("0")]
        public string CheckLoginRetry_Serialized { get { return CheckLoginRetry ? "1" : "0"; } set { CheckLoginRetry = value == "1"; } }
        /// <summary>
        /// The retry limit defaults to 3 attempts. The DefaultValue "3" keeps the attribute out of
        /// XML at that value.
        /// </summary>
        [XmlIgnore]
        public int UserProfileMaxRetry
        {
            get { return _UserProfileMaxRetry; }
            set { AGPVars.IsDirty = true; _UserProfileMaxRetry = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UserProfileMaxRetry")]
        [System.ComponentModel.DefaultValue("3")]
        public string UserProfileMaxRetry_Serialized { get { return UserProfileMaxRetry.ToString(); } set { UserProfileMaxRetry = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        /// <summary>
        /// The lockout value defaults to 20, matching DefaultValue "20".
        /// </summary>
        [XmlIgnore]
        public int UserProfileRetryLockout
        {
            get { return _UserProfileRetryLockout; }
            set { AGPVars.IsDirty = true; _UserProfileRetryLockout = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UserProfileRetryLockout")]
        [System.ComponentModel.DefaultValue("20")]
        public string UserProfileRetryLockout_Serialized { get { return UserProfileRetryLockout.ToString(); } set { UserProfileRetryLockout = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public bool ResetLoginRetry
        {
            get { return _ResetLoginRetry; }
            set { AGPVars.IsDirty = true; _ResetLoginRetry = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ResetLoginRetry")]
        [System.ComponentModel.DefaultValue("0")]
        public string ResetLoginRetry_Serialized { get { return ResetLoginRetry ? "1" : "0"; } set { ResetLoginRetry = value == "1"; } }
        [XmlIgnore]
        public bool CheckPasswordExpiry
        {
            get { return _CheckPasswordExpiry; }
            set { AGPVars.IsDirty = true; _CheckPasswordExpiry = value; }
        }
        [JsonIgnore]
        [XmlAttribute("CheckPasswordExpiry")]
        [System.ComponentModel.DefaultValue("0")]
        public string CheckPasswordExpiry_Serialized { get { return CheckPasswordExpiry ? "1" : "0"; } set { CheckPasswordExpiry = value == "1"; } }
        /// <summary>
        /// Password expiry defaults to 90, matching DefaultValue "90". An empty attribute still
        /// loads as 0, not 90.
        /// </summary>
        [XmlIgnore]
        public int UserProfilePasswordExpire
        {
            get { return _UserProfilePasswordExpire; }
            set { AGPVars.IsDirty = true; _UserProfilePasswordExpire = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UserProfilePasswordExpire")]
        [System.ComponentModel.DefaultValue("90")]
        public string UserProfilePasswordExpire_Serialized { get { return UserProfilePasswordExpire.ToString(); } set { UserProfilePasswordExpire = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }

        [XmlIgnore] 
        public bool SetPasswordExpired
        {
            get { return _SetPasswordExpired; }
            set { AGPVars.IsDirty = true; _SetPasswordExpired = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SetPasswordExpired")]
        [System.ComponentModel.DefaultValue("0")]
        public string SetPasswordExpired_Serialized { get { return SetPasswordExpired ? "1" : "0"; } set { SetPasswordExpired = value == "1"; } }

        [XmlIgnore]
        public bool ResendRegisterEmail
        {
            get { return _ResendRegisterEmail; }
            set { AGPVars.IsDirty = true; _ResendRegisterEmail = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ResendRegisterEmail")]
        [System.ComponentModel.DefaultValue("0")]
        public string ResendRegisterEmail_Serialized { get { return ResendRegisterEmail ? "1" : "0"; } set { ResendRegisterEmail = value == "1"; } }

        [XmlIgnore]
        public bool AuditTrailToDB
        {
            get { return _AuditTrailToDB; }
            set { AGPVars.IsDirty = true; _AuditTrailToDB = value; }
        }
        [JsonIgnore]
        [XmlAttribute("AuditTrailToDB")]
        [System.ComponentModel.DefaultValue("0")]
        public string AuditTrailToDB_Serialized { get { return AuditTrailToDB ? "1" : "0"; } set { AuditTrailToDB = value == "1"; } }
        [XmlAttribute("AuditTrailTable")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailTable
        {
            get { return _AuditTrailTable; }
            set { AGPVars.IsDirty = true; _AuditTrailTable = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldDateTime")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldDateTime
        {
            get { return _AuditTrailFieldDateTime; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldDateTime = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldScript")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldScript
        {
            get { return _AuditTrailFieldScript; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldScript = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldUser")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldUser
        {
            get { return _AuditTrailFieldUser; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldUser = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldAction")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldAction
        {
            get { return _AuditTrailFieldAction; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldAction = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldTable")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldTable
        {
            get { return _AuditTrailFieldTable; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldTable = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldField")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldField
        {
            get { return _AuditTrailFieldField; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldKeyValue")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldKeyValue
        {
            get { return _AuditTrailFieldKeyValue; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldKeyValue = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldOldValue")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldOldValue
        {
            get { return _AuditTrailFieldOldValue; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldOldValue = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("AuditTrailFieldNewValue")]
        [System.ComponentModel.DefaultValue("")]
        public string AuditTrailFieldNewValue
        {
            get { return _AuditTrailFieldNewValue; }
            set { AGPVars.IsDirty = true; _AuditTrailFieldNewValue = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogTableName")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogTableName
        {
            get { return _ExportLogTableName; }
            set { AGPVars.IsDirty = true; _ExportLogTableName = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogDateTimeField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogDateTimeField
        {
            get { return _ExportLogDateTimeField; }
            set { AGPVars.IsDirty = true; _ExportLogDateTimeField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogUserField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogUserField
        {
            get { return _ExportLogUserField; }
            set { AGPVars.IsDirty = true; _ExportLogUserField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogExportTypeField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogExportTypeField
        {
            get { return _ExportLogExportTypeField; }
            set { AGPVars.IsDirty = true; _ExportLogExportTypeField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogTableField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogTableField
        {
            get { return _ExportLogTableField; }
            set { AGPVars.IsDirty = true; _ExportLogTableField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogKeyValueField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogKeyValueField
        {
            get { return _ExportLogKeyValueField; }
            set { AGPVars.IsDirty = true; _ExportLogKeyValueField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogFilenameField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogFilenameField
        {
            get { return _ExportLogFilenameField; }
            set { AGPVars.IsDirty = true; _ExportLogFilenameField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogFileIdField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogFileIdField
        {
            get { return _ExportLogFileIdField; }
            set { AGPVars.IsDirty = true; _ExportLogFileIdField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ExportLogRequestField")]
        [System.ComponentModel.DefaultValue("")]
        public string ExportLogRequestField
        {
            get { return _ExportLogRequestField; }
            set { AGPVars.IsDirty = true; _ExportLogRequestField = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public int ExportFilesExpiryTime
        {
            get { return _ExportFilesExpiryTime; }
            set { AGPVars.IsDirty = true; _ExportFilesExpiryTime = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ExportFilesExpiryTime")]
        [System.ComponentModel.DefaultValue("0")]
        public string ExportFilesExpiryTime_Serialized { get { return ExportFilesExpiryTime.ToString(); } set { ExportFilesExpiryTime = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        /// <summary>
        /// The remote URL is encrypted in XML through GitRemoteUrl_Serialized and kept plain in
        /// memory.
        /// </summary>
        [XmlIgnore]
        public string GitRemoteUrl
        {
            get { return _GitRemoteUrl; }
            set { AGPVars.IsDirty = true; _GitRemoteUrl = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [JsonIgnore]
        [XmlAttribute("GitRemoteUrl")]
        [System.ComponentModel.DefaultValue("")]
        public string GitRemoteUrl_Serialized { get { return common.EncryptField(GitRemoteUrl); } set { GitRemoteUrl = common.DecryptField(value); } }
        [XmlIgnore]
        public string GitUserName
        {
            get { return _GitUserName; }
            set { AGPVars.IsDirty = true; _GitUserName = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// Unlike GitRemoteUrl_Serialized, this and GitPassword_Serialized carry no JsonIgnore.
        /// Newtonsoft writes the encrypted form to JSON next to the plain GitUserName, and reading
        /// JSON assigns both.
        /// </summary>
        [XmlAttribute("GitUserName")]
        [System.ComponentModel.DefaultValue("")]
        public string GitUserName_Serialized { get { return common.EncryptField(GitUserName); } set { GitUserName = common.DecryptField(value); } }
        [XmlIgnore]
        public string GitPassword
        {
            get { return _GitPassword; }
            set { AGPVars.IsDirty = true; _GitPassword = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("GitPassword")]
        [System.ComponentModel.DefaultValue("")]
        public string GitPassword_Serialized { get { return common.EncryptField(GitPassword); } set { GitPassword = common.DecryptField(value); } }
        /// <summary>
        /// Window handle kept at runtime only. Both serializers skip it.
        /// </summary>
        [JsonIgnore] [XmlIgnore] public int MainFormHandle { get; set; }
        /// <summary>
        /// True as soon as any table in the main database has TblGenReport set. The scan stops at
        /// the first such table, and an empty table list gives false.
        /// </summary>
        [XmlIgnore]
        public bool GenReports
        {
            get
            {
                // The loop walks DB._Tables directly, with no null check on DB here.
                // UseFullCalendar below does use DB?.
                foreach (AGPTable tbl in DB._Tables)
                    if (tbl.TblGenReport) return true;
                return false;
            }
        }
        [XmlAttribute("ReportsTbl")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsTbl
        {
            get { return _ReportsTbl; }
            set { AGPVars.IsDirty = true; _ReportsTbl = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsReportNameFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsReportNameFld
        {
            get { return _ReportsReportNameFld; }
            set { AGPVars.IsDirty = true; _ReportsReportNameFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsReportTypeFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsReportTypeFld
        {
            get { return _ReportsReportTypeFld; }
            set { AGPVars.IsDirty = true; _ReportsReportTypeFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsFilterNameFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsFilterNameFld
        {
            get { return _ReportsFilterNameFld; }
            set { AGPVars.IsDirty = true; _ReportsFilterNameFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsUserNameFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsUserNameFld
        {
            get { return _ReportsUserNameFld; }
            set { AGPVars.IsDirty = true; _ReportsUserNameFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsDateTimeFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsDateTimeFld
        {
            get { return _ReportsDateTimeFld; }
            set { AGPVars.IsDirty = true; _ReportsDateTimeFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsUrlFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsUrlFld
        {
            get { return _ReportsUrlFld; }
            set { AGPVars.IsDirty = true; _ReportsUrlFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsIpFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsIpFld
        {
            get { return _ReportsIpFld; }
            set { AGPVars.IsDirty = true; _ReportsIpFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("ReportsParmsFld")]
        [System.ComponentModel.DefaultValue("")]
        public string ReportsParmsFld
        {
            get { return _ReportsParmsFld; }
            set { AGPVars.IsDirty = true; _ReportsParmsFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        
        
        [XmlAttribute("JavaScripts")]
        [System.ComponentModel.DefaultValue("")]
        public string JavaScripts
        {
            get { return _JavaScripts; }
            set { AGPVars.IsDirty = true; _JavaScripts = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("StyleSheets")]
        [System.ComponentModel.DefaultValue("")]
        public string StyleSheets
        {
            get { return _StyleSheets; }
            set { AGPVars.IsDirty = true; _StyleSheets = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool Composer
        {
            get { return _Composer; }
            set { AGPVars.IsDirty = true; _Composer = value; }
        }
        [JsonIgnore]
        [XmlAttribute("Composer")]
        [System.ComponentModel.DefaultValue("1")]
        public string Composer_Serialized { get { return Composer ? "1" : "0"; } set { Composer = value == "1"; } }
        [XmlIgnore]
        public bool Restore
        {
            get { return _Restore; }
            set { AGPVars.IsDirty = true; _Restore = value; }
        }
        [JsonIgnore]
        [XmlAttribute("Restore")]
        [System.ComponentModel.DefaultValue("0")]
        public string Restore_Serialized { get { return Restore ? "1" : "0"; } set { Restore = value == "1"; } }
        [XmlAttribute("Require")]
        [System.ComponentModel.DefaultValue("")]
        public string Require
        {
            get { return _Require; }
            set { AGPVars.IsDirty = true; _Require = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("BrandHref")]
        [System.ComponentModel.DefaultValue("")]
        public string BrandHref
        {
            get { return _BrandHref; }
            set { AGPVars.IsDirty = true; _BrandHref = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool WebPushAnonymous
        {
            get { return _WebPushAnonymous; }
            set { AGPVars.IsDirty = true; _WebPushAnonymous = value; }
        }
        [JsonIgnore]
        [XmlAttribute("WebPushAnonymous")]
        [System.ComponentModel.DefaultValue("0")]
        public string WebPushAnonymous_Serialized { get { return WebPushAnonymous ? "1" : "0"; } set { WebPushAnonymous = value == "1"; } }
        [XmlIgnore]
        public bool UseWebPushNotification
        {
            get { return _UseWebPushNotification; }
            set { AGPVars.IsDirty = true; _UseWebPushNotification = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseWebPushNotification")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseWebPushNotification_Serialized { get { return UseWebPushNotification ? "1" : "0"; } set { UseWebPushNotification = value == "1"; } }
        [XmlAttribute("SubscriptionTable")]
        [System.ComponentModel.DefaultValue("")]
        public string SubscriptionTable
        {
            get { return _SubscriptionTable; }
            set { AGPVars.IsDirty = true; _SubscriptionTable = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SubscriptionFieldId")]
        [System.ComponentModel.DefaultValue("")]
        public string SubscriptionFieldId
        {
            get { return _SubscriptionFieldId; }
            set { AGPVars.IsDirty = true; _SubscriptionFieldId = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SubscriptionFieldUser")]
        [System.ComponentModel.DefaultValue("")]
        public string SubscriptionFieldUser
        {
            get { return _SubscriptionFieldUser; }
            set { AGPVars.IsDirty = true; _SubscriptionFieldUser = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SubscriptionFieldEndpoint")]
        [System.ComponentModel.DefaultValue("")]
        public string SubscriptionFieldEndpoint
        {
            get { return _SubscriptionFieldEndpoint; }
            set { AGPVars.IsDirty = true; _SubscriptionFieldEndpoint = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SubscriptionFieldPublicKey")]
        [System.ComponentModel.DefaultValue("")]
        public string SubscriptionFieldPublicKey
        {
            get { return _SubscriptionFieldPublicKey; }
            set { AGPVars.IsDirty = true; _SubscriptionFieldPublicKey = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SubscriptionFieldAuthToken")]
        [System.ComponentModel.DefaultValue("")]
        public string SubscriptionFieldAuthToken
        {
            get { return _SubscriptionFieldAuthToken; }
            set { AGPVars.IsDirty = true; _SubscriptionFieldAuthToken = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SubscriptionFieldContentEncoding")]
        [System.ComponentModel.DefaultValue("")]
        public string SubscriptionFieldContentEncoding
        {
            get { return _SubscriptionFieldContentEncoding; }
            set { AGPVars.IsDirty = true; _SubscriptionFieldContentEncoding = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("PushServerPublicKey")]
        [System.ComponentModel.DefaultValue("")]
        public string PushServerPublicKey
        {
            get { return _PushServerPublicKey; }
            set { AGPVars.IsDirty = true; _PushServerPublicKey = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("PushServerPrivateKey")]
        [System.ComponentModel.DefaultValue("")]
        public string PushServerPrivateKey
        {
            get { return _PushServerPrivateKey; }
            set { AGPVars.IsDirty = true; _PushServerPrivateKey = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// The time limit defaults to 300, matching DefaultValue "300".
        /// </summary>
        [XmlIgnore]
        public int SendPushNotificationTimeLimit
        {
            get { return _SendPushNotificationTimeLimit; }
            set { AGPVars.IsDirty = true; _SendPushNotificationTimeLimit = value; }
        }
        [JsonIgnore]
        [XmlAttribute("SendPushNotificationTimeLimit")]
        [System.ComponentModel.DefaultValue("300")]
        public string SendPushNotificationTimeLimit_Serialized { get { return SendPushNotificationTimeLimit.ToString(); } set { SendPushNotificationTimeLimit = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); } }
        [XmlIgnore]
        public bool UseTwoFactorAuthentication
        {
            get { return _UseTwoFactorAuthentication; }
            set { AGPVars.IsDirty = true; _UseTwoFactorAuthentication = value; }
        }
        [JsonIgnore]
        [XmlAttribute("UseTwoFactorAuthentication")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseTwoFactorAuthentication_Serialized { get { return UseTwoFactorAuthentication ? "1" : "0"; } set { UseTwoFactorAuthentication = value == "1"; } }
        [XmlIgnore]
        public bool ForceTwoFactorAuthentication
        {
            get { return _ForceTwoFactorAuthentication; }
            set { AGPVars.IsDirty = true; _ForceTwoFactorAuthentication = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ForceTwoFactorAuthentication")]
        [System.ComponentModel.DefaultValue("0")]
        public string ForceTwoFactorAuthentication_Serialized { get { return ForceTwoFactorAuthentication ? "1" : "0"; } set { ForceTwoFactorAuthentication = value == "1"; } }
        [XmlIgnore]
        public bool ResetUserSecret
        {
            get { return _ResetUserSecret; }
            set { AGPVars.IsDirty = true; _ResetUserSecret = value; }
        }
        [JsonIgnore]
        [XmlAttribute("ResetUserSecret")]
        [System.ComponentModel.DefaultValue("0")]
        public string ResetUserSecret_Serialized { get { return ResetUserSecret ? "1" : "0"; } set { ResetUserSecret = value == "1"; } }
        [XmlAttribute("NpmPackages")]
        [System.ComponentModel.DefaultValue("")]
        public string NpmPackages
        {
            get { return _NpmPackages; }
            set { AGPVars.IsDirty = true; _NpmPackages = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("TwoFactorAuthenticationType")]
        [System.ComponentModel.DefaultValue("")]
        public string TwoFactorAuthenticationType
        {
            get { return _TwoFactorAuthenticationType; }
            set { AGPVars.IsDirty = true; _TwoFactorAuthenticationType = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlAttribute("SecPhoneFld")]
        [System.ComponentModel.DefaultValue("")]
        public string SecPhoneFld
        {
            get { return _SecPhoneFld; }
            set { AGPVars.IsDirty = true; _SecPhoneFld = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        [XmlIgnore]
        public bool DisablePasswordChecking
        {
            get { return _DisablePasswordChecking; }
            set { AGPVars.IsDirty = true; _DisablePasswordChecking = value; }
        }
        [JsonIgnore]
        [XmlAttribute("DisablePasswordChecking")]
        [System.ComponentModel.DefaultValue("0")]
        public string DisablePasswordChecking_Serialized { get { return DisablePasswordChecking ? "1" : "0"; } set { DisablePasswordChecking = value == "1"; } }
        [XmlAttribute("AdminOtpAccount")]
        [System.ComponentModel.DefaultValue("")]
        public string AdminOtpAccount
        {
            get { return _AdminOtpAccount; }
            set { AGPVars.IsDirty = true; _AdminOtpAccount = (String.IsNullOrEmpty(value) ? String.Empty : value); }
        }
        /// <summary>
        /// True when any main-database table has a TblReportType exactly equal to "calendar"
        /// (case-sensitive). A null DB gives false through the ?? fallback.
        /// </summary>
        [XmlIgnore]
        public bool UseFullCalendar => DB?._Tables.Any(t => t.TblReportType == "calendar") ?? false;

        // Backing fields
        private bool _MultiLanguage = false, _AppExportMenu = false, _Cache = true, _OutputNameLCase = false, _TblAltColor = true;
        /// <summary>
        /// Every default below must match the DefaultValue on its _Serialized property.
        /// XmlSerializer omits a value equal to DefaultValue and never calls the setter for a
        /// missing attribute, so a mismatch would reload a saved default as this initializer
        /// instead.
        /// </summary>
        private string _DefaultLanguageFile = String.Empty, _LanguageFiles = String.Empty, _AppCssFolder = String.Empty, _AppChartCssFile = String.Empty,
            _AppRelatedProject = String.Empty, _SQLQuote = String.Empty, _CharSet = String.Empty, _CSS = String.Empty,
            _OutputNameType = String.Empty, _OutputNameExt = String.Empty;
        private int _AppCompatVersion = 0, _CodePage = 0, _BodyLeftMargin = 0, _BodyTopMargin = 0, _HeaderHeight = 0,
            _TblPadding = 0, _TblBorder = 0, _TblSpacing = 0;
        private string _BodyTitle = String.Empty, _BodyFont = String.Empty, _BodySize = String.Empty, _BodyBgColor = String.Empty,
            _BodyTextColor = String.Empty, _BodyLnkColor = String.Empty, _BodyVLnkColor = String.Empty, _BodyALnkColor = String.Empty;
        private string _DocType = String.Empty, _ApplicationTheme = String.Empty, _HeaderColor = String.Empty, _HeaderLogo = String.Empty,
            _MenuColor = String.Empty, _FooterColor = String.Empty, _FooterFontColor = String.Empty, _FooterText = String.Empty,
            _TblWidth = String.Empty, _TblBgColor = String.Empty, _TblHdrFontColor = String.Empty, _TblHdrColor = String.Empty,
            _TblAltColor1 = String.Empty, _TblAltColor2 = String.Empty, _Template = String.Empty, _Destination = String.Empty;
        private string _SecType = String.Empty, _SecLoginID = String.Empty, _SecPasswd = String.Empty, _SecTbl = String.Empty,
            _SecLoginIDFld = String.Empty, _SecPasswdFld = String.Empty, _SecEmailFld = String.Empty, _UserPhotoFld = String.Empty,
            _RegisterReturnPage = String.Empty, _SecRegisterActivateFld = String.Empty, _SecSenderEmail = String.Empty,
            _SmtpServer = String.Empty, _SmtpSecureOption = String.Empty;
        private bool _SecForgetPwdPage = false, _SecChangePwdPage = false, _SecChangeEmail = false, _SecRegisterPage = false,
            _RegisterMultiPage = false, _SecRegisterConfirm = false, _SecRegisterCaptcha = false, _SecLogInOutAuditTrail = false,
            _SecLoginCaptcha = false, _SecForgotPwdCaptcha = false, _SecChangePwdCaptcha = false, _SecRegisterActivate = false,
            _SecRegisterEmail = false, _SecRegisterAutoLogin = false, _ModalLogin = false, _ModalRegister = false,
            _ModalChangePassword = false, _ModalForgotPassword = false;
        /// <summary>
        /// Port 0 is the initial value and matches the serialized default "0".
        /// </summary>
        private long _SmtpServerPort = 0;
        private bool _MemoCRLFReplace = false, _SetLocale = false, _CGI = false, _UseMySqli = false;
        private int _TestWebServer = 0, _DefaultDateFormat = 0;
        private string _DateSeparator = String.Empty, _Locale = String.Empty, _CGIPath = "", _StartPage = String.Empty,
            _XMLEncoding = String.Empty, _HighlightColor = String.Empty, _SelectColor = String.Empty, _RptColColor = String.Empty,
            _RptGrpColor1 = String.Empty, _RptGrpColor2 = String.Empty, _RptGrpColor3 = String.Empty, _RptGrpColor4 = String.Empty,
            _RptGrpSummaryColor1 = String.Empty, _RptGrpSummaryColor2 = String.Empty, _RptGrpSummaryColor3 = String.Empty,
            _RptGrpSummaryColor4 = String.Empty, _RptPageTotalColor = String.Empty, _RptGrandTotalColor = String.Empty,
            _EditBackColor = String.Empty, _EditForeColor = String.Empty, _PagerBackColor = String.Empty, _FooterBackColor = String.Empty,
            _UploadPath = String.Empty, _UploadAllowedFileExt = String.Empty, _CssStyles = String.Empty, _AutoBrowseURL = String.Empty,
            _OtherGenList = String.Empty;
        private bool _UseCss = true, _AutoSync = true, _AutoBrowse = false, _OtherGen = true, _OtherExpanded = false,
            _DynamicLoadDB = false, _MD5Password = false, _CaseSensitivePassword = false, _ServerValidate = false, _ClientValidate = true;
        /// <summary>
        /// _GrpPerPage starts at 1 while the other counters start at 0. Its DefaultValue "1" relies
        /// on that.
        /// </summary>
        private int _RptIndent = 0, _RecPerPage = 0, _GrpPerPage = 1, _RecPerRow = 0, _SortType = 0, _PagerStyle = 0, _RepeatColumns = 0;
        private string _RecPerPageList = String.Empty, _GrpPerPageList = String.Empty, _ExportType = String.Empty,
            _BasicSearchType = String.Empty, _AppRootFolder = String.Empty, _RootRelativePath = String.Empty,
            _EmailComponent = String.Empty, _LogPath = String.Empty, _RecipientEmail = String.Empty,
            _SMTPServerUsername = String.Empty, _SMTPServerPassword = String.Empty, _FavIcon = String.Empty,
            _LoginOption = String.Empty, _MultiPageType = String.Empty;
        private bool _PrinterFriendly = false, _ExportHtml = false, _ExportWord = false, _ExportExcel = false, _ExportXml = false,
            _ExportCsv = false, _ExportEmail = false, _ExportPDF = false, _MultiDelete = false, _TopPageLink = false,
            _BottomPageLink = true, _ViewExport = false, _ListExport = false, _LinkOnLeft = false, _InlineDelete = false,
            _DetailViewPaging = false, _DetailEditPaging = false, _ModalSearch = false, _ModalAdd = false, _ModalEdit = false,
            _ModalUpdate = false, _ModalView = false, _DeleteUploadedFile = false, _ChartMenuItems = false, _BlankPage = false,
            _UseButtonsForLinks = false, _UseDropDownForAction = false, _UseDropDownForListOptions = false,
            _UseDropDownForExport = false, _CheckConcurrentUser = false, _ResetConcurrentUser = false, _ForceLogoutUser = false,
            _ForceLogoutConcurrentUser = false, _CheckLoginRetry = false, _ResetLoginRetry = false, _CheckPasswordExpiry = false,
            _SetPasswordExpired = false, _ResendRegisterEmail = false, _AuditTrailToDB = false;
        /// <summary>
        /// Each initializer here equals its DefaultValue string: 1, 20, 3, 20, 90 and 0.
        /// </summary>
        private int _ConcurrentUserSessionCount = 1, _UserProfileSessionTimeout = 20, _UserProfileMaxRetry = 3,
            _UserProfileRetryLockout = 20, _UserProfilePasswordExpire = 90, _ExportFilesExpiryTime = 0;
        private string _AuditTrailTable = String.Empty, _AuditTrailFieldDateTime = String.Empty, _AuditTrailFieldScript = String.Empty,
            _AuditTrailFieldUser = String.Empty, _AuditTrailFieldAction = String.Empty, _AuditTrailFieldTable = String.Empty,
            _AuditTrailFieldField = String.Empty, _AuditTrailFieldKeyValue = String.Empty, _AuditTrailFieldOldValue = String.Empty,
            _AuditTrailFieldNewValue = String.Empty;
        private string _ExportLogTableName = String.Empty, _ExportLogDateTimeField = String.Empty, _ExportLogUserField = String.Empty,
            _ExportLogExportTypeField = String.Empty, _ExportLogTableField = String.Empty, _ExportLogKeyValueField = String.Empty,
            _ExportLogFilenameField = String.Empty, _ExportLogFileIdField = String.Empty, _ExportLogRequestField = String.Empty;
        private string _GitRemoteUrl = String.Empty, _GitUserName = String.Empty, _GitPassword = String.Empty;
        private string _ReportsTbl = String.Empty, _ReportsReportNameFld = String.Empty, _ReportsReportTypeFld = String.Empty,
            _ReportsFilterNameFld = String.Empty, _ReportsUserNameFld = String.Empty, _ReportsDateTimeFld = String.Empty,
            _ReportsUrlFld = String.Empty, _ReportsIpFld = String.Empty, _ReportsParmsFld = String.Empty;
        private string _JavaScripts = String.Empty, _StyleSheets = String.Empty, _Require = String.Empty, _BrandHref = String.Empty;
        private bool _Composer = true, _Restore = false, _WebPushAnonymous = false, _UseWebPushNotification = false;
        private string _SubscriptionTable = String.Empty, _SubscriptionFieldId = String.Empty, _SubscriptionFieldUser = String.Empty,
            _SubscriptionFieldEndpoint = String.Empty, _SubscriptionFieldPublicKey = String.Empty, _SubscriptionFieldAuthToken = String.Empty,
            _SubscriptionFieldContentEncoding = String.Empty, _PushServerPublicKey = String.Empty, _PushServerPrivateKey = String.Empty;
        /// <summary>
        /// Must stay equal to the DefaultValue "300" on SendPushNotificationTimeLimit_Serialized.
        /// </summary>
        private int _SendPushNotificationTimeLimit = 300;
        private bool _UseTwoFactorAuthentication = false, _ForceTwoFactorAuthentication = false, _ResetUserSecret = false,
            _DisablePasswordChecking = false;
        private string _NpmPackages = String.Empty, _TwoFactorAuthenticationType = String.Empty, _SecPhoneFld = String.Empty,
            _AdminOtpAccount = String.Empty;

        // Project properties (dynamic mode)
        [JsonIgnore, XmlIgnore, ComVisible(false)]
        public List<AGProperty> Properties = [];

        /// <summary>
        /// Dynamic properties are stored in XML as a &lt;Properties&gt; element holding one CDATA
        /// section of JSON. JSON output skips this form; the Properties list itself also carries
        /// JsonIgnore.
        /// </summary>
        [JsonIgnore, XmlElement("Properties"), System.Runtime.InteropServices.ComVisible(false)]
        public XmlCDataSection Properties_Serialized
        {
            get
            {
                // Create an XmlDocument
                XmlDocument xmlDoc = new XmlDocument();

                // Convert property collection to CData format
                var settings = new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new BoolToStringConverter() }
                };
                // Each read builds a fresh XmlDocument only to create the CDATA node. The list is
                // written as JSON with BoolToStringConverter, which shapes how bool values appear
                // in the text.
                return xmlDoc.CreateCDataSection(JsonConvert.SerializeObject(Properties, settings));
            }
            // Loading replaces the whole Properties list with the deserialized one, dropping
            // entries that Settings.Load put there in the constructor.
            set { Properties = JsonConvert.DeserializeObject<List<AGProperty>>(value.Value) ; }
        }
        
        /// <summary>
        /// Returns the first dynamic property whose Id matches Name exactly (case-sensitive), or
        /// null if there is none. UseADOdb uses it for its override.
        /// </summary>
        internal AGProperty PropertyItem(string Name)
        {
            return Properties.Find(p => p.Id == Name) ;
        }
        /// <summary>
        /// Looks up a setting by name in three stages. It tries a public property of this class by
        /// reflection, then a dynamic AGProperty, then the stored settings. A stored setting found
        /// in the last stage is cached into Properties, so later calls hit the second stage.
        /// </summary>
        public object GetV(string Name)
        {
            // GetProperty finds properties only, not fields, and matches the name
            // case-sensitively. Names such as DB or Properties, which are fields, fall through to
            // the dynamic lookup.
            var propInfo = GetType().GetProperty(Name);
            if (propInfo != null)
            {
                // A typed property returns its boxed typed value, for example a bool for Cache.
                // Asking for Cache_Serialized instead returns "1" or "0".
                return propInfo.GetValue(this, null);
            }
            else
            {
                AGProperty property = Properties.Find(p => p.Id == Name) ;
                if (property != null)
                {
                    // Dynamic values are converted by common.cData according to the stored Type
                    // string, so callers receive that typed value, not the raw stored object.
                    return common.cData(property.Value, property.Type, true);
                }
                else
                {
                    // Names starting with "theme" in any casing are looked up in the Theme
                    // category; all others in Project. For example "ThemeColor" reads Theme, and
                    // "Color" reads Project.
                    var settingsCategory = !String.IsNullOrEmpty(Name) && Name.ToLowerInvariant().StartsWith("theme") ? "Theme" : "Project";
                    var type = Settings.LoadSettingType(settingsCategory, Name);
                    var value = Settings.LoadSettingValue(settingsCategory, Name);
                    // A setting with no recorded type is treated as a String.
                    if (String.IsNullOrEmpty(type)) 
                        type = "String";
                    // Only a non-empty stored value is cached. An empty or missing one returns
                    // String.Empty and adds nothing, so the settings store is queried again on the
                    // next call.
                    if (!String.IsNullOrEmpty(value))
                    {
                        property = new AGProperty();
                        property.Id = Name;
                        property.Type = type;
                        property.Value = value;
                        Properties.Add(property);
                        // The first lookup returns the raw string from Settings. Later lookups of
                        // the same name go through common.cData with the cached type.
                        return value;
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }
        }

        // Database
        [XmlElement("Database")]
        public AGPDatabase DB = new AGPDatabase();

        // Link databases
        [JsonIgnore] [XmlIgnore] public string curLinkDBName
        {
            // Name of the linked database whose DBSeq equals the current sequence. It gives an
            // empty string when none matches, for example before any link database has been
            // selected or added.
            get
            {
                var db = LinkDBs.Find(Db => Db.DBSeq == m_curDBSeq);
                return db != null ? db.DBID : String.Empty;
            }
        }
        /// <summary>
        /// Current linked-database sequence. LinkDBItem, LinkDBSeq and AddLinkDb set it;
        /// DeleteLinkDb does not change it.
        /// </summary>
        private int m_curDBSeq = 0;
        [JsonIgnore] [XmlIgnore] public string curLinkDBSeq { get { return m_curDBSeq.ToString(); } }
        [JsonIgnore] [XmlIgnore] public int LinkDBCount { get { return LinkDBs.Count; } }
        /// <summary>
        /// The list behind linked databases. XML writes each entry as a &lt;LinkDatabase&gt;
        /// element, and JSON writes the list under "LINKDBS".
        /// </summary>
        [JsonPropertyAttribute(PropertyName = "LINKDBS")]
        [XmlElement("LinkDatabase")]
        [ComVisible(false)]
        public List<AGPLinkDatabase> LinkDBs = [];
        /// <summary>
        /// Separate AGPDatabases object kept beside the list. Both serializers skip it.
        /// </summary>
        [JsonIgnore] [XmlIgnore] // For simple access to LinkDB
        public AGPDatabases LINKDBS = new ();
        /// <summary>
        /// Runtime-only error text. It is ignored by both serializers.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public string ProjErrDb = String.Empty;
        /// <summary>
        /// Matches on DBID exactly (case-sensitive).
        /// </summary>
        public bool LinkDBExist(string Index) { return LinkDBs.Exists(Db => Db.DBID == Index); }
        /// <summary>
        /// Finds a linked database by DBID and makes it current. A miss returns null and leaves the
        /// current sequence unchanged.
        /// </summary>
        public AGPLinkDatabase LinkDBItem(string Index)
        {
            var db = LinkDBs.Find(Db => Db.DBID == Index);
            if (db != null)
            {
                m_curDBSeq = db.DBSeq;
                return db;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Finds a linked database by its DBSeq value, not its list position. It makes the match
        /// current and returns null when no entry carries that number.
        /// </summary>
        public AGPLinkDatabase LinkDBSeq(int Index)
        {
            foreach (var db in LinkDBs)
            {
                if (db.DBSeq == Index)
                {
                    m_curDBSeq = db.DBSeq;
                    return db;
                }   
            }
            return null;
        }
        /// <summary>
        /// Appends a new linked database with the next sequence number and makes it current. A
        /// duplicate DBID adds nothing and records the error in ProjErr instead.
        /// </summary>
        public void AddLinkDb(string Name)
        {
            AGPLinkDatabase ldb = new AGPLinkDatabase();
            if (LinkDBExist(Name))
            {
                ProjErr = "database '" + Name + "' already exists!";
            }
            else
            {
                ProjErr = "";
                ldb.DBID = Name;
                // The sequence is count plus one. This relies on existing sequences being 1..n,
                // which DeleteLinkDb preserves. For example, with three links the new one gets 4.
                ldb.DBSeq = LinkDBs.Count + 1;
                m_curDBSeq = ldb.DBSeq;
                LinkDBs.Add(ldb);
            }
        }
        /// <summary>
        /// Removes the linked database with the given DBID and closes the gap in numbering. A
        /// missing name is ignored.
        /// </summary>
        public void DeleteLinkDb(string Index)
        {
            var linkDb = LinkDBs.Find(Db => Db.DBID == Index);
            if (linkDb != null)
            {
                int curDbSeq = linkDb.DBSeq;
                // Every entry numbered at or above the removed one is lowered by one, including
                // the removed entry itself, which is then dropped. Example: sequences 1, 2, 3 with
                // 2 removed become 1, 2.
                foreach (var Db in LinkDBs)
                {
                    if (Db.DBSeq >= curDbSeq)
                        Db.DBSeq--;
                }
                LinkDBs.Remove(linkDb);
            }
        }
        
        // Extensions
        [JsonConverter(typeof(ExtensionsConverter))]
        [JsonPropertyAttribute(PropertyName = "Extensions")]
        [XmlElement("Extension")]
        [ComVisible(false)]
        public List<AGPExtension> _Extensions = new List<AGPExtension>() ;
        /// <summary>
        /// AGPExtensions object kept beside the list. Both serializers skip it.
        /// </summary>
        [JsonIgnore] [XmlIgnore]
        public AGPExtensions Extensions = new ();
        [JsonIgnore] [XmlIgnore] public string CurrentExtensionName { get { return m_CurrentExtName; } }
        [JsonIgnore] [XmlIgnore] public int CurrentExtensionSequence { get { return m_CurrentExtSeq; } }
        [JsonIgnore] [XmlIgnore] public int ExtensionCount { get { return _Extensions.Count; } }
        private string m_CurrentExtName = String.Empty;
        private int m_CurrentExtSeq = 0;

        /// <summary>
        /// Matches on Name exactly (case-sensitive).
        /// </summary>
        public bool ExtensionExist(string Index) { return _Extensions.Exists(Ext => Ext.Name == Index); }
        /// <summary>
        /// Finds an extension by name, makes it current by recording its name and Seq, and returns
        /// null on a miss.
        /// </summary>
        public AGPExtension ExtensionItem(string Index) 
        { 
            AGPExtension retVal = _Extensions.Find(Ext => Ext.Name == Index);
            if (retVal != null)
            {
                m_CurrentExtName = retVal.Name;
                m_CurrentExtSeq = retVal.Seq;
                return retVal;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// This overload is positional, not by Seq: 1 means the first list entry. Values outside
        /// 1..count return null and leave the current extension unchanged.
        /// </summary>
        public AGPExtension ExtensionItem(int Index) 
        {
            if (Index < 1 || Index > _Extensions.Count) return null;
            AGPExtension retVal = _Extensions.ElementAt(Index - 1);
            m_CurrentExtName = retVal.Name;
            m_CurrentExtSeq = retVal.Seq;
            return retVal;
        }
        /// <summary>
        /// Finds an extension by its Seq value and makes it current. Use ExtensionItem(int) when
        /// the list position is wanted instead.
        /// </summary>
        public AGPExtension ExtensionSeq(int Index)
        {
            AGPExtension retVal = _Extensions.Find(Ext => Ext.Seq == Index);
            if (retVal != null)
            {
                m_CurrentExtName = retVal.Name;
                m_CurrentExtSeq = retVal.Seq;
                return retVal;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Adds an extension or selects an existing one. In both cases it becomes current and the
        /// method returns true. Only an empty name is refused.
        /// </summary>
        public bool AddExtension(string Name)
        {
            // Only the empty string is refused here; this comparison does not catch null.
            if (Name == String.Empty) return false;
            if (ExtensionExist(Name))
            {
                var ext = ExtensionItem(Name);
                m_CurrentExtName = ext.Name;
                m_CurrentExtSeq = ext.Seq;
                return true;
            }
            var Ext = new AGPExtension();
            Ext.Name = Name;
            // A new extension gets count plus one. For example, two existing extensions make the
            // new one 3.
            Ext.Seq = _Extensions.Count + 1;
            m_CurrentExtName = Ext.Name;
            m_CurrentExtSeq = Ext.Seq;
            _Extensions.Add(Ext);
            return true;
        }
        /// <summary>
        /// Removes an extension by name and renumbers the rest. It returns false for an empty name
        /// or an unknown one, and otherwise the result of List.Remove.
        /// </summary>
        public bool DeleteExtension(string Index)
        {
            if (String.IsNullOrEmpty(Index)) return false;
            if (!ExtensionExist(Index)) return false;
            var ext = ExtensionItem(Index);
            int seq = ext.Seq;
            // Lowers each Seq at or above the removed one, as DeleteLinkDb does, so numbering
            // stays 1..n. The current extension name and sequence are not updated.
            foreach (var Ext in _Extensions)
            {
                if (Ext.Seq >= seq)
                    Ext.Seq--;
            }
            return _Extensions.Remove(ext) ;
        }

        // Master/Detail tables
        [JsonIgnore] [XmlIgnore] public int curMasterDetailSeq { get { return m_curMdSeq; } }
        /// <summary>
        /// Current master/detail sequence. Only MasterDetailItem, AddMasterDetail and
        /// DeleteMasterDetail change it.
        /// </summary>
        private int m_curMdSeq = 0;
        /// <summary>
        /// Each link is written as a &lt;MasterDetail&gt; element. The list has no JsonIgnore, so
        /// JSON includes it too.
        /// </summary>
        [XmlElement("MasterDetail")]
        [ComVisible(false)]
        public List<AGPMasterDetail> MasterDetails = [];
        [JsonIgnore] [XmlIgnore] public int MasterDetailCount { get { return MasterDetails.Count; } }
        /// <summary>
        /// A pair matches only when both table names are equal exactly (case-sensitive) and in the
        /// same roles.
        /// </summary>
        public bool MasterDetailExist(string MasterTable, string DetailTable)
        {
            foreach (var Rm in MasterDetails)
            {
                if (Rm.MasterTable == MasterTable && Rm.DetailTable == DetailTable) return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the link for a master/detail pair and makes its Seq current, or returns null if
        /// the pair is absent.
        /// </summary>
        public AGPMasterDetail MasterDetailItem(string MasterTable, string DetailTable)
        {
            foreach (var Rm in MasterDetails)
            {
                if (Rm.MasterTable == MasterTable && Rm.DetailTable == DetailTable)
                {
                    m_curMdSeq = Rm.Seq;
                    return Rm;
                }
            }
            return null;
        }
        /// <summary>
        /// Looks up by Seq without changing the current link, unlike MasterDetailItem.
        /// </summary>
        public AGPMasterDetail MasterDetailSeq(int Index)
        {
            foreach (var Rm in MasterDetails)
            {
                if (Rm.Seq == Index) return Rm;
            }
            return null;
        }
        /// <summary>
        /// Master table of the current link, found by matching Seq. It is empty when no link
        /// carries that Seq.
        /// </summary>
        [JsonIgnore] [XmlIgnore] public string curMasterTable
        {
            get
            {
                foreach (var Rm in MasterDetails)
                {
                    if (Rm.Seq == curMasterDetailSeq) return Rm.MasterTable;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Detail table of the current link, found the same way as curMasterTable.
        /// </summary>
        [JsonIgnore] [XmlIgnore] public string curDetailTable
        {
            get
            {
                foreach (var Rm in MasterDetails)
                {
                    if (Rm.Seq == curMasterDetailSeq) return Rm.DetailTable;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Adds a master/detail pair or selects an existing one, and makes it current. It returns
        /// false only when either table name is null or empty.
        /// </summary>
        public bool AddMasterDetail(string MasterTable, string DetailTable)
        {
            AGPMasterDetail Rm;
            if (String.IsNullOrEmpty(MasterTable) || String.IsNullOrEmpty(DetailTable)) return false;
            // An existing pair is made current and reported as success without a new entry.
            if (MasterDetailExist(MasterTable, DetailTable))
            {
                Rm = MasterDetailItem(MasterTable, DetailTable);
                m_curMdSeq = Rm.Seq;
                Rm = null;
                return true;
            }
            Rm = new AGPMasterDetail();
            Rm.MasterTable = MasterTable;
            Rm.DetailTable = DetailTable;
            // The new link takes count plus one before being added. CheckMasterDetailSequence then
            // re-sorts and renumbers the list in case earlier numbers were out of order.
            Rm.Seq = MasterDetailCount + 1;
            m_curMdSeq = Rm.Seq;
            MasterDetails.Add(Rm);
            CheckMasterDetailSequence();
            return true;
        }
        /// <summary>
        /// Removes a master/detail pair. It returns false when either name is empty or the pair
        /// does not exist.
        /// </summary>
        public bool DeleteMasterDetail(string MasterTable, string DetailTable)
        {
            if (String.IsNullOrEmpty(MasterTable) || String.IsNullOrEmpty(DetailTable)) return false;
            if (MasterDetailExist(MasterTable, DetailTable))
            {
                var md = MasterDetailItem(MasterTable, DetailTable);
                int seq = md.Seq;
                foreach (var Rm in MasterDetails)
                {
                    if (Rm.Seq >= seq)
                        md.Seq--;
                }
                MasterDetails.Remove(md);
                // After removal, the list is sorted by Seq and renumbered 1..n. This is what
                // leaves the remaining links with contiguous numbers.
                CheckMasterDetailSequence();
                // Clamps the current sequence so it never points past the last link. For example,
                // if the current sequence was 4 and three links remain, it becomes 3. When the
                // list empties it becomes 0.
                if (m_curMdSeq > MasterDetailCount) m_curMdSeq = MasterDetailCount;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sorts links by Seq and rewrites each Seq to its 1-based position, so gaps and duplicates
        /// collapse. Example: Seq values 2, 5, 5 become 1, 2, 3.
        /// </summary>
        public void CheckMasterDetailSequence()
        {
            // List.Sort is not stable. Two links that share a Seq may come out in either order
            // before renumbering.
            MasterDetails.Sort((x, y) => x.Seq.CompareTo(y.Seq));
            
            for (int i = 0; i < MasterDetailCount; i++)
            {
                var Rm = MasterDetails[i];
                if (Rm.Seq != (i + 1))
                    Rm.Seq = (i + 1);
            }
        }

        // Custom scripts
        [JsonIgnore] [XmlIgnore] public int curScriptSeq { get { return m_curScriptSeq; } }
        /// <summary>
        /// Current script sequence. ScriptItem and the existing-script path of AddScript set it.
        /// </summary>
        private int m_curScriptSeq = 0;
        /// <summary>
        /// Scripts are written as &lt;CustomScript&gt; elements. The list has no JsonIgnore, so
        /// JSON includes it as well.
        /// </summary>
        [XmlElement("CustomScript")]
        [ComVisible(false)]
        public List<AGPCustomScript> CustomScripts = [];
        [JsonIgnore] [XmlIgnore] public int ScriptCount { get { return CustomScripts.Count; } }
        /// <summary>
        /// Reports whether a script with this identity exists. Type, code type and name compare
        /// case-insensitively, the control id compares through SameScriptCtrlID, and the two keys
        /// compare exactly. Nulls count as empty strings.
        /// </summary>
        public bool ScriptExist(string ScriptType, string CodeType, string Name, string CtrlID, string L1Key, string L2Key)
        {
            string type = ScriptType ?? String.Empty;
            string code = CodeType ?? String.Empty;
            string name = Name ?? String.Empty;
            string id = string.Empty, L1 = string.Empty, L2 = string.Empty;
            // For a "global" code type, the control id and both keys are ignored. They are forced
            // to empty on both sides, so global scripts match on type, code type and name alone.
            if (code.ToLowerInvariant() != "global")
            {
                id = CtrlID ?? String.Empty;
                L1 = L1Key ?? String.Empty;
                L2 = L2Key ?? String.Empty;
            }
            foreach (var S in CustomScripts)
            {
                string type2 = S.ScriptType ?? String.Empty;
                string code2 = S.ScriptCodeType ?? String.Empty;
                string name2 = S.ScriptName ?? String.Empty;
                string id2 = String.Empty, L12 = String.Empty, L22 = String.Empty;
                if (code2.ToLowerInvariant() != "global")
                {
                    id2 = S.ScriptCtrlID ?? String.Empty;
                    L12 = S.ScriptL1Key ?? String.Empty;
                    L22 = S.ScriptL2Key ?? String.Empty;
                }
                // The key comparisons are case-sensitive, unlike the name and type comparisons.
                // Two scripts that differ only in key casing are different scripts.
                if (type2.ToLowerInvariant() == type.ToLowerInvariant() && code2.ToLowerInvariant() == code.ToLowerInvariant() &&
                    name2.ToLowerInvariant() == name.ToLowerInvariant() && SameScriptCtrlID(id2, id) && L12 == L1 && L22 == L2)
                {
                    return true;
                }
                // Wildcard case: a "template" query with an empty name and an empty control id
                // matches any template script with the same code type and keys, whatever its name.
                // ScriptItem has no such clause, so it can return null where this method returns
                // true.
                if (type.ToLowerInvariant() == "template" && name == String.Empty && id == String.Empty)
                {
                    if (type2.ToLowerInvariant() == type.ToLowerInvariant() && code2.ToLowerInvariant() == code.ToLowerInvariant() &&
                        L12 == L1 && L22 == L2)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first script matching the same identity rules as ScriptExist, without the
        /// template wildcard, and makes its Seq current. It returns null on a miss.
        /// </summary>
        public AGPCustomScript ScriptItem(string ScriptType, string CodeType, string Name, string CtrlID, string L1Key, string L2Key)
        {
            string type = ScriptType ?? String.Empty;
            string code = CodeType ?? String.Empty;
            string name = Name ?? String.Empty;
            string id = String.Empty, L1 = String.Empty, L2 = String.Empty;
            if (code.ToLowerInvariant() != "global")
            {
                id = CtrlID ?? String.Empty;
                L1 = L1Key ?? String.Empty;
                L2 = L2Key ?? String.Empty;
            }
            foreach (var S in CustomScripts)
            {
                string type2 = S.ScriptType ?? String.Empty;
                string code2 = S.ScriptCodeType ?? String.Empty;
                string name2 = S.ScriptName ?? String.Empty;
                string id2 = String.Empty, L12 = String.Empty, L22 = String.Empty;
                if (code2.ToLowerInvariant() != "global")
                {
                    id2 = S.ScriptCtrlID ?? String.Empty;
                    L12 = S.ScriptL1Key ?? String.Empty;
                    L22 = S.ScriptL2Key ?? String.Empty;
                }
                if (type2.ToLowerInvariant() == type.ToLowerInvariant() && code2.ToLowerInvariant() == code.ToLowerInvariant() &&
                    name2.ToLowerInvariant() == name.ToLowerInvariant() && SameScriptCtrlID(id2, id) && L12 == L1 && L22 == L2)
                {
                    m_curScriptSeq = S.Seq;
                    return S;
                }
            }
            return null;
        }
        /// <summary>
        /// Both ids pass through common.ToPascalCase and are then lower-cased. Ids that differ only
        /// in casing, or in anything ToPascalCase folds together, count as the same control.
        /// </summary>
        private bool SameScriptCtrlID(string ctrlId1, string ctrlId2)
        {
            return common.ToPascalCase(ctrlId1).ToLowerInvariant() == common.ToPascalCase(ctrlId2).ToLower();
        }
        /// <summary>
        /// Looks up by Seq without changing the current script.
        /// </summary>
        public AGPCustomScript ScriptSeq(int Index)
        {
            foreach (var S in CustomScripts)
            {
                if (S.Seq == Index) return S;
            }
            return null;
        }
        /// <summary>
        /// Adds a script or selects an existing one. It returns false only when type, code type or
        /// name is empty after null-to-empty conversion.
        /// </summary>
        public bool AddScript(string ScriptType, string CodeType, string Name, string CtrlID, string L1Key, string L2Key)
        {
            string type = ScriptType ?? String.Empty;
            string code = CodeType ?? String.Empty;
            string name = Name ?? String.Empty;
            string id = CtrlID ?? String.Empty;
            string L1 = L1Key ?? String.Empty;
            string L2 = L2Key ?? String.Empty;
            if (type == String.Empty || code == String.Empty || name == String.Empty) return false;
            // An existing script only has its Seq made current. Nothing is added, and IsDirty is
            // not set.
            if (ScriptExist(type, code, name, id, L1, L2))
            {
                m_curScriptSeq = ScriptItem(type, code, name, id, L1, L2).Seq;
                return true;
            }
            AGPCustomScript S = new AGPCustomScript();
            S.ScriptType = type;
            S.ScriptCodeType = code;
            S.ScriptName = name;
            S.ScriptCtrlID = id;
            S.ScriptL1Key = L1;
            S.ScriptL2Key = L2;
            // The new script takes count plus one. It is appended without changing m_curScriptSeq
            // or setting IsDirty.
            S.Seq = ScriptCount + 1;
            CustomScripts.Add(S);
            return true;
        }
        /// <summary>
        /// Renames a level-one key across all scripts. Every script whose ScriptL1Key equals
        /// OldName exactly gets NewName. The result is true even when nothing matched; false means
        /// only that a name was empty.
        /// </summary>
        public bool ChangeScript(string OldName, string NewName)
        {
            if (String.IsNullOrEmpty(OldName) || String.IsNullOrEmpty(NewName)) return false;

            foreach (var script in CustomScripts)
            {
                if (script.ScriptL1Key == OldName)
                    script.ScriptL1Key = NewName ;
            }

            return true;
        }
        /// <summary>
        /// Removes a script by identity and renumbers those after it. It returns false for empty
        /// required parts or when no script matches.
        /// </summary>
        public bool DeleteScript(string ScriptType, string CodeType, string Name, string CtrlID, string L1Key, string L2Key)
        {
            string type = ScriptType ?? String.Empty;
            string code = CodeType ?? String.Empty;
            string name = Name ?? String.Empty;
            string id = CtrlID ?? String.Empty;
            string L1 = L1Key ?? String.Empty;
            string L2 = L2Key ?? String.Empty;
            if (type == String.Empty || code == String.Empty || name == String.Empty) return false;
            if (ScriptExist(type, code, name, id, L1, L2))
            {
                var script = ScriptItem(type, code, name, id, L1, L2);
                int seq = script.Seq;
                // Lowers every Seq at or above the removed one, including the removed script
                // itself. The survivors keep 1..n numbering.
                foreach (var S in CustomScripts)
                {
                    if (S.Seq >= seq)
                        S.Seq--;
                }
                CustomScripts.Remove(script);
                // Deletion sets IsDirty here directly, because List.Remove goes through no
                // property setter.
                AGPVars.IsDirty = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        // Menus
        [JsonIgnore] [XmlIgnore] public int MenuCount { get { return _Menus.Count; } }
        /// <summary>
        /// Menu entries, written as &lt;Menu&gt; elements in XML and as "Menus" in JSON. SortMenu
        /// replaces this list with a new instance, so held references to the old list go stale.
        /// </summary>
        [JsonPropertyAttribute(PropertyName = "Menus")]
        [XmlElement("Menu")]
        [ComVisible(false)]
        public List<AGPMenu> _Menus = new List<AGPMenu>();
        /// <summary>
        /// AGPMenus object kept beside the list. Both serializers skip it.
        /// </summary>
        [JsonIgnore] [XmlIgnore] public AGPMenus Menus = new AGPMenus();
        /// <summary>
        /// Largest MenuId in the list, or 0 when the list is empty. So the first auto-assigned id
        /// is 1.
        /// </summary>
        [XmlIgnore]
        private int MaxMenuId
        {
            get
            {
                int retVal = 0;
                foreach (var Menu in _Menus)
                {
                    if (Menu.MenuId > retVal) retVal = Menu.MenuId;
                }
                return retVal;
            }
        }
        /// <summary>
        /// Positional lookup: Id is a 1-based index into the list, not a MenuId. Use
        /// GetMenuItemById to look up by MenuId.
        /// </summary>
        public AGPMenu MenuItem(int Id) 
        { 
            if (Id < 1 || Id > _Menus.Count) return null;
            return _Menus.ElementAt(Id - 1);
        }
        public bool MenuHasId(int Id) { return _Menus.Exists(Menu => Menu.MenuId == Id); }
        public AGPMenu GetMenuItemById(int Id) { return _Menus.Find(Menu => Menu.MenuId == Id); }
        /// <summary>
        /// A table menu is identified by MenuSource plus MenuUrl among menus without a custom URL.
        /// Custom-URL menus never count as duplicates.
        /// </summary>
        public bool MenuHasTable(string Source, string Name) { return _Menus.Exists(Menu => Menu.MenuSource == Source && Menu.MenuUrl == Name && !Menu.MenuCustomUrl); }
        public AGPMenu GetMenuItemByTableName(string Source, string Name) { return _Menus.Find(Menu => Menu.MenuSource == Source && Menu.MenuUrl == Name && !Menu.MenuCustomUrl); }
        /// <summary>
        /// Adds one menu entry. It returns false when a table menu has no URL or repeats an
        /// existing source and URL pair. Custom-URL menus skip both checks.
        /// </summary>
        public bool AddMenu(int MenuId = -1, string MenuText = "",
                int MenuParentId = -1, bool MenuGroup = false,
                string MenuSource = "", string MenuExtUrl = "",
                int MenuAnonymous = 0, string MenuSecurity = "",
                string MenuUrl = "", bool MenuCustomUrl = false,
                int MenuLevel = 0, bool MenuShow = true,
                int MenuDisplayOrder = -1, string MenuIconClass = "", 
                bool MenuNavbar = false)
        {
            if (!MenuCustomUrl)
            {
                if (String.IsNullOrEmpty(MenuUrl))
                    return false;
                if (MenuHasTable(MenuSource, MenuUrl)) 
                    return false;
            }
            int Id = 0;
            // A negative or already-used id gets the next id after the largest. Example: ids 1, 2
            // and 5 exist and 2 is requested, so the new menu gets 6. A free id, including 0, is
            // used as given.
            if (MenuId <= -1 || MenuHasId(MenuId))
            {
                Id = MaxMenuId + 1;
            }
            else
            {
                Id = MenuId;
            }
            var _menu = new AGPMenu();
            _menu.MenuId = Id;
            _menu.MenuText = MenuText;
            _menu.MenuParentId = MenuParentId;
            _menu.MenuGroup = MenuGroup;
            _menu.MenuSource = MenuSource;
            _menu.MenuExtUrl = MenuExtUrl;
            _menu.MenuAnonymous = MenuAnonymous;
            _menu.MenuSecurity = MenuSecurity;
            _menu.MenuUrl = MenuUrl;
            _menu.MenuCustomUrl = MenuCustomUrl;
            _menu.MenuLevel = MenuLevel;
            _menu.MenuShow = MenuShow;
            _menu.MenuDisplayOrder = MenuDisplayOrder;
            _menu.MenuIconClass = MenuIconClass;
            _menu.MenuNavbar = MenuNavbar;
            _Menus.Add(_menu);
            return true;
        }
        /// <summary>
        /// Updates an existing menu in place; its MenuId cannot change. It returns false when the
        /// id is unknown, when a table menu has no URL, or when the custom-URL flag would flip.
        /// </summary>
        public bool ChangeMenu(int MenuId, string MenuText, int MenuParentId, bool MenuGroup,
                string MenuSource, string MenuExtUrl,
                int MenuAnonymous, string MenuSecurity,
                string MenuUrl, bool MenuCustomUrl,
                int MenuLevel, bool MenuShow,
                int MenuDisplayOrder, string MenuIconClass,
                bool MenuNavbar)
        {
            if (!MenuCustomUrl && String.IsNullOrEmpty(MenuUrl)) 
                return false;

            var Menu = GetMenuItemById(MenuId);
            if (Menu == null) 
                return false;

            // A menu cannot switch between a table menu and a custom URL here. That change needs a
            // delete and a fresh add.
            if (MenuCustomUrl != Menu.MenuCustomUrl) 
                return false;
                
            // The source and URL may be reused only by the menu being edited. Any other table menu
            // already holding them blocks the change.
            if (!Menu.MenuCustomUrl)
            {
                AGPMenu otherMenu = GetMenuItemByTableName(MenuSource, MenuUrl);
                if (otherMenu != null && otherMenu.MenuId != MenuId)
                    return false;
            }
            Menu.MenuText = MenuText;
            Menu.MenuParentId = MenuParentId;
            Menu.MenuGroup = MenuGroup;
            Menu.MenuSource = MenuSource;
            Menu.MenuExtUrl = MenuExtUrl;
            Menu.MenuAnonymous = MenuAnonymous;
            Menu.MenuSecurity = MenuSecurity;
            Menu.MenuUrl = MenuUrl;
            Menu.MenuCustomUrl = MenuCustomUrl;
            Menu.MenuLevel = MenuLevel;
            Menu.MenuShow = MenuShow;
            Menu.MenuDisplayOrder = MenuDisplayOrder;
            Menu.MenuIconClass = MenuIconClass;
            Menu.MenuNavbar = MenuNavbar;
            return true;
        }
        /// <summary>
        /// Removes a menu by MenuId, deletes its phrase, and moves its direct children to the top
        /// level. It returns false when no menu has that id.
        /// </summary>
        public bool DeleteMenu(int Id)
        {
            var itemToRemove = GetMenuItemById(Id);
            if (itemToRemove == null) 
                return false;

            int MenuIdToRemove = itemToRemove.MenuId;
            if (_Menus.Remove(itemToRemove))
            {
                // Phrase removal goes through AGPVars.PROJ.Language, the project held in AGPVars,
                // rather than this instance's Language field.
                AGPVars.PROJ.Language.DeleteMenuPhrase(MenuIdToRemove);
                // Only direct children get MenuParentId -1. Grandchildren keep their parent and so
                // stay under the promoted child.
                foreach (AGPMenu item in _Menus)
                {
                    if (item.MenuParentId == MenuIdToRemove)
                        item.MenuParentId = -1 ;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes every menu whose MenuSource equals Source exactly, through DeleteMenu, so
        /// phrases and children are handled each time. It returns false when nothing matched.
        /// </summary>
        public bool DeleteMenuBySource(string Source)
        {
            var menusToRemove = _Menus.FindAll(m => m.MenuSource == Source);
            if (menusToRemove.Count == 0) 
                return false;

            foreach (AGPMenu m in menusToRemove)
                DeleteMenu(m.MenuId) ;
            return true;
        }
        /// <summary>
        /// Deletes table menus for one table name that have an empty or null source. Menus from a
        /// named source or with a custom URL are kept.
        /// </summary>
        public bool DeleteMenuByTableName(string TableName)
        {
            var menusToRemove = _Menus.FindAll(m => !m.MenuCustomUrl && m.MenuUrl == TableName && String.IsNullOrEmpty(m.MenuSource));
            if (menusToRemove.Count == 0) 
                return false;

            foreach (AGPMenu m in menusToRemove)
                DeleteMenu(m.MenuId) ;
            return true;
        }
        /// <summary>
        /// Rebuilds the menu list in depth-first order: each parent is followed by its children,
        /// and siblings are ordered by MenuDisplayOrder. A menu whose parent id matches no menu is
        /// never reached and is left out of the new list.
        /// </summary>
        public void SortMenu()
        {
            Stack<AGPMenu> stmnu = new Stack<AGPMenu>();

            // Top-level menus are pushed in reverse display order, so the lowest order is popped
            // first. Example: orders 3, 1, 2 are pushed as 3, 2, 1, and the menu with order 1
            // comes out first. OrderBy is stable, so ties keep their list order.
            foreach (AGPMenu menu in _Menus.Where(x => x.MenuParentId == -1).OrderBy(y => y.MenuDisplayOrder).Reverse())
                stmnu.Push(menu);

            List<AGPMenu> menus = new List<AGPMenu>();
            while (stmnu.Any())
            {
                AGPMenu currentMenu = stmnu.Pop();
                // Children of the popped menu are pushed the same way. They are emitted right
                // after it and before its later siblings, giving pre-order traversal.
                foreach (AGPMenu menu in _Menus.Where(x => x.MenuParentId == currentMenu.MenuId).OrderBy(y=> y.MenuDisplayOrder).Reverse())
                    stmnu.Push(menu);
                
                menus.Add(currentMenu);
            }
            // The old list is discarded, not rewritten in place.
            _Menus = menus;
            return ;
        }

        // Phrases, locales and controls
        [JsonIgnore] [XmlElement("ProjectPhrase")] [ComVisible(false)]
        public List<AGPLanguage.AGProjectPhrase> ProjectPhrases = [];
        [JsonIgnore] [XmlElement("MenuPhrase")] [ComVisible(false)]
        public List<AGPLanguage.AGMenuPhrase> MenuPhrases = [];
        [JsonIgnore] [XmlElement("TablePhrase")] [ComVisible(false)]
        public List<AGPLanguage.AGTablePhrase> TablePhrases = [];
        [JsonIgnore] [XmlElement("ChartPhrase")] [ComVisible(false)]
        public List<AGPLanguage.AGChartPhrase> ChartPhrases = [];
        [JsonPropertyAttribute(PropertyName = "FieldPhrases")]
        [XmlElement("FieldPhrase")]
        [ComVisible(false)]
        public List<AGPLanguage.AGFieldPhrase> FieldPhrases = [];
        /// <summary>
        /// Locales are written as &lt;Locale&gt; elements in XML only.
        /// </summary>
        [JsonIgnore] [XmlElement("Locale")] [ComVisible(false)]
        public List<AGPLocale> Locales = [];
        /// <summary>
        /// Loaded controls. XmlSerializer skips them, but there is no JsonIgnore, so JSON output
        /// includes them. ControlItem, AddControl and DeleteControl work on this list.
        /// </summary>
        [XmlIgnore, ComVisible(false)]
        public List<AGPControl> Controls = [];
        /// <summary>
        /// Metadata from the last LoadControls call that used this dictionary: date, version, desc
        /// and author.
        /// </summary>
        [JsonIgnore] [XmlIgnore]
        internal Dictionary<string, string> ControlFileMetaData = new ();
        /// <summary>
        /// A second control list and metadata dictionary in the same shape as Controls.
        /// LoadControls fills whichever pair it is given.
        /// </summary>
        [JsonIgnore] [XmlIgnore]
        internal List<AGPControl> ExtControls = [];
        [JsonIgnore] [XmlIgnore]
        internal Dictionary<string, string> ExtControlFileMetaData = new ();

        // CodeBase
        [XmlIgnore] [ComVisible(false)]
        public AGPCodeBase CodeBase = new AGPCodeBase();
        // _ControlList (used by CodeBase)
        internal AGControlItems _ControlList = new AGControlItems();
        /// <summary>
        /// 1-based position of the current control, set by ControlItem. 0 means none is selected,
        /// and CurrentControl then returns null.
        /// </summary>
        private int m_CurrentControlIndex = 0;

        // New dynamic mode
        [JsonIgnore] [XmlIgnore]
        public AGControlItems ControlList = new AGControlItems() ;
        [JsonIgnore] [XmlIgnore]
        internal int ControlCount { get { return Controls.Count; } }
        /// <summary>
        /// Two controls are the same when both CtrlID and CtrlTagExt match exactly. CtrlType is not
        /// compared here, although DeleteControl does compare it.
        /// </summary>
        internal bool ControlExist(AGPControl Ctrl)
        {
            return Controls.Find(c => c.CtrlID == Ctrl.CtrlID && c.CtrlTagExt == Ctrl.CtrlTagExt) != null;
        }
        /// <summary>
        /// Returns the control at the remembered position. It returns null when nothing is selected
        /// or the list has shrunk below that position.
        /// </summary>
        internal AGPControl CurrentControl()
        {
            if (m_CurrentControlIndex < 1 || m_CurrentControlIndex > ControlCount ) return null;
            return Controls.ElementAt(m_CurrentControlIndex - 1);
        }
        /// <summary>
        /// Accepts a CtrlID string or a 1-based int or short index, and makes the found control
        /// current. Any other index type, such as a long, returns null.
        /// </summary>
        internal AGPControl ControlItem(object Index)
        {
            if (Index is string)
            {
                // String lookup takes the first control with that exact CtrlID, regardless of
                // CtrlTagExt.
                int i = Controls.FindIndex(c => c.CtrlID == (string)Index);
                if (i >= 0) 
                {
                    m_CurrentControlIndex = i + 1;
                    var ctrl = Controls.ElementAt(i);
                    return ctrl;
                }
            }
            else if (Index is int || Index is short) // Index based on 1
            {  
                // Example: an index of 1 selects the first control and sets the current position
                // to 1. An index of 0, or one past the count, returns null.
                int i = Convert.ToInt32(Index);
                if (i >= 1 && i <= ControlCount)
                {
                    m_CurrentControlIndex = i;
                    var ctrl = Controls.ElementAt(i - 1);
                    return ctrl;
                }
            }
            return null;
        }
        /// <summary>
        /// Reads a control definition XML into the given list and metadata dictionary. It returns
        /// false with ProjErr set when the root name check fails or any exception occurs. Both ref
        /// collections are changed in place, not replaced.
        /// </summary>
        internal bool LoadControls(string Filename, ref List<AGPControl> Ctrls, ref Dictionary<string, string> MetaData, bool Validate = true)
        {
            XmlDocument xml = new XmlDocument();
            try
            {
                xml.Load(Filename);
                XmlNode root = xml.DocumentElement;

                // Only the start of the root element name is checked against AGPVars.ProductName,
                // case-insensitively. Example: with a product name "Abc", a root "ABCtemplate" is
                // cut to "ABC" and accepted. A root shorter than the product name is compared
                // whole and fails.
                if (Validate)
                {
                    string rt = root.Name;
                    if (rt.Length > AGPVars.ProductName.Length) rt = rt.Substring(0, AGPVars.ProductName.Length);
                    if (rt.ToLowerInvariant() != AGPVars.ProductName.ToLowerInvariant())
                    {
                        ProjErr = $"Incorrect control file (root name = {rt}) found. Please check if you are using the correct template file.";
                        return false;
                    }
                }

                // The metadata is cleared only after validation passes. A rejected file leaves the
                // previous metadata and controls intact.
                MetaData.Clear();

                string version = common.GetNodeAtt(root, "version");
                string author = common.GetNodeAtt(root, "author");

                // When the root has no version attribute, the version comes from a package.json in
                // the same folder, if that file supplies one. Otherwise it stays empty.
                if (String.IsNullOrEmpty(version))
                {
                    string pkgJson = common.CombinePath(common.GetFilePath(Filename), "package.json");
                    string ver = common.GetJsonFileAttribute(pkgJson, "version");
                    if (!String.IsNullOrEmpty(ver))
                        version = ver;
                }

                MetaData.Add("date", common.GetNodeAtt(root, "date"));
                MetaData.Add("version", version);
                MetaData.Add("desc", common.GetNodeAtt(root, "desc"));
                MetaData.Add("author", author);
                // The control list is cleared just before parsing. An exception while loading a
                // control node leaves the controls loaded so far in the list, and the method
                // returns false.
                XmlNodeList list = common.SelectNodes(xml.DocumentElement, "control");
                Ctrls.Clear();
                foreach (XmlNode node in list)
                {
                    AGPControl ctrl = new AGPControl();
                    ctrl.Load(node);
                    Ctrls.Add(ctrl);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing file or malformed XML, ends here. The exception
                // message is kept in ProjErr.
                ProjErr = "Load control file failed. Error: " + e.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends a control unless one with the same CtrlID and CtrlTagExt is already present. A
        /// duplicate returns false and adds nothing.
        /// </summary>
        internal bool AddControl(AGPControl Ctrl)
        {
            if (ControlExist(Ctrl)) 
                return false;
            
            // Add to the list
            Controls.Add(Ctrl);
            return true;
        }
        /// <summary>
        /// Removes the first control matching CtrlID, CtrlType and CtrlTagExt. The current control
        /// position is not adjusted afterwards.
        /// </summary>
        internal bool DeleteControl(AGPControl Ctrl)
        {
            AGPControl delCtrl = Controls.Find(c => c.CtrlID == Ctrl.CtrlID && c.CtrlType == Ctrl.CtrlType && c.CtrlTagExt == Ctrl.CtrlTagExt);
            if (delCtrl != null)
            {
                Controls.Remove(delCtrl);
                return true;
            }
            else
            {
                return false;
            }
        }

        // Other global members
        [JsonIgnore] [XmlIgnore] internal AGPCache GenCache = null;
        [JsonIgnore] [XmlIgnore] internal string GenCacheExt = "js";
        [JsonIgnore] [XmlIgnore] internal AGPDatabase DBSchema = null;
        [JsonIgnore] [XmlIgnore] internal AGPDatabase LinkDBSchema = null;
        [JsonIgnore] [XmlIgnore] internal AGPDatabase CustomViewSchema = null;
        [JsonIgnore] [XmlIgnore] internal AGPFileCache FileCache = new AGPFileCache();
        /// <summary>
        /// Settings is a field initializer, so it exists before the constructor body calls
        /// Settings.Load. GetV relies on it too.
        /// </summary>
        [JsonIgnore] [XmlIgnore] internal AGPSettings Settings = new AGPSettings();
        /// <summary>
        /// Internal, so neither serializer stores commits. CommitItem reads them by 1-based
        /// position.
        /// </summary>
        internal List<AGProjectCommit> _ProjectCommits = new List<AGProjectCommit>();

        /// <summary>
        /// Language and Keyword are runtime objects skipped by both serializers. The constructor
        /// fills Keyword.
        /// </summary>
        [JsonIgnore] [XmlIgnore] public AGPLanguage Language = new AGPLanguage();
        [JsonIgnore] [XmlIgnore] public AGPKeyword Keyword = new AGPKeyword();

        /// <summary>
        /// A new project gets a fresh ID, the current product name and version, dynamic properties
        /// from Settings, and keywords. The Product, Version and ProjID setters set
        /// AGPVars.IsDirty, so constructing a project marks it dirty.
        /// </summary>
        public AGPProject()
        {
            ProjID = AGPVars._STATUS.GetGUID();
            Product = AGPVars.ProductName;
            Version = AGPVars.ProductFullVersion;
            // Settings.Load receives Properties by ref and may fill or replace the list. XML
            // loading later replaces it again through Properties_Serialized when a <Properties>
            // element is present.
            Settings.Load(ref Properties) ;
            // Keywords come from the default that common.LoadRegDefault returns for "Keyword".
            // They are loaded on every construction, including the one XmlSerializer performs
            // while loading.
            var key = common.LoadRegDefault("Keyword");
            Keyword.Load(key);
        }
        [JsonIgnore] [XmlIgnore] public int CommitCount { get { return _ProjectCommits.Count; } }
        /// <summary>
        /// 1-based positional access to the commit list. Values outside 1..count return null.
        /// </summary>
        public AGProjectCommit CommitItem(int Index)
        {
            if (Index < 1 || Index > CommitCount) return null;
            return _ProjectCommits.ElementAt(Index - 1);
        }
        /// <summary>
        /// One dynamic setting. Type is the name that common.cData uses to convert Value, and Id is
        /// matched case-sensitively by PropertyItem and GetV. Lists of these are stored as JSON
        /// inside the project's &lt;Properties&gt; CDATA section.
        /// </summary>
        [ComVisible(false)]
        public class AGProperty
        {
            public string Id;
            public string Type;
            public object Value;
        }
    }
}
