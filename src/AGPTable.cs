/*
 * Holds the settings of one project table and the lists of its fields, charts and dashboard items,
 * and keeps them consistent when they change. Almost every setter raises the shared
 * AGPVars.IsDirty flag and turns null strings into empty ones. Booleans and integers reach XML as
 * attributes through string twins named *_Serialized, while JSON uses the typed properties. Each
 * child list carries 1-based sequence numbers and a current-item cursor that lookups move as a
 * side effect. A new instance takes defaults from the registry; Load_ewDB then adds fields from a
 * SqlTable, computes the key and applies LoadTableDefault, in that order. Renames and deletes
 * reach out to menus, other tables' lookup references, language phrases and extensions.
 */
using Newtonsoft.Json;
using Pluralize.NET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace DORLERO
{
    /// <summary>
    /// AGP Table
    /// </summary>
    [Serializable()]
    public class AGPTable
    {
        /// <summary>
        /// Table Loaded (Sync)
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public bool TblSync { get; set; }

        /// <summary>
        /// Table Loaded Message (Sync)
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string TblSyncMessage { get; set; }

        /// <summary>
        /// Table Sequence
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public int TblSeq { get; set; }

        /// <summary>
        /// Starts empty to match the DefaultValue("") on the property. XmlSerializer honours
        /// DefaultValueAttribute and leaves out any attribute whose value equals it, so an empty
        /// schema is not written at all.
        /// </summary>
        private string _TblSchema = string.Empty; // Table Schema

        /// <summary>
        /// Table Schema
        /// </summary>
        [XmlAttribute("TblSchema")]
        [System.ComponentModel.DefaultValue("")]
        public string TblSchema
        {
            // Never null: the setter turns null into an empty string, so callers can compare it or
            // call string methods on it without a null check.
            get { return _TblSchema; }
            // Marks the project dirty even when the new value equals the old one. Of the setters
            // in this class, only TblName's returns early on an unchanged value.
            set { AGPVars.IsDirty = true; _TblSchema = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Its property has no DefaultValue, so the name is always written to XML. It also serves
        /// as the table's lookup key through the Key property.
        /// </summary>
        private string _TblName = string.Empty;

        /// <summary>
        /// Table Name
        /// </summary>
        [XmlAttribute("TblName")]
        public string TblName
        {
            get { return _TblName; }
            set
            {
                // The comparison happens before null is normalized. With the name already empty,
                // assigning null still passes this check, stores empty again, sets the dirty flag
                // and rebuilds TblVar.
                if (_TblName == value) // No change
                    return;
                AGPVars.IsDirty = true;
                _TblName = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _EntityName = string.Empty; // Derived from the new name when next read

                // Handle dot and space in table name
                string tblName = _TblName;
                // Strips a trailing ".php" in any letter case, but only when something precedes
                // it: "report.PHP" becomes "report", while a name that is exactly ".php" is kept
                // whole. Only the variable name uses the stripped form; _TblName keeps the suffix.
                if (tblName.Length > 4 && // Remove .php from table name
                    tblName.Substring(tblName.Length - 4, 4).ToLowerInvariant() == ".php")
                    tblName = tblName.Substring(0, tblName.Length - 4);
                // Hyphens and spaces become underscores before strfieldName sees them, so "order
                // details-2" is passed on as "order_details_2".
                tblName = tblName.Replace("-", "_");
                tblName = tblName.Replace(" ", "_");
                // First candidate for the variable name, built from the cleaned name with an empty
                // second argument, as in the retry below.
                string tblVar = AGPVars.strfieldName(tblName, "");
                // Only the PascalCase form is checked against the keyword list, but the uncased
                // tblVar is what gets stored.
                string fpn = common.ToPascalCase(tblVar);
                // Suffixes begin at 2. The first retry appends "2" to the cleaned table name, the
                // next "3", and so on. Each candidate is rebuilt from tblName rather than from the
                // previous candidate.
                int suffix = 1;
                // Uses the boolean form of IsKeyword, unlike EntityName, which passes "PHP". The
                // loop ends only when some suffixed candidate's PascalCase form is no longer
                // flagged.
                while (AGPVars.PROJ.Keyword.IsKeyword(fpn, false))
                {
                    suffix++;
                    tblVar = AGPVars.strfieldName(tblName + suffix.ToString(), "");
                    fpn = common.ToPascalCase(tblVar);
                }
                // TblVar is derived only here, so it follows every name change, including those
                // made through Key and through deserialization of the TblName attribute.
                TblVar = tblVar;
                // Keeps the AGPFields and AGPCharts wrappers pointing at this table's current
                // name. Both wrappers are created by field initializers, so they already exist
                // when a constructor-time or deserialization-time set reaches this line.
                Fields.TblName = _TblName;
                Charts.TblName = _TblName;
            }
        }

        /// <summary>
        /// An empty value means "not derived yet". The TblName setter clears it and the getter
        /// fills it on the next read.
        /// </summary>
        private string _EntityName = string.Empty; // Entity name

        /// <summary>
        /// Entity name
        /// </summary>
        [XmlIgnore()]
        public string EntityName
        {
            get
            {
                // Derivation runs every time the cache is empty, including after EntityName has
                // been set to null or empty.
                if (string.IsNullOrEmpty(_EntityName))
                {
                    // Converts the table name to PascalCase first, then singularizes it with
                    // Pluralize.NET, so a PascalCase plural such as "Categories" becomes
                    // "Category".
                    string en = pluralizer.Singularize(common.ToPascalCase(_TblName));
                    // If the keyword list flags the singular under "PHP", it is stored with a
                    // leading underscore; a flagged "List", for example, would become "_List".
                    _EntityName = AGPVars.PROJ.Keyword.IsKeyword(en, "PHP") ? "_" + en : en;
                }
                return _EntityName;
            }
            set
            {
                // Stores the value as given, without the dirty flag or null normalization. Null or
                // empty simply makes the getter derive the name again.
                _EntityName = value;
            }
        }

        /// <summary>
        /// Table variable name
        /// </summary>
        [XmlIgnore()]
        public string TblVar { get; set; }

        /// <summary>
        /// Table key (same as table name)
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string Key { get { return TblName; } set { TblName = (string.IsNullOrEmpty(value) ? string.Empty : value); } }

        /// <summary>
        /// Compared in this class against "TABLE" (LoadTableDefault) and "REPORT" (IsStatic and
        /// LoadTableDefault), so the exact spelling and case stored here decide those branches.
        /// </summary>
        private string _TblType = string.Empty; // Type

        /// <summary>
        /// Table Type
        /// </summary>
        [XmlAttribute("TblType")]
        [System.ComponentModel.DefaultValue("")]
        public string TblType
        {
            get { return _TblType; }
            set
            {
                AGPVars.IsDirty = true;
                _TblType = (string.IsNullOrEmpty(value) ? string.Empty : value);
            }
        }

        /// <summary>
        /// Table Key
        /// </summary>
        [XmlIgnore()]
        public string TblKey { get; set; }

        /// <summary>
        /// Set Table Key
        /// </summary>
        public void SetTblKey()
        {
            // Builds a CRLF-separated list of primary-key field names in list order, then hands it
            // to common.SortKey. For example, fields id (key), name and code (key) give
            // "id\r\ncode".
            string t = string.Empty;
            foreach (AGPField fld in _Fields)
            {
                // Only the FldIsPrimaryKey flag counts. With no key fields, t stays empty and that
                // empty string is what SortKey receives.
                if (fld.FldIsPrimaryKey)
                {
                    // The separator is added before every name except the first, so the list never
                    // starts or ends with CRLF.
                    if (!string.IsNullOrEmpty(t))
                        t += "\r\n";
                    t += fld.FldName;
                }
            }
            // LoadTableDefault reads TblKey to decide whether the view, add, edit, delete and copy
            // pages are enabled. This method must therefore run after the fields are loaded and
            // before defaults are applied, as Load_ewDB does.
            TblKey = common.SortKey(t);
        }

        /// <summary>
        /// Internal so that TblGen_Serialized and Load_ewDB can set it directly. That skips the
        /// dirty flag, the TblGenList reset and the menu sync that the TblGen setter performs, so
        /// reading a project does not touch its menus.
        /// </summary>
        internal bool _TblGen = false; // Generate

        /// <summary>
        /// Generate Page
        /// </summary>
        [XmlIgnore()]
        public bool TblGen
        {
            get { return _TblGen; }
            set
            {
                AGPVars.IsDirty = true;
                _TblGen = value;
                // Switching generation on clears the options list; switching it off leaves
                // TblGenList as it was.
                if (_TblGen)
                    _TblGenList = string.Empty;
                // Synchronize menu TblGen
                foreach (AGPMenu mi in AGPVars.PROJ._Menus)
                {
                    // Only menu entries built from this table are shown or hidden to match: no
                    // custom URL, no MenuSource, and a MenuUrl equal to the exact current table
                    // name. Every other menu entry is untouched.
                    if (!mi.MenuCustomUrl && string.IsNullOrEmpty(mi.MenuSource) && mi.MenuUrl == _TblName)
                        mi.MenuShow = _TblGen;
                }
            }
        }

        /// <summary>
        /// TblGen serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblGen")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblGen_Serialized { get { return TblGen ? "1" : "0"; } set { _TblGen = (value == "1"); } }

        /// <summary>
        /// An internal field with no property. XmlSerializer writes only public members and
        /// Json.NET skips non-public fields by default, so this value is not saved with the
        /// project.
        /// </summary>
        internal string _TblGenList2 = string.Empty; // Generated export files

        /// <summary>
        /// Cleared by the TblGen setter whenever generation is switched on.
        /// </summary>
        private string _TblGenList = string.Empty; // Generate options (Comma separated list of "view,list,add,edit,delete")

        /// <summary>
        /// Generate Options
        /// </summary>
        [XmlAttribute("TblGenList")]
        [System.ComponentModel.DefaultValue("")]
        public string TblGenList
        {
            get { return _TblGenList; }
            set { AGPVars.IsDirty = true; _TblGenList = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Like the other boolean settings that follow, the typed property is excluded from XML and
        /// its _Serialized twin writes "1" or "0". JSON uses the typed bool, because only the twin
        /// carries JsonIgnore. LoadTableDefault sets this flag to true for every table.
        /// </summary>
        private bool _TblList = false; // List

        /// <summary>
        /// List Page
        /// </summary>
        [XmlIgnore()]
        public bool TblList
        {
            get { return _TblList; }
            // The _Serialized twin calls this setter during XML loading, so reading a project
            // raises AGPVars.IsDirty. The same holds for most settings here; TblGen is the
            // exception.
            set { AGPVars.IsDirty = true; _TblList = value; }
        }

        /// <summary>
        /// TblList serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblList")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblList_Serialized { get { return TblList ? "1" : "0"; } set { TblList = (value == "1"); } }

        /// <summary>
        /// LoadTableDefault turns this on only for keyed tables of type TABLE. It is also forced on
        /// when TblReportType becomes "calendar" outside project loading.
        /// </summary>
        private bool _TblView = false; // View

        /// <summary>
        /// View Page
        /// </summary>
        [XmlIgnore()]
        public bool TblView
        {
            get { return _TblView; }
            set { AGPVars.IsDirty = true; _TblView = value; }
        }

        /// <summary>
        /// TblView serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblView")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblView_Serialized { get { return TblView ? "1" : "0"; } set { TblView = (value == "1"); } }

        /// <summary>
        /// On the serialized side, any text other than exactly "1" reads as false, so an attribute
        /// of "true" or " 1" would load as off. The same parsing applies to every *_Serialized
        /// boolean twin.
        /// </summary>
        private bool _TblInlineEdit = false; // Inline edit

        /// <summary>
        /// Inline edit
        /// </summary>
        [XmlIgnore()]
        public bool TblInlineEdit
        {
            get { return _TblInlineEdit; }
            set { AGPVars.IsDirty = true; _TblInlineEdit = value; }
        }

        /// <summary>
        /// TblInlineEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblInlineEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblInlineEdit_Serialized { get { return TblInlineEdit ? "1" : "0"; } set { TblInlineEdit = (value == "1"); } }

        /// <summary>
        /// Neither LoadTableDefault nor the calendar preset touches this flag. It keeps its false
        /// initial value unless the registry defaults read by LoadDefault or the project file set
        /// it.
        /// </summary>
        private bool _TblGridEdit = false; // Grid Edit

        /// <summary>
        /// Grid Edit
        /// </summary>
        [XmlIgnore()]
        public bool TblGridEdit
        {
            get { return _TblGridEdit; }
            set { AGPVars.IsDirty = true; _TblGridEdit = value; }
        }

        /// <summary>
        /// TblGridEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblGridEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblGridEdit_Serialized { get { return TblGridEdit ? "1" : "0"; } set { TblGridEdit = (value == "1"); } }

        private bool _TblModalGridEdit = false; // Modal Grid Edit

        /// <summary>
        /// Modal Grid Edit
        /// </summary>
        [XmlIgnore()]
        public bool TblModalGridEdit
        {
            get { return _TblModalGridEdit; }
            set { AGPVars.IsDirty = true; _TblModalGridEdit = value; }
        }

        /// <summary>
        /// TblModalGridEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalGridEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalGridEdit_Serialized { get { return TblModalGridEdit ? "1" : "0"; } set { TblModalGridEdit = (value == "1"); } }

        private bool _TblMultiEdit = false; // Multi Edit

        /// <summary>
        /// Multi Edit
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiEdit
        {
            get { return _TblMultiEdit; }
            set { AGPVars.IsDirty = true; _TblMultiEdit = value; }
        }

        /// <summary>
        /// TblMultiEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiEdit_Serialized { get { return TblMultiEdit ? "1" : "0"; } set { TblMultiEdit = (value == "1"); } }

        private bool _TblModalMultiEdit = false; // Modal Multi Edit

        /// <summary>
        /// Modal Multi Edit
        /// </summary>
        [XmlIgnore()]
        public bool TblModalMultiEdit
        {
            get { return _TblModalMultiEdit; }
            set { AGPVars.IsDirty = true; _TblModalMultiEdit = value; }
        }

        /// <summary>
        /// TblModalMultiEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalMultiEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalMultiEdit_Serialized { get { return TblModalMultiEdit ? "1" : "0"; } set { TblModalMultiEdit = (value == "1"); } }

        /// <summary>
        /// LoadTableDefault enables editing only for keyed tables of type TABLE, and choosing the
        /// calendar report type forces it on regardless of the key.
        /// </summary>
        private bool _TblEdit = false; // Edit

        /// <summary>
        /// Edit Page
        /// </summary>
        [XmlIgnore()]
        public bool TblEdit
        {
            get { return _TblEdit; }
            set { AGPVars.IsDirty = true; _TblEdit = value; }
        }

        /// <summary>
        /// TblEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblEdit_Serialized { get { return TblEdit ? "1" : "0"; } set { TblEdit = (value == "1"); } }

        private bool _TblEditConfirm = false; // Edit - Confirm Page

        /// <summary>
        /// Edit - Confirm Page
        /// </summary>
        [XmlIgnore()]
        public bool TblEditConfirm
        {
            get { return _TblEditConfirm; }
            set { AGPVars.IsDirty = true; _TblEditConfirm = value; }
        }

        /// <summary>
        /// TblEditConfirm serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblEditConfirm")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblEditConfirm_Serialized { get { return TblEditConfirm ? "1" : "0"; } set { TblEditConfirm = (value == "1"); } }

        private bool _TblEditCaptcha = false; // Edit - Captcha Page

        /// <summary>
        /// Edit - Captcha Page
        /// </summary>
        [XmlIgnore()]
        public bool TblEditCaptcha
        {
            get { return _TblEditCaptcha; }
            set { AGPVars.IsDirty = true; _TblEditCaptcha = value; }
        }

        /// <summary>
        /// TblEditCaptcha serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblEditCaptcha")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblEditCaptcha_Serialized { get { return TblEditCaptcha ? "1" : "0"; } set { TblEditCaptcha = (value == "1"); } }

        private bool _TblGridAdd = false; // Grid Add

        /// <summary>
        /// Grid Add
        /// </summary>
        [XmlIgnore()]
        public bool TblGridAdd
        {
            get { return _TblGridAdd; }
            set { AGPVars.IsDirty = true; _TblGridAdd = value; }
        }

        /// <summary>
        /// TblGridAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblGridAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblGridAdd_Serialized { get { return TblGridAdd ? "1" : "0"; } set { TblGridAdd = (value == "1"); } }

        private bool _TblModalGridAdd = false; // Modal Grid Add

        /// <summary>
        /// Modal Grid Add
        /// </summary>
        [XmlIgnore()]
        public bool TblModalGridAdd
        {
            get { return _TblModalGridAdd; }
            set { AGPVars.IsDirty = true; _TblModalGridAdd = value; }
        }

        /// <summary>
        /// TblModalGridAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalGridAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalGridAdd_Serialized { get { return TblModalGridAdd ? "1" : "0"; } set { TblModalGridAdd = (value == "1"); } }

        /// <summary>
        /// Follows the same rules as TblEdit: LoadTableDefault enables it for keyed tables, and the
        /// calendar preset forces it on.
        /// </summary>
        private bool _TblAdd = false; // Add

        /// <summary>
        /// Add
        /// </summary>
        [XmlIgnore()]
        public bool TblAdd
        {
            get { return _TblAdd; }
            set { AGPVars.IsDirty = true; _TblAdd = value; }
        }

        /// <summary>
        /// TblAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblAdd_Serialized { get { return TblAdd ? "1" : "0"; } set { TblAdd = (value == "1"); } }

        /// <summary>
        /// Free text with no validation; null becomes empty, like the other return-page settings.
        /// </summary>
        private string _TblAddReturnPage = string.Empty; // Return page after add

        /// <summary>
        /// Return Page after Add
        /// </summary>
        [XmlAttribute("TblAddReturnPage")]
        [System.ComponentModel.DefaultValue("")]
        public string TblAddReturnPage
        {
            get { return _TblAddReturnPage; }
            set { AGPVars.IsDirty = true; _TblAddReturnPage = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// LoadTableDefault resets this to false for every table, whatever its type.
        /// </summary>
        private bool _TblAddOpt = false; // Add option

        /// <summary>
        /// Add Option
        /// </summary>
        [XmlIgnore()]
        public bool TblAddOpt
        {
            get { return _TblAddOpt; }
            set { AGPVars.IsDirty = true; _TblAddOpt = value; }
        }

        /// <summary>
        /// TblAddOpt serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblAddOpt")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblAddOpt_Serialized { get { return TblAddOpt ? "1" : "0"; } set { TblAddOpt = (value == "1"); } }

        private bool _TblAddConfirm = false; // Add - Confirm Page

        /// <summary>
        /// Add - Confirm Page
        /// </summary>
        [XmlIgnore()]
        public bool TblAddConfirm
        {
            get { return _TblAddConfirm; }
            set { AGPVars.IsDirty = true; _TblAddConfirm = value; }
        }

        /// <summary>
        /// TblAddConfirm serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblAddConfirm")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblAddConfirm_Serialized { get { return TblAddConfirm ? "1" : "0"; } set { TblAddConfirm = (value == "1"); } }

        private bool _TblAddCaptcha = false; // Add - Captcha Page

        /// <summary>
        /// Add - Captcha Page
        /// </summary>
        [XmlIgnore()]
        public bool TblAddCaptcha
        {
            get { return _TblAddCaptcha; }
            set { AGPVars.IsDirty = true; _TblAddCaptcha = value; }
        }

        /// <summary>
        /// TblAddCaptcha serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblAddCaptcha")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblAddCaptcha_Serialized { get { return TblAddCaptcha ? "1" : "0"; } set { TblAddCaptcha = (value == "1"); } }

        private bool _TblInlineAdd = false; // Inline add

        /// <summary>
        /// Inline add
        /// </summary>
        [XmlIgnore()]
        public bool TblInlineAdd
        {
            get { return _TblInlineAdd; }
            set { AGPVars.IsDirty = true; _TblInlineAdd = value; }
        }

        /// <summary>
        /// TblInlineAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblInlineAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblInlineAdd_Serialized { get { return TblInlineAdd ? "1" : "0"; } set { TblInlineAdd = (value == "1"); } }

        private bool _TblInlineCopy = false; // Inline copy

        /// <summary>
        /// Inline copy
        /// </summary>
        [XmlIgnore()]
        public bool TblInlineCopy
        {
            get { return _TblInlineCopy; }
            set { AGPVars.IsDirty = true; _TblInlineCopy = value; }
        }

        /// <summary>
        /// TblInlineCopy serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblInlineCopy")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblInlineCopy_Serialized { get { return TblInlineCopy ? "1" : "0"; } set { TblInlineCopy = (value == "1"); } }

        private bool _TblMultiUpdate = false; // Multi Update

        /// <summary>
        /// Multi Update
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiUpdate
        {
            get { return _TblMultiUpdate; }
            set { AGPVars.IsDirty = true; _TblMultiUpdate = value; }
        }

        /// <summary>
        /// TblMultiUpdate serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiUpdate")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiUpdate_Serialized { get { return TblMultiUpdate ? "1" : "0"; } set { TblMultiUpdate = (value == "1"); } }

        private bool _TblMultiUpdateConfirm = false; // Multi Update Confirm

        /// <summary>
        /// Multi Update - Confirm Page
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiUpdateConfirm
        {
            get { return _TblMultiUpdateConfirm; }
            set { AGPVars.IsDirty = true; _TblMultiUpdateConfirm = value; }
        }

        /// <summary>
        /// TblMultiUpdateConfirm serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiUpdateConfirm")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiUpdateConfirm_Serialized { get { return TblMultiUpdateConfirm ? "1" : "0"; } set { TblMultiUpdateConfirm = (value == "1"); } }

        /// <summary>
        /// Stored as an integer and written with ToString. An empty attribute reads as 0, while a
        /// non-numeric one makes Convert.ToInt32 throw out of the setter, and the XML read fails.
        /// No range is enforced on any value.
        /// </summary>
        private int _TblAnonymous = 0; // Allowed anonymous page request

        /// <summary>
        /// Allow anonymous page request
        /// </summary>
        [XmlIgnore()]
        public int TblAnonymous
        {
            get { return _TblAnonymous; }
            set { AGPVars.IsDirty = true; _TblAnonymous = value; }
        }

        /// <summary>
        /// TblAnonymous serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblAnonymous")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblAnonymous_Serialized { get { return TblAnonymous.ToString(); } set { TblAnonymous = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        private bool _TblIsMaster = false; // Is master table

        /// <summary>
        /// Is master table
        /// </summary>
        [XmlIgnore()]
        public bool TblIsMaster
        {
            get { return _TblIsMaster; }
            set { AGPVars.IsDirty = true; _TblIsMaster = value; }
        }

        /// <summary>
        /// TblIsMaster serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblIsMaster")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblIsMaster_Serialized { get { return TblIsMaster ? "1" : "0"; } set { TblIsMaster = (value == "1"); } }

        private bool _TblIsDetail = false; // Is Detail Table

        /// <summary>
        /// Is detail table
        /// </summary>
        [XmlIgnore()]
        public bool TblIsDetail
        {
            get { return _TblIsDetail; }
            set { AGPVars.IsDirty = true; _TblIsDetail = value; }
        }

        /// <summary>
        /// TblIsDetail serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblIsDetail")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblIsDetail_Serialized { get { return TblIsDetail ? "1" : "0"; } set { TblIsDetail = (value == "1"); } }

        /// <summary>
        /// LoadTableDefault enables delete only for keyed tables, and the calendar preset forces it
        /// on.
        /// </summary>
        private bool _TblDelete = false; // Delete

        /// <summary>
        /// Delete
        /// </summary>
        [XmlIgnore()]
        public bool TblDelete
        {
            get { return _TblDelete; }
            set { AGPVars.IsDirty = true; _TblDelete = value; }
        }

        /// <summary>
        /// TblDelete serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDelete")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDelete_Serialized { get { return TblDelete ? "1" : "0"; } set { TblDelete = (value == "1"); } }

        /// <summary>
        /// Besides storing the caption, the setter renames matching menu entries, so
        /// LoadTableDefault's caption reset also reaches the project menus.
        /// </summary>
        private string _TblCaption = string.Empty; // Caption

        /// <summary>
        /// Table Caption
        /// </summary>
        [XmlAttribute("TblCaption")]
        [System.ComponentModel.DefaultValue("")]
        public string TblCaption
        {
            get { return _TblCaption; }
            set
            {
                AGPVars.IsDirty = true;
                // The old caption is kept so menu entries can be matched by their current text
                // after the new caption is stored.
                string OldCaption = _TblCaption;
                _TblCaption = (string.IsNullOrEmpty(value) ? string.Empty : value);
                // Synchronize menu TblCaption
                foreach (AGPMenu mi in AGPVars.PROJ._Menus)
                {
                    if (!mi.MenuCustomUrl && string.IsNullOrEmpty(mi.MenuSource) && mi.MenuUrl == _TblName)
                    {
                        // Only menu items still showing the old caption follow the change. If the
                        // caption changes from "Orders" to "Sales Orders", a menu reading "Orders"
                        // is updated and one reading "My Orders" is left alone.
                        if (OldCaption == mi.MenuText)
                            mi.MenuText = _TblCaption;
                    }
                }
            }
        }

        /// <summary>
        /// LoadTableDefault sets this to false for tables of type "REPORT" and to true for every
        /// other type.
        /// </summary>
        private bool _TblUpdatable = false; // Updatable

        /// <summary>
        /// Updatable
        /// </summary>
        [XmlIgnore()]
        public bool TblUpdatable
        {
            get { return _TblUpdatable; }
            set { AGPVars.IsDirty = true; _TblUpdatable = value; }
        }

        /// <summary>
        /// TblUpdatable serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUpdatable")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblUpdatable_Serialized { get { return TblUpdatable ? "1" : "0"; } set { TblUpdatable = (value == "1"); } }

        /// <summary>
        /// LoadTableDefault clears this filter only in the branch for keyed tables of type TABLE;
        /// other tables keep whatever filter they had.
        /// </summary>
        private string _TblSQL = string.Empty; // User defined filter SQL

        /// <summary>
        /// User defined filter SQL
        /// </summary>
        [XmlAttribute("TblSQL")]
        [System.ComponentModel.DefaultValue("")]
        public string TblSQL
        {
            get { return _TblSQL; }
            set { AGPVars.IsDirty = true; _TblSQL = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private string _TblError = string.Empty; // User defined error message

        /// <summary>
        /// User defined error message
        /// </summary>
        [XmlAttribute("TblError")]
        [System.ComponentModel.DefaultValue("")]
        public string TblError
        {
            get { return _TblError; }
            set { AGPVars.IsDirty = true; _TblError = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// LoadTableDefault sets "NONE" for reports and "BASIC" for every other type; the setter
        /// accepts any text.
        /// </summary>
        private string _TblSrchType = string.Empty; // Search Type

        /// <summary>
        /// Search Type
        /// </summary>
        [XmlAttribute("TblSrchType")]
        [System.ComponentModel.DefaultValue("")]
        public string TblSrchType
        {
            get { return _TblSrchType; }
            set { AGPVars.IsDirty = true; _TblSrchType = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private bool _TblSearchHighlight = false; // Search Highlight

        /// <summary>
        /// Search Highlight
        /// </summary>
        [XmlIgnore()]
        public bool TblSearchHighlight
        {
            get { return _TblSearchHighlight; }
            set { AGPVars.IsDirty = true; _TblSearchHighlight = value; }
        }

        /// <summary>
        /// TblSearchHighlight serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblSearchHighlight")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblSearchHighlight_Serialized { get { return TblSearchHighlight ? "1" : "0"; } set { TblSearchHighlight = (value == "1"); } }

        private string _TblSearchColor = string.Empty; // Search Color

        /// <summary>
        /// Search Color
        /// </summary>
        [XmlAttribute("TblSearchColor")]
        [System.ComponentModel.DefaultValue("")]
        public string TblSearchColor
        {
            get { return _TblSearchColor; }
            set { AGPVars.IsDirty = true; _TblSearchColor = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private bool _TblSearch = false; // Separate Search Panel

        /// <summary>
        /// Separate Search Panel
        /// </summary>
        [XmlIgnore()]
        public bool TblSearch
        {
            get { return _TblSearch; }
            set { AGPVars.IsDirty = true; _TblSearch = value; }
        }

        /// <summary>
        /// TblSearch serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblSearch")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblSearch_Serialized { get { return TblSearch ? "1" : "0"; } set { TblSearch = (value == "1"); } }

        /// <summary>
        /// Starts true, and its twin has no DefaultValue, so XmlSerializer always writes the
        /// attribute. A file that lacks the attribute loads as true.
        /// </summary>
        private bool _TblBasicSearch = true; // Basic Search

        /// <summary>
        /// Basic Search
        /// </summary>
        [XmlIgnore()]
        public bool TblBasicSearch
        {
            get { return _TblBasicSearch; }
            set { AGPVars.IsDirty = true; _TblBasicSearch = value; }
        }

        /// <summary>
        /// TblBasicSearch serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblBasicSearch")]
        public string TblBasicSearch_Serialized { get { return TblBasicSearch ? "1" : "0"; } set { TblBasicSearch = (value == "1"); } }

        /// <summary>
        /// Like TblBasicSearch, this starts true and is always written. An absent attribute keeps
        /// it on.
        /// </summary>
        private bool _TblExtendedBasicSearch = true; // Extended Basic Search

        /// <summary>
        /// Extended Basic Search
        /// </summary>
        [XmlIgnore()]
        public bool TblExtendedBasicSearch
        {
            get { return _TblExtendedBasicSearch; }
            set { AGPVars.IsDirty = true; _TblExtendedBasicSearch = value; }
        }

        /// <summary>
        /// TblExtendedBasicSearch serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExtendedBasicSearch")]
        public string TblExtendedBasicSearch_Serialized { get { return TblExtendedBasicSearch ? "1" : "0"; } set { TblExtendedBasicSearch = (value == "1"); } }

        private string _TblBasicSearchDefault = string.Empty; // Basic Search Default

        /// <summary>
        /// Basic search default
        /// </summary>
        [XmlAttribute("TblBasicSearchDefault")]
        [System.ComponentModel.DefaultValue("")]
        public string TblBasicSearchDefault
        {
            get { return _TblBasicSearchDefault; }
            set { AGPVars.IsDirty = true; _TblBasicSearchDefault = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private string _TblBasicSearchTypeDefault = string.Empty; // Basic Search Type Default

        /// <summary>
        /// Basic search type default
        /// </summary>
        [XmlAttribute("TblBasicSearchTypeDefault")]
        [System.ComponentModel.DefaultValue("")]
        public string TblBasicSearchTypeDefault
        {
            get { return _TblBasicSearchTypeDefault; }
            set { AGPVars.IsDirty = true; _TblBasicSearchTypeDefault = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Accepts any integer, including 0 and negative numbers; the setter does no clamping.
        /// </summary>
        private int _TblExtSearchFldPerRow = 0; // Extended Search Field Per Row

        /// <summary>
        /// Column count for extended search
        /// </summary>
        [XmlIgnore()]
        public int TblExtSearchFldPerRow
        {
            get { return _TblExtSearchFldPerRow; }
            set { AGPVars.IsDirty = true; _TblExtSearchFldPerRow = value; }
        }

        /// <summary>
        /// TblExtSearchFldPerRow serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExtSearchFldPerRow")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExtSearchFldPerRow_Serialized { get { return TblExtSearchFldPerRow.ToString(); } set { TblExtSearchFldPerRow = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        /// <summary>
        /// LoadTableDefault always resets this to false.
        /// </summary>
        private bool _TblDefault = false; // Default

        /// <summary>
        /// Default
        /// </summary>
        [XmlIgnore()]
        public bool TblDefault
        {
            get { return _TblDefault; }
            set { AGPVars.IsDirty = true; _TblDefault = value; }
        }

        /// <summary>
        /// TblDefault serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDefault")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDefault_Serialized { get { return TblDefault ? "1" : "0"; } set { TblDefault = (value == "1"); } }

        /// <summary>
        /// LoadTableDefault enables copy only together with view, add, edit and delete, and the
        /// calendar preset forces it on.
        /// </summary>
        private bool _TblCopy = false; // Copy

        /// <summary>
        /// Copy
        /// </summary>
        [XmlIgnore()]
        public bool TblCopy
        {
            get { return _TblCopy; }
            set { AGPVars.IsDirty = true; _TblCopy = value; }
        }

        /// <summary>
        /// TblCopy serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblCopy")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblCopy_Serialized { get { return TblCopy ? "1" : "0"; } set { TblCopy = (value == "1"); } }

        private string _TblFilter = string.Empty; // Filter page (php filename w/o .php)

        /// <summary>
        /// Filter Page
        /// </summary>
        [XmlAttribute("TblFilter")]
        [System.ComponentModel.DefaultValue("")]
        public string TblFilter
        {
            get { return _TblFilter; }
            set { AGPVars.IsDirty = true; _TblFilter = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private string _TblUserIDFld = string.Empty; // User ID DB field

        /// <summary>
        /// User ID field
        /// </summary>
        [XmlAttribute("TblUserIDFld")]
        [System.ComponentModel.DefaultValue("")]
        public string TblUserIDFld
        {
            get { return _TblUserIDFld; }
            set { AGPVars.IsDirty = true; _TblUserIDFld = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// LoadTableDefault fills this from the project database's SecDefault, passing the value
        /// through common.ReportSecDefault first when the table is a report.
        /// </summary>
        private string _TblSecurity = string.Empty; // Security

        /// <summary>
        /// Security
        /// </summary>
        [XmlAttribute("TblSecurity")]
        [System.ComponentModel.DefaultValue("")]
        public string TblSecurity
        {
            get { return _TblSecurity; }
            set { AGPVars.IsDirty = true; _TblSecurity = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// LoadTableDefault resets this to 0 for every table.
        /// </summary>
        private int _TblUserIDAllow = 0; // UserID allow

        /// <summary>
        /// UserID allow
        /// </summary>
        [XmlIgnore()]
        public int TblUserIDAllow
        {
            get { return _TblUserIDAllow; }
            set { AGPVars.IsDirty = true; _TblUserIDAllow = value; }
        }

        /// <summary>
        /// TblUserIDAllow serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUserIDAllow")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblUserIDAllow_Serialized { get { return TblUserIDAllow.ToString(); } set { TblUserIDAllow = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        /// <summary>
        /// Generate options for system defined querytools 
        /// (comma separated: list,add,edit,delete,export,chart,dashboard) 
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string TblSysGenUnits = string.Empty;

        /// <summary>
        /// System option for generation
        /// 1=generate/edit, 2=readonly, 9=don't show on menu
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string TblSysGenOption = string.Empty;

        /// <summary>
        /// User option for generation
        /// 1=generate/edit, 2=readonly, 9=don't show on menu
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string TblUserGenOption = string.Empty;

        /// <summary>
        /// Is External Table
        /// </summary>
        [XmlIgnore()]
        public bool IsStatic { get { return (TblType == "REPORT" && TblReportType == "custom") && !TblName.ToLower().EndsWith(".php"); } }

        /// <summary>
        /// Written to XML with the other settings, so the expanded state survives a save and a
        /// reload.
        /// </summary>
        private bool _TblExpanded = false; // Node expanded

        /// <summary>
        /// Node expanded
        /// </summary>
        [XmlIgnore()]
        public bool TblExpanded
        {
            get { return _TblExpanded; }
            set { AGPVars.IsDirty = true; _TblExpanded = value; }
        }

        /// <summary>
        /// TblExpanded serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExpanded")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExpanded_Serialized { get { return TblExpanded ? "1" : "0"; } set { TblExpanded = (value == "1"); } }

        /// <summary>
        /// Set by Load_ewDB. ChangeField in any table scans only loaded tables when it rewrites
        /// lookup references, so an unloaded table keeps the old field names.
        /// </summary>
        private bool _TblLoaded = false; // Table loaded from DB

        /// <summary>
        /// Table loaded from DB
        /// </summary>
        [XmlIgnore()]
        public bool TblLoaded
        {
            get { return _TblLoaded; }
            set { AGPVars.IsDirty = true; _TblLoaded = value; }
        }

        /// <summary>
        /// TblLoaded serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblLoaded")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblLoaded_Serialized { get { return TblLoaded ? "1" : "0"; } set { TblLoaded = (value == "1"); } }

        private bool _TblRptShowSummaryView = false; // Show Summary View

        /// <summary>
        /// Show Summary View
        /// </summary>
        [XmlIgnore()]
        public bool TblRptShowSummaryView
        {
            get { return _TblRptShowSummaryView; }
            set { AGPVars.IsDirty = true; _TblRptShowSummaryView = value; }
        }

        /// <summary>
        /// TblRptShowSummaryView serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRptShowSummaryView")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRptShowSummaryView_Serialized { get { return TblRptShowSummaryView ? "1" : "0"; } set { TblRptShowSummaryView = (value == "1"); } }

        private bool _TblRptShowDetails = false; // Show Details

        /// <summary>
        /// Show Details
        /// </summary>
        [XmlIgnore()]
        public bool TblRptShowDetails
        {
            get { return _TblRptShowDetails; }
            set { AGPVars.IsDirty = true; _TblRptShowDetails = value; }
        }

        /// <summary>
        /// TblRptShowDetails serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRptShowDetails")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRptShowDetails_Serialized { get { return TblRptShowDetails ? "1" : "0"; } set { TblRptShowDetails = (value == "1"); } }

        private bool _TblRptShowGrandTotal = false; // Show Grand Total

        /// <summary>
        /// Show Grand Total
        /// </summary>
        [XmlIgnore()]
        public bool TblRptShowGrandTotal
        {
            get { return _TblRptShowGrandTotal; }
            set { AGPVars.IsDirty = true; _TblRptShowGrandTotal = value; }
        }

        /// <summary>
        /// TblRptShowGrandTotal serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRptShowGrandTotal")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRptShowGrandTotal_Serialized { get { return TblRptShowGrandTotal ? "1" : "0"; } set { TblRptShowGrandTotal = (value == "1"); } }

        private string _OutputFolder = string.Empty; // Output folder

        /// <summary>
        /// Output folder
        /// </summary>
        [XmlAttribute("OutputFolder")]
        [System.ComponentModel.DefaultValue("")]
        public string OutputFolder
        {
            get { return _OutputFolder; }
            set { AGPVars.IsDirty = true; _OutputFolder = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Starts true to match its twin's DefaultValue("1"). Only an off value is written to XML,
        /// and a missing attribute means on.
        /// </summary>
        private bool _IncludeFiles = true; // Include Files

        /// <summary>
        /// Include Files
        /// </summary>
        [XmlIgnore()]
        public bool IncludeFiles
        {
            get { return _IncludeFiles; }
            set { AGPVars.IsDirty = true; _IncludeFiles = value; }
        }

        /// <summary>
        /// IncludeFiles serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("IncludeFiles")]
        [System.ComponentModel.DefaultValue("1")]
        public string IncludeFiles_Serialized { get { return IncludeFiles ? "1" : "0"; } set { IncludeFiles = (value == "1"); } }

        /// <summary>
        /// Besides storing the value, the setter can apply the calendar preset. IsStatic,
        /// AddDashboard and the dashboard checks on source tables compare this value against
        /// "custom", "dashboard" and "calendar".
        /// </summary>
        private string _TblReportType = string.Empty; // Report Type

        /// <summary>
        /// Report Type
        /// </summary>
        [XmlAttribute("TblReportType")]
        [System.ComponentModel.DefaultValue("")]
        public string TblReportType
        {
            get { return _TblReportType; }
            set
            {
                AGPVars.IsDirty = true;
                _TblReportType = (string.IsNullOrEmpty(value) ? string.Empty : value);
                // The calendar preset applies only while AGPVars.LoadProject is false, so a saved
                // calendar table keeps its stored flags when it is read back. The preset writes
                // the backing fields directly, skipping the individual setters; the dirty flag has
                // already been set above.
                if (_TblReportType == "calendar" && !AGPVars.LoadProject)
                {
                    // Enables view, add, copy, edit and delete without going through their
                    // setters.
                    _TblView = true;
                    _TblAdd = true;
                    _TblCopy = true;
                    _TblEdit = true;
                    _TblCopy = true;
                    _TblDelete = true;
                    // Puts every field on the list, add and edit pages and takes it off the view
                    // page. A calendar role field chosen earlier loses the FldView that
                    // _SetCalendarFieldItem gave it. Choosing the report type first and the
                    // calendar fields afterwards keeps those fields visible.
                    foreach (AGPField fld in _Fields)
                    {
                        fld.FldList = true;
                        fld.FldView = false;
                        fld.FldAdd = true;
                        fld.FldEdit = true;
                    }
                }
            }
        }

        /// <summary>
        /// Starts true to match the DefaultValue("1") on its twin, so only the off state is
        /// written.
        /// </summary>
        private bool _TblShowReport = true; // Show on report list

        /// <summary>
        /// Show on report list
        /// </summary>
        [XmlIgnore()]
        public bool TblShowReport
        {
            get { return _TblShowReport; }
            set { AGPVars.IsDirty = true; _TblShowReport = value; }
        }

        /// <summary>
        /// TblShowReport serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblShowReport")]
        [System.ComponentModel.DefaultValue("1")]
        public string TblShowReport_Serialized { get { return TblShowReport ? "1" : "0"; } set { TblShowReport = (value == "1"); } }

        private bool _TblRptShowPageTotal = false; // Show Page Total

        /// <summary>
        /// Show Page Total
        /// </summary>
        [XmlIgnore()]
        public bool TblRptShowPageTotal
        {
            get { return _TblRptShowPageTotal; }
            set { AGPVars.IsDirty = true; _TblRptShowPageTotal = value; }
        }

        /// <summary>
        /// TblRptShowPageTotal serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRptShowPageTotal")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRptShowPageTotal_Serialized { get { return TblRptShowPageTotal ? "1" : "0"; } set { TblRptShowPageTotal = (value == "1"); } }

        private bool _TblRowSum = false; // Row Summary

        /// <summary>
        /// Row Summary
        /// </summary>
        [XmlIgnore()]
        public bool TblRowSum
        {
            get { return _TblRowSum; }
            set { AGPVars.IsDirty = true; _TblRowSum = value; }
        }

        /// <summary>
        /// TblRowSum serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRowSum")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRowSum_Serialized { get { return TblRowSum ? "1" : "0"; } set { TblRowSum = (value == "1"); } }

        /// <summary>
        /// Also defaults to on; an absent attribute leaves it true.
        /// </summary>
        private bool _TblShowEmptyRows = true; // Show Empty Rows

        /// <summary>
        /// Show Empty Rows
        /// </summary>
        [XmlIgnore()]
        public bool TblShowEmptyRows
        {
            get { return _TblShowEmptyRows; }
            set { AGPVars.IsDirty = true; _TblShowEmptyRows = value; }
        }

        /// <summary>
        /// TblShowEmptyRows serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblShowEmptyRows")]
        [System.ComponentModel.DefaultValue("1")]
        public string TblShowEmptyRows_Serialized { get { return TblShowEmptyRows ? "1" : "0"; } set { TblShowEmptyRows = (value == "1"); } }

        private bool _TblGenReport = false; // Generate report page

        /// <summary>
        /// Generate Report Page
        /// </summary>
        [XmlIgnore()]
        public bool TblGenReport
        {
            get { return _TblGenReport; }
            set { AGPVars.IsDirty = true; _TblGenReport = value; }
        }

        /// <summary>
        /// TblGenReport serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblGenReport")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblGenReport_Serialized { get { return TblGenReport ? "1" : "0"; } set { TblGenReport = (value == "1"); } }

        /// <summary>
        /// Parsed by ParseCustomSql, which maps each field back to its source table and column.
        /// Setting this property does not trigger a parse.
        /// </summary>
        private string _TblCustomSQL = string.Empty; // Custom SQL for custom view

        /// <summary>
        /// Custom SQL for Custom View
        /// </summary>
        [XmlAttribute("TblCustomSQL")]
        [System.ComponentModel.DefaultValue("")]
        public string TblCustomSQL
        {
            get { return _TblCustomSQL; }
            set { AGPVars.IsDirty = true; _TblCustomSQL = (string.IsNullOrEmpty(value) ? string.Empty : value);  }
        }

        /// <summary>
        /// Load_ewDB clears this after parsing a custom view. The setter itself only stores the
        /// text.
        /// </summary>
        private string _TblCustomError = string.Empty; // Custom SQL error

        /// <summary>
        /// Custom SQL error
        /// </summary>
        [XmlAttribute("TblCustomError")]
        [System.ComponentModel.DefaultValue("")]
        public string TblCustomError
        {
            get { return _TblCustomError; }
            set { AGPVars.IsDirty = true; _TblCustomError = (string.IsNullOrEmpty(value) ? string.Empty : value);  }
        }

        /// <summary>
        /// Kept as one comma-separated string; nothing here splits or validates it.
        /// </summary>
        private string _TblRptSrc = string.Empty; // Report Source (Comma separated list of table names)

        /// <summary>
        /// Report Source
        /// </summary>
        [XmlAttribute("TblRptSrc")]
        [System.ComponentModel.DefaultValue("")]
        public string TblRptSrc
        {
            get { return _TblRptSrc; }
            set { AGPVars.IsDirty = true; _TblRptSrc = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private int _TblRptIndent = 0; // Indentation for Tree style report

        /// <summary>
        /// Indentation for Tree style report
        /// </summary>
        [XmlIgnore()]
        public int TblRptIndent
        {
            get { return _TblRptIndent; }
            set { AGPVars.IsDirty = true; _TblRptIndent = value; }
        }

        /// <summary>
        /// TblRptIndent serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRptIndent")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRptIndent_Serialized { get { return TblRptIndent.ToString(); } set { TblRptIndent = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        /// <summary>
        /// Starts true, and its twin has no DefaultValue, so the attribute is always written and an
        /// absent one means true.
        /// </summary>
        private bool _TblUseGlobal = true; // Use Global Crosstab Settings

        /// <summary>
        /// Use Global Crosstab Settings
        /// </summary>
        [XmlIgnore()]
        public bool TblUseGlobal
        {
            get { return _TblUseGlobal; }
            set { AGPVars.IsDirty = true; _TblUseGlobal = value; }
        }

        /// <summary>
        /// TblUseGlobal serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUseGlobal")]
        public string TblUseGlobal_Serialized { get { return TblUseGlobal ? "1" : "0"; } set { TblUseGlobal = (value == "1"); } }

        /// <summary>
        /// 0 is both the initial value and the XML default, so it is not written; Convert.ToInt32
        /// rules apply when it is read.
        /// </summary>
        private int _TblRecPerPage = 0; // Records per page

        /// <summary>
        /// Records per page
        /// </summary>
        [XmlIgnore()]
        public int TblRecPerPage
        {
            get { return _TblRecPerPage; }
            set { AGPVars.IsDirty = true; _TblRecPerPage = value; }
        }

        /// <summary>
        /// TblRecPerPage serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRecPerPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRecPerPage_Serialized { get { return TblRecPerPage.ToString(); } set { TblRecPerPage = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        /// <summary>
        /// A free-form selection list stored as text; the setter does not parse it.
        /// </summary>
        private string _TblRecPerPageList = string.Empty; // Records per page selection list

        /// <summary>
        /// Records per page selection list
        /// </summary>
        [XmlAttribute("TblRecPerPageList")]
        [System.ComponentModel.DefaultValue("")]

        public string TblRecPerPageList
        {
            get { return _TblRecPerPageList; }
            set { AGPVars.IsDirty = true; _TblRecPerPageList = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Starts at 1, and its twin's DefaultValue is "1", so a value of 1 is not written and an
        /// absent attribute leaves 1 in place. An attribute that is present but empty parses as 0.
        /// </summary>
        private int _TblGrpPerPage = 1; // Groups per page

        /// <summary>
        /// Groups per page
        /// </summary>
        [XmlIgnore()]
        public int TblGrpPerPage
        {
            get { return _TblGrpPerPage; }
            set { AGPVars.IsDirty = true; _TblGrpPerPage = value; }
        }

        /// <summary>
        /// TblGrpPerPage serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblGrpPerPage")]
        [System.ComponentModel.DefaultValue("1")]
        public string TblGrpPerPage_Serialized { get { return TblGrpPerPage.ToString(); } set { TblGrpPerPage = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        private string _TblGrpPerPageList = string.Empty; // Groups per page selection list

        /// <summary>
        /// Groups per page selection list
        /// </summary>
        [XmlAttribute("TblGrpPerPageList")]
        [System.ComponentModel.DefaultValue("")]

        public string TblGrpPerPageList
        {
            get { return _TblGrpPerPageList; }
            set { AGPVars.IsDirty = true; _TblGrpPerPageList = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private bool _TblPrinterFriendly = false; // Printer Friendly

        /// <summary>
        /// Printer Friendly
        /// </summary>
        [XmlIgnore()]
        public bool TblPrinterFriendly
        {
            get { return _TblPrinterFriendly; }
            set { AGPVars.IsDirty = true; _TblPrinterFriendly = value; }
        }

        /// <summary>
        /// TblPrinterFriendly serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblPrinterFriendly")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblPrinterFriendly_Serialized { get { return TblPrinterFriendly ? "1" : "0"; } set { TblPrinterFriendly = (value == "1"); } }

        /// <summary>
        /// The seven export flags are independent of one another; nothing in this class enables or
        /// checks them as a group.
        /// </summary>
        private bool _TblExportHtml = false; // Export to Html

        /// <summary>
        /// Export to Html
        /// </summary>
        [XmlIgnore()]
        public bool TblExportHtml
        {
            get { return _TblExportHtml; }
            set { AGPVars.IsDirty = true; _TblExportHtml = value; }
        }

        /// <summary>
        /// TblExportHtml serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportHtml")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportHtml_Serialized { get { return TblExportHtml ? "1" : "0"; } set { TblExportHtml = (value == "1"); } }

        private bool _TblExportWord = false; // Export to Word

        /// <summary>
        /// Export to Word
        /// </summary>
        [XmlIgnore()]
        public bool TblExportWord
        {
            get { return _TblExportWord; }
            set { AGPVars.IsDirty = true; _TblExportWord = value; }
        }

        /// <summary>
        /// TblExportWord serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportWord")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportWord_Serialized { get { return TblExportWord ? "1" : "0"; } set { TblExportWord = (value == "1"); } }

        private bool _TblExportExcel = false; // Export to Excel

        /// <summary>
        /// Export to Excel
        /// </summary>
        [XmlIgnore()]
        public bool TblExportExcel
        {
            get { return _TblExportExcel; }
            set { AGPVars.IsDirty = true; _TblExportExcel = value; }
        }

        /// <summary>
        /// TblExportExcel serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportExcel")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportExcel_Serialized { get { return TblExportExcel ? "1" : "0"; } set { TblExportExcel = (value == "1"); } }

        private bool _TblExportXml = false; // Export to Xml

        /// <summary>
        /// Export to Xml
        /// </summary>
        [XmlIgnore()]
        public bool TblExportXml
        {
            get { return _TblExportXml; }
            set { AGPVars.IsDirty = true; _TblExportXml = value; }
        }

        /// <summary>
        /// TblExportXml serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportXml")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportXml_Serialized { get { return TblExportXml ? "1" : "0"; } set { TblExportXml = (value == "1"); } }

        private bool _TblExportCsv = false; // Export to Csv

        /// <summary>
        /// Export to Csv
        /// </summary>
        [XmlIgnore()]
        public bool TblExportCsv
        {
            get { return _TblExportCsv; }
            set { AGPVars.IsDirty = true; _TblExportCsv = value; }
        }

        /// <summary>
        /// TblExportCsv serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportCsv")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportCsv_Serialized { get { return TblExportCsv ? "1" : "0"; } set { TblExportCsv = (value == "1"); } }

        private bool _TblExportEmail = false; // Export to Email

        /// <summary>
        /// Export to Email
        /// </summary>
        [XmlIgnore()]
        public bool TblExportEmail
        {
            get { return _TblExportEmail; }
            set { AGPVars.IsDirty = true; _TblExportEmail = value; }
        }

        /// <summary>
        /// TblExportEmail serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportEmail")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportEmail_Serialized { get { return TblExportEmail ? "1" : "0"; } set { TblExportEmail = (value == "1"); } }

        private bool _TblExportPDF = false; // Export to PDF

        /// <summary>
        /// Export to PDF
        /// </summary>
        [XmlIgnore()]
        public bool TblExportPDF
        {
            get { return _TblExportPDF; }
            set { AGPVars.IsDirty = true; _TblExportPDF = value; }
        }

        /// <summary>
        /// TblExportPDF serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportPDF")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportPDF_Serialized { get { return TblExportPDF ? "1" : "0"; } set { TblExportPDF = (value == "1"); } }

        /// <summary>
        /// Free text; the setter does not check it against the export flags.
        /// </summary>
        private string _TblExportType = string.Empty; // Default Export Type

        /// <summary>
        /// Default Export Type
        /// </summary>
        [XmlAttribute("TblExportType")]
        [System.ComponentModel.DefaultValue("")]
        public string TblExportType
        {
            get { return _TblExportType; }
            set { AGPVars.IsDirty = true; _TblExportType = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private bool _TblImport = false; // Import Table

        /// <summary>
        /// Import Table
        /// </summary>
        [XmlIgnore()]
        public bool TblImport
        {
            get { return _TblImport; }
            set { AGPVars.IsDirty = true; _TblImport = value; }
        }

        /// <summary>
        /// TblImport serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblImport")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblImport_Serialized { get { return TblImport ? "1" : "0"; } set { TblImport = (value == "1"); } }

        private string _TblGridAddReturnPage = string.Empty; // Return page after grid add

        /// <summary>
        /// Return Page after Grid Add
        /// </summary>
        [XmlAttribute("TblGridAddReturnPage")]
        [System.ComponentModel.DefaultValue("")]
        public string TblGridAddReturnPage
        {
            get { return _TblGridAddReturnPage; }
            set { AGPVars.IsDirty = true; _TblGridAddReturnPage = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private string _TblGridEditReturnPage = string.Empty; // Return page after grid edit

        /// <summary>
        /// Return Page after Grid Edit
        /// </summary>
        [XmlAttribute("TblGridEditReturnPage")]
        [System.ComponentModel.DefaultValue("")]
        public string TblGridEditReturnPage
        {
            get { return _TblGridEditReturnPage; }
            set { AGPVars.IsDirty = true; _TblGridEditReturnPage = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Any integer is accepted, and an empty attribute reads as 0.
        /// </summary>
        private int _TblExportPageBreakCount = 0; // Page Break Count

        /// <summary>
        /// Page Break Count
        /// </summary>
        [XmlIgnore()]
        public int TblExportPageBreakCount
        {
            get { return _TblExportPageBreakCount; }
            set { AGPVars.IsDirty = true; _TblExportPageBreakCount = value; }
        }

        /// <summary>
        /// TblExportPageBreakCount serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblExportPageBreakCount")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblExportPageBreakCount_Serialized { get { return TblExportPageBreakCount.ToString(); } set { TblExportPageBreakCount = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        private int _TblRecPerRow = 0; // Items per row

        /// <summary>
        /// Items per row
        /// </summary>
        [XmlIgnore()]
        public int TblRecPerRow
        {
            get { return _TblRecPerRow; }
            set { AGPVars.IsDirty = true; _TblRecPerRow = value; }
        }

        /// <summary>
        /// TblRecPerRow serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblRecPerRow")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblRecPerRow_Serialized { get { return TblRecPerRow.ToString(); } set { TblRecPerRow = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        private bool _TblMultiDelete = false; // Multi delete

        /// <summary>
        /// Multi-Delete
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiDelete
        {
            get { return _TblMultiDelete; }
            set { AGPVars.IsDirty = true; _TblMultiDelete = value; }
        }

        /// <summary>
        /// TblMultiDelete serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiDelete")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiDelete_Serialized { get { return TblMultiDelete ? "1" : "0"; } set { TblMultiDelete = (value == "1"); } }

        /// <summary>
        /// The field note gives 0 as single-column sort; the setter accepts any integer.
        /// </summary>
        private int _TblSortType = 0; // Single column sort

        /// <summary>
        /// Sort Style
        /// </summary>
        [XmlIgnore()]
        public int TblSortType
        {
            get { return _TblSortType; }
            set { AGPVars.IsDirty = true; _TblSortType = value; }
        }

        /// <summary>
        /// TblSortType serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblSortType")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblSortType_Serialized { get { return TblSortType.ToString(); } set { TblSortType = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }

        private int _TblPagerStyle = 0; // Pager style

        /// <summary>
        /// Pager Style
        /// </summary>
        [XmlIgnore()]
        public int TblPagerStyle
        {
            get { return _TblPagerStyle; }
            set { AGPVars.IsDirty = true; _TblPagerStyle = value; }
        }

        /// <summary>
        /// TblPagerStyle serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblPagerStyle")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblPagerStyle_Serialized { get { return TblPagerStyle.ToString(); } set { TblPagerStyle = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); } }


        private bool _TblTopPageLink = false; // Show Top Page Link

        /// <summary>
        /// Show Top Link
        /// </summary>
        [XmlIgnore()]
        public bool TblTopPageLink
        {
            get { return _TblTopPageLink; }
            set { AGPVars.IsDirty = true; _TblTopPageLink = value; }
        }

        /// <summary>
        /// TblTopPageLink serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblTopPageLink")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblTopPageLink_Serialized { get { return TblTopPageLink ? "1" : "0"; } set { TblTopPageLink = (value == "1"); } }

        /// <summary>
        /// Starts true to match the DefaultValue("1") on its twin, so only the off state is
        /// written.
        /// </summary>
        private bool _TblBottomPageLink = true; // Show Bottom Page Link

        /// <summary>
        /// Show Bottom Link
        /// </summary>
        [XmlIgnore()]
        public bool TblBottomPageLink
        {
            get { return _TblBottomPageLink; }
            set { AGPVars.IsDirty = true; _TblBottomPageLink = value; }
        }

        /// <summary>
        /// TblBottomPageLink serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblBottomPageLink")]
        [System.ComponentModel.DefaultValue("1")]
        public string TblBottomPageLink_Serialized { get { return TblBottomPageLink ? "1" : "0"; } set { TblBottomPageLink = (value == "1"); } }

        private bool _TblViewExport = false; // Export record

        /// <summary>
        /// Export Record
        /// </summary>
        [XmlIgnore()]
        public bool TblViewExport
        {
            get { return _TblViewExport; }
            set { AGPVars.IsDirty = true; _TblViewExport = value; }
        }

        /// <summary>
        /// TblViewExport serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblViewExport")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblViewExport_Serialized { get { return TblViewExport ? "1" : "0"; } set { TblViewExport = (value == "1"); } }

        private bool _TblListExport = false; // Export all

        /// <summary>
        /// Export All
        /// </summary>
        [XmlIgnore()]
        public bool TblListExport
        {
            get { return _TblListExport; }
            set { AGPVars.IsDirty = true; _TblListExport = value; }
        }

        /// <summary>
        /// TblListExport serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblListExport")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblListExport_Serialized { get { return TblListExport ? "1" : "0"; } set { TblListExport = (value == "1"); } }

        private bool _TblLinkOnLeft = false; // Link on left

        /// <summary>
        /// Link on left
        /// </summary>
        [XmlIgnore()]
        public bool TblLinkOnLeft
        {
            get { return _TblLinkOnLeft; }
            set { AGPVars.IsDirty = true; _TblLinkOnLeft = value; }
        }

        /// <summary>
        /// TblLinkOnLeft serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblLinkOnLeft")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblLinkOnLeft_Serialized { get { return TblLinkOnLeft ? "1" : "0"; } set { TblLinkOnLeft = (value == "1"); } }

        private bool _TblInlineDelete = false; // Inline Delete

        /// <summary>
        /// Inline Delete
        /// </summary>
        [XmlIgnore()]
        public bool TblInlineDelete
        {
            get { return _TblInlineDelete; }
            set { AGPVars.IsDirty = true; _TblInlineDelete = value; }
        }

        /// <summary>
        /// TblInlineDelete serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblInlineDelete")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblInlineDelete_Serialized { get { return TblInlineDelete ? "1" : "0"; } set { TblInlineDelete = (value == "1"); } }

        private bool _TblDetailViewPaging = false; // Detail View Paging

        /// <summary>
        /// Detail View Paging
        /// </summary>
        [XmlIgnore()]
        public bool TblDetailViewPaging
        {
            get { return _TblDetailViewPaging; }
            set { AGPVars.IsDirty = true; _TblDetailViewPaging = value; }
        }

        /// <summary>
        /// TblDetailViewPaging serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDetailViewPaging")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDetailViewPaging_Serialized { get { return TblDetailViewPaging ? "1" : "0"; } set { TblDetailViewPaging = (value == "1"); } }

        private bool _TblDetailEditPaging = false; // Detail Edit Paging

        /// <summary>
        /// Detail Edit Paging
        /// </summary>
        [XmlIgnore()]
        public bool TblDetailEditPaging
        {
            get { return _TblDetailEditPaging; }
            set { AGPVars.IsDirty = true; _TblDetailEditPaging = value; }
        }

        /// <summary>
        /// TblDetailEditPaging serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDetailEditPaging")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDetailEditPaging_Serialized { get { return TblDetailEditPaging ? "1" : "0"; } set { TblDetailEditPaging = (value == "1"); } }

        private bool _TblModalSearch = false; // Modal search

        /// <summary>
        /// Modal search
        /// </summary>
        [XmlIgnore()]
        public bool TblModalSearch
        {
            get { return _TblModalSearch; }
            set { AGPVars.IsDirty = true; _TblModalSearch = value; }
        }

        /// <summary>
        /// TblModalSearch serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalSearch")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalSearch_Serialized { get { return TblModalSearch ? "1" : "0"; } set { TblModalSearch = (value == "1"); } }


        private bool _TblModalAdd = false; // Modal add

        /// <summary>
        /// Modal add
        /// </summary>
        [XmlIgnore()]
        public bool TblModalAdd
        {
            get { return _TblModalAdd; }
            set { AGPVars.IsDirty = true; _TblModalAdd = value; }
        }

        /// <summary>
        /// TblModalAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalAdd_Serialized { get { return TblModalAdd ? "1" : "0"; } set { TblModalAdd = (value == "1"); } }

        private bool _TblModalEdit = false; // Modal edit

        /// <summary>
        /// Modal edit
        /// </summary>
        [XmlIgnore()]
        public bool TblModalEdit
        {
            get { return _TblModalEdit; }
            set { AGPVars.IsDirty = true; _TblModalEdit = value; }
        }

        /// <summary>
        /// TblModalEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalEdit_Serialized { get { return TblModalEdit ? "1" : "0"; } set { TblModalEdit = (value == "1"); } }

        private bool _TblModalUpdate = false; // Modal update

        /// <summary>
        /// Modal update
        /// </summary>
        [XmlIgnore()]
        public bool TblModalUpdate
        {
            get { return _TblModalUpdate; }
            set { AGPVars.IsDirty = true; _TblModalUpdate = value; }
        }

        /// <summary>
        /// TblModalUpdate serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalUpdate")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalUpdate_Serialized { get { return TblModalUpdate ? "1" : "0"; } set { TblModalUpdate = (value == "1"); } }

        private bool _TblModalView = false; // Modal View

        /// <summary>
        /// Modal View
        /// </summary>
        [XmlIgnore()]
        public bool TblModalView
        {
            get { return _TblModalView; }
            set { AGPVars.IsDirty = true; _TblModalView = value; }
        }
        /// <summary>
        /// TblModalView serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblModalView")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblModalView_Serialized { get { return TblModalView ? "1" : "0"; } set { TblModalView = (value == "1"); } }

        private bool _TblAuditTrail = false; // Audit Trail (Log into Change Log)

        /// <summary>
        /// Audit Trail
        /// </summary>
        [XmlIgnore()]
        public bool TblAuditTrail
        {
            get { return _TblAuditTrail; }
            set { AGPVars.IsDirty = true; _TblAuditTrail = value; }
        }

        /// <summary>
        /// TblAuditTrail serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblAuditTrail")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblAuditTrail_Serialized { get { return TblAuditTrail ? "1" : "0"; } set { TblAuditTrail = (value == "1"); } }

        private bool _TblSendMailOnAdd = false; // Send email on add

        /// <summary>
        /// Send email on add
        /// </summary>
        [XmlIgnore()]
        public bool TblSendMailOnAdd
        {
            get { return _TblSendMailOnAdd; }
            set { AGPVars.IsDirty = true; _TblSendMailOnAdd = value; }
        }

        /// <summary>
        /// TblSendMailOnAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblSendMailOnAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblSendMailOnAdd_Serialized { get { return TblSendMailOnAdd ? "1" : "0"; } set { TblSendMailOnAdd = (value == "1"); } }

        private bool _TblSendMailOnEdit = false; // Send email on edit

        /// <summary>
        /// Send email on edit
        /// </summary>
        [XmlIgnore()]
        public bool TblSendMailOnEdit
        {
            get { return _TblSendMailOnEdit; }
            set { AGPVars.IsDirty = true; _TblSendMailOnEdit = value; }
        }

        /// <summary>
        /// TblSendMailOnEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblSendMailOnEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblSendMailOnEdit_Serialized { get { return TblSendMailOnEdit ? "1" : "0"; } set { TblSendMailOnEdit = (value == "1"); } }

        private bool _TblSendMailOnDelete = false; // Send email on delete

        /// <summary>
        /// Send email on delete
        /// </summary>
        [XmlIgnore()]
        public bool TblSendMailOnDelete
        {
            get { return _TblSendMailOnDelete; }
            set { AGPVars.IsDirty = true; _TblSendMailOnDelete = value; }
        }

        /// <summary>
        /// TblSendMailOnDelete serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblSendMailOnDelete")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblSendMailOnDelete_Serialized { get { return TblSendMailOnDelete ? "1" : "0"; } set { TblSendMailOnDelete = (value == "1"); } }

        private bool _TblShowBlankListPage = false; // Show blank list page

        /// <summary>
        /// Show Blank List Page
        /// </summary>
        [XmlIgnore()]
        public bool TblShowBlankListPage
        {
            get { return _TblShowBlankListPage; }
            set { AGPVars.IsDirty = true; _TblShowBlankListPage = value; }
        }

        /// <summary>
        /// TblShowBlankListPage serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblShowBlankListPage")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblShowBlankListPage_Serialized { get { return TblShowBlankListPage ? "1" : "0"; } set { TblShowBlankListPage = (value == "1"); } }

        private bool _TblDetailShowCount = false; // Show total count of detail records

        /// <summary>
        /// Detail Show Count
        /// </summary>
        [XmlIgnore()]
        public bool TblDetailShowCount
        {
            get { return _TblDetailShowCount; }
            set { AGPVars.IsDirty = true; _TblDetailShowCount = value; }
        }

        /// <summary>
        /// TblDetailShowCount serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDetailShowCount")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDetailShowCount_Serialized { get { return TblDetailShowCount ? "1" : "0"; } set { TblDetailShowCount = (value == "1"); } }

        private bool _TblDetailAdd = false; // Detail add

        /// <summary>
        /// Detail Add
        /// </summary>
        [XmlIgnore()]
        public bool TblDetailAdd
        {
            get { return _TblDetailAdd; }
            set { AGPVars.IsDirty = true; _TblDetailAdd = value; }
        }

        /// <summary>
        /// TblDetailAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDetailAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDetailAdd_Serialized { get { return TblDetailAdd ? "1" : "0"; } set { TblDetailAdd = (value == "1"); } }

        private bool _TblDetailEdit = false; // Detail edit

        /// <summary>
        /// Detail Edit
        /// </summary>
        [XmlIgnore()]
        public bool TblDetailEdit
        {
            get { return _TblDetailEdit; }
            set { AGPVars.IsDirty = true; _TblDetailEdit = value; }
        }

        /// <summary>
        /// TblDetailEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDetailEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDetailEdit_Serialized { get { return TblDetailEdit ? "1" : "0"; } set { TblDetailEdit = (value == "1"); } }

        private bool _TblDetailView = false; // Detail view

        /// <summary>
        /// Detail View
        /// </summary>
        [XmlIgnore()]
        public bool TblDetailView
        {
            get { return _TblDetailView; }
            set { AGPVars.IsDirty = true; _TblDetailView = value; }
        }

        /// <summary>
        /// TblDetailView serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDetailView")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDetailView_Serialized { get { return TblDetailView ? "1" : "0"; } set { TblDetailView = (value == "1"); } }

        private bool _TblShowMultipleDetails = false; // Show multiple detail tables

        /// <summary>
        /// Show Multiple Detail Tables
        /// </summary>
        [XmlIgnore()]
        public bool TblShowMultipleDetails
        {
            get { return _TblShowMultipleDetails; }
            set { AGPVars.IsDirty = true; _TblShowMultipleDetails = value; }
        }

        /// <summary>
        /// TblShowMultipleDetails serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblShowMultipleDetails")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblShowMultipleDetails_Serialized { get { return TblShowMultipleDetails ? "1" : "0"; } set { TblShowMultipleDetails = (value == "1"); } }

        private string _TblEditReturnPage = string.Empty; // Return page after edit

        /// <summary>
        /// Return Page after Edit
        /// </summary>
        [XmlAttribute("TblEditReturnPage")]
        [System.ComponentModel.DefaultValue("")]
        public string TblEditReturnPage
        {
            get { return _TblEditReturnPage; }
            set { AGPVars.IsDirty = true; _TblEditReturnPage = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private bool _TblMultiPageAdd = false; // Add MultiPage Page

        /// <summary>
        /// Add MultiPage
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiPageAdd
        {
            get { return _TblMultiPageAdd; }
            set { AGPVars.IsDirty = true; _TblMultiPageAdd = value; }
        }

        /// <summary>
        /// TblMultiPageAdd serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiPageAdd")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiPageAdd_Serialized { get { return TblMultiPageAdd ? "1" : "0"; } set { TblMultiPageAdd = (value == "1"); } }

        private bool _TblMultiPageEdit = false; // Edit MultiPage Page

        /// <summary>
        /// Edit MultiPage
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiPageEdit
        {
            get { return _TblMultiPageEdit; }
            set { AGPVars.IsDirty = true; _TblMultiPageEdit = value; }
        }

        /// <summary>
        /// TblMultiPageEdit serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiPageEdit")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiPageEdit_Serialized { get { return TblMultiPageEdit ? "1" : "0"; } set { TblMultiPageEdit = (value == "1"); } }

        private bool _TblMultiPageView = false; // View MultiPage Page

        /// <summary>
        /// View MultiPage
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiPageView
        {
            get { return _TblMultiPageView; }
            set { AGPVars.IsDirty = true; _TblMultiPageView = value; }
        }

        /// <summary>
        /// TblMultiPageView serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiPageView")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiPageView_Serialized { get { return TblMultiPageView ? "1" : "0"; } set { TblMultiPageView = (value == "1"); } }

        private bool _TblMultiPageSearch = false; // MultiPage Search Page

        /// <summary>
        /// MultiPage Search
        /// </summary>
        [XmlIgnore()]
        public bool TblMultiPageSearch
        {
            get { return _TblMultiPageSearch; }
            set { AGPVars.IsDirty = true; _TblMultiPageSearch = value; }
        }

        /// <summary>
        /// TblMultiPageSearch serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblMultiPageSearch")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblMultiPageSearch_Serialized { get { return TblMultiPageSearch ? "1" : "0"; } set { TblMultiPageSearch = (value == "1"); } }

        private bool _TblCheckConcurrentUpdate = false; // Application Level Concurrency control

        /// <summary>
        /// Check concurrent update
        /// </summary>
        [XmlIgnore()]
        public bool TblCheckConcurrentUpdate
        {
            get { return _TblCheckConcurrentUpdate; }
            set { AGPVars.IsDirty = true; _TblCheckConcurrentUpdate = value; }
        }

        /// <summary>
        /// TblCheckConcurrentUpdate serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblCheckConcurrentUpdate")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblCheckConcurrentUpdate_Serialized { get { return TblCheckConcurrentUpdate ? "1" : "0"; } set { TblCheckConcurrentUpdate = (value == "1"); } }

        /// <summary>
        /// Starts true, is written only when off, and is set to true again by LoadTableDefault.
        /// </summary>
        private bool _TblUserLevelPriv = true; // Use user level (application level security) features. Valid only when use application level security.

        /// <summary>
        /// Use User Level Privilege
        /// </summary>
        [XmlIgnore()]
        public bool TblUserLevelPriv
        {
            get { return _TblUserLevelPriv; }
            set { AGPVars.IsDirty = true; _TblUserLevelPriv = value; }
        }

        /// <summary>
        /// TblUserLevelPriv serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUserLevelPriv")]
        [System.ComponentModel.DefaultValue("1")]
        public string TblUserLevelPriv_Serialized { get { return TblUserLevelPriv ? "1" : "0"; } set { TblUserLevelPriv = (value == "1"); } }

        /// <summary>
        /// LoadTableDefault sets this to false for every table.
        /// </summary>
        private bool _TblDisplayRowCount = false;

        /// <summary>
        /// Display Row Count
        /// </summary>
        [XmlIgnore()]
        public bool TblDisplayRowCount
        {
            get { return _TblDisplayRowCount; }
            set { AGPVars.IsDirty = true; _TblDisplayRowCount = value; }
        }

        /// <summary>
        /// TblDisplayRowCount serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblDisplayRowCount")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblDisplayRowCount_Serialized { get { return TblDisplayRowCount ? "1" : "0"; } set { TblDisplayRowCount = (value == "1"); } }

        /// <summary>
        /// Starts false, but LoadTableDefault switches it on. Tables that pass through
        /// LoadTableDefault, including every table read by Load_ewDB, therefore end up with
        /// buttons, while a bare new instance does not, unless the registry sets it.
        /// </summary>
        private bool _TblUseButtonsForLinks = false;

        /// <summary>
        /// Use descriptive labels instead of icons as page links (e.g. export page links)
        /// </summary>
        [XmlIgnore()]
        public bool TblUseButtonsForLinks
        {
            get { return _TblUseButtonsForLinks; }
            set { AGPVars.IsDirty = true; _TblUseButtonsForLinks = value; }
        }

        /// <summary>
        /// TblUseButtonsForLinks serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUseButtonsForLinks")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblUseButtonsForLinks_Serialized { get { return TblUseButtonsForLinks ? "1" : "0"; } set { TblUseButtonsForLinks = (value == "1"); } }

        /// <summary>
        /// Same pattern as TblUseButtonsForLinks: false initially, true after LoadTableDefault.
        /// </summary>
        private bool _TblUseDropDownForAction = false;

        /// <summary>
        /// Use Dropdown for Action
        /// </summary>
        [XmlIgnore()]
        public bool TblUseDropDownForAction
        {
            get { return _TblUseDropDownForAction; }
            set { AGPVars.IsDirty = true; _TblUseDropDownForAction = value; }
        }

        /// <summary>
        /// TblUseDropDownForAction serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUseDropDownForAction")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblUseDropDownForAction_Serialized { get { return TblUseDropDownForAction ? "1" : "0"; } set { TblUseDropDownForAction = (value == "1"); } }

        /// <summary>
        /// Also false initially and true after LoadTableDefault.
        /// </summary>
        private bool _TblUseDropDownForListOptions = false;

        /// <summary>
        /// Use Dropdown for ListOptions
        /// </summary>
        [XmlIgnore()]
        public bool TblUseDropDownForListOptions
        {
            get { return _TblUseDropDownForListOptions; }
            set { AGPVars.IsDirty = true; _TblUseDropDownForListOptions = value; }
        }

        /// <summary>
        /// TblUseDropDownForListOptions serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUseDropDownForListOptions")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblUseDropDownForListOptions_Serialized { get { return TblUseDropDownForListOptions ? "1" : "0"; } set { TblUseDropDownForListOptions = (value == "1"); } }

        private string _TblMultiPageType = string.Empty;

        /// <summary>
        /// MultiPage Type
        /// </summary>
        [XmlAttribute("TblMultiPageType")]
        [System.ComponentModel.DefaultValue("")]
        public string TblMultiPageType
        {
            get { return _TblMultiPageType; }
            set { AGPVars.IsDirty = true; _TblMultiPageType = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Also false initially and true after LoadTableDefault.
        /// </summary>
        private bool _TblUseDropDownForExport = false;

        /// <summary>
        /// Use Dropdown for Export
        /// </summary>
        [XmlIgnore()]
        public bool TblUseDropDownForExport
        {
            get { return _TblUseDropDownForExport; }
            set { AGPVars.IsDirty = true; _TblUseDropDownForExport = value; }
        }

        /// <summary>
        /// TblUseDropDownForExport serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblUseDropDownForExport")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblUseDropDownForExport_Serialized { get { return TblUseDropDownForExport ? "1" : "0"; } set { TblUseDropDownForExport = (value == "1"); } }

        private string _TblDashboardType = string.Empty;

        /// <summary>
        /// Dashboard Type
        /// </summary>
        [XmlAttribute("TblDashboardType")]
        [System.ComponentModel.DefaultValue("")]
        public string TblDashboardType
        {
            get { return _TblDashboardType; }
            set { AGPVars.IsDirty = true; _TblDashboardType = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private string _LinkDBID = string.Empty;

        /// <summary>
        /// Link DB ID
        /// </summary>
        [XmlAttribute("LinkDBID")]
        [System.ComponentModel.DefaultValue("")]
        public string LinkDBID
        {
            get { return _LinkDBID; }
            set { AGPVars.IsDirty = true; _LinkDBID = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private string _LinkTableName = string.Empty;

        /// <summary>
        /// Link table name
        /// </summary>
        [XmlAttribute("LinkTableName")]
        [System.ComponentModel.DefaultValue("")]
        public string LinkTableName
        {
            get { return _LinkTableName; }
            set { AGPVars.IsDirty = true; _LinkTableName = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// LoadTableDefault treats a value of "TABLE" here like a TblType of "TABLE" when deciding
        /// whether to enable the editing pages.
        /// </summary>
        private string _LinkTableType = string.Empty;

        /// <summary>
        /// Link table type
        /// </summary>
        [XmlAttribute("LinkTableType")]
        [System.ComponentModel.DefaultValue("")]
        public string LinkTableType
        {
            get { return _LinkTableType; }
            set { AGPVars.IsDirty = true; _LinkTableType = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private string _CrosstabSummaryFields = string.Empty;

        /// <summary>
        /// Crosstab summary fields
        /// </summary>
        [XmlAttribute("CrosstabSummaryFields")]
        [System.ComponentModel.DefaultValue("")]
        public string CrosstabSummaryFields
        {
            get { return _CrosstabSummaryFields; }
            set { AGPVars.IsDirty = true; _CrosstabSummaryFields = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Persisted as a plain string attribute alongside CrosstabSummaryFields; nothing here
        /// pairs or checks the two lists.
        /// </summary>
        private string _CrosstabSummaryTypes = string.Empty;

        [XmlAttribute("CrosstabSummaryTypes")]
        [System.ComponentModel.DefaultValue("")]
        public string CrosstabSummaryTypes
        {
            get { return _CrosstabSummaryTypes; }
            set { AGPVars.IsDirty = true; _CrosstabSummaryTypes = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private bool _ShowGroupHeaderAsRow = false; // Show Caption and value of grouping field in single row

        /// <summary>
        /// Show Caption and value of grouping field in single row
        /// </summary>
        [XmlIgnore()]
        public bool ShowGroupHeaderAsRow
        {
            get { return _ShowGroupHeaderAsRow; }
            set { AGPVars.IsDirty = true; _ShowGroupHeaderAsRow = value; }
        }

        /// <summary>
        /// ShowGroupHeaderAsRow serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("ShowGroupHeaderAsRow")]
        [System.ComponentModel.DefaultValue("0")]
        public string ShowGroupHeaderAsRow_Serialized { get { return ShowGroupHeaderAsRow ? "1" : "0"; } set { ShowGroupHeaderAsRow = (value == "1"); } }

        /// <summary>
        /// Starts true to match the DefaultValue("1") on its twin; a missing attribute means on.
        /// </summary>
        private bool _ShowCompactSummaryFooter = true; // Show Compact Summary Footer

        /// <summary>
        /// Show Compact Summary Footer
        /// </summary>
        [XmlIgnore()]
        public bool ShowCompactSummaryFooter
        {
            get { return _ShowCompactSummaryFooter; }
            set { AGPVars.IsDirty = true; _ShowCompactSummaryFooter = value; }
        }

        /// <summary>
        /// ShowCompactSummaryFooter serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("ShowCompactSummaryFooter")]
        [System.ComponentModel.DefaultValue("1")]
        public string ShowCompactSummaryFooter_Serialized { get { return ShowCompactSummaryFooter ? "1" : "0"; } set { ShowCompactSummaryFooter = (value == "1"); } }

        private string _TblPageCaptions = string.Empty; // Captions of each page break

        /// <summary>
        /// Captions of each page break
        /// </summary>
        [XmlAttribute("TblPageCaptions")]
        [System.ComponentModel.DefaultValue("")]
        public string TblPageCaptions
        {
            get { return _TblPageCaptions; }
            // Line breaks entered as CRLF are stored as "|": "Page 1\r\nPage 2" becomes "Page
            // 1|Page 2". A bare LF is left as it is.
            set { AGPVars.IsDirty = true; _TblPageCaptions = (string.IsNullOrEmpty(value) ? string.Empty : value.Replace("\r\n", "|")); }
        }

        private bool _TblInfiniteScroll = false; // Infinite Scroll

        /// <summary>
        /// Infinite Scroll
        /// </summary>
        [XmlIgnore()]
        public bool TblInfiniteScroll
        {
            get { return _TblInfiniteScroll; }
            set { AGPVars.IsDirty = true; _TblInfiniteScroll = value; }
        }

        /// <summary>
        /// TblInfiniteScroll serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblInfiniteScroll")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblInfiniteScroll_Serialized { get { return TblInfiniteScroll ? "1" : "0"; } set { TblInfiniteScroll = (value == "1"); } }

        private string _PreviewField = string.Empty; // Field for preview

        /// <summary>
        /// Preview field
        /// </summary>
        [XmlAttribute("PreviewField")]
        [System.ComponentModel.DefaultValue("")]
        public string PreviewField
        {
            get { return _PreviewField; }
            set { AGPVars.IsDirty = true; _PreviewField = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        private bool _UseColumnVisibility = false; // Use Column Visibility

        /// <summary>
        /// Use Column Visibility
        /// </summary>
        [XmlIgnore()]
        public bool UseColumnVisibility
        {
            get { return _UseColumnVisibility; }
            set { AGPVars.IsDirty = true; _UseColumnVisibility = value; }
        }

        /// <summary>
        /// UseColumnVisibility serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("UseColumnVisibility")]
        [System.ComponentModel.DefaultValue("0")]
        public string UseColumnVisibility_Serialized { get { return UseColumnVisibility ? "1" : "0"; } set { UseColumnVisibility = (value == "1"); } }

        /// <summary>
        /// Each calendar role setter below stores the field name and then calls
        /// _SetCalendarFieldItem. If the field is not yet in _Fields, for example during
        /// deserialization before the fields are read, only the name is stored.
        /// </summary>
        private string _CalendarIdField = string.Empty; // Calendar Id Field

        /// <summary>
        /// Calendar Id Field
        /// </summary>
        [XmlAttribute("CalendarIdField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarIdField
        {
            get { return _CalendarIdField; }
            set { AGPVars.IsDirty = true;
                _CalendarIdField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                // Called after the assignment, because _SetCalendarFieldItem compares against
                // _CalendarIdField to decide whether to keep the field off the add page.
                _SetCalendarFieldItem(_CalendarIdField);
            }
        }

        private string _CalendarTitleField = string.Empty; // Calendar Title Field

        /// <summary>
        /// Calendar Title Field
        /// </summary>
        [XmlAttribute("CalendarTitleField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarTitleField
        {
            get { return _CalendarTitleField; }
            set { AGPVars.IsDirty = true;
                _CalendarTitleField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _SetCalendarFieldItem(_CalendarTitleField);
            }
        }

        private string _CalendarStartDateField = string.Empty; // Calendar Start Date Field

        /// <summary>
        /// Calendar Start Date Field
        /// </summary>
        [XmlAttribute("CalendarStartDateField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarStartDateField
        {
            get { return _CalendarStartDateField; }
            set { AGPVars.IsDirty = true;
                _CalendarStartDateField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                // For a date range field, a search operator that is empty or "=" is switched to
                // BETWEEN. Any other operator chosen before is kept.
                AGPField fld = _SetCalendarFieldItem(_CalendarStartDateField);
                if (fld != null && (string.IsNullOrEmpty(fld.FldSrchOpr) || fld.FldSrchOpr == "="))
                    fld.FldSrchOpr = "BETWEEN";
            }
        }

        private string _CalendarEndDateField = string.Empty; // Calendar End Date Field

        /// <summary>
        /// Calendar End Date Field
        /// </summary>
        [XmlAttribute("CalendarEndDateField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarEndDateField
        {
            get { return _CalendarEndDateField; }
            set { AGPVars.IsDirty = true;
                _CalendarEndDateField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                // The end date field receives the same BETWEEN adjustment as the start date field.
                AGPField fld = _SetCalendarFieldItem(_CalendarEndDateField);
                if (fld != null && (string.IsNullOrEmpty(fld.FldSrchOpr) || fld.FldSrchOpr == "="))
                    fld.FldSrchOpr = "BETWEEN";
            }
        }

        private string _CalendarGroupIdField = string.Empty; // Calendar Group Id Field

        /// <summary>
        /// Calendar Group Id Field
        /// </summary>
        [XmlAttribute("CalendarGroupIdField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarGroupIdField
        {
            get { return _CalendarGroupIdField; }
            set { AGPVars.IsDirty = true;
                _CalendarGroupIdField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _SetCalendarFieldItem(_CalendarGroupIdField);
            }
        }

        private string _CalendarAllDayField = string.Empty; // Calendar All Day Field

        /// <summary>
        /// Calendar All Day Field
        /// </summary>
        [XmlAttribute("CalendarAllDayField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarAllDayField
        {
            get { return _CalendarAllDayField; }
            set { AGPVars.IsDirty = true;
                _CalendarAllDayField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _SetCalendarFieldItem(_CalendarAllDayField);
            }
        }

        private string _CalendarUrlField = string.Empty; // Calendar Url Field

        /// <summary>
        /// Calendar Url Field
        /// </summary>
        [XmlAttribute("CalendarUrlField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarUrlField
        {
            get { return _CalendarUrlField; }
            set { AGPVars.IsDirty = true;
                _CalendarUrlField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _SetCalendarFieldItem(_CalendarUrlField);
            }
        }

        private string _CalendarClassNamesField = string.Empty; // Calendar ClassNames Field

        /// <summary>
        /// Calendar ClassNames Field
        /// </summary>
        [XmlAttribute("CalendarClassNamesField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarClassNamesField
        {
            get { return _CalendarClassNamesField; }
            set
            {
                AGPVars.IsDirty = true;
                // Unlike the other calendar roles, an empty value only clears the stored name. A
                // non-empty value also sets the field's edit control from per-user registry
                // settings.
                if (!string.IsNullOrEmpty(value))
                {
                    _CalendarClassNamesField = value;
                    AGPField fld = _SetCalendarFieldItem(_CalendarClassNamesField);
                    if (fld != null)
                    {
                        // The edit tag comes from the CalendarClassNamesEditTag registry value,
                        // falling back to "TEXT" when that value is missing or empty.
                        string clasNamesEditTag = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "CalendarClassNamesEditTag");
                        if (string.IsNullOrEmpty(clasNamesEditTag))
                            clasNamesEditTag = "TEXT";
                        string clasNamesValues = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "CalendarClassNamesValues");
                        // The tag and values are applied only when a values list exists. Without
                        // one, the field keeps its own tag even if an edit tag was configured.
                        if (!string.IsNullOrEmpty(clasNamesValues))
                        {
                            fld.FldHtmlTag = clasNamesEditTag;
                            // Each value becomes a value,label pair with identical halves, joined
                            // by "|", so "a|b" gives "a,a|b,b".
                            fld.FldTagValues = string.Join("|", clasNamesValues.Split('|').Select(x => x + "," + x));
                        }
                    }
                }
                else
                {
                    _CalendarClassNamesField = string.Empty;
                }
            }
        }

        private string _CalendarDisplayField = string.Empty; // Calendar Display Field

        /// <summary>
        /// Calendar Display Field
        /// </summary>
        [XmlAttribute("CalendarDisplayField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarDisplayField
        {
            get { return _CalendarDisplayField; }
            set
            {
                AGPVars.IsDirty = true;
                if (!string.IsNullOrEmpty(value))
                {
                    _CalendarDisplayField = value;
                    // Found fields are made visible by the helper before the SELECT control is
                    // considered.
                    AGPField fld = _SetCalendarFieldItem(_CalendarDisplayField);
                    if (fld != null)
                    {
                        string displayValues = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "CalendarDisplayValues");
                        // The SELECT tag is applied only when the CalendarDisplayValues registry
                        // list is non-empty, using the same value,label pairing as for class
                        // names.
                        if (!string.IsNullOrEmpty(displayValues))
                        {
                            fld.FldHtmlTag = "SELECT";
                            fld.FldTagValues = string.Join("|", displayValues.Split('|').Select(x => x + "," + x));
                        }
                    }
                }
                else
                {
                    _CalendarDisplayField = string.Empty;
                }
            }
        }

        private string _CalendarBackgroundColorField = string.Empty; // Calendar Background Color Field

        /// <summary>
        /// Calendar Background Color Field
        /// </summary>
        [XmlAttribute("CalendarBackgroundColorField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarBackgroundColorField
        {
            get { return _CalendarBackgroundColorField; }
            set { AGPVars.IsDirty = true;
                _CalendarBackgroundColorField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                // This role, like the border colour, text colour and description roles, only makes
                // the field visible.
                _SetCalendarFieldItem(_CalendarBackgroundColorField); 
            }
        }

        private string _CalendarBorderColorField = string.Empty; // Calendar Border Color Field

        /// <summary>
        /// Calendar Border Color Field
        /// </summary>
        [XmlAttribute("CalendarBorderColorField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarBorderColorField
        {
            get { return _CalendarBorderColorField; }
            set { AGPVars.IsDirty = true;
                _CalendarBorderColorField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _SetCalendarFieldItem(_CalendarBorderColorField);
            }
        }

        private string _CalendarTextColorField = string.Empty; // Calendar Text Color Field

        /// <summary>
        /// Calendar Text Color Field
        /// </summary>
        [XmlAttribute("CalendarTextColorField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarTextColorField
        {
            get { return _CalendarTextColorField; }
            set { AGPVars.IsDirty = true;
                _CalendarTextColorField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _SetCalendarFieldItem(_CalendarTextColorField);
            }
        }

        private string _CalendarDescriptionField = string.Empty; // Calendar Description Field

        /// <summary>
        /// Calendar Description Field
        /// </summary>
        [XmlAttribute("CalendarDescriptionField")]
        [System.ComponentModel.DefaultValue("")]
        public string CalendarDescriptionField
        {
            get { return _CalendarDescriptionField; }
            set { AGPVars.IsDirty = true;
                _CalendarDescriptionField = (string.IsNullOrEmpty(value) ? string.Empty : value);
                _SetCalendarFieldItem(_CalendarDescriptionField);
            }
        }

        /// <summary>
        /// Shared helper for the calendar setters. It returns the named field after making it
        /// visible on the view page, or null for an empty name or a field not in this table. The
        /// lookup also moves the current-field cursor.
        /// </summary>
        private AGPField _SetCalendarFieldItem(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                AGPField fld = FieldItem(name);
                if (fld != null)
                {
                    // The id field is also kept off the add page. Any other role that names the
                    // same field as the id gets this too.
                    if (name == _CalendarIdField)
                        fld.FldAdd = false;
                    fld.FldView = true;
                    return fld;
                }
            }
            return null;
        }

        /// <summary>
        /// Serialized dashboard items: one DashboardItem element each in XML and a DashboardItems
        /// array in JSON. ComVisible(false) keeps the raw list off the COM surface. AddDashboard
        /// and DeleteDashboard keep each Seq equal to the item's list position plus one.
        /// </summary>
        [XmlElement("DashboardItem")]
        [JsonProperty(PropertyName = "DashboardItems")]
        [ComVisible(false)]
        public List<AGPDashboard> _DashboardItems = new List<AGPDashboard>();

        /// <summary>
        /// Current-dashboard cursor: the name of the item last found, added or renamed. The lookup
        /// methods update it together with the sequence below.
        /// </summary>
        private string m_CurrentDashboardName = String.Empty;
        /// <summary>
        /// Current sequence, which CurrentDashboard also repairs on read without updating the name.
        /// </summary>
        private int m_CurrentDashboardSeq = 0;

        private bool _TblQuery = false;

        /// <summary>
        /// Query
        /// </summary>
        [XmlIgnore()]
        public bool TblQuery
        {
            get { return _TblQuery; }
            set { AGPVars.IsDirty = true; _TblQuery = value; }
        }

        /// <summary>
        /// TblQuery serialized property
        /// </summary>
        [JsonIgnore()]
        [XmlAttribute("TblQuery")]
        [System.ComponentModel.DefaultValue("0")]
        public string TblQuery_Serialized { get { return TblQuery ? "1" : "0"; } set { TblQuery = (value == "1"); } }


        private string _DashboardSearchFields = string.Empty;

        /// <summary>
        /// DashboardSearchFields
        /// </summary>
        [XmlAttribute("DashboardSearchFields")]
        [System.ComponentModel.DefaultValue("")]
        public string DashboardSearchFields
        {
            get { return _DashboardSearchFields; }
            set { AGPVars.IsDirty = true; _DashboardSearchFields = (string.IsNullOrEmpty(value) ? string.Empty : value); }
        }

        /// <summary>
        /// Name of Current Dashboard Item
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string CurrentDashboardName { get { return m_CurrentDashboardName; } }

        /// <summary>
        /// Sequence of Current Dashboard Item
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public int CurrentDashboardSequence { get { return m_CurrentDashboardSeq; } }

        /// <summary>
        /// Dashboard Count
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public int DashboardCount { get { return _DashboardItems.Count; } }

        /// <summary>
        /// Checks if Dashboard name or sequence exists
        /// </summary>
        public bool DashboardExist(object Index)
        {
            // Find based on name
            if (Index is string)
            {
                // Exact, case-sensitive name match. AddDashboard uses
                // DashboardExistWithDifferentCase separately for the case-insensitive check.
                return _DashboardItems.Exists(delegate(AGPDashboard Item)
                {
                    return Item.Name == (string)Index;
                });
            }
            // Find based on sequence 
            else if (Index is short || Index is int)
            {
                // A short is widened to int. Other numeric types such as long or byte, and null,
                // fall through to false.
                int seq = Convert.ToInt32(Index);
                // Checks list position, not the stored Seq values: with three items, 1, 2 and 3
                // pass, while 0 and 4 fail.
                return (seq >= 1 && seq <= DashboardCount);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Current Dashboard Item
        /// </summary>
        [JsonIgnore()]
        public AGPDashboard CurrentDashboard
        {
            get 
            {
                // The getter resets an out-of-range cursor to 1, so reading CurrentDashboard can
                // change CurrentDashboardSequence; the name cursor is not touched.
                if (m_CurrentDashboardSeq <= 0 || m_CurrentDashboardSeq > DashboardCount)
                    m_CurrentDashboardSeq = 1;
                // Resolved by Seq value rather than list position. The result is null when the
                // list is empty or no item carries that Seq.
                return _DashboardItems.Find(delegate(AGPDashboard Item)
                {
                    return Item.Seq == m_CurrentDashboardSeq;
                });
            }
        }

        /// <summary>
        /// Get Dashboard Item on name or sequence and set Current Dashboard
        /// </summary>
        public AGPDashboard DashboardItem(object Index)
        {
            // Dispatches on the runtime type: strings by name, short or int by position. Anything
            // else gives null without moving the cursor.
            if (Index is string)
                return DashboardItem((string)Index);
            else if (Index is short || Index is int)
                return DashboardItem(Convert.ToInt32(Index));
            else
                return null;
        }
        private AGPDashboard DashboardItem(string Index)
        {
            // The first exact name match wins.
            AGPDashboard dsb = _DashboardItems.Find(delegate(AGPDashboard Itm)
            {
                return Itm.Name == Index;
            });
            // Only a hit moves the cursor; a miss leaves the previous current item in place.
            if (dsb != null)
            {
                m_CurrentDashboardName = dsb.Name;
                m_CurrentDashboardSeq = dsb.Seq;
                return dsb;
            }
            else
            {
                return null;
            }
        }
        private AGPDashboard DashboardItem(int Index)
        {
            // Position lookup: Index 1 is the first list entry, whatever Seq it carries.
            if (Index >= 1 && Index <= _DashboardItems.Count)
            {
                AGPDashboard dsb = _DashboardItems.ElementAt(Index - 1);
                m_CurrentDashboardName = dsb.Name;
                m_CurrentDashboardSeq = dsb.Seq;
                return dsb;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set Dashboard Item on name or sequence and set Current Dashboard
        /// </summary>
        public void SetDashboardItem(object Index)
        {
            // Used only to move the current-dashboard cursor. The looked-up item is discarded, and
            // an unsupported index type does nothing.
            if (Index is string)
                SetDashboardItem((string)Index);
            else if (Index is short || Index is int)
                SetDashboardItem(Convert.ToInt32(Index));
        }
        private void SetDashboardItem(string Index)
        {
            AGPDashboard dsb = DashboardItem(Index);
        }
        private void SetDashboardItem(int Index)
        {
            AGPDashboard dsb = DashboardItem(Index);
        }

        /// <summary>
        /// Get Dashboard Item on sequence and set Current Dashboard
        /// </summary>
        public AGPDashboard DashboardSeq(int Index)
        {
            // Matches the stored Seq rather than the position, and moves the cursor only on a hit.
            AGPDashboard dsb = _DashboardItems.Find(delegate(AGPDashboard Itm) { return Itm.Seq == Index; });
            if (dsb != null)
            {
                m_CurrentDashboardName = dsb.Name;
                m_CurrentDashboardSeq = dsb.Seq;
                return dsb;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set Dashboard Item on sequence and set Current Dashboard
        /// </summary>
        public void SetDashboardSeq(int Index)
        {
            AGPDashboard dsb = DashboardSeq(Index);
        }

        /// <summary>
        /// Add       Dashboard Item. Returns true if Dashboard Item added, false if failed.
        /// </summary>
        public bool AddDashboard(string Name, string Type, string TableName, string ChartName, int ChartWidth = 0, int ChartHeight = 0)
        {
            // Items can be added only to a table whose TblReportType is "dashboard". The checks
            // run in this order, and the first failure returns false with nothing changed.
            if (TblReportType != "dashboard")
                return false;
            if (string.IsNullOrEmpty(Name))
                return false;
            // An exact duplicate name is refused.
            if (DashboardExist(Name))
                return false;
            // A name that differs only in letter case from an existing item renames that item
            // instead of adding a new one. With "Sales" present, adding "SALES" turns it into
            // "SALES" and returns true without checking the remaining arguments.
            string existingName = DashboardExistWithDifferentCase(Name);
            if (!string.IsNullOrEmpty(existingName))
                return ChangeDashboard(existingName, Name);
            // Type must not be null, because it is lowercased here. "Table" and "CHART" both pass,
            // and the original casing is what gets stored.
            if (Type.ToLowerInvariant() != "table" && Type.ToLowerInvariant() != "chart")
                return false;
            // A source table name is required for both types; a chart item also needs a chart
            // name.
            if (string.IsNullOrEmpty(TableName))
                return false;
            if (Type.ToLowerInvariant() == "chart" && string.IsNullOrEmpty(ChartName))
                return false;
            // The source must be a table known to the project database, and it must not itself be
            // a dashboard or custom report.
            AGPTable tbl = AGPVars.PROJ.DB.TableItem(TableName);
            if (tbl == null)
                return false;
            if (tbl.TblReportType == "dashboard" || tbl.TblReportType == "custom")
                return false;
            if (Type.ToLowerInvariant() == "chart") {
                // For a chart item, the named chart must exist on the source table. This lookup
                // moves that table's current-chart cursor, not this table's.
                AGPChart cht = tbl.ChartItem(ChartName);
                if (cht == null)
                    return false;
            }
            // Add to colls
            AGPDashboard dbd = new AGPDashboard();
            dbd.Name = Name;
            dbd.Type = Type;
            dbd.SourceTable = TableName;
            dbd.SourceChart = ChartName;
            dbd.ChartWidth = ChartWidth;
            dbd.ChartHeight = ChartHeight;
            // New items are appended at the end: with two items present, the new one gets Seq 3.
            dbd.Seq = _DashboardItems.Count + 1;
            _DashboardItems.Add(dbd);
            // The new item becomes current.
            m_CurrentDashboardName = dbd.Name;
            m_CurrentDashboardSeq = dbd.Seq;
            return true;
        }
        private string DashboardExistWithDifferentCase(string Index)
        {
            // Case-insensitive search that returns the stored spelling, or empty when nothing
            // matches. AddDashboard calls it only after the exact check has failed, so a hit is a
            // case variant.
            AGPDashboard dbd = _DashboardItems.Find(delegate(AGPDashboard Item) { return Item.Name.ToLowerInvariant() == Index.ToLowerInvariant(); });
            if (dbd != null)
                return dbd.Name;
            else
                return String.Empty;
        }

        /// <summary>
        /// Change Dashboard to new name. Returns true if changed, false if failed.
        /// </summary>
        public bool ChangeDashboard(string OldName, string NewName)
        {
            // Fails if either name is empty. Identical names succeed at once, even when no such
            // item exists.
            if (string.IsNullOrEmpty(OldName) || string.IsNullOrEmpty(NewName))
                return false;
            if (OldName == NewName)
                return true;
            // The rename is allowed when the old name exists and the new one either differs only
            // in case or is not yet taken. "Sales" to "sales" passes; "Sales" to "Costs" fails
            // while a "Costs" item exists.
            if (DashboardExist(OldName) &&
                (OldName.ToLowerInvariant() == NewName.ToLowerInvariant() ||
                 (OldName.ToLowerInvariant() != NewName.ToLowerInvariant() && !DashboardExist(NewName)))) {
                // Renames the item in place, keeping its Seq and making it current. Unlike
                // ChangeChart, nothing outside this list is updated.
                AGPDashboard dbd = DashboardItem(OldName);
                dbd.Name = NewName;
                m_CurrentDashboardName = NewName;
                m_CurrentDashboardSeq = dbd.Seq;
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Delete Dashboard Item. Returns true if Dashboard Item deleted, false if failed.
        /// </summary>
        public bool DeleteDashboard(object Index)
        {
            // Takes a name or a position, as DashboardExist does.
            if (!DashboardExist(Index))
                return false;
            // The lookup also makes the item being deleted current.
            AGPDashboard dbd = DashboardItem(Index);
            int deletedSeq = dbd.Seq;
            // Every item at or after the deleted Seq moves down by one, the deleted item included,
            // so the survivors stay contiguous: deleting 2 from 1, 2, 3 turns the old 3 into 2.
            foreach(AGPDashboard item in _DashboardItems) {
                if (item.Seq >= deletedSeq)
                    item.Seq = item.Seq - 1;
            }
            // The cursor still holds the removed item's Seq. In the example above,
            // CurrentDashboard then resolves to the item that now holds 2. After the last item is
            // deleted, the getter falls back to 1.
            return _DashboardItems.Remove(dbd);
        }

        /// <summary>
        /// Serialized charts: one Chart element each in XML and a Charts array in JSON. ChartSeq is
        /// 1-based and follows list order, as maintained by AddChart and DeleteChart.
        /// </summary>
        [XmlElement("Chart")]
        [JsonProperty(PropertyName = "Charts")]
        [ComVisible(false)]
        public List<AGPChart> _Charts = new List<AGPChart>();
        /// <summary>
        /// Charts for Chart/Dashboard
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public AGPCharts Charts = new AGPCharts();

        /// <summary>
        /// Current-chart cursor, moved by ChartItem, ChartSeq, AddChart and ChangeChart.
        /// </summary>
        private string m_CurrentChartName = String.Empty;
        private int m_CurrentChartSeq = 0;

        /// <summary>
        /// Name of Current Chart Item
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string CurrentChartName { get { return m_CurrentChartName; } }

        /// <summary>
        /// Sequence of Current Chart Item
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public int CurrentChartSequence { get { return m_CurrentChartSeq; } }

        /// <summary>
        /// Chart Count
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public int ChartCount { get { return _Charts.Count; } }

        /// <summary>
        /// Checks if Chart name or sequence exists
        /// </summary>
        public bool ChartExist(object Index)
        {
            // Find based on name
            if (Index is string)
            {
                // Exact, case-sensitive name test, as for dashboards.
                return _Charts.Exists(delegate(AGPChart Cht)
                {
                    return Cht.ChartName == (string)Index;
                });
            }
            // Find based on sequence 
            else if (Index is short || Index is int)
            {
                int seq = Convert.ToInt32(Index);
                // Position test against the chart count: with two charts, only 1 and 2 pass.
                return (seq >= 1 && seq <= ChartCount);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Current Chart Item
        /// </summary>
        [JsonIgnore()]
        public AGPChart CurrentChartItem
        {
            get 
            {
                // Same reset as CurrentDashboard: an out-of-range sequence becomes 1 before the
                // search by ChartSeq, and an empty list yields null.
                if (m_CurrentChartSeq <= 0 || m_CurrentChartSeq > ChartCount)
                    m_CurrentChartSeq = 1;
                return _Charts.Find(delegate(AGPChart Cht)
                {
                    return Cht.ChartSeq == m_CurrentChartSeq;
                });
            }
        }

        /// <summary>
        /// Get Chart Item on name or sequence and set Current Chart
        /// </summary>
        public AGPChart ChartItem(object Index)
        {
            // Also called on other tables by AddDashboard to check that a source chart exists.
            if (Index is string)
                return ChartItem((string)Index);
            else if (Index is short || Index is int)
                return ChartItem(Convert.ToInt32(Index));
            else
                return null;
        }
        private AGPChart ChartItem(string Index)
        {
            AGPChart itm = _Charts.Find(delegate(AGPChart Cht)
            {
                return Cht.ChartName == Index;
            });
            // Only a hit moves the cursor.
            if (itm != null)
            {
                m_CurrentChartName = itm.ChartName;
                m_CurrentChartSeq = itm.ChartSeq;
                return itm;
            }
            else
            {
                return null;
            }
        }
        private AGPChart ChartItem(int Index)
        {
            // Position lookup that ignores the stored ChartSeq.
            if (Index >= 1 && Index <= _Charts.Count)
            {
                AGPChart itm = _Charts.ElementAt(Index - 1);
                m_CurrentChartName = itm.ChartName;
                m_CurrentChartSeq = itm.ChartSeq;
                return itm;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set Chart Item on name or sequence and set Current Chart
        /// </summary>
        public void SetChartItem(object Index)
        {
            // Cursor-only variant; an unsupported index type does nothing.
            if (Index is string)
                SetChartItem((string)Index);
            else if (Index is short || Index is int)
                SetChartItem(Convert.ToInt32(Index));
        }
        private void SetChartItem(string Index)
        {
            AGPChart itm = ChartItem(Index);
        }
        private void SetChartItem(int Index)
        {
            AGPChart itm = ChartItem(Index);
        }

        /// <summary>
        /// Get Chart Item on sequence and set Current Chart
        /// </summary>
        public AGPChart ChartSeq(int Index)
        {
            // Matches the stored ChartSeq and moves the cursor only on a hit.
            AGPChart itm = _Charts.Find(delegate(AGPChart Cht) { return Cht.ChartSeq == Index; });
            if (itm != null)
            {
                m_CurrentChartName = itm.ChartName;
                m_CurrentChartSeq = itm.ChartSeq;
                return itm;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set Chart Item on sequence and set Current Chart
        /// </summary>
        public void SetChartSeq(int Index)
        {
            AGPChart itm = ChartSeq(Index);
        }

        /// <summary>
        /// Add       Chart Item. Returns true if Chart Item added, false if failed.
        /// </summary>
        public bool AddChart(string Name)
        {
            // Unlike AddDashboard, this works on any table. An empty name or an exact duplicate is
            // refused.
            if (string.IsNullOrEmpty(Name))
                return false;
            if (ChartExist(Name))
                return false;
            // A case variant of an existing name renames that chart through ChangeChart, which
            // also updates extensions and language phrases.
            string existingName = ChartExistWithDifferentCase(Name);
            if (!string.IsNullOrEmpty(existingName))
                return ChangeChart(existingName, Name);
            AGPChart itm = new AGPChart();
            itm.ChartName = Name;
            // The initial caption is derived from the name by common.caption. ChartSeq is Count +
            // 1, so a third chart gets 3, and the new chart becomes current.
            itm.ChartCaption = common.caption(Name);
            itm.ChartSeq = _Charts.Count + 1;
            _Charts.Add(itm);
            m_CurrentChartName = itm.ChartName;
            m_CurrentChartSeq = itm.ChartSeq;
            return true;
        }
        private string ChartExistWithDifferentCase(string Index)
        {
            AGPChart itm = _Charts.Find(delegate(AGPChart Cht) { return Cht.ChartName.ToLowerInvariant() == Index.ToLowerInvariant(); });
            if (itm != null)
                return itm.ChartName;
            else
                return String.Empty;
        }

        /// <summary>
        /// Change Chart to new name. Returns true if changed, false if failed.
        /// </summary>
        public bool ChangeChart(string OldName, string NewName)
        {
            // Fails if either name is empty; identical names succeed at once.
            if (string.IsNullOrEmpty(OldName) || string.IsNullOrEmpty(NewName))
                return false;
            if (OldName == NewName)
                return true;
            // Same rule as ChangeDashboard: the old name must exist, and the new one must be a
            // case-only change or unused.
            if (ChartExist(OldName) &&
                (OldName.ToLowerInvariant() == NewName.ToLowerInvariant() ||
                 (OldName.ToLowerInvariant() != NewName.ToLowerInvariant() && !ChartExist(NewName)))) {
                // The lookup makes the chart current, and its ChartSeq is kept.
                AGPChart itm = ChartItem(OldName);
                itm.ChartName = NewName;
                m_CurrentChartName = NewName;
                m_CurrentChartSeq = itm.ChartSeq;
                // After the rename in the list, the same rename is pushed to project extensions
                // and to language phrases, both keyed by this table's TblName.
                common.RenameChartInExtensions(TblName, OldName, NewName);
                AGPVars.PROJ.Language.RenameChart(TblName, OldName, NewName);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Delete Chart Item. Returns true if Chart Item deleted, false if failed.
        /// </summary>
        public bool DeleteChart(string Index)
        {
            // Takes a name only, unlike DeleteDashboard; an empty or unknown name returns false
            // with nothing changed.
            if (string.IsNullOrEmpty(Index))
                return false;
            if (!ChartExist(Index))
                return false;
            AGPChart itm = ChartItem(Index);
            int deletedSeq = itm.ChartSeq;
            // Same renumbering as for dashboards: every ChartSeq at or after the deleted one drops
            // by one, the deleted chart included.
            foreach(AGPChart item in _Charts) {
                if (item.ChartSeq >= deletedSeq)
                    item.ChartSeq = item.ChartSeq - 1;
            }
            // The chart's extension entries and language phrases are removed before the chart
            // leaves the list.
            common.RemoveChartFromExtensions(TblName, Index);
            AGPVars.PROJ.Language.DeleteChartPhrase(TblName, Index);
            return _Charts.Remove(itm);
        }

        /// <summary>
        /// Serialized fields: one Field element each in XML and a Fields array in JSON. FldSeq is
        /// 1-based in list order. SetTblKey, ParseCustomSql, the calendar setters and ChangeField
        /// all walk or search this list.
        /// </summary>
        [XmlElement("Field")]
        [JsonProperty(PropertyName = "Fields")]
        [ComVisible(false)]
        public List<AGPField> _Fields = new List<AGPField>();
        /// <summary>
        /// Fields for Chart/Report
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public AGPFields Fields = new AGPFields();
        
        /// <summary>
        /// Current-field cursor, also moved as a side effect by _SetCalendarFieldItem and by the
        /// lookups in Load_ewDB.
        /// </summary>
        private string m_CurrentFldName = String.Empty;
        private int m_CurrentFldSeq = 0;

        /// <summary>
        /// Name of Current Field Item
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public string CurrentFieldName { get { return m_CurrentFldName; } }

        /// <summary>
        /// Sequence of Current Field Item
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public int CurrentFieldSequence { get { return m_CurrentFldSeq; } }

        /// <summary>
        /// Field Count
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public int FieldCount { get { return _Fields.Count; } }

        /// <summary>
        /// Checks If Field name Or sequence exists
        /// </summary>
        public bool FieldExist(object Index)
        {
            // Find based on name
            if (Index is string)
            {
                // Exact name match; FieldExistWithDifferentCase covers case variants.
                return _Fields.Exists(delegate(AGPField Fld)
                {
                    return Fld.FldName == (string)Index;
                });
            }
            // Find based on sequence 
            else if (Index is short || Index is int)
            {
                int seq = Convert.ToInt32(Index);
                // Position test against the list size: with five fields, only 1 through 5 pass.
                return (seq >= 1 && seq <= FieldCount);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Current Field Item
        /// </summary>
        [JsonIgnore()]
        public AGPField CurrentFieldItem
        {
            get 
            {
                // Resets an out-of-range sequence to 1, then finds the field carrying that FldSeq.
                // The result is null when the table has no fields.
                if (m_CurrentFldSeq <= 0 || m_CurrentFldSeq > FieldCount)
                    m_CurrentFldSeq = 1;
                return _Fields.Find(delegate(AGPField Fld)
                {
                    return Fld.FldSeq == m_CurrentFldSeq;
                });
            }
        }

        /// <summary>
        /// Get Field Item On name Or sequence And set Current Field
        /// </summary>
        public AGPField FieldItem(object Index)
        {
            // Dispatches on the runtime type: a name, or a short or int position. Other types
            // yield null.
            if (Index is string)
                return FieldItem((string)Index);
            else if (Index is short || Index is int)
                return FieldItem(Convert.ToInt32(Index));
            else
                return null;
        }
        private AGPField FieldItem(string Index)
        {
            // The first exact match wins; a hit becomes the current field, and a miss leaves the
            // cursor alone.
            AGPField fld = _Fields.Find(delegate(AGPField Fld)
            {
                return Fld.FldName == Index;
            });
            if (fld != null)
            {
                m_CurrentFldName = fld.FldName;
                m_CurrentFldSeq = fld.FldSeq;
                return fld;
            }
            else
            {
                return null;
            }
        }
        private AGPField FieldItem(int Index)
        {
            // Position lookup, independent of the stored FldSeq.
            if (Index >= 1 && Index <= _Fields.Count)
            {
                AGPField fld = _Fields.ElementAt(Index - 1);
                m_CurrentFldName = fld.FldName;
                m_CurrentFldSeq = fld.FldSeq;
                return fld;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set Field Item on name or sequence and set Current Field
        /// </summary>
        public void SetFieldItem(object Index)
        {
            // Cursor-only variant; an unsupported index type does nothing.
            if (Index is string)
                SetFieldItem((string)Index);
            else if (Index is short || Index is int)
                SetFieldItem(Convert.ToInt32(Index));
        }
        private void SetFieldItem(string Index)
        {
            AGPField fld = FieldItem(Index);
        }
        private void SetFieldItem(int Index)
        {
            AGPField fld = FieldItem(Index);
        }

        /// <summary>
        /// Get Field Item on sequence and set Current Field
        /// </summary>
        public AGPField FieldSeq(int Index)
        {
            // Matches the stored FldSeq, which AddField and DeleteField keep equal to list
            // position plus one.
            AGPField fld = _Fields.Find(delegate(AGPField Fld) { return Fld.FldSeq == Index; });
            if (fld != null)
            {
                m_CurrentFldName = fld.FldName;
                m_CurrentFldSeq = fld.FldSeq;
                return fld;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Set Field Item on sequence and set Current Field
        /// </summary>
        public void SetFieldSeq(int Index)
        {
            AGPField fld = FieldSeq(Index);
        }

        /// <summary>
        /// Add       Field Item. Returns true if Field Item added, false if failed.
        /// </summary>
        public bool AddField(string Name)
        {
            // An empty name or an exact duplicate is refused.
            if (string.IsNullOrEmpty(Name))
                return false;
            if (FieldExist(Name))
                return false;
            // A case variant renames the existing field through ChangeField, with all the
            // reference updates that involves, and returns ChangeField's result.
            string existingName = FieldExistWithDifferentCase(Name);
            if (!string.IsNullOrEmpty(existingName))
                return ChangeField(existingName, Name);
            AGPField fld = new AGPField();
            fld.FldName = Name;
            // New fields are appended with FldSeq Count + 1 and become current. Every other
            // setting is whatever a new AGPField holds until, for example, LoadFld_ewDB fills it.
            fld.FldSeq = _Fields.Count + 1;
            _Fields.Add(fld);
            m_CurrentFldName = fld.FldName;
            m_CurrentFldSeq = fld.FldSeq;
            return true;
        }
        private string FieldExistWithDifferentCase(string Index)
        {
            // Case-insensitive search that returns the stored spelling, or empty when nothing
            // matches.
            AGPField fld = _Fields.Find(delegate(AGPField Fld) { return Fld.FldName.ToLowerInvariant() == Index.ToLowerInvariant(); });
            if (fld != null)
                return fld.FldName;
            else
                return String.Empty;
        }

        /// <summary>
        /// Change Field to new name. Returns true if changed, false if failed.
        /// </summary>
        public bool ChangeField(string OldName, string NewName)
        {
            // Fails if either name is empty; identical names succeed at once, even for a name not
            // in the table.
            if (string.IsNullOrEmpty(OldName) || string.IsNullOrEmpty(NewName))
                return false;
            if (OldName == NewName)
                return true;
            // The rename is allowed when the old field exists and the new name is either a
            // case-only change or not yet used.
            if (FieldExist(OldName) &&
                (OldName.ToLowerInvariant() == NewName.ToLowerInvariant() ||
                 (OldName.ToLowerInvariant() != NewName.ToLowerInvariant() && !FieldExist(NewName)))) {
                AGPField fld = FieldItem(OldName);
                // The field is renamed first. References elsewhere are then rewritten from OldName
                // to NewName, all with exact, case-sensitive comparisons.
                fld.FldName = NewName;
                // Update other table's tag reference to me
                foreach (AGPTable tbl in AGPVars.PROJ.DB._Tables) {
                    // Only loaded tables are scanned, this one included, so a lookup inside this
                    // table that points back at it is updated too.
                    if (tbl.TblLoaded) {
                        foreach (AGPField fld2 in tbl._Fields) {
                            // Only lookup fields whose link table is this table get their link,
                            // display, second display and order-by names updated.
                            if (!string.IsNullOrEmpty(fld2.FldTagLnkTbl) && fld2.FldTagLnkTbl == TblName) {
                                if (fld2.FldTagLnkFld == OldName)
                                    fld2.FldTagLnkFld = NewName;
                                if (fld2.FldTagLnkDisplay == OldName)
                                    fld2.FldTagLnkDisplay = NewName;
                                if (fld2.FldTagLnkDisp2 == OldName)
                                    fld2.FldTagLnkDisp2 = NewName;
                                if (fld2.FldTagLnkOrderBy == OldName)
                                    fld2.FldTagLnkOrderBy = NewName;
                            }
                        }
                    }
                }
                // Update other field's reference to me
                foreach (AGPField fld2 in _Fields) {
                    // Within this table, any field that names the renamed field for file name,
                    // type or size, image width or height, link or tooltip is updated.
                    if (fld2.FileNameFld == OldName)
                        fld2.FileNameFld = NewName;
                    if (fld2.FileTypeFld == OldName)
                        fld2.FileTypeFld = NewName;
                    if (fld2.FileSizeFld == OldName)
                        fld2.FileSizeFld = NewName;
                    if (fld2.ImageWidthFld == OldName)
                        fld2.ImageWidthFld = NewName;
                    if (fld2.ImageHeightFld == OldName)
                        fld2.ImageHeightFld = NewName;
                    if (fld2.FldHrefFld == OldName)
                        fld2.FldHrefFld = NewName;
                    if (fld2.FldTooltipFld == OldName)
                        fld2.FldTooltipFld = NewName;
                }
                // The renamed field stays current under its new name.
                m_CurrentFldName = NewName;
                m_CurrentFldSeq = fld.FldSeq;
                // Extensions, language phrases and custom-view edit tags are renamed last, keyed
                // by this table's name.
                common.RenameFieldInExtensions(TblName, OldName, NewName);
                AGPVars.PROJ.Language.RenameField(TblName, OldName, NewName);
                common.RenameCustomViewEditTag(TblName, OldName, NewName);
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Delete Field Item. Returns true if Field Item deleted, false if failed.
        /// </summary>
        public bool DeleteField(string Index)
        {
            // Takes a name only; an empty or unknown name returns false with nothing changed.
            if (string.IsNullOrEmpty(Index))
                return false;
            if (!FieldExist(Index))
                return false;
            AGPField fld = FieldItem(Index);
            int deletedSeq = fld.FldSeq;
            // Every FldSeq at or after the deleted one drops by one, so after deleting field 2
            // from 1, 2, 3, 4 the remaining fields are numbered 1, 2, 3.
            foreach(AGPField item in _Fields) {
                if (item.FldSeq >= deletedSeq)
                    item.FldSeq = item.FldSeq - 1;
            }
            // The field's extension entries and language phrases are removed before the field
            // leaves the list.
            common.RemoveFieldFromExtensions(TblName, Index);
            AGPVars.PROJ.Language.DeleteFieldPhrase(TblName, Index);
            return _Fields.Remove(fld);
        }

        /// <summary>
        /// Get property value by name
        /// </summary>
        public object GetV(string Name)
        {
            // Finds a public instance property by exact, case-sensitive name and returns its boxed
            // value. For example, GetV("TblRecPerPage") returns an int and GetV("TblList") a bool.
            System.Reflection.PropertyInfo pi = this.GetType().GetProperty(Name);
            // An unknown name, or the name of a public field such as TblSysGenUnits, yields an
            // empty string rather than null.
            if (pi != null)
                return pi.GetValue(this, null);
            else
                return string.Empty;
        }

        /// <summary>
        /// Set property value by name. Returns true if set, false if failed.
        /// </summary>
        public bool SetV(string Name, object Value)
        {
            // Uses the same property lookup as GetV, so fields and misspelled names return false.
            System.Reflection.PropertyInfo pi = this.GetType().GetProperty(Name);
            if (pi != null)
            {
                try
                {
                    // The value is converted to the property's type first. SetV("TblRecPerPage",
                    // "25") stores 25, but SetV("TblList", "1") fails, because Convert.ChangeType
                    // accepts only "True" or "False" for bool. Pass "True", or set
                    // TblList_Serialized to "1" instead.
                    pi.SetValue(this, Convert.ChangeType(Value, pi.PropertyType), null);
                    return true;
                }
                catch (System.Exception)
                {
                    // Conversion errors, read-only targets such as IsStatic, a null value for a
                    // value-type property, and exceptions thrown inside a setter all end here as
                    // false.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Internal variables
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public AGControlItems ControlList = new AGControlItems();
        /// <summary>
        /// Internal, so neither serializer writes it by default; the public ControlList is excluded
        /// explicitly by attributes.
        /// </summary>
        internal AGControlItems _ControlList = new AGControlItems();

        /// <summary>
        /// Internal, so only code in this assembly creates tables. Field initializers have already
        /// built the empty lists and wrappers by the time LoadDefault runs.
        /// </summary>
        internal AGPTable()
        {
            LoadDefault();
        }

        private void LoadDefault()
        {
            // Per-user defaults: every value under the Table subkey of the settings key in
            // HKEY_CURRENT_USER whose name matches a public property of this class is copied onto
            // that property.
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
            string strSubKey = common.reg_Section_Settings + "\\Table";
            using Microsoft.Win32.RegistryKey sk = rk.OpenSubKey(strSubKey); // Read
            // A missing subkey leaves every initializer in force.
            if (sk != null)
            {
                foreach (string sk_name in sk.GetValueNames())
                {
                    object val = sk.GetValue(sk_name);
                    Microsoft.Win32.RegistryValueKind rvk = sk.GetValueKind(sk_name);
                    // Exact, case-sensitive property lookup. Value names that match nothing, or
                    // that match public fields such as TblSysGenUnits rather than properties, are
                    // ignored.
                    System.Reflection.PropertyInfo pi = this.GetType().GetProperty(sk_name);
                    if (pi != null)
                    {
                        // Assignments go through the public setters, so each one sets
                        // AGPVars.IsDirty, and a value named TblName, for example, would also
                        // rebuild TblVar. Any exception is swallowed and the property keeps its
                        // initial value.
                        try
                        {
                            // A DWORD value arrives as an int, and Convert.ToBoolean treats any
                            // nonzero number as true. A string value such as "1" makes
                            // Convert.ToBoolean throw, and the default stays. Other property
                            // types, strings included, receive the raw registry object, which
                            // fails in the same silent way when the kinds differ.
                            if (pi.PropertyType == typeof(System.Boolean))
                                pi.SetValue(this, Convert.ToBoolean(val), null);
                            else if (pi.PropertyType == typeof(System.Int32))
                                pi.SetValue(this, Convert.ToInt32(val), null);
                            else if (pi.PropertyType == typeof(System.Int64))
                                pi.SetValue(this, Convert.ToInt64(val), null);
                            else
                                pi.SetValue(this, val, null);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Load Table and Fields from ewDB
        /// </summary>
        public void Load_ewDB(SqlTable sqlTable)
        {
            // Fields are added in the SqlTable's order, so their FldSeq values follow the source
            // column order, after any fields already present.
            List<SqlField> flds = sqlTable.Fields;
            for (int i = 0; i < flds.Count; i++)
            {
                SqlField sqlf = flds[i];
                string fn = sqlf.Name;
                // AddField returns false for a name already present exactly, so that column is
                // skipped and keeps its current settings. A name differing only in case renames
                // the existing field and returns true, so that field is reloaded below.
                if (AddField(fn)) {
                    // Looking the field up again by name also moves the current-field cursor onto
                    // it.
                    AGPField fld = FieldItem(fn);
                    fld.LoadFld_ewDB(sqlf);
                }
            }
            // Set on the backing field, so menus are not synced and TblGenList is not cleared as
            // they would be through the TblGen setter.
            _TblGen = true;
            // Marking the table loaded also makes ChangeField in any table update lookup
            // references that point here.
            TblLoaded = true;
            // Must follow the field loop, because the key comes from the primary-key flags of the
            // fields just loaded. It must also precede LoadTableDefault, which reads TblKey.
            SetTblKey();
            // Only custom views get their SQL parsed. Parsing maps each field to its source, and
            // the stored error text is cleared afterwards.
            if (sqlTable.Type == "CUSTOMVIEW")
            {
                ParseCustomSql();
                TblCustomError =  string.Empty;
            }
            // Runs last and overwrites the caption, page flags, search type and security with
            // defaults computed from the finished table.
            LoadTableDefault();
        }

        ~AGPTable()
        {
        }

        /// <summary>
        /// Parse Custom SQL
        /// </summary>
        public void ParseCustomSql()
        {
            // DBMS types outside 1 to 5 fall back to 1, so a type of 0 or 7 is parsed as 1.
            int db = AGPVars.CurrentDBMSType;
            if (db < 1 || db > 5)
                db = 1; // dbAnsi
            string sql = TblCustomSQL;
            SqlParser sp = new SqlParser();
            // When parsing fails, nothing changes, and every field keeps whatever source mapping
            // it had.
            if (sp.ParseSQL(sql, db))
            {
                foreach (AGPField fld in _Fields) {
                    string srcName = string.Empty;
                    string srcTable = string.Empty;
                    string srcField = string.Empty;
                    bool isFldAlias = false;
                    string fName = fld.FldName;
                    // The first attempt uses the bare field name.
                    sp.GetScript(fName, ref srcName, ref srcTable, ref srcField, ref isFldAlias);
                    // If the bare name yields nothing, the name is tried again wrapped in the
                    // project database's quote characters, DBQuoteS before it and DBQuoteE after
                    // it.
                    if (string.IsNullOrEmpty(srcName))
                    {
                        string fldName = AGPVars.PROJ.DB.DBQuoteS + fName + AGPVars.PROJ.DB.DBQuoteE;
                        sp.GetScript(fldName, ref srcName, ref srcTable, ref srcField, ref isFldAlias);
                    }
                    // These four values are assigned even when both lookups failed. An unmatched
                    // field therefore ends with empty source values and whatever the parser left
                    // in isFldAlias, which starts false.
                    fld.FldAlias = isFldAlias;
                    fld.FldSourceName = srcName;
                    fld.FldSourceTable = srcTable;
                    fld.FldSourceField = srcField;
                }
            }
        }

        /// <summary>
        /// Load Table Default Values
        /// </summary>
        public void LoadTableDefault()
        {
            // The caption goes through the TblCaption setter, so menu entries still showing the
            // old caption are renamed to the new one.
            TblCaption = common.caption(TblName);
            TblDefault = false;
            TblList = true;
            // Full editing needs both a plain table and a primary key; a plain table means its own
            // type, or the linked type, is "TABLE". Such a table gets view, add, edit, delete and
            // copy switched on and its filter SQL cleared. Any other table, including a TABLE with
            // an empty TblKey, gets all five switched off and keeps TblSQL.
            if ((TblType == "TABLE" || LinkTableType == "TABLE") && !string.IsNullOrEmpty(TblKey))
            {
                TblView = true;
                TblAdd = true;
                TblEdit = true;
                TblDelete = true;
                TblCopy = true;
                TblSQL = string.Empty;
            }
            else
            {
                TblView = false;
                TblAdd = false;
                TblEdit = false;
                TblDelete = false;
                TblCopy = false;
            }
            // Reset for every table, whatever its type.
            TblAddOpt = false;
            // Reports are read-only; every other type is marked updatable.
            if (TblType == "REPORT")
            {
                TblUpdatable = false;
            }
            else
            {
                TblUpdatable = true;
            }
            // Reports start without a search panel and take their security from ReportSecDefault
            // applied to the project default. Other types get basic search and the project default
            // itself.
            if (TblType == "REPORT")
            {
                TblSrchType = "NONE";
                TblSecurity = common.ReportSecDefault(AGPVars.PROJ.DB.SecDefault);
            }
            else
            {
                TblSrchType = "BASIC";
                TblSecurity = AGPVars.PROJ.DB.SecDefault;
            }
            // The remaining flags are set the same way for every table. The four button and
            // dropdown flags end up true here, although their fields start false, so a table
            // loaded from the database differs from a bare new instance.
            TblUserIDAllow = 0;
            TblUserLevelPriv = true;
            TblDisplayRowCount = false;
            TblUseButtonsForLinks = true;
            TblUseDropDownForAction = true;
            TblUseDropDownForListOptions = true;
            TblUseDropDownForExport = true;
        }

        private string m_TblName = "";
        /// <summary>
        /// One Pluralizer instance is shared by all tables; EntityName uses it to singularize table
        /// names.
        /// </summary>
        private static IPluralize pluralizer = new Pluralizer();

    }

}
