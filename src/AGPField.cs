/*
 * Holds the settings of one database column and derives defaults for them from the column's
 * metadata. XmlSerializer saves the string properties and the *_Serialized string twins as XML
 * attributes, with booleans as "1" or "0". Newtonsoft.Json saves the typed properties and skips
 * the twins. Every property setter raises the shared AGPVars.IsDirty flag. The constructor first
 * copies per-user starting values from the registry; LoadFld_ewDB then copies a SqlField, maps its
 * ADO type code in SetADOFldType, and calls LoadFldDefault, which runs the tag, validation and
 * search steps in a fixed order. GetV and SetV read and write any public property by name.
 */
namespace DORLERO
{
    using System;
    using Newtonsoft.Json;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Microsoft.Win32;
    using System.Xml.Serialization;
    using System.Reflection;
    using Soltys.ChangeCase;
    using Pluralize.NET;

    /// <summary>
    /// One instance per column. Most bool and number settings come in pairs: a typed property
    /// marked XmlIgnore, and a string property ending in _Serialized that maps to the XML
    /// attribute. XML therefore stores plain text such as "1", "0" or "30", while JSON stores the
    /// bool or number. An attribute whose value equals its DefaultValue is left out of the XML. A
    /// missing attribute keeps whatever value the constructor produced.
    /// </summary>
    [Serializable]
    public class AGPField
    {
        /// <summary>
        /// FldSync, FldSyncMessage and FldSeq are skipped by both serializers and, unlike the other
        /// settings, do not raise AGPVars.IsDirty, so they exist only in memory and are never saved
        /// with the field.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public bool FldSync { get; set; } = false;

        [JsonIgnore, XmlIgnore]
        public string FldSyncMessage { get; set; } = String.Empty;

        [JsonIgnore, XmlIgnore]
        public int FldSeq { get; set; } = 0;

        /// <summary>
        /// Backing store for FldName; never null because the setter turns null into an empty
        /// string.
        /// </summary>
        private string _FldName = String.Empty;

        /// <summary>
        /// This attribute has no DefaultValue, so the name is always written. Every assignment,
        /// including one made by the XML or JSON loader, recomputes FldVar from the new name, so
        /// FldVar stays in step with FldName unless FldVar itself is assigned afterwards.
        /// </summary>
        [XmlAttribute("FldName")]
        public string FldName {
            get {
                return _FldName;
            }
            set {
                // All setters in this class raise this shared static flag. They do so even when
                // the value does not change, and even while the constructor, LoadDefault or a
                // deserializer is filling the object, so creating or loading a field always leaves
                // the flag set.
                AGPVars.IsDirty = true;
                // Null and empty both store String.Empty, so the getter never returns null; the
                // same null-to-empty rule is used by each string setter below.
                _FldName = String.IsNullOrEmpty(value) ? String.Empty : value;
                // FldVar is built by AGPVars.strfieldName with the prefix "x_"; FldParm below
                // drops the first two characters of that result.
                FldVar = AGPVars.strfieldName(_FldName, "x_");
            }
        }

        /// <summary>
        /// Not written to XML because it is rebuilt from the FldName attribute on load; JSON still
        /// writes and reads it, and its auto setter, unlike the others, leaves AGPVars.IsDirty
        /// alone.
        /// </summary>
        [XmlIgnore]
        public string FldVar { get; set; } = String.Empty;

        /// <summary>
        /// Read-only view of FldVar without its first two characters. XML skips it, and JSON can
        /// write it but never read it back because there is no setter; for the same reason SetV on
        /// this name returns false.
        /// </summary>
        [XmlIgnore]
        public string FldParm
        {
            get
            {
                // Worked example: FldVar "abcd" gives "cd", FldVar "ab" gives an empty string, and
                // an empty FldVar gives an empty string. A one-character FldVar fails the Length
                // >= 2 test and also returns empty instead of letting Substring throw.
                return !String.IsNullOrEmpty(FldVar) && FldVar.Length >= 2 ? FldVar.Substring(2) : String.Empty;
            }
        }

        /// <summary>
        /// Second name for FldName, kept out of both XML and JSON so the name is stored only once.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public string Key
        {
            get
            {
                return FldName;
            }
            set
            {
                // Routes through the FldName setter, so writing Key also recomputes FldVar and
                // raises AGPVars.IsDirty.
                FldName = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Backing store for FldAlias. It starts false, which matches the "0" default of its
        /// serialized twin, so a new field writes no FldAlias attribute.
        /// </summary>
        private bool _FldAlias = false;

        /// <summary>
        /// Typed flag used by code and by JSON; XML reaches it only through FldAlias_Serialized
        /// below.
        /// </summary>
        [XmlIgnore]
        public bool FldAlias
        {
            get
            {
                return _FldAlias;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAlias = value;
            }
        }

        /// <summary>
        /// String twin used only by XmlSerializer. Because DefaultValue is "0", the attribute is
        /// written only when the flag is true; on load, a missing attribute leaves the flag as the
        /// constructor set it. The bool and number settings below repeat this typed-plus-twin
        /// shape.
        /// </summary>
        [JsonIgnore, XmlAttribute("FldAlias"), DefaultValue("0")]
        public String FldAlias_Serialized
        {
            get
            {
                // Booleans are stored as "1" or "0" text, not as "true" or "false".
                return FldAlias ? "1" : "0";
            }
            set
            {
                // Only the exact text "1" gives true. "0", "true", "01", an empty string or null
                // all give false, so no attribute value can make this setter throw.
                FldAlias = value == "1";
            }
        }

        /// <summary>
        /// Backing store; the string settings below keep the same empty-string default and
        /// null-to-empty rule.
        /// </summary>
        private string _FldSourceName = String.Empty;

        /// <summary>
        /// With DefaultValue "" the attribute is left out of the XML whenever the value is empty,
        /// and a missing attribute reads back as empty.
        /// </summary>
        [XmlAttribute("FldSourceName"), DefaultValue("")]
        public string FldSourceName
        {
            get
            {
                return _FldSourceName;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSourceName = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSourceTable = String.Empty;

        [XmlAttribute("FldSourceTable"), DefaultValue("")]
        public string FldSourceTable
        {
            get
            {
                return _FldSourceTable;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSourceTable = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSourceField = String.Empty;

        [XmlAttribute("FldSourceField"), DefaultValue("")]
        public string FldSourceField
        {
            get
            {
                return _FldSourceField;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSourceField = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Backing store for the type code; it stays 0 until SetADOFldType assigns one. The switch
        /// statements in SetHtmlTag, SetJSValidate, SetFldSrchOpr and SetADOFldType label the codes
        /// they handle.
        /// </summary>
        private int _FldType = 0;

        /// <summary>
        /// Column type code that drives the HTML tag, validation kind, search operator, quoting and
        /// support flag chosen when LoadFld_ewDB and LoadFldDefault run.
        /// </summary>
        [XmlIgnore]
        public int FldType
        {
            get
            {
                return _FldType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldType = value;
            }
        }

        /// <summary>
        /// Unlike most twins this one has no DefaultValue, so the FldType attribute is written even
        /// when the code is 0.
        /// </summary>
        [JsonIgnore, XmlAttribute("FldType")]
        public string FldType_Serialized
        {
            get
            {
                return FldType.ToString();
            }
            set
            {
                // Null or empty text reads as 0. Text such as "abc" or "3.5" makes Convert.ToInt32
                // throw FormatException, which is not caught here and so surfaces from XML
                // deserialization. The other int twins below share this rule.
                FldType = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// True when the stored code is one of the eight codes that the switches below label
        /// SmallInt, Integer, TinyInt, BigInt and their unsigned forms. It reads the backing field
        /// directly.
        /// </summary>
        internal bool IsInteger
        {
            get
            {
                // A new list is built on each call; only Contains is used, so the order of codes
                // does not matter. Example: code 3 gives true, code 131 gives false.
                return new List<int> { 20, 3, 2, 16, 21, 19, 18, 17 }.Contains(_FldType);
            }
        }

        /// <summary>
        /// True for the five codes labelled Single, Double, Money, Decimal and Numeric below; no
        /// code is in both this list and IsInteger's.
        /// </summary>
        internal bool IsFloat
        {
            get
            {
                // Example: code 131 gives true, code 20 gives false.
                return new List<int> { 6, 14, 5, 131, 4 }.Contains(_FldType);
            }
        }

        /// <summary>
        /// Backing store for the database's own type name. It comes from SqlField or, when that is
        /// empty, from common.GetFldTypeName.
        /// </summary>
        private string _FldTypeName = String.Empty;

        /// <summary>
        /// Compared in several places. Some tests match case exactly ("enum", "json", "timetz",
        /// "timestamptz", "VARCHAR", "CHAR"), while "year" and the complex type names are compared
        /// case-insensitively. A change of casing in the driver's report therefore changes which
        /// branches run.
        /// </summary>
        [XmlAttribute("FldTypeName"), DefaultValue("")]
        public string FldTypeName
        {
            get
            {
                return _FldTypeName;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTypeName = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Backing store for the driver's native type code; it is 0 until LoadFld_ewDB copies it.
        /// </summary>
        private int _NativeDataType = 0;

        /// <summary>
        /// Checked beside FldType by IsBitField, SetHtmlTag, SetJSValidate, SetFldSrchOpr,
        /// SetUpBasicSearch and LoadFldDataTypeDefault. For example, the values 247 and 248 also
        /// decide whether SqlField.TagValues is copied into FldTagValues.
        /// </summary>
        [XmlIgnore]
        public int NativeDataType
        {
            get
            {
                return _NativeDataType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _NativeDataType = value;
            }
        }

        /// <summary>
        /// With DefaultValue "0", a zero native code is omitted from the XML and reads back as the
        /// constructor's value.
        /// </summary>
        [JsonIgnore, XmlAttribute("NativeDataType"), DefaultValue("0")]
        public string NativeDataType_Serialized
        {
            get
            {
                return NativeDataType.ToString();
            }
            set
            {
                NativeDataType = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// Free-text type name copied from SqlField.UserDefinedTypeName during LoadFld_ewDB.
        /// </summary>
        private string _FldUserDefinedTypeName = String.Empty;

        [XmlAttribute("FldUserDefinedTypeName"), DefaultValue("")]
        public string FldUserDefinedTypeName
        {
            get
            {
                return _FldUserDefinedTypeName;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUserDefinedTypeName = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSQL = String.Empty;

        [XmlAttribute("FldSQL"), DefaultValue("")]
        public string FldSQL
        {
            get
            {
                return _FldSQL;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSQL = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldIsCustom = false;

        [XmlIgnore]
        public bool FldIsCustom
        {
            get
            {
                return _FldIsCustom;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldIsCustom = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldIsCustom"), DefaultValue("0")]
        public string FldIsCustom_Serialized
        {
            get
            {
                return FldIsCustom ? "1" : "0";
            }
            set
            {
                FldIsCustom = value == "1";
            }
        }

        /// <summary>
        /// Backing store for FldSupport. SetADOFldType sets it true for each type code it lists and
        /// false for any other code.
        /// </summary>
        private bool _FldSupport = false;

        /// <summary>
        /// Gate for most other defaults. LoadFldDefault copies it into the generate, edit,
        /// multi-update, view, add and add-option flags, and LoadFldDataTypeDefault clears all page
        /// and search flags when it is false.
        /// </summary>
        [XmlIgnore]
        public bool FldSupport
        {
            get
            {
                return _FldSupport;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSupport = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSupport"), DefaultValue("0")]
        public string FldSupport_Serialized
        {
            get
            {
                return FldSupport ? "1" : "0";
            }
            set
            {
                FldSupport = value == "1";
            }
        }

        /// <summary>
        /// One of the few flags that start true. The twin's DefaultValue "1" matches that, so the
        /// attribute appears in XML only when the flag is false.
        /// </summary>
        private bool _FldSort = true;

        [XmlIgnore]
        public bool FldSort
        {
            get
            {
                return _FldSort;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSort = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSort"), DefaultValue("1")]
        public string FldSort_Serialized
        {
            get
            {
                return FldSort ? "1" : "0";
            }
            set
            {
                FldSort = value == "1";
            }
        }

        /// <summary>
        /// Column size copied from SqlField.Size. The value 1 matters: together with certain native
        /// codes it makes an integer or character column a checkbox, through IsBitField and
        /// SetHtmlTag.
        /// </summary>
        private long _FldSize = 0;

        [XmlIgnore]
        public long FldSize
        {
            get
            {
                return _FldSize;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSize = value;
            }
        }

        /// <summary>
        /// Read with Convert.ToInt64, so the full long range survives a round trip; empty text
        /// reads as 0.
        /// </summary>
        [JsonIgnore, XmlAttribute("FldSize"), DefaultValue("0")]
        public string FldSize_Serialized
        {
            get
            {
                return FldSize.ToString();
            }
            set
            {
                FldSize = Convert.ToInt64(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private bool _FldUniqueIdx = false;

        [XmlIgnore]
        public bool FldUniqueIdx
        {
            get
            {
                return _FldUniqueIdx;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUniqueIdx = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldUniqueIdx"), DefaultValue("0")]
        public string FldUniqueIdx_Serialized
        {
            get
            {
                return FldUniqueIdx ? "1" : "0";
            }
            set
            {
                FldUniqueIdx = value == "1";
            }
        }

        private bool _FldZeroLen = false;

        [XmlIgnore]
        private bool _FldReq = false;

        /// <summary>
        /// Database-side required flag copied from SqlField.Required. It is separate from
        /// FldRequired, which LoadFld_ewDB derives from it after LoadFldDefault has reset
        /// FldRequired to false.
        /// </summary>
        [XmlIgnore]
        public bool FldReq
        {
            get
            {
                return _FldReq;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldReq = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldReq"), DefaultValue("0")]
        public string FldReq_Serialized
        {
            get
            {
                return FldReq ? "1" : "0";
            }
            set
            {
                FldReq = value == "1";
            }
        }

        /// <summary>
        /// Copied from SqlField.IsPrimaryKey as the first step of LoadFld_ewDB.
        /// </summary>
        private bool _FldIsPrimaryKey = false;

        [XmlIgnore]
        public bool FldIsPrimaryKey
        {
            get
            {
                return _FldIsPrimaryKey;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldIsPrimaryKey = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldIsPrimaryKey"), DefaultValue("0")]
        public string FldIsPrimaryKey_Serialized
        {
            get
            {
                return FldIsPrimaryKey ? "1" : "0";
            }
            set
            {
                FldIsPrimaryKey = value == "1";
            }
        }

        /// <summary>
        /// Copied from SqlField.AutoIncrement. When true, SetHtmlTag gives the tag "NO", and
        /// LoadFldDefault turns off the add, add-option and multi-update flags.
        /// </summary>
        private bool _FldAutoIncrement = false;

        [XmlIgnore]
        public bool FldAutoIncrement
        {
            get
            {
                return _FldAutoIncrement;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAutoIncrement = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldAutoIncrement"), DefaultValue("0")]
        public string FldAutoIncrement_Serialized
        {
            get
            {
                return FldAutoIncrement ? "1" : "0";
            }
            set
            {
                FldAutoIncrement = value == "1";
            }
        }

        /// <summary>
        /// Attribute bits copied from SqlField.AdoAttributes. On MSSQL, LoadFldDefault tests the 8
        /// and 4 bits to decide whether the column keeps its add, edit and multi-update flags.
        /// </summary>
        private long _FldAttribute = 0;

        [XmlIgnore]
        public long FldAttribute
        {
            get
            {
                return _FldAttribute;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAttribute = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldAttribute"), DefaultValue("0")]
        public string FldAttribute_Serialized
        {
            get
            {
                return FldAttribute.ToString();
            }
            set
            {
                // The property is long, but the text is read with Convert.ToInt32. A stored value
                // above 2147483647, such as 3000000000, therefore throws OverflowException on
                // load; empty text reads as 0.
                FldAttribute = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// Minimum and maximum are kept as free text, so any format can be stored; both follow the
        /// usual empty default.
        /// </summary>
        private string _FldMin = String.Empty;

        [XmlAttribute("FldMin"), DefaultValue("")]
        public string FldMin
        {
            get
            {
                return _FldMin;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldMin = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldMax = String.Empty;

        [XmlAttribute("FldMax"), DefaultValue("")]
        public string FldMax
        {
            get
            {
                return _FldMax;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldMax = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldErrMsg = String.Empty;

        [XmlAttribute("FldErrMsg"), DefaultValue("")]
        public string FldErrMsg
        {
            get
            {
                return _FldErrMsg;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldErrMsg = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Validation kind that SetJSValidate sets to INTEGER, FLOAT, DATE, TIME, GUID, REGEX or an
        /// empty string.
        /// </summary>
        private string _FldValidate = String.Empty;

        [XmlAttribute("FldValidate"), DefaultValue("")]
        public string FldValidate
        {
            get
            {
                return _FldValidate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldValidate = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Server-side validation argument. SetJSValidate clears it and fills it only in the REGEX
        /// case.
        /// </summary>
        private string _FldServerValidateArgs = String.Empty;

        [XmlAttribute("FldServerValidateArgs"), DefaultValue("")]
        public string FldServerValidateArgs
        {
            get
            {
                return _FldServerValidateArgs;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldServerValidateArgs = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Client-side counterpart of FldServerValidateArgs; SetJSValidate gives both the same
        /// pattern.
        /// </summary>
        private string _FldClientValidateArgs = String.Empty;

        [XmlAttribute("FldClientValidateArgs"), DefaultValue("")]
        public string FldClientValidateArgs
        {
            get
            {
                return _FldClientValidateArgs;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldClientValidateArgs = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Page-level required flag. LoadFldDefault resets it to false, and LoadFld_ewDB then sets
        /// it from FldReq unless the column ends up as a checkbox.
        /// </summary>
        private bool _FldRequired = false;

        [XmlIgnore]
        public bool FldRequired
        {
            get
            {
                return _FldRequired;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRequired = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRequired"), DefaultValue("0")]
        public string FldRequired_Serialized
        {
            get
            {
                return FldRequired ? "1" : "0";
            }
            set
            {
                FldRequired = value == "1";
            }
        }

        /// <summary>
        /// SetHtmlTag sets this true for the date, timestamp and time codes and false for every
        /// other code, including when FldAutoIncrement is true.
        /// </summary>
        private bool _FldPopCalendar = false;

        [XmlIgnore]
        public bool FldPopCalendar
        {
            get
            {
                return _FldPopCalendar;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldPopCalendar = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldPopCalendar"), DefaultValue("0")]
        public string FldPopCalendar_Serialized
        {
            get
            {
                return FldPopCalendar ? "1" : "0";
            }
            set
            {
                FldPopCalendar = value == "1";
            }
        }

        /// <summary>
        /// LoadFldDefault copies FldSupport into this flag.
        /// </summary>
        private bool _FldGenerate = false;

        [XmlIgnore]
        public bool FldGenerate
        {
            get
            {
                return _FldGenerate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldGenerate = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldGenerate"), DefaultValue("0")]
        public string FldGenerate_Serialized
        {
            get
            {
                return FldGenerate ? "1" : "0";
            }
            set
            {
                FldGenerate = value == "1";
            }
        }

        /// <summary>
        /// LoadFldDefault turns this on only for supported columns whose code is not 201, 203, 204
        /// or 205; FldExport follows the same rule.
        /// </summary>
        private bool _FldList = false;

        [XmlIgnore]
        public bool FldList
        {
            get
            {
                return _FldList;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldList = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldList"), DefaultValue("0")]
        public string FldList_Serialized
        {
            get
            {
                return FldList ? "1" : "0";
            }
            set
            {
                FldList = value == "1";
            }
        }

        private bool _FldExport = false;

        [XmlIgnore]
        public bool FldExport
        {
            get
            {
                return _FldExport;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldExport = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldExport"), DefaultValue("0")]
        public string FldExport_Serialized
        {
            get
            {
                return FldExport ? "1" : "0";
            }
            set
            {
                FldExport = value == "1";
            }
        }

        /// <summary>
        /// LoadFldDefault copies FldSupport into FldView.
        /// </summary>
        private bool _FldView = false;

        [XmlIgnore]
        public bool FldView
        {
            get
            {
                return _FldView;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldView = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldView"), DefaultValue("0")]
        public string FldView_Serialized
        {
            get
            {
                return FldView ? "1" : "0";
            }
            set
            {
                FldView = value == "1";
            }
        }

        /// <summary>
        /// FldEdit starts from FldSupport. On MSSQL it is turned off for non-auto-increment columns
        /// whose attributes have neither the 8 bit nor the 4 bit.
        /// </summary>
        private bool _FldEdit = false;

        [XmlIgnore]
        public bool FldEdit
        {
            get
            {
                return _FldEdit;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldEdit = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldEdit"), DefaultValue("0")]
        public string FldEdit_Serialized
        {
            get
            {
                return FldEdit ? "1" : "0";
            }
            set
            {
                FldEdit = value == "1";
            }
        }

        /// <summary>
        /// FldAdd is FldSupport unless the column is auto-increment, in which case it is false; the
        /// MSSQL attribute test can also turn it off.
        /// </summary>
        private bool _FldAdd = false;

        [XmlIgnore]
        public bool FldAdd
        {
            get
            {
                return _FldAdd;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAdd = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldAdd"), DefaultValue("0")]
        public string FldAdd_Serialized
        {
            get
            {
                return FldAdd ? "1" : "0";
            }
            set
            {
                FldAdd = value == "1";
            }
        }

        /// <summary>
        /// FldAddOpt follows FldAdd's auto-increment rule, but the MSSQL attribute test does not
        /// touch it.
        /// </summary>
        private bool _FldAddOpt = false;

        [XmlIgnore]
        public bool FldAddOpt
        {
            get
            {
                return _FldAddOpt;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAddOpt = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldAddOpt"), DefaultValue("0")]
        public string FldAddOpt_Serialized
        {
            get
            {
                return FldAddOpt ? "1" : "0";
            }
            set
            {
                FldAddOpt = value == "1";
            }
        }

        /// <summary>
        /// Computed and never stored; both serializers skip it. It is true only when the column is
        /// supported, its code is neither 205 nor 204, and its type name is not one of
        /// IsComplexType's names.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public bool FldSupportSearch
        {
            get
            {
                // Example: a supported varchar column with code 200 gives true; a supported
                // geometry column gives false through IsComplexType; any column with FldSupport
                // false gives false.
                return !(FldType == 205 || FldType == 204) && !IsComplexType() && FldSupport;
            }
        }

        /// <summary>
        /// Stored copy of FldSupportSearch made by SetUpFldSearch during LoadFldDefault. Later
        /// changes to type or support do not update it until defaults are loaded again.
        /// </summary>
        private bool _FldSearch = false;

        [XmlIgnore]
        public bool FldSearch
        {
            get
            {
                return _FldSearch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSearch = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSearch"), DefaultValue("0")]
        public string FldSearch_Serialized
        {
            get
            {
                return FldSearch ? "1" : "0";
            }
            set
            {
                FldSearch = value == "1";
            }
        }

        /// <summary>
        /// Set by SetUpBasicSearch. It is true only for supported, non-complex character codes
        /// whose tag is not SELECT, RADIO or CHECKBOX.
        /// </summary>
        private bool _FldBasicSearch = false;

        [XmlIgnore]
        public bool FldBasicSearch
        {
            get
            {
                return _FldBasicSearch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldBasicSearch = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldBasicSearch"), DefaultValue("0")]
        public string FldBasicSearch_Serialized
        {
            get
            {
                return FldBasicSearch ? "1" : "0";
            }
            set
            {
                FldBasicSearch = value == "1";
            }
        }

        /// <summary>
        /// Set by SetUpBasicSearch. It is true only for those same character codes when the tag is
        /// SELECT, RADIO or CHECKBOX and the native code is not one that SetUpBasicSearch excludes.
        /// </summary>
        private bool _FldExtendedBasicSearch = false;

        [XmlIgnore]
        public bool FldExtendedBasicSearch
        {
            get
            {
                return _FldExtendedBasicSearch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldExtendedBasicSearch = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldExtendedBasicSearch"), DefaultValue("0")]
        public string FldExtendedBasicSearch_Serialized
        {
            get
            {
                return FldExtendedBasicSearch ? "1" : "0";
            }
            set
            {
                FldExtendedBasicSearch = value == "1";
            }
        }

        private bool _FldFilterDropDown = false;

        [XmlIgnore]
        public bool FldFilterDropDown
        {
            get
            {
                return _FldFilterDropDown;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldFilterDropDown = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldFilterDropDown"), DefaultValue("0")]
        public string FldFilterDropDown_Serialized
        {
            get
            {
                return FldFilterDropDown ? "1" : "0";
            }
            set
            {
                FldFilterDropDown = value == "1";
            }
        }

        /// <summary>
        /// Date search settings are kept as free text; the default year, quarter, month and day
        /// below follow the same string pattern and are not derived anywhere in this class.
        /// </summary>
        private string _FldDateSearch = String.Empty;

        [XmlAttribute("FldDateSearch"), DefaultValue("")]
        public string FldDateSearch
        {
            get
            {
                return _FldDateSearch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDateSearch = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldDateSearchDefaultYear = String.Empty;

        [XmlAttribute("FldDateSearchDefaultYear"), DefaultValue("")]
        public string FldDateSearchDefaultYear
        {
            get
            {
                return _FldDateSearchDefaultYear;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDateSearchDefaultYear = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldDateSearchDefaultQuarter = String.Empty;

        [XmlAttribute("FldDateSearchDefaultQuarter"), DefaultValue("")]
        public string FldDateSearchDefaultQuarter
        {
            get
            {
                return _FldDateSearchDefaultQuarter;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDateSearchDefaultQuarter = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldDateSearchDefaultMonth = String.Empty;

        [XmlAttribute("FldDateSearchDefaultMonth"), DefaultValue("")]
        public string FldDateSearchDefaultMonth
        {
            get
            {
                return _FldDateSearchDefaultMonth;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDateSearchDefaultMonth = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldDateSearchDefaultDay = String.Empty;

        [XmlAttribute("FldDateSearchDefaultDay"), DefaultValue("")]
        public string FldDateSearchDefaultDay
        {
            get
            {
                return _FldDateSearchDefaultDay;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDateSearchDefaultDay = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldSearchMultiValue = false;

        [XmlIgnore]
        public bool FldSearchMultiValue
        {
            get
            {
                return _FldSearchMultiValue;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSearchMultiValue = value;
            }
        }

        /// <summary>
        /// The property name differs from its XML attribute name FldSearchMultiValue. GetV, SetV
        /// and registry defaults reach this twin only through FldFilFldSearchMultiValue_Serialized,
        /// while the XML file still uses FldSearchMultiValue.
        /// </summary>
        [JsonIgnore, XmlAttribute("FldSearchMultiValue"), DefaultValue("0")]
        public string FldFilFldSearchMultiValue_Serialized
        {
            get
            {
                return FldSearchMultiValue ? "1" : "0";
            }
            set
            {
                FldSearchMultiValue = value == "1";
            }
        }

        private bool _FldRegister = false;

        [XmlIgnore]
        public bool FldRegister
        {
            get
            {
                return _FldRegister;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRegister = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRegister"), DefaultValue("0")]
        public string FldRegister_Serialized
        {
            get
            {
                return FldRegister ? "1" : "0";
            }
            set
            {
                FldRegister = value == "1";
            }
        }

        /// <summary>
        /// Main search operator; SetFldSrchOpr sets it to "=" or "LIKE".
        /// </summary>
        private string _FldSrchOpr = String.Empty;

        [XmlAttribute("FldSrchOpr"), DefaultValue("")]
        public string FldSrchOpr
        {
            get
            {
                return _FldSrchOpr;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSrchOpr = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Second search operator; LoadFldDefault clears it each time defaults are loaded.
        /// </summary>
        private string _FldSrchOpr2 = String.Empty;

        [XmlAttribute("FldSrchOpr2"), DefaultValue("")]
        public string FldSrchOpr2
        {
            get
            {
                return _FldSrchOpr2;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSrchOpr2 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// LoadFld_ewDB fills this by calling common.GetDefaultValue. The call comes after
        /// FldDbDefault is set, so it sees this field with its database default already in place.
        /// </summary>
        private string _FldDefault = String.Empty;

        [XmlAttribute("FldDefault"), DefaultValue("")]
        public string FldDefault
        {
            get
            {
                return _FldDefault;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDefault = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldDefault2 = String.Empty;

        [XmlAttribute("FldDefault2"), DefaultValue("")]
        public string FldDefault2
        {
            get
            {
                return _FldDefault2;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDefault2 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// FldDefaultSearch, FldSearchDefault and FldSearchDefault2 are separate free-text slots,
        /// and LoadFldDefault does not reset them.
        /// </summary>
        private string _FldDefaultSearch = String.Empty;

        [XmlAttribute("FldDefaultSearch"), DefaultValue("")]
        public string FldDefaultSearch
        {
            get
            {
                return _FldDefaultSearch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDefaultSearch = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSearchDefault = String.Empty;

        [XmlAttribute("FldSearchDefault"), DefaultValue("")]
        public string FldSearchDefault
        {
            get
            {
                return _FldSearchDefault;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSearchDefault = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSearchDefault2 = String.Empty;

        [XmlAttribute("FldSearchDefault2"), DefaultValue("")]
        public string FldSearchDefault2
        {
            get
            {
                return _FldSearchDefault2;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSearchDefault2 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Database default copied as text with Convert.ToString, so a null SqlField.Default
        /// becomes an empty string.
        /// </summary>
        private string _FldDbDefault = String.Empty;

        [XmlAttribute("FldDbDefault"), DefaultValue("")]
        public string FldDbDefault
        {
            get
            {
                return _FldDbDefault;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDbDefault = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// LoadFldDefault fills this from common.caption(FldName) only while it is empty, so an
        /// earlier caption survives a reload of defaults.
        /// </summary>
        private string _FldCaption = String.Empty;

        [XmlAttribute("FldCaption"), DefaultValue("")]
        public string FldCaption
        {
            get
            {
                return _FldCaption;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldCaption = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// LoadFldDefault resets this to "FORMATTED TEXT".
        /// </summary>
        private string _FldViewTag = String.Empty;

        [XmlAttribute("FldViewTag"), DefaultValue("")]
        public string FldViewTag
        {
            get
            {
                return _FldViewTag;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldViewTag = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldViewThumbnail = false;

        [XmlIgnore]
        public bool FldViewThumbnail
        {
            get
            {
                return _FldViewThumbnail;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldViewThumbnail = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldViewThumbnail"), DefaultValue("0")]
        public string FldViewThumbnail_Serialized
        {
            get
            {
                return FldViewThumbnail ? "1" : "0";
            }
            set
            {
                FldViewThumbnail = value == "1";
            }
        }

        /// <summary>
        /// Input tag name. The values written in this class are TEXT, TEXTAREA, CHECKBOX, RADIO,
        /// FILE and NO, and SetUpBasicSearch also tests for SELECT. All comparisons are
        /// case-sensitive.
        /// </summary>
        private string _FldHtmlTag = String.Empty;

        [XmlAttribute("FldHtmlTag"), DefaultValue("")]
        public string FldHtmlTag
        {
            get
            {
                return _FldHtmlTag;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldHtmlTag = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// SetHtmlTag sets 30 for most text and file inputs, 38 for GUIDs, and 0 for the others.
        /// </summary>
        private int _FldTagSize = 0;

        [XmlIgnore]
        public int FldTagSize
        {
            get
            {
                return _FldTagSize;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagSize = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTagSize"), DefaultValue("0")]
        public string FldTagSize_Serialized
        {
            get
            {
                return FldTagSize.ToString();
            }
            set
            {
                FldTagSize = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// Maximum input length. SetHtmlTag copies FldSize for character codes and uses 38 for
        /// GUIDs, but it does not reset this value for other codes, so an earlier value remains.
        /// </summary>
        private long _FldTagMaxLength = 0;

        [XmlIgnore]
        public long FldTagMaxLength
        {
            get
            {
                return _FldTagMaxLength;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagMaxLength = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTagMaxLength"), DefaultValue("0")]
        public string FldTagMaxLength_Serialized
        {
            get
            {
                return FldTagMaxLength.ToString();
            }
            set
            {
                FldTagMaxLength = Convert.ToInt64(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// Pipe-separated option list, such as the checkbox values SetHtmlTag writes. Enum and set
        /// columns take it from SqlField.TagValues instead.
        /// </summary>
        private string _FldTagValues = String.Empty;

        [XmlAttribute("FldTagValues"), DefaultValue("")]
        public string FldTagValues
        {
            get
            {
                return _FldTagValues;
            }
            set
            {
                AGPVars.IsDirty = true;
                // Each \r\n pair becomes a pipe, so "A\r\nB" is stored as "A|B". A lone \n or \r
                // is left as it is.
                _FldTagValues = String.IsNullOrEmpty(value) ? String.Empty : value.Replace("\r\n", "|");
            }
        }

        private bool _FldHtmlTagReadOnly = false;

        [XmlIgnore]
        public bool FldHtmlTagReadOnly
        {
            get
            {
                return _FldHtmlTagReadOnly;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldHtmlTagReadOnly = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldHtmlTagReadOnly"), DefaultValue("0")]
        public string FldHtmlTagReadOnly_Serialized
        {
            get
            {
                return FldHtmlTagReadOnly ? "1" : "0";
            }
            set
            {
                FldHtmlTagReadOnly = value == "1";
            }
        }

        private string _FldTagHiddenValue = String.Empty;

        [XmlAttribute("FldTagHiddenValue"), DefaultValue("")]
        public string FldTagHiddenValue
        {
            get
            {
                return _FldTagHiddenValue;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagHiddenValue = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// LoadFldDefault resets this to "Values".
        /// </summary>
        private string _FldSelectType = String.Empty;

        [XmlAttribute("FldSelectType"), DefaultValue("")]
        public string FldSelectType
        {
            get
            {
                return _FldSelectType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// The FldTagLnk settings from here on are plain strings with the usual empty default,
        /// apart from the distinct flag; no method in this class derives them.
        /// </summary>
        private string _FldTagLnkTbl = String.Empty;

        [XmlAttribute("FldTagLnkTbl"), DefaultValue("")]
        public string FldTagLnkTbl
        {
            get
            {
                return _FldTagLnkTbl;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkTbl = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagLnkFld = String.Empty;

        [XmlAttribute("FldTagLnkFld"), DefaultValue("")]
        public string FldTagLnkFld
        {
            get
            {
                return _FldTagLnkFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagLnkDisplay = String.Empty;

        [XmlAttribute("FldTagLnkDisplay"), DefaultValue("")]
        public string FldTagLnkDisplay
        {
            get
            {
                return _FldTagLnkDisplay;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkDisplay = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagLnkDisp2 = String.Empty;

        [XmlAttribute("FldTagLnkDisp2"), DefaultValue("")]
        public string FldTagLnkDisp2
        {
            get
            {
                return _FldTagLnkDisp2;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkDisp2 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagLnkDisp3 = String.Empty;

        [XmlAttribute("FldTagLnkDisp3"), DefaultValue("")]
        public string FldTagLnkDisp3
        {
            get
            {
                return _FldTagLnkDisp3;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkDisp3 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagLnkDisp4 = String.Empty;

        [XmlAttribute("FldTagLnkDisp4"), DefaultValue("")]
        public string FldTagLnkDisp4
        {
            get
            {
                return _FldTagLnkDisp4;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkDisp4 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagLnkOrderBy = String.Empty;

        [XmlAttribute("FldTagLnkOrderBy"), DefaultValue("")]
        public string FldTagLnkOrderBy
        {
            get
            {
                return _FldTagLnkOrderBy;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkOrderBy = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagLnkOrderType = String.Empty;

        [XmlAttribute("FldTagLnkOrderType"), DefaultValue("")]
        public string FldTagLnkOrderType
        {
            get
            {
                return _FldTagLnkOrderType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkOrderType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldTagLnkDistinct = false;

        [XmlIgnore]
        public bool FldTagLnkDistinct
        {
            get
            {
                return _FldTagLnkDistinct;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkDistinct = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTagLnkDistinct"), DefaultValue("0")]
        public string FldTagLnkDistinct_Serialized
        {
            get
            {
                return FldTagLnkDistinct ? "1" : "0";
            }
            set
            {
                FldTagLnkDistinct = value == "1";
            }
        }

        private string _FldTagLnkGroupBy = String.Empty;

        [XmlAttribute("FldTagLnkGroupBy"), DefaultValue("")]
        public string FldTagLnkGroupBy
        {
            get
            {
                return _FldTagLnkGroupBy;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagLnkGroupBy = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// SetHtmlTag sets 35 columns and 4 rows for codes 141, 201 and 203, and resets both to 0
        /// for every other code.
        /// </summary>
        private int _FldTagCols = 0;

        [XmlIgnore]
        public int FldTagCols
        {
            get
            {
                return _FldTagCols;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagCols = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTagCols"), DefaultValue("0")]
        public string FldTagCols_Serialized
        {
            get
            {
                return FldTagCols.ToString();
            }
            set
            {
                FldTagCols = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldTagRows = 0;

        [XmlIgnore]
        public int FldTagRows
        {
            get
            {
                return _FldTagRows;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagRows = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTagRows"), DefaultValue("0")]
        public string FldTagRows_Serialized
        {
            get
            {
                return FldTagRows.ToString();
            }
            set
            {
                FldTagRows = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldTagImgWidth = 0;

        [XmlIgnore]
        public int FldTagImgWidth
        {
            get
            {
                return _FldTagImgWidth;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagImgWidth = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTagImgWidth"), DefaultValue("0")]
        public string FldTagImgWidth_Serialized
        {
            get
            {
                return FldTagImgWidth.ToString();
            }
            set
            {
                FldTagImgWidth = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldTagImgHeight = 0;

        [XmlIgnore]
        public int FldTagImgHeight
        {
            get
            {
                return _FldTagImgHeight;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagImgHeight = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTagImgHeight"), DefaultValue("0")]
        public string FldTagImgHeight_Serialized
        {
            get
            {
                return FldTagImgHeight.ToString();
            }
            set
            {
                FldTagImgHeight = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldTagAType = String.Empty;

        [XmlAttribute("FldTagAType"), DefaultValue("")]
        public string FldTagAType
        {
            get
            {
                return _FldTagAType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagAType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagATarget = String.Empty;

        [XmlAttribute("FldTagATarget"), DefaultValue("")]
        public string FldTagATarget
        {
            get
            {
                return _FldTagATarget;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagATarget = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// LoadFldDefault resets this to "None".
        /// </summary>
        private string _FldTagAPrefix = String.Empty;

        [XmlAttribute("FldTagAPrefix"), DefaultValue("")]
        public string FldTagAPrefix
        {
            get
            {
                return _FldTagAPrefix;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagAPrefix = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagASuffix = String.Empty;

        [XmlAttribute("FldTagASuffix"), DefaultValue("")]
        public string FldTagASuffix
        {
            get
            {
                return _FldTagASuffix;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagASuffix = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldBold = false;

        [XmlIgnore]
        public bool FldBold
        {
            get
            {
                return _FldBold;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldBold = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldBold"), DefaultValue("0")]
        public string FldBold_Serialized
        {
            get
            {
                return FldBold ? "1" : "0";
            }
            set
            {
                FldBold = value == "1";
            }
        }

        private bool _FldItalic = false;

        [XmlIgnore]
        public bool FldItalic
        {
            get
            {
                return _FldItalic;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldItalic = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldItalic"), DefaultValue("0")]
        public string FldItalic_Serialized
        {
            get
            {
                return FldItalic ? "1" : "0";
            }
            set
            {
                FldItalic = value == "1";
            }
        }

        private string _FldAlign = String.Empty;

        [XmlAttribute("FldAlign"), DefaultValue("")]
        public string FldAlign
        {
            get
            {
                return _FldAlign;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAlign = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// SetHtmlTag sets "Number" for numeric codes, "Date/Time" for date and time codes, and an
        /// empty string otherwise. That call replaces the "None" that LoadFldDefault writes first.
        /// </summary>
        private string _FldFmtType = String.Empty;

        [XmlAttribute("FldFmtType"), DefaultValue("")]
        public string FldFmtType
        {
            get
            {
                return _FldFmtType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldFmtType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// SetHtmlTag sets 4 for codes 134 and 145 and 0 for all other codes.
        /// </summary>
        private int _FldDtFormat = 0;

        [XmlIgnore]
        public int FldDtFormat
        {
            get
            {
                return _FldDtFormat;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDtFormat = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldDtFormat"), DefaultValue("0")]
        public string FldDtFormat_Serialized
        {
            get
            {
                return FldDtFormat.ToString();
            }
            set
            {
                FldDtFormat = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldFormat = String.Empty;

        [XmlAttribute("FldFormat"), DefaultValue("")]
        public string FldFormat
        {
            get
            {
                return _FldFormat;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldFormat = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Decimal places: SetHtmlTag uses 2 for the float codes and 0 for every other code.
        /// </summary>
        private int _FldNumDigits = 0;

        [XmlIgnore]
        public int FldNumDigits
        {
            get
            {
                return _FldNumDigits;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldNumDigits = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldNumDigits"), DefaultValue("0")]
        public string FldNumDigits_Serialized
        {
            get
            {
                return FldNumDigits.ToString();
            }
            set
            {
                FldNumDigits = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// LoadFldDefault sets this, FldUseParen and FldGpDigits to -2. Negative values round-trip
        /// through the text twin unchanged, for example as "-2".
        /// </summary>
        private int _FldIncLeadDigit = 0;

        [XmlIgnore]
        public int FldIncLeadDigit
        {
            get
            {
                return _FldIncLeadDigit;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldIncLeadDigit = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldIncLeadDigit"), DefaultValue("0")]
        public string FldIncLeadDigit_Serialized
        {
            get
            {
                return FldIncLeadDigit.ToString();
            }
            set
            {
                FldIncLeadDigit = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldUseParen = 0;

        [XmlIgnore]
        public int FldUseParen
        {
            get
            {
                return _FldUseParen;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUseParen = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldUseParen"), DefaultValue("0")]
        public string FldUseParen_Serialized
        {
            get
            {
                return FldUseParen.ToString();
            }
            set
            {
                FldUseParen = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldGpDigits = 0;

        [XmlIgnore]
        public int FldGpDigits
        {
            get
            {
                return _FldGpDigits;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldGpDigits = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldGpDigits"), DefaultValue("0")]
        public string FldGpDigits_Serialized
        {
            get
            {
                return FldGpDigits.ToString();
            }
            set
            {
                FldGpDigits = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// FileNameFld, FileTypeFld, FileSizeFld and the image width and height names are plain
        /// companion-field strings with the usual empty default.
        /// </summary>
        private string _FileNameFld = String.Empty;

        [XmlAttribute("FileNameFld"), DefaultValue("")]
        public string FileNameFld
        {
            get
            {
                return _FileNameFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FileNameFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FileTypeFld = String.Empty;

        [XmlAttribute("FileTypeFld"), DefaultValue("")]
        public string FileTypeFld
        {
            get
            {
                return _FileTypeFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FileTypeFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FileSizeFld = String.Empty;

        [XmlAttribute("FileSizeFld"), DefaultValue("")]
        public string FileSizeFld
        {
            get
            {
                return _FileSizeFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FileSizeFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _ImageWidthFld = String.Empty;

        [XmlAttribute("ImageWidthFld"), DefaultValue("")]
        public string ImageWidthFld
        {
            get
            {
                return _ImageWidthFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _ImageWidthFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _ImageHeightFld = String.Empty;

        [XmlAttribute("ImageHeightFld"), DefaultValue("")]
        public string ImageHeightFld
        {
            get
            {
                return _ImageHeightFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _ImageHeightFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// SetHtmlTag sets this to the field's own name for codes 204 and 205.
        /// </summary>
        private string _FldHrefFld = String.Empty;

        [XmlAttribute("FldHrefFld"), DefaultValue("")]
        public string FldHrefFld
        {
            get
            {
                return _FldHrefFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldHrefFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldHrefFldOrig = false;

        [XmlIgnore]
        public bool FldHrefFldOrig
        {
            get
            {
                return _FldHrefFldOrig;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldHrefFldOrig = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldHrefFldOrig"), DefaultValue("0")]
        public string FldHrefFldOrig_Serialized
        {
            get
            {
                return FldHrefFldOrig ? "1" : "0";
            }
            set
            {
                FldHrefFldOrig = value == "1";
            }
        }

        private string _FldStrFunc = String.Empty;

        [XmlAttribute("FldStrFunc"), DefaultValue("")]
        public string FldStrFunc
        {
            get
            {
                return _FldStrFunc;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldStrFunc = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldUseDHTMLEditor = false;

        [XmlIgnore]
        public bool FldUseDHTMLEditor
        {
            get
            {
                return _FldUseDHTMLEditor;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUseDHTMLEditor = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldUseDHTMLEditor"), DefaultValue("0")]
        public string FldUseDHTMLEditor_Serialized
        {
            get
            {
                return FldUseDHTMLEditor ? "1" : "0";
            }
            set
            {
                FldUseDHTMLEditor = value == "1";
            }
        }

        private int _FldMemoMaxLength = 0;

        [XmlIgnore]
        public int FldMemoMaxLength
        {
            get
            {
                return _FldMemoMaxLength;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldMemoMaxLength = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldMemoMaxLength"), DefaultValue("0")]
        public string FldMemoMaxLength_Serialized
        {
            get
            {
                return FldMemoMaxLength.ToString();
            }
            set
            {
                FldMemoMaxLength = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldSelectSize = 0;

        [XmlIgnore]
        public int FldSelectSize
        {
            get
            {
                return _FldSelectSize;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectSize = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSelectSize"), DefaultValue("0")]
        public string FldSelectSize_Serialized
        {
            get
            {
                return FldSelectSize.ToString();
            }
            set
            {
                FldSelectSize = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private bool _FldSelectMultiple = false;

        [XmlIgnore]
        public bool FldSelectMultiple
        {
            get
            {
                return _FldSelectMultiple;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectMultiple = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSelectMultiple"), DefaultValue("0")]
        public string FldSelectMultiple_Serialized
        {
            get
            {
                return FldSelectMultiple ? "1" : "0";
            }
            set
            {
                FldSelectMultiple = value == "1";
            }
        }

        private string _FldSelectFilter = String.Empty;

        [XmlAttribute("FldSelectFilter"), DefaultValue("")]
        public string FldSelectFilter
        {
            get
            {
                return _FldSelectFilter;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectFilter = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldAutoFillSourceFields = String.Empty;

        [XmlAttribute("FldAutoFillSourceFields"), DefaultValue("")]
        public string FldAutoFillSourceFields
        {
            get
            {
                return _FldAutoFillSourceFields;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAutoFillSourceFields = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldAutoFillTargetFields = String.Empty;

        [XmlAttribute("FldAutoFillTargetFields"), DefaultValue("")]
        public string FldAutoFillTargetFields
        {
            get
            {
                return _FldAutoFillTargetFields;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAutoFillTargetFields = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// FldParentSelect, FldSelectFilterFld and FldParentSelectTbl each have four numbered
        /// free-text slots; nothing in this class ties the slots to each other.
        /// </summary>
        private string _FldParentSelect = String.Empty;

        [XmlAttribute("FldParentSelect"), DefaultValue("")]
        public string FldParentSelect
        {
            get
            {
                return _FldParentSelect;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelect = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldParentSelect2 = String.Empty;

        [XmlAttribute("FldParentSelect2"), DefaultValue("")]
        public string FldParentSelect2
        {
            get
            {
                return _FldParentSelect2;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelect2 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldParentSelect3 = String.Empty;

        [XmlAttribute("FldParentSelect3"), DefaultValue("")]
        public string FldParentSelect3
        {
            get
            {
                return _FldParentSelect3;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelect3 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldParentSelect4 = String.Empty;

        [XmlAttribute("FldParentSelect4"), DefaultValue("")]
        public string FldParentSelect4
        {
            get
            {
                return _FldParentSelect4;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelect4 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSelectFilterFld = String.Empty;

        [XmlAttribute("FldSelectFilterFld"), DefaultValue("")]
        public string FldSelectFilterFld
        {
            get
            {
                return _FldSelectFilterFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectFilterFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSelectFilterFld2 = String.Empty;

        [XmlAttribute("FldSelectFilterFld2"), DefaultValue("")]
        public string FldSelectFilterFld2
        {
            get
            {
                return _FldSelectFilterFld2;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectFilterFld2 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSelectFilterFld3 = String.Empty;

        [XmlAttribute("FldSelectFilterFld3"), DefaultValue("")]
        public string FldSelectFilterFld3
        {
            get
            {
                return _FldSelectFilterFld3;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectFilterFld3 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldSelectFilterFld4 = String.Empty;

        [XmlAttribute("FldSelectFilterFld4"), DefaultValue("")]
        public string FldSelectFilterFld4
        {
            get
            {
                return _FldSelectFilterFld4;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectFilterFld4 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldParentSelectTbl = String.Empty;

        [XmlAttribute("FldParentSelectTbl"), DefaultValue("")]
        public string FldParentSelectTbl
        {
            get
            {
                return _FldParentSelectTbl;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelectTbl = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldParentSelectTbl2 = String.Empty;

        [XmlAttribute("FldParentSelectTbl2"), DefaultValue("")]
        public string FldParentSelectTbl2
        {
            get
            {
                return _FldParentSelectTbl2;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelectTbl2 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldParentSelectTbl3 = String.Empty;

        [XmlAttribute("FldParentSelectTbl3"), DefaultValue("")]
        public string FldParentSelectTbl3
        {
            get
            {
                return _FldParentSelectTbl3;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelectTbl3 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldParentSelectTbl4 = String.Empty;

        [XmlAttribute("FldParentSelectTbl4"), DefaultValue("")]
        public string FldParentSelectTbl4
        {
            get
            {
                return _FldParentSelectTbl4;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldParentSelectTbl4 = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldSelectAllowAdd = false;

        [XmlIgnore]
        public bool FldSelectAllowAdd
        {
            get
            {
                return _FldSelectAllowAdd;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectAllowAdd = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSelectAllowAdd"), DefaultValue("0")]
        public string FldSelectAllowAdd_Serialized
        {
            get
            {
                return FldSelectAllowAdd ? "1" : "0";
            }
            set
            {
                FldSelectAllowAdd = value == "1";
            }
        }

        /// <summary>
        /// Quote characters set by SetADOFldType. They are empty for numeric and boolean codes, a
        /// single quote for text, date, binary, XML and GUID codes, and # for the date codes on
        /// MSAccess.
        /// </summary>
        private string _FldQuoteS = String.Empty;

        [XmlAttribute("FldQuoteS"), DefaultValue("")]
        public string FldQuoteS
        {
            get
            {
                return _FldQuoteS;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldQuoteS = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldQuoteE = String.Empty;

        [XmlAttribute("FldQuoteE"), DefaultValue("")]
        public string FldQuoteE
        {
            get
            {
                return _FldQuoteE;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldQuoteE = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldColumnWidth = String.Empty;

        [XmlAttribute("FldColumnWidth"), DefaultValue("")]
        public string FldColumnWidth
        {
            get
            {
                return _FldColumnWidth;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldColumnWidth = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Starts true. The twin's DefaultValue "1" keeps it out of the XML unless wrapping is
        /// turned off.
        /// </summary>
        private bool _FldColumnWrap = true;

        [XmlIgnore]
        public bool FldColumnWrap
        {
            get
            {
                return _FldColumnWrap;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldColumnWrap = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldColumnWrap"), DefaultValue("1")]
        public string FldColumnWrap_Serialized
        {
            get
            {
                return FldColumnWrap ? "1" : "0";
            }
            set
            {
                FldColumnWrap = value == "1";
            }
        }

        private string _FldAggregate = String.Empty;

        [XmlAttribute("FldAggregate"), DefaultValue("")]
        public string FldAggregate
        {
            get
            {
                return _FldAggregate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAggregate = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// LoadFldDefault resets this and the other grouping, ordering, row, column and summary
        /// settings to 0 or to an empty string.
        /// </summary>
        private int _FldGroupBy = 0;

        [XmlIgnore]
        public int FldGroupBy
        {
            get
            {
                return _FldGroupBy;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldGroupBy = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldGroupBy"), DefaultValue("0")]
        public string FldGroupBy_Serialized
        {
            get
            {
                return FldGroupBy.ToString();
            }
            set
            {
                FldGroupBy = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldGroupByType = String.Empty;

        [XmlAttribute("FldGroupByType"), DefaultValue("")]
        public string FldGroupByType
        {
            get
            {
                return _FldGroupByType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldGroupByType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Long interval read with Convert.ToInt64, so the full long range survives a round trip.
        /// </summary>
        private long _FldGroupByInterval = 0;

        [XmlIgnore]
        public long FldGroupByInterval
        {
            get
            {
                return _FldGroupByInterval;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldGroupByInterval = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldGroupByInterval"), DefaultValue("0")]
        public string FldGroupByInterval_Serialized
        {
            get
            {
                return FldGroupByInterval.ToString();
            }
            set
            {
                FldGroupByInterval = Convert.ToInt64(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldRowID = 0;

        [XmlIgnore]
        public int FldRowID
        {
            get
            {
                return _FldRowID;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRowID = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRowID"), DefaultValue("0")]
        public string FldRowID_Serialized
        {
            get
            {
                return FldRowID.ToString();
            }
            set
            {
                FldRowID = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldColumnID = 0;

        [XmlIgnore]
        public int FldColumnID
        {
            get
            {
                return _FldColumnID;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldColumnID = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldColumnID"), DefaultValue("0")]
        public string FldColumnID_Serialized
        {
            get
            {
                return FldColumnID.ToString();
            }
            set
            {
                FldColumnID = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldColumnDateType = String.Empty;

        [XmlAttribute("FldColumnDateType"), DefaultValue("")]
        public string FldColumnDateType
        {
            get
            {
                return _FldColumnDateType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldColumnDateType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldColumnDateSelect = false;

        [XmlIgnore]
        public bool FldColumnDateSelect
        {
            get
            {
                return _FldColumnDateSelect;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldColumnDateSelect = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldColumnDateSelect"), DefaultValue("0")]
        public string FldColumnDateSelect_Serialized
        {
            get
            {
                return FldColumnDateSelect ? "1" : "0";
            }
            set
            {
                FldColumnDateSelect = value == "1";
            }
        }

        private int _FldSummaryID = 0;

        [XmlIgnore]
        public int FldSummaryID
        {
            get
            {
                return _FldSummaryID;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSummaryID = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSummaryID"), DefaultValue("0")]
        public string FldSummaryID_Serialized
        {
            get
            {
                return FldSummaryID.ToString();
            }
            set
            {
                FldSummaryID = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldSummaryType = String.Empty;

        [XmlAttribute("FldSummaryType"), DefaultValue("")]
        public string FldSummaryType
        {
            get
            {
                return _FldSummaryType;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSummaryType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldFilterName = String.Empty;

        [XmlAttribute("FldFilterName"), DefaultValue("")]
        public string FldFilterName
        {
            get
            {
                return _FldFilterName;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldFilterName = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldUseRange = false;

        [XmlIgnore]
        public bool FldUseRange
        {
            get
            {
                return _FldUseRange;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUseRange = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldUseRange"), DefaultValue("0")]
        public string FldUseRange_Serialized
        {
            get
            {
                return FldUseRange ? "1" : "0";
            }
            set
            {
                FldUseRange = value == "1";
            }
        }

        private bool _FldUserIDSelect = false;

        [XmlIgnore]
        public bool FldUserIDSelect
        {
            get
            {
                return _FldUserIDSelect;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUserIDSelect = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldUserIDSelect"), DefaultValue("0")]
        public string FldUserIDSelect_Serialized
        {
            get
            {
                return FldUserIDSelect ? "1" : "0";
            }
            set
            {
                FldUserIDSelect = value == "1";
            }
        }

        private int _FldOrderBy = 0;

        [XmlIgnore]
        public int FldOrderBy
        {
            get
            {
                return _FldOrderBy;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldOrderBy = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldOrderBy"), DefaultValue("0")]
        public string FldOrderBy_Serialized
        {
            get
            {
                return FldOrderBy.ToString();
            }
            set
            {
                FldOrderBy = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldOrder = String.Empty;

        [XmlAttribute("FldOrder"), DefaultValue("")]
        public string FldOrder
        {
            get
            {
                return _FldOrder;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldOrder = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldGroupByShowSummary = false;

        [XmlIgnore]
        public bool FldGroupByShowSummary
        {
            get
            {
                return _FldGroupByShowSummary;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldGroupByShowSummary = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldGroupByShowSummary"), DefaultValue("0")]
        public string FldGroupByShowSummary_Serialized
        {
            get
            {
                return FldGroupByShowSummary ? "1" : "0";
            }
            set
            {
                FldGroupByShowSummary = value == "1";
            }
        }

        /// <summary>
        /// The report aggregate flags for sum, average, minimum, maximum and count are independent,
        /// and nothing here makes them exclusive.
        /// </summary>
        private bool _FldRptAggSum = false;

        [XmlIgnore]
        public bool FldRptAggSum
        {
            get
            {
                return _FldRptAggSum;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRptAggSum = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRptAggSum"), DefaultValue("0")]
        public string FldRptAggSum_Serialized
        {
            get
            {
                return FldRptAggSum ? "1" : "0";
            }
            set
            {
                FldRptAggSum = value == "1";
            }
        }

        private bool _FldRptAggAvg = false;

        [XmlIgnore]
        public bool FldRptAggAvg
        {
            get
            {
                return _FldRptAggAvg;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRptAggAvg = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRptAggAvg"), DefaultValue("0")]
        public string FldRptAggAvg_Serialized
        {
            get
            {
                return FldRptAggAvg ? "1" : "0";
            }
            set
            {
                FldRptAggAvg = value == "1";
            }
        }

        private bool _FldRptAggMin = false;

        [XmlIgnore]
        public bool FldRptAggMin
        {
            get
            {
                return _FldRptAggMin;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRptAggMin = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRptAggMin"), DefaultValue("0")]
        public string FldRptAggMin_Serialized
        {
            get
            {
                return FldRptAggMin ? "1" : "0";
            }
            set
            {
                FldRptAggMin = value == "1";
            }
        }

        private bool _FldRptAggMax = false;

        [XmlIgnore]
        public bool FldRptAggMax
        {
            get
            {
                return _FldRptAggMax;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRptAggMax = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRptAggMax"), DefaultValue("0")]
        public string FldRptAggMax_Serialized
        {
            get
            {
                return FldRptAggMax ? "1" : "0";
            }
            set
            {
                FldRptAggMax = value == "1";
            }
        }

        private bool _FldRptAggCnt = false;

        [XmlIgnore]
        public bool FldRptAggCnt
        {
            get
            {
                return _FldRptAggCnt;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRptAggCnt = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRptAggCnt"), DefaultValue("0")]
        public string FldRptAggCnt_Serialized
        {
            get
            {
                return FldRptAggCnt ? "1" : "0";
            }
            set
            {
                FldRptAggCnt = value == "1";
            }
        }

        private bool _FldRptSkipNull = false;

        [XmlIgnore]
        public bool FldRptSkipNull
        {
            get
            {
                return _FldRptSkipNull;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRptSkipNull = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRptSkipNull"), DefaultValue("0")]
        public string FldRptSkipNull_Serialized
        {
            get
            {
                return FldRptSkipNull ? "1" : "0";
            }
            set
            {
                FldRptSkipNull = value == "1";
            }
        }

        /// <summary>
        /// Starts at 5, but LoadFldDefault replaces it with AGPVars.PROJ.RepeatColumns.
        /// </summary>
        private int _FldRepeatColumns = 5;

        [XmlIgnore]
        public int FldRepeatColumns
        {
            get
            {
                return _FldRepeatColumns;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldRepeatColumns = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldRepeatColumns"), DefaultValue("5")]
        public string FldRepeatColumns_Serialized
        {
            get
            {
                return FldRepeatColumns.ToString();
            }
            set
            {
                // Empty text reads as 0, not 5. An attribute written as FldRepeatColumns="" loads
                // 0, while a missing attribute keeps the constructor's value, which is 5 unless
                // the registry supplied another.
                FldRepeatColumns = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldUploadPath = String.Empty;

        [XmlAttribute("FldUploadPath"), DefaultValue("")]
        public string FldUploadPath
        {
            get
            {
                return _FldUploadPath;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUploadPath = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldUploadMultiple = false;

        [XmlIgnore]
        public bool FldUploadMultiple
        {
            get
            {
                return _FldUploadMultiple;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUploadMultiple = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldUploadMultiple"), DefaultValue("0")]
        public string FldUploadMultiple_Serialized
        {
            get
            {
                return FldUploadMultiple ? "1" : "0";
            }
            set
            {
                FldUploadMultiple = value == "1";
            }
        }

        private string _UploadAllowedFileExt = String.Empty;

        [XmlAttribute("UploadAllowedFileExt"), DefaultValue("")]
        public string UploadAllowedFileExt
        {
            get
            {
                return _UploadAllowedFileExt;
            }
            set
            {
                AGPVars.IsDirty = true;
                _UploadAllowedFileExt = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Whole-number limit read with Convert.ToInt32; empty text reads as 0 and non-numeric text
        /// throws FormatException.
        /// </summary>
        private int _UploadMaxFileSize = 0;

        [XmlIgnore]
        public int UploadMaxFileSize
        {
            get
            {
                return _UploadMaxFileSize;
            }
            set
            {
                AGPVars.IsDirty = true;
                _UploadMaxFileSize = value;
            }
        }

        [JsonIgnore, XmlAttribute("UploadMaxFileSize"), DefaultValue("0")]
        public string UploadMaxFileSize_Serialized
        {
            get
            {
                return UploadMaxFileSize.ToString();
            }
            set
            {
                UploadMaxFileSize = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _UploadMaxFileCount = 0;

        [XmlIgnore]
        public int UploadMaxFileCount
        {
            get
            {
                return _UploadMaxFileCount;
            }
            set
            {
                AGPVars.IsDirty = true;
                _UploadMaxFileCount = value;
            }
        }

        [JsonIgnore, XmlAttribute("UploadMaxFileCount"), DefaultValue("0")]
        public string UploadMaxFileCount_Serialized
        {
            get
            {
                return UploadMaxFileCount.ToString();
            }
            set
            {
                UploadMaxFileCount = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private bool _FldCheckDuplicate = false;

        [XmlIgnore]
        public bool FldCheckDuplicate
        {
            get
            {
                return _FldCheckDuplicate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldCheckDuplicate = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldCheckDuplicate"), DefaultValue("0")]
        public string FldCheckDuplicate_Serialized
        {
            get
            {
                return FldCheckDuplicate ? "1" : "0";
            }
            set
            {
                FldCheckDuplicate = value == "1";
            }
        }

        /// <summary>
        /// Starts at 1, and LoadFldDefault sets it back to 1.
        /// </summary>
        private int _FldPageIndex = 1;

        [XmlIgnore]
        public int FldPageIndex
        {
            get
            {
                return _FldPageIndex;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldPageIndex = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldPageIndex"), DefaultValue("1")]
        public string FldPageIndex_Serialized
        {
            get
            {
                return FldPageIndex.ToString();
            }
            set
            {
                // Empty text gives 0 here although the default is 1; only a missing attribute
                // keeps 1.
                FldPageIndex = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        /// <summary>
        /// Starts true, and its twin writes it to XML only when it is false.
        /// </summary>
        private bool _FldAjax = true;

        [XmlIgnore]
        public bool FldAjax
        {
            get
            {
                return _FldAjax;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAjax = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldAjax"), DefaultValue("1")]
        public string FldAjax_Serialized
        {
            get
            {
                return FldAjax ? "1" : "0";
            }
            set
            {
                FldAjax = value == "1";
            }
        }

        private string _FldAutoUpdateValue = String.Empty;

        [XmlAttribute("FldAutoUpdateValue"), DefaultValue("")]
        public string FldAutoUpdateValue
        {
            get
            {
                return _FldAutoUpdateValue;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAutoUpdateValue = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldUploadResize = false;

        [XmlIgnore]
        public bool FldUploadResize
        {
            get
            {
                return _FldUploadResize;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldUploadResize = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldUploadResize"), DefaultValue("0")]
        public string FldUploadResize_Serialized
        {
            get
            {
                return FldUploadResize ? "1" : "0";
            }
            set
            {
                FldUploadResize = value == "1";
            }
        }

        private int _FldResizeWidth = 0;

        [XmlIgnore]
        public int FldResizeWidth
        {
            get
            {
                return _FldResizeWidth;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldResizeWidth = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldResizeWidth"), DefaultValue("0")]
        public string FldResizeWidth_Serialized
        {
            get
            {
                return FldResizeWidth.ToString();
            }
            set
            {
                FldResizeWidth = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldResizeHeight = 0;

        [XmlIgnore]
        public int FldResizeHeight
        {
            get
            {
                return _FldResizeHeight;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldResizeHeight = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldResizeHeight"), DefaultValue("0")]
        public string FldResizeHeight_Serialized
        {
            get
            {
                return FldResizeHeight.ToString();
            }
            set
            {
                FldResizeHeight = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private bool _FldMultiUpdate = false;

        [XmlIgnore]
        public bool FldMultiUpdate
        {
            get
            {
                return _FldMultiUpdate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldMultiUpdate = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldMultiUpdate"), DefaultValue("0")]
        public string FldMultiUpdate_Serialized
        {
            get
            {
                return FldMultiUpdate ? "1" : "0";
            }
            set
            {
                FldMultiUpdate = value == "1";
            }
        }

        private string _FldTitle = String.Empty;

        [XmlAttribute("FldTitle"), DefaultValue("")]
        public string FldTitle
        {
            get
            {
                return _FldTitle;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTitle = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldAlt = String.Empty;

        [XmlAttribute("FldAlt"), DefaultValue("")]
        public string FldAlt
        {
            get
            {
                return _FldAlt;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAlt = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldEditCustomAttributes = String.Empty;

        [XmlAttribute("FldEditCustomAttributes"), DefaultValue("")]
        public string FldEditCustomAttributes
        {
            get
            {
                return _FldEditCustomAttributes;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldEditCustomAttributes = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldViewCustomAttributes = String.Empty;

        [XmlAttribute("FldViewCustomAttributes"), DefaultValue("")]
        public string FldViewCustomAttributes
        {
            get
            {
                return _FldViewCustomAttributes;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldViewCustomAttributes = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldTagACustomAttributes = String.Empty;

        [XmlAttribute("FldTagACustomAttributes"), DefaultValue("")]
        public string FldTagACustomAttributes
        {
            get
            {
                return _FldTagACustomAttributes;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTagACustomAttributes = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private int _FldResizeQuality = 0;

        [XmlIgnore]
        public int FldResizeQuality
        {
            get
            {
                return _FldResizeQuality;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldResizeQuality = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldResizeQuality"), DefaultValue("0")]
        public string FldResizeQuality_Serialized
        {
            get
            {
                return FldResizeQuality.ToString();
            }
            set
            {
                FldResizeQuality = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private string _FldEditTableField = String.Empty;

        [XmlAttribute("FldEditTableField"), DefaultValue("")]
        public string FldEditTableField
        {
            get
            {
                return _FldEditTableField;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldEditTableField = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldAutoFill = false;

        [XmlIgnore]
        public bool FldAutoFill
        {
            get
            {
                return _FldAutoFill;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldAutoFill = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldAutoFill"), DefaultValue("0")]
        public string FldAutoFill_Serialized
        {
            get
            {
                return FldAutoFill ? "1" : "0";
            }
            set
            {
                FldAutoFill = value == "1";
            }
        }

        private bool _FldSelectForceSelection = false;

        [XmlIgnore]
        public bool FldSelectForceSelection
        {
            get
            {
                return _FldSelectForceSelection;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectForceSelection = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSelectForceSelection"), DefaultValue("0")]
        public string FldSelectForceSelection_Serialized
        {
            get
            {
                return FldSelectForceSelection ? "1" : "0";
            }
            set
            {
                FldSelectForceSelection = value == "1";
            }
        }

        private bool _FldMemoCRLFReplace = false;

        [XmlIgnore]
        public bool FldMemoCRLFReplace
        {
            get
            {
                return _FldMemoCRLFReplace;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldMemoCRLFReplace = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldMemoCRLFReplace"), DefaultValue("0")]
        public string FldMemoCRLFReplace_Serialized
        {
            get
            {
                return FldMemoCRLFReplace ? "1" : "0";
            }
            set
            {
                FldMemoCRLFReplace = value == "1";
            }
        }

        private string _FldTooltipFld = String.Empty;

        [XmlAttribute("FldTooltipFld"), DefaultValue("")]
        public string FldTooltipFld
        {
            get
            {
                return _FldTooltipFld;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTooltipFld = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private long _FldTooltipWidth = 0;

        [XmlIgnore]
        public long FldTooltipWidth
        {
            get
            {
                return _FldTooltipWidth;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldTooltipWidth = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldTooltipWidth"), DefaultValue("0")]
        public string FldTooltipWidth_Serialized
        {
            get
            {
                return FldTooltipWidth.ToString();
            }
            set
            {
                // As with FldAttribute, the long property is read with Convert.ToInt32, so text
                // beyond the Int32 range throws OverflowException.
                FldTooltipWidth = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private bool _FldVirtualLookup = false;

        [XmlIgnore]
        public bool FldVirtualLookup
        {
            get
            {
                return _FldVirtualLookup;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldVirtualLookup = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldVirtualLookup"), DefaultValue("0")]
        public string FldVirtualLookup_Serialized
        {
            get
            {
                return FldVirtualLookup ? "1" : "0";
            }
            set
            {
                FldVirtualLookup = value == "1";
            }
        }

        private bool _FldVirtualLookupSearch = false;

        [XmlIgnore]
        public bool FldVirtualLookupSearch
        {
            get
            {
                return _FldVirtualLookupSearch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldVirtualLookupSearch = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldVirtualLookupSearch"), DefaultValue("0")]
        public string FldVirtualLookupSearch_Serialized
        {
            get
            {
                return FldVirtualLookupSearch ? "1" : "0";
            }
            set
            {
                FldVirtualLookupSearch = value == "1";
            }
        }

        private string _FldViewTemplate = String.Empty;

        [XmlAttribute("FldViewTemplate"), DefaultValue("")]
        public string FldViewTemplate
        {
            get
            {
                return _FldViewTemplate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldViewTemplate = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldEditTemplate = String.Empty;

        [XmlAttribute("FldEditTemplate"), DefaultValue("")]
        public string FldEditTemplate
        {
            get
            {
                return _FldEditTemplate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldEditTemplate = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldDrillParameter = false;

        [XmlIgnore]
        public bool FldDrillParameter
        {
            get
            {
                return _FldDrillParameter;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDrillParameter = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldDrillParameter"), DefaultValue("0")]
        public string FldDrillParameter_Serialized
        {
            get
            {
                return FldDrillParameter ? "1" : "0";
            }
            set
            {
                FldDrillParameter = value == "1";
            }
        }

        private string _FldDrillTable = String.Empty;

        [XmlAttribute("FldDrillTable"), DefaultValue("")]
        public string FldDrillTable
        {
            get
            {
                return _FldDrillTable;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDrillTable = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldDrillSourceFields = String.Empty;

        [XmlAttribute("FldDrillSourceFields"), DefaultValue("")]
        public string FldDrillSourceFields
        {
            get
            {
                return _FldDrillSourceFields;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDrillSourceFields = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldDrillTargetFields = String.Empty;

        [XmlAttribute("FldDrillTargetFields"), DefaultValue("")]
        public string FldDrillTargetFields
        {
            get
            {
                return _FldDrillTargetFields;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDrillTargetFields = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldOptionTemplate = String.Empty;

        [XmlAttribute("FldOptionTemplate"), DefaultValue("")]
        public string FldOptionTemplate
        {
            get
            {
                return _FldOptionTemplate;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldOptionTemplate = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldDropdown = false;

        [XmlIgnore]
        public bool FldDropdown
        {
            get
            {
                return _FldDropdown;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDropdown = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldDropdown"), DefaultValue("0")]
        public string FldDropdown_Serialized
        {
            get
            {
                return FldDropdown ? "1" : "0";
            }
            set
            {
                FldDropdown = value == "1";
            }
        }

        private int _FldDropdownWidth = 0;

        [XmlIgnore]
        public int FldDropdownWidth
        {
            get
            {
                return _FldDropdownWidth;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDropdownWidth = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldDropdownWidth"), DefaultValue("0")]
        public string FldDropdownWidth_Serialized
        {
            get
            {
                return FldDropdownWidth.ToString();
            }
            set
            {
                FldDropdownWidth = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private int _FldDropdownHeight = 0;

        [XmlIgnore]
        public int FldDropdownHeight
        {
            get
            {
                return _FldDropdownHeight;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldDropdownHeight = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldDropdownHeight"), DefaultValue("0")]
        public string FldDropdownHeight_Serialized
        {
            get
            {
                return FldDropdownHeight.ToString();
            }
            set
            {
                FldDropdownHeight = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private bool _FldModalLookup = false;

        [XmlIgnore]
        public bool FldModalLookup
        {
            get
            {
                return _FldModalLookup;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldModalLookup = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldModalLookup"), DefaultValue("0")]
        public string FldModalLookup_Serialized
        {
            get
            {
                return FldModalLookup ? "1" : "0";
            }
            set
            {
                FldModalLookup = value == "1";
            }
        }

        private int _FldModalLookupPageSize = 0;

        [XmlIgnore]
        public int FldModalLookupPageSize
        {
            get
            {
                return _FldModalLookupPageSize;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldModalLookupPageSize = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldModalLookupPageSize"), DefaultValue("0")]
        public string FldModalLookupPageSize_Serialized
        {
            get
            {
                return FldModalLookupPageSize.ToString();
            }
            set
            {
                FldModalLookupPageSize = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value);
            }
        }

        private bool _FldCheckPasswordStrength = false;

        [XmlIgnore]
        public bool FldCheckPasswordStrength
        {
            get
            {
                return _FldCheckPasswordStrength;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldCheckPasswordStrength = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldCheckPasswordStrength"), DefaultValue("0")]
        public string FldCheckPasswordStrength_Serialized
        {
            get
            {
                return FldCheckPasswordStrength ? "1" : "0";
            }
            set
            {
                FldCheckPasswordStrength = value == "1";
            }
        }

        private bool _FldGeneratePassword = false;

        [XmlIgnore]
        public bool FldGeneratePassword
        {
            get
            {
                return _FldGeneratePassword;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldGeneratePassword = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldGeneratePassword"), DefaultValue("0")]
        public string FldGeneratePassword_Serialized
        {
            get
            {
                return FldGeneratePassword ? "1" : "0";
            }
            set
            {
                FldGeneratePassword = value == "1";
            }
        }

        private bool _UseBootstrapSwitch = false;

        [XmlIgnore]
        public bool UseBootstrapSwitch
        {
            get
            {
                return _UseBootstrapSwitch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _UseBootstrapSwitch = value;
            }
        }

        [JsonIgnore, XmlAttribute("UseBootstrapSwitch"), DefaultValue("0")]
        public string UseBootstrapSwitch_Serialized
        {
            get
            {
                return UseBootstrapSwitch ? "1" : "0";
            }
            set
            {
                UseBootstrapSwitch = value == "1";
            }
        }

        private string _CustomMsg = string.Empty;

        [XmlAttribute("CustomMsg"), DefaultValue("")]
        public string CustomMsg
        {
            get
            {
                return _CustomMsg;
            }
            set
            {
                AGPVars.IsDirty = true;
                _CustomMsg = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }

        private string _FileAccept = string.Empty;

        [XmlAttribute("FileAccept"), DefaultValue("")]
        public string FileAccept
        {
            get
            {
                return _FileAccept;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FileAccept = string.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FileCapture = string.Empty;

        [XmlAttribute("FileCapture"), DefaultValue("")]
        public string FileCapture
        {
            get
            {
                return _FileCapture;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FileCapture = string.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldSelectSearch = false;

        [XmlIgnore]
        public bool FldSelectSearch
        {
            get
            {
                return _FldSelectSearch;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldSelectSearch = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldSelectSearch"), DefaultValue("0")]
        public string FldSelectSearch_Serialized
        {
            get
            {
                return FldSelectSearch ? "1" : "0";
            }
            set
            {
                FldSelectSearch = value == "1";
            }
        }

        /// <summary>
        /// The only string setting whose default is not empty. New fields start with "text", and
        /// the matching DefaultValue keeps that value out of the XML.
        /// </summary>
        private string _FldInputType = "text";

        [XmlAttribute("FldInputType"), DefaultValue("text")]
        public string FldInputType
        {
            get
            {
                return _FldInputType;
            }
            set
            {
                AGPVars.IsDirty = true;
                // Assigning null or empty stores an empty string, not "text". Because that differs
                // from the default, it is written out as an empty attribute.
                _FldInputType = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldStep = "";

        [XmlAttribute("FldStep"), DefaultValue("")]
        public string FldStep
        {
            get
            {
                return _FldStep;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldStep = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private string _FldPattern = "";

        [XmlAttribute("FldPattern"), DefaultValue("")]
        public string FldPattern
        {
            get
            {
                return _FldPattern;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldPattern = String.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        private bool _FldFilter = false;

        [XmlIgnore]
        public bool FldFilter
        {
            get
            {
                return _FldFilter;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldFilter = value;
            }
        }

        [JsonIgnore, XmlAttribute("FldFilter"), DefaultValue("0")]
        public string FldFilter_Serialized
        {
            get
            {
                return FldFilter ? "1" : "0";
            }
            set
            {
                FldFilter = value == "1";
            }
        }

        private string _FldCardClass = "";

        [XmlAttribute("FldCardClass"), DefaultValue("")]
        public string FldCardClass
        {
            get
            {
                return _FldCardClass;
            }
            set
            {
                AGPVars.IsDirty = true;
                _FldCardClass = string.IsNullOrEmpty(value) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Reads a public property by exact, case-sensitive name through reflection. A name that
        /// matches no property returns String.Empty rather than null or an exception, so callers
        /// cannot tell a missing property from an empty string setting. Bool and number values come
        /// back boxed; for example, GetV("FldSize") returns a long.
        /// </summary>
        public object GetV(string Name)
        {
            var p = GetType().GetProperty(Name);
            return p != null ? p.GetValue(this, null) : String.Empty;
        }

        /// <summary>
        /// Writes a public property by name, after Convert.ChangeType to the property's type,
        /// through the normal setter, so the null-to-empty rule and AGPVars.IsDirty apply. Returns
        /// false when no property matches or when the conversion or the setter throws.
        /// </summary>
        public bool SetV(string Name, object Value)
        {
            var p = GetType().GetProperty(Name);
            if (p != null)
            {
                try
                {
                    // Examples: SetV("FldSize", "12") stores long 12 and returns true;
                    // SetV("FldSort", "yes") fails in Convert.ChangeType; SetV("FldTagCols", null)
                    // cannot turn null into an int; SetV("FldParm", "x") fails for lack of a
                    // setter; SetV("FldCaption", null) stores an empty string.
                    p.SetValue(this, Convert.ChangeType(Value, p.PropertyType), null);
                    return true;
                }
                catch (Exception)
                {
                    // Every exception is swallowed here, so the caller learns only that the write
                    // failed, not why.
                    return false;
                }
            }
            else
            {
                // An unknown name leaves the object and AGPVars.IsDirty untouched.
                return false;
            }
        }

        /// <summary>
        /// Copies one column's metadata from a SqlField and then rebuilds all derived defaults.
        /// Order matters: name, type name, native code, size, flags and attributes must be in place
        /// before SetADOFldType and LoadFldDefault read them. FldRequired is decided last, because
        /// LoadFldDefault resets it.
        /// </summary>
        public void LoadFld_ewDB(SqlField sqlField)
        {
            FldIsPrimaryKey = sqlField.IsPrimaryKey;
            // Setting the name also rebuilds FldVar.
            FldName = sqlField.Name;
            // The type name is copied before SetADOFldType, so that its fallback to
            // common.GetFldTypeName runs only when the driver gave no name, and so the json,
            // timetz and MySQL remaps can see it.
            FldTypeName = sqlField.DataTypeName;
            FldUserDefinedTypeName = sqlField.UserDefinedTypeName;
            NativeDataType = sqlField.NativeDataType;
            // Maps the driver's ADO code into FldType, FldSupport and the quote characters; the
            // precision argument 0 only reaches common.GetFldTypeName.
            SetADOFldType(sqlField.AdoDataType, 0);
            FldSize = sqlField.Size;
            FldReq = sqlField.Required;
            FldUniqueIdx = sqlField.Unique;
            FldAutoIncrement = sqlField.AutoIncrement;
            FldAttribute = sqlField.AdoAttributes;
            // Convert.ToString turns a null default into an empty string.
            FldDbDefault = Convert.ToString(sqlField.Default);
            // GetDefaultValue receives this field with its type, size and database default already
            // set.
            FldDefault = common.GetDefaultValue(this);
            // Native codes 247 and 248 carry their allowed values in SqlField.TagValues. These
            // must be copied before LoadFldDefault, whose 247 branch inspects them.
            if (sqlField.NativeDataType == 247 || sqlField.NativeDataType == 248)
                FldTagValues = sqlField.TagValues;
            // A type name of exactly "enum" also copies the values, whatever the native code is.
            if (sqlField.DataTypeName == "enum")
                FldTagValues = sqlField.TagValues;
            // Rebuilds tags, validation, search settings and page flags from the values copied
            // above.
            LoadFldDefault();
            // FldReq becomes FldRequired except when the column is code 11 or native 247 and has
            // ended up as CHECKBOX. Example: a required boolean with FldType 11 gets CHECKBOX from
            // SetHtmlTag and keeps FldRequired false; a required varchar gets TEXT and FldRequired
            // true.
            if (FldReq && !((FldType == 11 || NativeDataType == 247) && FldHtmlTag == "CHECKBOX"))
            {
                FldRequired = true;
            }
        }

        /// <summary>
        /// Copies the computed FldSupportSearch into the stored FldSearch. LoadFldDefault calls it
        /// after SetADOFldType has fixed FldSupport and FldTypeName.
        /// </summary>
        private void SetUpFldSearch()
        {
            FldSearch = FldSupportSearch;
        }

        /// <summary>
        /// True when the lower-cased type name is one of the ten names listed. SetUpBasicSearch,
        /// SetFldSrchOpr and FldSupportSearch use it to exclude such columns even when their
        /// FldType is a character code.
        /// </summary>
        private bool IsComplexType()
        {
            var ewComplexTypes = new List<string>() {
                "hierarchyid",
                "geometry",
                "geography",
                "point",
                "line",
                "lseg",
                "box",
                "path",
                "polygon",
                "circle"
            };
            // ToLowerInvariant lets "Geometry" and "GEOMETRY" both match. FldTypeName is never
            // null because its setter stores empty instead, so this call cannot throw.
            return ewComplexTypes.Contains(FldTypeName.ToLowerInvariant());
        }

        /// <summary>
        /// Chooses between basic and extended basic search. Only supported, non-complex character
        /// codes (129, 130, 200, 201, 202, 203) qualify at all. FldHtmlTag must already be set, so
        /// this runs after LoadFldDataTypeDefault.
        /// </summary>
        private void SetUpBasicSearch()
        {
            if ((FldType == 201 || FldType == 203 || FldType == 200 || FldType == 202 || FldType == 129 || FldType == 130) && !IsComplexType() && FldSupport)
            {
                // A choice-style tag turns off basic search and may turn on the extended form.
                if (FldHtmlTag == "SELECT" || FldHtmlTag == "RADIO" || FldHtmlTag == "CHECKBOX")
                {
                    FldBasicSearch = false;
                    // Columns with these native codes, or bit fields, get neither form even with a
                    // choice tag. Example: a varchar column shown as RADIO with NativeDataType 0
                    // gets extended search, while the same column with NativeDataType 247 gets
                    // none.
                    if (NativeDataType == 247 || NativeDataType == 248 || NativeDataType == 16 || (NativeDataType == 1 && FldSize == 1) || IsBitField())
                        FldExtendedBasicSearch = false;
                    else
                        FldExtendedBasicSearch = true;
                }
                else
                {
                    // Any other tag, such as TEXT or TEXTAREA, gets basic search only. Example: a
                    // varchar column with code 200 shown as TEXT ends with basic true and extended
                    // false.
                    FldBasicSearch = true;
                    FldExtendedBasicSearch = false;
                }
            }
            else
            {
                // Numeric, date, binary, unsupported and complex columns get neither form.
                FldBasicSearch = false;
                FldExtendedBasicSearch = false;
            }
        }

        /// <summary>
        /// Resets page, search and layout settings to their defaults for the current type. It then
        /// calls LoadFldDataTypeDefault, SetUpFldSearch and SetUpBasicSearch in that order, because
        /// each later step reads flags or the tag set by the earlier one. FldSupport, FldType,
        /// FldAutoIncrement and FldAttribute must already be set.
        /// </summary>
        public void LoadFldDefault()
        {
            // SetHtmlTag, reached through LoadFldDataTypeDefault below, sets FldFmtType again, so
            // the value left after this method comes from there.
            FldFmtType = "None";
            // These three number settings are set to -2 here and nowhere else in this class.
            FldIncLeadDigit = -2;
            FldUseParen = -2;
            FldGpDigits = -2;
            FldSelectType = "Values";
            FldViewTag = "FORMATTED TEXT";
            FldTagAPrefix = "None";
            FldRequired = false;
            FldPopCalendar = false;
            FldHtmlTagReadOnly = false;
            FldSrchOpr2 = string.Empty;
            FldOrderBy = 0;
            FldOrder = string.Empty;
            FldGroupBy = 0;
            FldGroupByType = string.Empty;
            FldGroupByInterval = 0;
            FldRowID = 0;
            FldColumnID = 0;
            FldColumnDateType = string.Empty;
            FldColumnDateSelect = false;
            FldSummaryID = 0;
            FldSummaryType = string.Empty;
            FldPageIndex = 1;
            FldAutoUpdateValue = string.Empty;
            // Generate, edit, multi-update and view all start from FldSupport, so an unsupported
            // type begins with them off.
            FldGenerate = FldSupport;
            // Example: a supported column with FldType 200 gets list and export; one with FldType
            // 201 or 205 does not.
            if (FldSupport && FldType != 203 && FldType != 201 && FldType != 205 && FldType != 204)
            {
                FldList = true;
                FldExport = true;
            }
            else
            {
                FldList = false;
                FldExport = false;
            }
            FldEdit = FldSupport;
            FldMultiUpdate = FldSupport;
            // Auto-increment columns get no add, add-option or multi-update, though FldEdit keeps
            // its FldSupport value.
            if (FldAutoIncrement)
            {
                FldAdd = false;
                FldAddOpt = false;
                FldMultiUpdate = false;
            }
            else
            {
                FldAdd = FldSupport;
                FldAddOpt = FldSupport;
            }
            // Extra rule for MSSQL only. AGPVars.CurrentDBMSType must be set before fields are
            // loaded, since IsBitField and SetADOFldType read it too.
            if (AGPVars.CurrentDBMSType == EwBuildVars.DBType.MSSQL)
            {
                // Worked example: FldAttribute 0 gives 0 & 8 = 0 and 0 & 4 = 0, so a
                // non-auto-increment column loses add, edit and multi-update. FldAttribute 12
                // gives 12 & 8 = 8, so the test fails and the flags stay as set above.
                if (!FldAutoIncrement &&
                    (FldAttribute & 8) != 8 &&
                    (FldAttribute & 4) != 4)
                {
                    FldAdd = false;
                    FldEdit = false;
                    FldMultiUpdate = false;
                }
            }
            FldView = FldSupport;
            // For unsupported types this clears every flag set above. It also sets FldHtmlTag,
            // which the search steps below read.
            LoadFldDataTypeDefault();
            SetUpFldSearch();
            // Must follow the tag step, because both its branches depend on FldHtmlTag.
            SetUpBasicSearch();
            // Only an empty caption is replaced, so an earlier caption, including one from the
            // registry defaults, survives.
            if (string.IsNullOrEmpty(FldCaption))
                FldCaption = common.caption(FldName);
            // Overrides the constructor's 5 with the project-wide value; AGPVars.PROJ must be
            // non-null when this runs.
            FldRepeatColumns = AGPVars.PROJ.RepeatColumns;
        }

        /// <summary>
        /// Applies type-driven defaults. It clears page flags for unsupported types, picks the HTML
        /// tag, validation and search operator, and then lets enum and set native codes override
        /// the tag. LoadFldDefault calls it, but it is public, so it can also be rerun alone after
        /// FldType or FldTagValues change.
        /// </summary>
        public void LoadFldDataTypeDefault()
        {
            // Turns off every generate, page and search flag. The later search setup in
            // LoadFldDefault also yields false here because FldSupport is false.
            if (!FldSupport)
            {
                FldGenerate = false;
                FldList = false;
                FldView = false;
                FldAdd = false;
                FldEdit = false;
                FldBasicSearch = false;
                FldExtendedBasicSearch = false;
                FldSearch = false;
                FldExport = false;
                FldAddOpt = false;
                FldMultiUpdate = false;
            }
            // The enum and set rules below must come after this call so they can override the tag
            // it chooses.
            SetHtmlTag();
            SetJSValidate();
            SetFldSrchOpr();
            // Native code 247 starts with radio buttons and switches to a checkbox only for a
            // two-pair list whose first entries form one of the listed opposites.
            if (NativeDataType == 247) // adEnum / mysql enum / sql server enum / postgresql enum
            {
                FldHtmlTag = "RADIO";
                if (!string.IsNullOrEmpty(FldTagValues))
                {
                    // RemoveEmptyEntries means "A||B" still gives two entries. A three-value list
                    // such as "a|b|c" fails the count check below and stays RADIO.
                    var values = FldTagValues.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length == 2)
                    {
                        // tagValuesName holds the first pair and tagValuesValue the second, each
                        // split on commas; only element 0 of each is compared.
                        var tagValuesName = values[0].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        var tagValuesValue = values[1].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        // Each pair must split into exactly two comma-separated parts, or the tag
                        // stays RADIO.
                        if (tagValuesName.Length == 2 && tagValuesValue.Length == 2)
                        {
                            var tagValuesName0 = AGPVars.doublequote(tagValuesName[0], 0);
                            var tagValuesValue0 = AGPVars.doublequote(tagValuesValue[0], 0);
                            // Trace: in the text "Y","Yes"|"N","No", the compared items are the
                            // first entry of each pair, "Y" and "N", each passed through
                            // AGPVars.doublequote first. A match on any of the six listed
                            // opposites selects CHECKBOX, while mixed case such as Y with n keeps
                            // RADIO.
                            if ((tagValuesName0 == "Y" && tagValuesValue0 == "N") || // "Y","N"
                                (tagValuesName0 == "N" && tagValuesValue0 == "Y") || // "N","Y"
                                (tagValuesName0 == "y" && tagValuesValue0 == "n") || // "y","n"
                                (tagValuesName0 == "n" && tagValuesValue0 == "y") || // "n","y"
                                (tagValuesName0 == "1" && tagValuesValue0 == "0") || // "1","0"
                                (tagValuesName0 == "0" && tagValuesValue0 == "1"))   // "0","1"
                            {
                                FldHtmlTag = "CHECKBOX";
                            }
                        }
                    }
                }
            }
            // This runs after the block above, so a type name of exactly "enum" ends as RADIO even
            // when that block chose CHECKBOX; "ENUM" would not match.
            if (FldTypeName == "enum")
            {
                FldHtmlTag = "RADIO";
            }
            else if (NativeDataType == 248) // adSet / mysql set
            {
                // Native code 248 always gets CHECKBOX unless the type name is "enum".
                FldHtmlTag = "CHECKBOX";
            }
        }

        // FldType: FILE (Binary, Blob, File), textarea (Memo), checkbox (Boolean), text (Date/Time, Numeric(GUID), Integer, Float, OLE, String)

        private void SetHtmlTag()
        {
            // Picks the input tag and display settings from FldType. It first clears the
            // tag-related numbers and flags, then sets them per code. FldTagMaxLength,
            // FldTagValues and FldHrefFld are written only by the cases that need them and
            // otherwise keep earlier values. Auto-increment columns skip the switch and get the
            // tag "NO".
            FldHtmlTag = "TEXT";
            FldFmtType = string.Empty;
            FldNumDigits = 0;
            FldTagCols = 0;
            FldTagRows = 0;
            FldTagSize = 0;
            FldPopCalendar = false;
            FldDtFormat = 0;
            if (!FldAutoIncrement)
            {
                switch (FldType) { 
                    case 11: // ewAdoBoolean
                        FldHtmlTag = "CHECKBOX";
                        // Checkbox option list in the pipe format: two pairs, "1","Yes" and
                        // "0","No", each entry in double quotes.
                        FldTagValues = "\"1\",\"Yes\"|\"0\",\"No\"";
                        break;
                    case 141: // XML
                    case 201: // ewAdoLongVarChar
                    case 203: // ewAdoLongVarWChar
                        // Long-text and XML codes get a text area of 35 columns by 4 rows.
                        FldHtmlTag = "TEXTAREA";
                        FldTagCols = 35;
                        FldTagRows = 4;
                        break;
                    case 129: // ewAdoChar
                    case 130: // ewAdoWChar
                    case 200: // ewAdoVarChar
                    case 202: // ewAdoVarWChar
                        // A character column that IsBitField recognizes for the current DBMS still
                        // becomes a checkbox.
                        if (IsBitField())
                        {
                            FldHtmlTag = "CHECKBOX";
                            FldTagValues = "\"1\",\"Yes\"|\"0\",\"No\"";
                        }
                        else
                        {
                            FldHtmlTag = "TEXT";
                            FldTagSize = 30;
                            // Example: a varchar column with FldSize 50 gets display size 30 and
                            // maximum length 50.
                            FldTagMaxLength = FldSize;
                        }
                        break;
                    case 7: // ewAdoDate
                    case 133: // ewAdoDBDate
                    case 135: // ewAdoDBTimeStamp
                    case 146: // datetimeoffset
                        // Date and timestamp codes get a calendar picker and date formatting;
                        // FldDtFormat stays 0.
                        FldHtmlTag = "TEXT";
                        FldFmtType = "Date/Time";
                        FldPopCalendar = true;
                        break;
                    case 134: // ewAdoDBTime
                    case 145: // time
                        FldHtmlTag = "TEXT";
                        FldFmtType = "Date/Time";
                        // Time codes use format 4, the only nonzero FldDtFormat this method sets.
                        FldDtFormat = 4;
                        FldPopCalendar = true;
                        break;
                    case 72: // ewAdoGUID
                        FldHtmlTag = "TEXT";
                        // GUID inputs are fixed at 38 characters for both size and maximum length.
                        FldTagSize = 38;
                        FldTagMaxLength = 38;
                        break;
                    case 204: // ewAdoVarBinary
                    case 205: // ewAdoLongVarBinary (SQL Server File or Varbinary(Max), PostgreSQL Bytea)
                        // Binary codes become file inputs whose link field is the column itself.
                        FldHtmlTag = "FILE";
                        FldTagSize = 30;
                        FldHrefFld = FldName;
                        break;
                    case 2: // ewAdoSmallInt
                    case 3: // ewAdoInteger
                    case 16: // ewAdoTinyInt
                    case 17: // ewAdoUnsignedTinyInt
                    case 18: // ewAdoUnsignedSmallInt
                    case 19: // ewAdoUnsignedInt
                    case 20: // ewAdoBigInt
                    case 21: // ewAdoUnsignedBigInt
                        // Example: NativeDataType 1 with FldSize 1 gives a checkbox; a tinyint
                        // with FldSize 4 gives TEXT with Number format and 0 digits.
                        if ((NativeDataType == 1 && FldSize == 1) || IsBitField())
                        {
                            FldHtmlTag = "CHECKBOX";
                            FldTagValues = "\"1\",\"Yes\"|\"0\",\"No\"";
                        }
                        else
                        {
                            FldHtmlTag = "TEXT";
                            FldTagSize = 30;
                            // Number formatting is skipped for native code 13 and for a type name
                            // of "year" in any casing.
                            if (NativeDataType != 13 && FldTypeName.ToLowerInvariant() != "year")
                            {
                                FldFmtType = "Number";
                                FldNumDigits = 0;
                            }
                        }
                        break;
                    case 4: // ewAdoSingle
                    case 5: // ewAdoDouble
                    case 6: // Money
                    case 14: // ewAdoDecimal
                    case 131: // ewAdoNumeric
                        // Float codes get Number format with 2 decimal places.
                        FldHtmlTag = "TEXT";
                        FldTagSize = 30;
                        FldFmtType = "Number";
                        FldNumDigits = 2;
                        break;
                    default:
                        // Any other code, including 8 and 128, gets a plain text input 30 wide.
                        FldHtmlTag = "TEXT";
                        FldTagSize = 30;
                        break;
                }
            }
            else
            {
                // The tag-related fields keep the cleared values from the top of the method.
                FldHtmlTag = "NO";
            }
        }

        // FldValidate

        private void SetJSValidate()
        {
            // Chooses the validation kind from FldType after clearing all three validation
            // strings, so a code with no rule ends with all three empty.
            FldValidate = string.Empty;
            FldServerValidateArgs = string.Empty;
            FldClientValidateArgs = string.Empty;
            switch (FldType)
            {
                case 2: // ewAdoSmallInt
                case 3: // ewAdoInteger
                case 16: // ewAdoTinyInt
                case 17: // ewAdoUnsignedTinyInt
                case 18: // ewAdoUnsignedSmallInt
                case 19: // ewAdoUnsignedInt
                case 20: // ewAdoBigInt
                case 21: // ewAdoUnsignedBigInt
                    // Integer columns with NativeDataType 1 and FldSize 1 get a pattern instead of
                    // INTEGER validation.
                    if (NativeDataType == 1 && FldSize == 1)
                    {
                        FldValidate = "REGEX";
                        // The pattern /^[10]+$/ accepts one or more 0 or 1 digits: "1", "0" and
                        // "101" pass, while "2" and an empty string fail.
                        FldServerValidateArgs = "/^[10]+$/";
                        FldClientValidateArgs = "/^[10]+$/";
                    }
                    else
                        FldValidate = "INTEGER";
                    break;
                case 4: // ewAdoSingle
                case 5: // ewAdoDouble
                case 6: // Money
                case 14: // ewAdoDecimal
                case 131: // ewAdoNumeric
                    FldValidate = "FLOAT";
                    break;
                case 7: // ewAdoDate
                case 133: // ewAdoDBDate
                case 135: // ewAdoDBTimeStamp
                case 146: // datetimeoffset
                    FldValidate = "DATE";
                    break;
                case 134: // ewAdoDBTime
                case 145: // time
                    FldValidate = "TIME";
                    break;
                case 72: // ewAdoGUID
                    FldValidate = "GUID";
                    break;
                // Strings, booleans, binaries and any other code get no validation kind.
                default:
                    FldValidate = "";
                    break;
            }
        }

        /// <summary>
        /// True for a one-digit bit column on the current DBMS. MySQL, MSSQL and PostgreSQL each
        /// have their own native code test, and all three require FldSize 1.
        /// </summary>
        private bool IsBitField()
        {
            // && binds tighter than ||, so the three DBMS clauses are independent, and on any
            // other DBMS the result is always false. Example: MSSQL with NativeDataType 2 and
            // FldSize 1 gives true; the same values on MySQL give false.
            return AGPVars.CurrentDBMSType == EwBuildVars.DBType.MySQL && NativeDataType == 16 && FldSize == 1 ||
                AGPVars.CurrentDBMSType == EwBuildVars.DBType.MSSQL && NativeDataType == 2 && FldSize == 1 ||
                AGPVars.CurrentDBMSType == EwBuildVars.DBType.PostgreSQL && (NativeDataType == 1560 || NativeDataType == 1562) && FldSize == 1;
        }

        /// <summary>
        /// The integer and float codes plus 139, which SetFldSrchOpr labels as the MySQL year type.
        /// </summary>
        internal bool IsNumericType()
        {
            return new List<int> { 20, 6, 14, 5, 3, 131, 4, 2, 16, 21, 19, 18, 17, 139 }.Contains(FldType);
        }

        /// <summary>
        /// The character codes plus 8, the code labelled BSTR below.
        /// </summary>
        internal bool IsStringType()
        {
            return new List<int> { 8, 129, 201, 203, 200, 202, 130 }.Contains(FldType);
        }

        /// <summary>
        /// The date, timestamp and time codes listed, checked against the current FldType.
        /// </summary>
        internal bool IsDateType()
        {
            return new List<int> { 7, 133, 134, 135, 146 }.Contains(FldType);
        }

        /// <summary>
        /// Sets the default search operator: "=" in every case except non-complex character codes,
        /// which get "LIKE". Enum, set, one-digit tinyint and bit fields are checked first, so they
        /// get "=" whatever their FldType.
        /// </summary>
        private void SetFldSrchOpr()
        {
            if (NativeDataType == 247 || // adEnum / mysql enum / sql server enum / postgresql enum
                NativeDataType == 248 || // adSet / mysql set
                NativeDataType == 16 || // adSingleTinyint - MySQL/SQLServer boolean (tinyint(1) / bit)
                NativeDataType == 1 && FldSize == 1 || // ADODB.DataTypeEnum.adTinyInt
                IsBitField()) // PostgreSQL bit(1) / boolean
            {
                FldSrchOpr = "=";
            }
            else if (IsBitField())
            {
                FldSrchOpr = "=";
            }
            else if (FldTypeName == "enum")
            {
                FldSrchOpr = "=";
            }
            else
            {
                // Example: code 200 with a non-complex type name gives LIKE; code 3 gives "=", as
                // does any code not listed.
                switch (FldType)
                {
                    case 2: // ewAdoSmallInt
                    case 3: // ewAdoInteger
                    case 16: // ewAdoTinyInt
                    case 17: // ewAdoUnsignedTinyInt
                    case 18: // ewAdoUnsignedSmallInt
                    case 19: // ewAdoUnsignedInt
                    case 20: // ewAdoBigInt
                    case 21: // ewAdoUnsignedBigInt
                    case 4: // ewAdoSingle
                    case 5: // ewAdoDouble
                    case 6: // Money
                    case 14: // ewAdoDecimal
                    case 131: // ewAdoNumeric
                    case 139: // MySQL "year" data type
                        FldSrchOpr = "=";
                        break;
                    case 11: // ewAdoBoolean
                        FldSrchOpr = "=";
                        break;
                    case 8: // ewAdoBSTR
                    case 129: // ewAdoChar
                    case 130: // ewAdoWChar
                    case 200: // ewAdoVarChar
                    case 201: // ewAdoLongVarChar
                    case 202: // ewAdoVarWChar
                    case 203: // ewAdoLongVarWChar
                        // A complex type with a character code leaves FldSrchOpr at its previous
                        // value, because no branch assigns it.
                        if (!IsComplexType())
                            FldSrchOpr = "LIKE";
                        break;
                    case 7: // ewAdoDate
                    case 133: // ewAdoDBDate
                    case 134: // ewAdoDBTime
                    case 135: // ewAdoDBTimeStamp
                    case 146: // datetimeoffset
                        FldSrchOpr = "=";
                        break;
                    default:
                        FldSrchOpr = "=";
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the ADO type code after correcting a few driver reports, and sets FldSupport and
        /// the matching SQL quote characters. It depends on FldTypeName and AGPVars.CurrentDBMSType
        /// being set first.
        /// </summary>
        private void SetADOFldType(int iFldType, int iPrecision)
        {
            // Fallback name, used only when the driver gave none; iPrecision is used for nothing
            // else.
            if (string.IsNullOrEmpty(FldTypeName))
                FldTypeName = common.GetFldTypeName(iFldType, iPrecision);
            // The remaps run before FldType is stored, so every later check sees the corrected
            // code. The name tests are case-sensitive, so "JSON" or "varchar" would not be
            // remapped.
            if (FldTypeName == "json") iFldType = 201; /* MySQL 8.0: JSON -> ewAdoLongVarChar */
            if (AGPVars.CurrentDBMSType == EwBuildVars.DBType.PostgreSQL && FldTypeName == "timetz") iFldType = 134; /* PostgreSQL: TIMETZ -> ewAdoDBTime */
            if (AGPVars.CurrentDBMSType == EwBuildVars.DBType.PostgreSQL && FldTypeName == "timestamptz") iFldType = 135; /* PostgreSQL: TIMESTAMPTZ -> ewAdoDBTimeStamp */
            if (AGPVars.CurrentDBMSType == EwBuildVars.DBType.MySQL && FldTypeName == "VARCHAR" && iFldType == 204) iFldType = 200; /* MySQL: VARCHAR -> ewAdoVarChar instead of ewAdoVarBinary */
            if (AGPVars.CurrentDBMSType == EwBuildVars.DBType.MySQL && FldTypeName == "CHAR" && iFldType == 128) iFldType = 129; /* MySQL: CHAR -> ewAdoChar instead of ewAdoBinary */
            // Goes through the setter, so AGPVars.IsDirty is raised.
            FldType = iFldType;
            switch (iFldType)
            {
                case 2: // ewAdoSmallInt
                case 3: // ewAdoInteger
                case 4: // ewAdoSingle
                case 5: // ewAdoDouble
                case 6: // Money
                case 11: // ewAdoBoolean
                case 14: // ewAdoDecimal
                case 16: // ewAdoTinyInt
                case 17: // ewAdoUnsignedTinyInt
                case 18: // ewAdoUnsignedSmallInt
                case 19: // ewAdoUnsignedInt
                case 20: // ewAdoBigInt
                case 21: // ewAdoUnsignedBigInt
                case 131: // ewAdoNumeric
                case 139: // year
                    // Numeric and boolean codes are supported and compared without quotes.
                    FldSupport = true;
                    FldQuoteS = "";
                    FldQuoteE = "";
                    break;
                case 7: // ewAdoDate
                case 8: // ewAdoBSTR
                case 72: // ewAdoGUID
                case 129: // ewAdoChar
                case 130: // ewAdoWChar
                case 133: // ewAdoDBDate
                case 134: // ewAdoDBTime
                case 135: // ewAdoDBTimeStamp
                case 200: // ewAdoVarChar
                case 201: // ewAdoLongVarChar
                case 202: // ewAdoVarWChar
                case 203: // ewAdoLongVarWChar
                    FldSupport = true;
                    // Text, date, time and GUID codes are quoted with single quotes.
                    FldQuoteS = "'";
                    FldQuoteE = "'";
                    if (iFldType == 7 || iFldType == 133 || iFldType == 134 || iFldType == 135)
                    {
                        // MSAccess uses # around the four date and time codes in this group, while
                        // its text and GUID codes keep single quotes.
                        if (AGPVars.CurrentDBMSType == EwBuildVars.DBType.MSAccess)
                        {
                            FldQuoteS = "#";
                            FldQuoteE = "#";
                        }
                    }
                    break;
                case 128: // ewAdoBinary
                case 205: // ewAdoLongVarBinary
                    // Binary codes are supported with single quotes, like codes 141, 145 and 146
                    // in the cases below.
                    FldSupport = true;
                    FldQuoteS = "'";
                    FldQuoteE = "'";
                    break;
                case 204: // ewAdoVarBinary
                    FldSupport = true;
                    FldQuoteS = "'";
                    FldQuoteE = "'";
                    break;
                case 141: // XML
                    FldSupport = true;
                    FldQuoteS = "'";
                    FldQuoteE = "'";
                    break;
                case 145: // time
                    FldSupport = true;
                    FldQuoteS = "'";
                    FldQuoteE = "'";
                    break;
                case 146: // datetimeoffset
                    FldSupport = true;
                    FldQuoteS = "'";
                    FldQuoteE = "'";
                    break;
                default:
                    // Unlisted codes are marked unsupported. FldQuoteS and FldQuoteE are not
                    // touched, so they keep whatever value they had.
                    FldSupport = false;
                    break;
            }
        }

        /// <summary>
        /// Builds the operator choice list as CRLF-separated lines: "USER SELECT" first, followed
        /// by SearchOperatorsList.
        /// </summary>
        public string SearchOperators()
        {
            var sEOL = "\r\n";
            var ewAdoLookupUserSelect = "USER SELECT" + sEOL;
            // Example for a boolean column: "USER SELECT\r\n=\r\n<>".
            var searchOperators = ewAdoLookupUserSelect + SearchOperatorsList();
            return searchOperators;
        }

        /// <summary>
        /// Returns the operators allowed for this type, one per line. "=" and "&lt;&gt;" always
        /// come first; the comparison group is added for every type but booleans and bit fields,
        /// and the LIKE group only for strings.
        /// </summary>
        private string SearchOperatorsList()
        {
            var sEOL = "\r\n";
            var ewEqualStr = "=" + sEOL + "<>";
            var ewDoubleStr = "<" + sEOL + "<=" + sEOL + ">" + sEOL + ">=" + sEOL + "BETWEEN";
            var ewDefaultStr = "LIKE" + sEOL + "NOT LIKE" + sEOL + "STARTS WITH";
            // Booleans and bit fields stop at "=" and "<>".
            if (IsBitField() || FldType == 11) // ewAdoBoolean
            {
                // NOOP
            }
            else if (AGPVars.GetFieldType(FldType) == EwBuildVars.FieldType.ftString)
            {
                // Strings, as classified by AGPVars.GetFieldType, get all ten operators, ending
                // with LIKE, NOT LIKE and STARTS WITH.
                ewEqualStr = ewEqualStr + sEOL + ewDoubleStr + sEOL + ewDefaultStr;
            }
            else
            {
                // Any other type gets seven operators; for an integer the result is
                // "=\r\n<>\r\n<\r\n<=\r\n>\r\n>=\r\nBETWEEN".
                ewEqualStr = ewEqualStr + sEOL + ewDoubleStr;
            }
            return ewEqualStr;
        }

        /// <summary>
        /// Internal constructor. LoadDefault runs before any caller can set properties, so registry
        /// values act as starting values that later assignments and LoadFldDefault may overwrite.
        /// </summary>
        internal AGPField() : base()
        {
            LoadDefault();
        }

        /// <summary>
        /// Copies per-user starting values from the Field subkey under common.reg_Section_Settings
        /// in HKEY_CURRENT_USER. Each registry value name is matched to a public property of the
        /// same name, and the value is converted by that property's type and written through its
        /// setter.
        /// </summary>
        private void LoadDefault()
        {
            RegistryKey rk = Registry.CurrentUser;
            var keyName = common.reg_Section_Settings + "\\Field";
            // OpenSubKey opens the key read-only and returns null when it is absent, in which case
            // the field keeps its initializers. The using declaration closes the key when the
            // method ends.
            using var rkSub = rk.OpenSubKey(keyName);
            if (rkSub != null)
            {
                foreach (String KeyName in rkSub.GetValueNames())
                {
                    var val = rkSub.GetValue(KeyName); // registry value
                    var kind = rkSub.GetValueKind(KeyName); // registry type
                    // Exact, case-sensitive match. Value names with no matching property are
                    // ignored, and the *_Serialized twins can be targeted too; for example, a
                    // string "0" under FldSort_Serialized turns FldSort off.
                    var p = GetType().GetProperty(KeyName); // AGPField property
                    if (p != null)
                    {
                        try
                        {
                            // Bool, int and long properties go through Convert. A DWORD 1 becomes
                            // true, but a string "1" makes Convert.ToBoolean throw
                            // FormatException, since it accepts only "True" or "False" text. Other
                            // properties receive the raw object, so a DWORD aimed at a string
                            // property fails in SetValue.
                            if (p.PropertyType == typeof(bool))
                                p.SetValue(this, Convert.ToBoolean(val), null);
                            else if (p.PropertyType == typeof(int))
                                p.SetValue(this, Convert.ToInt32(val), null);
                            else if (p.PropertyType == typeof(long))
                                p.SetValue(this, Convert.ToInt64(val), null);
                            else
                                p.SetValue(this, val, null);
                        }
                        catch (Exception ex)
                        {
                            // Any failure leaves this method and aborts the constructor, so one
                            // unconvertible registry value stops every new AGPField from being
                            // created until that value is changed.
                            throw ex;
                        }
                    }
                }
            }
        }

    }

}
