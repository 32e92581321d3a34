/*
 * Stores extension settings at project, database, table, field and chart level, each level holding
 * a list of AGExtProperty entries with an Id, a type name and a value. Each list reaches XML as a
 * CDATA section of JSON through its Properties_Serialized property, and is parsed back from that
 * text when the XML is read. GetV at each level looks in its own list first and, when the Id is
 * absent, hands the lookup to a matching item reached through AGPVars.PROJ. Name and flag setters
 * raise AGPVars.IsDirty, and AGExtProperties gives shared read, type, write and merge helpers for
 * any of these lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DORLERO
{
    /// <summary>
    /// Chart-level extension settings, matched to a chart by ChartName inside an AGPExtTable's
    /// chart list.
    /// </summary>
    [System.Serializable]
    public class AGPExtChart
    {
        string _ChartName = string.Empty;

        /// <summary>
        /// Written only as an XML attribute and kept out of JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlAttribute("ChartName")]
        public string ChartName
        {
            get
            {
                return _ChartName;
            }

            set
            {
                // Raised on every assignment, even when the name is unchanged; XmlSerializer also
                // assigns through this setter, so reading a chart from XML raises the flag too.
                AGPVars.IsDirty = true;
                _ChartName = value;
            }
        }

        /// <summary>
        /// The live property list; XmlIgnore keeps it out of the XML directly, because
        /// Properties_Serialized writes and reads it as JSON instead.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtension.AGExtProperty> Properties = new List<AGPExtension.AGExtProperty>();

        // Extension Properties (not serialized)
        internal AGPExtension.AGExtProperties ExtProperties = new AGPExtension.AGExtProperties();

        /// <summary>
        /// Builds a new JObject on every read, one member per property keyed by Id, with each value
        /// converted by common.cData with its flag false; edits to the returned object never reach
        /// Properties.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Runtime.InteropServices.ComVisible(false)]
        public object Properties_Dynamic
        {
            /**
             * Property list of objects.
             */
            get
            {
                var listObj = new JObject();
                foreach (AGPExtension.AGExtProperty p in Properties)
                {
                    var value = common.cData(p.Value, p.Type, false); // Type-casting
                    // A null value becomes an explicit JSON null token instead of being passed to
                    // JToken.FromObject.
                    var jObj = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                    // JObject.Add throws when the name is already present, so two properties
                    // sharing an Id make this getter throw.
                    listObj.Add(p.Id, jObj);
                }

                return listObj;
            }
        }

        /// <summary>
        /// JSON output stored in Properties field
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlElement("Properties")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public XmlCDataSection Properties_Serialized
        {
            // Serializes the whole list with BoolToStringConverter and wraps the text in CDATA, so
            // quotes and angle brackets in the JSON survive inside the XML; the throwaway
            // XmlDocument only serves to create the node.
            get
            {
                var xmlDoc = new XmlDocument();
                var jsonSettings = new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new BoolToStringConverter() }
                };
                return xmlDoc.CreateCDataSection(JsonConvert.SerializeObject(Properties, jsonSettings));
            }

            set
            {
                // Replaces the list wholesale from the CDATA text; because Value is typed object,
                // Json.NET hands back its default CLR types for primitives and JToken objects for
                // nested data, while Type keeps the declared type name.
                Properties = JsonConvert.DeserializeObject<List<AGPExtension.AGExtProperty>>(value.Value);
            }
        }

        /// <summary>
        /// Find Property value by name
        /// </summary>
        /// <param name="Name"> Name of parameter, ex. "RecPerPage."</param>
        public object GetV(string Name)
        {
            // Id matching is exact and case-sensitive, and the first match wins; the value is
            // converted by cData with its flag true, unlike Properties_Dynamic.
            var p = Properties.Find(p => p.Id == Name);
            if (p != null)
                return common.cData(p.Value, p.Type, true); // Type-casting
            // With no local entry, the lookup goes to the chart of the same ChartName in
            // AGPVars.PROJ.DB.CurrentTableItem, which is the current table and not necessarily the
            // table holding this chart.
            var t = AGPVars.PROJ.DB.CurrentTableItem;
            if (t != null)
            {
                var c = t.ChartItem(ChartName);
                if (c != null) return c.GetV(Name);
            }

            // An empty string, not null, when neither the local list nor the current table's chart
            // supplies the Id.
            return string.Empty;
        }
    }

    /// <summary>
    /// Database-level extension settings: its own property list plus one AGPExtTable per table,
    /// looked up by TblName.
    /// </summary>
    [System.Serializable]
    public class AGPExtDb
    {
        /// <summary>
        /// JSON output stored in Properties field
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlElement("Properties")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public XmlCDataSection Properties_Serialized
        {
            get
            {
                var xmlDoc = new XmlDocument();
                var jsonSettings = new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new BoolToStringConverter() }
                };
                return xmlDoc.CreateCDataSection(JsonConvert.SerializeObject(Properties, jsonSettings));
            }

            set
            {
                Properties = JsonConvert.DeserializeObject<List<AGPExtension.AGExtProperty>>(value.Value);
            }
        }

        /// <summary>
        /// Each table is written as an ExtTable child element; AddTable refuses duplicate names,
        /// and every lookup returns the first exact match.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlElement("ExtTable")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtTable> _Tables = new List<AGPExtTable>();

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtension.AGExtProperty> Properties = new List<AGPExtension.AGExtProperty>();

        // Extension Properties (not serialized)
        internal AGPExtension.AGExtProperties ExtProperties = new AGPExtension.AGExtProperties();

        /// <summary>
        /// Find Property value by name
        /// </summary>
        public object GetV(string Name)
        {
            var p = Properties.Find(p => p.Id == Name);
            if (p != null)
                return common.cData(p.Value, p.Type, true); // Type-casting
            // Ids missing from the local list fall through to AGPVars.PROJ.DB.GetV with the same
            // name.
            return AGPVars.PROJ.DB.GetV(Name);
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int TableCount
        {
            get
            {
                return _Tables.Count;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against TblName; a null Index matches only an entry
        /// whose TblName is null.
        /// </summary>
        public bool TableExist(string Index)
        {
            /**
             * Check if TableItem exists in List
            */
            return _Tables.Exists(t => t.TblName == Index);
        }

        public AGPExtTable TableItem(string Index)
        {
            /**
             * Get TableItem from a List
            */
            return _Tables.Find(t => t.TblName == Index);
        }

        /// <summary>
        /// Returns true in every case: an existing name leaves the list unchanged, so calling it
        /// twice with one name still yields one entry.
        /// </summary>
        public bool AddTable(string Index)
        {
            /**
             * Add TableItem to a List
            */
            if (!TableExist(Index))
            {
                var t = new AGPExtTable();
                // Setting TblName here raises AGPVars.IsDirty.
                t.TblName = Index;
                _Tables.Add(t);
            }

            return true;
        }

        /// <summary>
        /// Example: ("A","A") returns true with no change, ("A","") returns false, ("X","B") with
        /// no table X returns false, and ("A","B") renames the first table A through the
        /// dirty-marking TblName setter.
        /// </summary>
        public bool ChangeTable(string OldName, string NewName)
        {
            /**
             * Change Index Value
            */
            if (string.IsNullOrEmpty(OldName) || string.IsNullOrEmpty(NewName))
            {
                return false;
            }
            else if (OldName == NewName)
            {
                return true;
            }
            else if (TableExist(OldName))
            {
                AGPExtTable t = TableItem(OldName);
                t.TblName = NewName;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false for a null or empty name or one not in the list; otherwise removes the
        /// first entry with that name and returns List.Remove's result.
        /// </summary>
        public bool DeleteTable(string Index)
        {
            if (string.IsNullOrEmpty(Index))
            {
                return false;
            }
            else if (!TableExist(Index))
            {
                return false;
            }
            else
            {
                AGPExtTable t = TableItem(Index);
                return _Tables.Remove(t);
            }
        }
    }

    /// <summary>
    /// Field-level extension settings, matched to a field by FldName in an AGPExtTable's field
    /// list; lookups and serialization work as in AGPExtChart.
    /// </summary>
    [System.Serializable]
    public class AGPExtField
    {
        string _FldName;

        [Newtonsoft.Json.JsonIgnore]
        [XmlAttribute("FldName")]
        public string FldName
        {
            get
            {
                return _FldName;
            }

            set
            {
                // XmlSerializer sets FldName through this setter while reading, so loading a field
                // also raises the dirty flag.
                AGPVars.IsDirty = true;
                _FldName = value;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtension.AGExtProperty> Properties = new List<AGPExtension.AGExtProperty>();

        // Extension Properties (not serialized)
        internal AGPExtension.AGExtProperties ExtProperties = new AGPExtension.AGExtProperties();

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Runtime.InteropServices.ComVisible(false)]
        public object Properties_Dynamic
        {
            /**
             * Property list of objects.
             */
            get
            {
                // Same shape as the chart version: a fresh JObject per read, null values as JSON
                // null, and a repeated Id makes JObject.Add throw.
                var listObj = new JObject();
                foreach (AGPExtension.AGExtProperty p in Properties)
                {
                    var value = common.cData(p.Value, p.Type, false); // Type-casting
                    var jObj = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                    listObj.Add(p.Id, jObj);
                }

                return listObj;
            }
        }

        /// <summary>
        /// JSON output stored in Properties field
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlElement("Properties")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public XmlCDataSection Properties_Serialized
        {
            get
            {
                var xmlDoc = new XmlDocument();
                var jsonSettings = new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new BoolToStringConverter() }
                };
                return xmlDoc.CreateCDataSection(JsonConvert.SerializeObject(Properties, jsonSettings));
            }

            set
            {
                // A CDATA section holding the JSON literal null leaves Properties null rather than
                // empty.
                Properties = JsonConvert.DeserializeObject<List<AGPExtension.AGExtProperty>>(value.Value);
            }
        }

        /// <summary>
        /// Find Property value by name
        /// </summary>
        /// <param name="Name"> Name of parameter, ex. "RecPerPage."</param>
        public object GetV(string Name)
        {
            // The first exact Id match in the local list wins, converted by cData with its flag
            // true.
            var p = Properties.Find(p => p.Id == Name);
            if (p != null)
                return common.cData(p.Value, p.Type, true); // Type-casting
            // The fallback uses the field of the same FldName in the current table of
            // AGPVars.PROJ.DB; with no current table or no such field the result is an empty
            // string.
            var t = AGPVars.PROJ.DB.CurrentTableItem;
            if (t != null)
            {
                var f = t.FieldItem(FldName);
                if (f != null) return f.GetV(Name);
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Project-level extension settings: its own property list plus the AGPExtDb that owns the
    /// table settings.
    /// </summary>
    [System.Serializable]
    public class AGPExtProj
    {
        /// <summary>
        /// JSON output stored in Properties field
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlElement("Properties")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public XmlCDataSection Properties_Serialized
        {
            get
            {
                var xmlDoc = new XmlDocument();
                var jsonSettings = new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new BoolToStringConverter() }
                };
                return xmlDoc.CreateCDataSection(JsonConvert.SerializeObject(Properties, jsonSettings));
            }

            set
            {
                Properties = JsonConvert.DeserializeObject<List<AGPExtension.AGExtProperty>>(value.Value);
            }
        }

        /// <summary>
        /// Written as the ExtDatabase child element, so table, field and chart settings nest inside
        /// the project's XML.
        /// </summary>
        [XmlElement("ExtDatabase")]
        [Newtonsoft.Json.JsonIgnore]
        public AGPExtDb DB = new AGPExtDb();

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtension.AGExtProperty> Properties = new List<AGPExtension.AGExtProperty>();

        // Extension Properties (not serialized)
        internal AGPExtension.AGExtProperties ExtProperties = new AGPExtension.AGExtProperties();

        /// <summary>
        /// Find Property value by name
        /// </summary>
        public object GetV(string Name)
        {
            var p = Properties.Find(p => p.Id == Name);
            if (p != null)
                return common.cData(p.Value, p.Type, true); // Type-casting
            // Ids missing from the local list fall through to AGPVars.PROJ.GetV with the same
            // name.
            return AGPVars.PROJ.GetV(Name);
        }
    }

    /// <summary>
    /// Table-level extension settings: a property list plus chart and field lists, each searched by
    /// exact, case-sensitive name.
    /// </summary>
    [System.Serializable]
    public class AGPExtTable
    {
        string _TblName;

        [Newtonsoft.Json.JsonIgnore]
        [XmlAttribute("TblName")]
        public string TblName
        {
            get
            {
                return _TblName;
            }

            set
            {
                AGPVars.IsDirty = true;
                _TblName = value;
            }
        }

        /// <summary>
        /// JSON output stored in Properties field
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlElement("Properties")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public XmlCDataSection Properties_Serialized
        {
            get
            {
                var xmlDoc = new XmlDocument();
                var jsonSettings = new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter> { new BoolToStringConverter() }
                };
                return xmlDoc.CreateCDataSection(JsonConvert.SerializeObject(Properties, jsonSettings));
            }

            set
            {
                Properties = JsonConvert.DeserializeObject<List<AGPExtension.AGExtProperty>>(value.Value);
            }
        }

        /// <summary>
        /// Each chart becomes an ExtChart child element.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlElement("ExtChart")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtChart> _Charts = new List<AGPExtChart>();

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty(PropertyName = "Fields")]
        [XmlElement("ExtField")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtField> _Fields = new List<AGPExtField>();

        [Newtonsoft.Json.JsonIgnore]
        [XmlIgnore]
        [System.Runtime.InteropServices.ComVisible(false)]
        public List<AGPExtension.AGExtProperty> Properties = new List<AGPExtension.AGExtProperty>();

        // Extension Properties (not serialized)
        internal AGPExtension.AGExtProperties ExtProperties = new AGPExtension.AGExtProperties();

        /// <summary>
        /// Find Property value by name
        /// </summary>
        public object GetV(string Name)
        {
            var p = Properties.Find(p => p.Id == Name);
            if (p != null)
                return common.cData(p.Value, p.Type, true); // Type-casting
            // Unlike the chart and field fallbacks, this one finds the table by its own TblName
            // rather than by the current table; an unknown name gives an empty string.
            var t = AGPVars.PROJ.DB.TableItem(TblName);
            return t != null ? t.GetV(Name) : string.Empty;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int ChartCount
        {
            get
            {
                return _Charts.Count;
            }
        }

        public bool ChartExist(string Index)
        {
            /**
             * Check if ChartItem exists in List
            */
            return _Charts.Exists(cht => cht.ChartName == Index);
        }

        public AGPExtChart ChartItem(string Index)
        {
            /**
             * Get ChartItem from a List
            */
            return _Charts.Find(cht => cht.ChartName == Index);
        }

        /// <summary>
        /// Returns true in every case and adds nothing when the name already exists, matching
        /// AddTable.
        /// </summary>
        public bool AddChart(string Index)
        {
            /**
             * Add ChartItem to a List
            */
            if (!ChartExist(Index))
            {
                var cht = new AGPExtChart();
                cht.ChartName = Index;
                _Charts.Add(cht);
            }

            return true;
        }

        /// <summary>
        /// Same outcomes as ChangeTable: empty names return false, an unchanged name returns true,
        /// and only an existing OldName is renamed.
        /// </summary>
        public bool ChangeChart(string OldName, string NewName)
        {
            /**
             * Change Index Value
            */
            if (string.IsNullOrEmpty(OldName) || string.IsNullOrEmpty(NewName))
            {
                return false;
            }
            else if (OldName == NewName)
            {
                return true;
            }
            else if (ChartExist(OldName))
            {
                AGPExtChart cht = ChartItem(OldName);
                cht.ChartName = NewName;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// False for an empty or unknown name; otherwise the first chart with that name is removed.
        /// </summary>
        public bool DeleteChart(string Index)
        {
            if (string.IsNullOrEmpty(Index))
            {
                return false;
            }
            else if (!ChartExist(Index))
            {
                return false;
            }
            else
            {
                AGPExtChart cht = ChartItem(Index);
                return _Charts.Remove(cht);
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int FieldCount
        {
            get
            {
                return _Fields.Count;
            }
        }

        public bool FieldExist(string Index)
        {
            /**
             * Check if FieldItem exists in List
            */
            return _Fields.Exists(f => f.FldName == Index);
        }

        public AGPExtField FieldItem(string Index)
        {
            /**
             * Get FieldItem from a List
            */
            return _Fields.Find(f => f.FldName == Index);
        }

        /// <summary>
        /// Returns true in every case and adds nothing when the name already exists.
        /// </summary>
        public bool AddField(string Index)
        {
            /**
             * Add FieldItem to a List
            */
            if (!FieldExist(Index))
            {
                var f = new AGPExtField();
                f.FldName = Index;
                _Fields.Add(f);
            }

            return true;
        }

        /// <summary>
        /// Same outcomes as ChangeChart, applied to FldName, whose setter raises the dirty flag.
        /// </summary>
        public bool ChangeField(string OldName, string NewName)
        {
            /**
             * Change Index Value
            */
            if (string.IsNullOrEmpty(OldName) || string.IsNullOrEmpty(NewName))
            {
                return false;
            }
            else if (OldName == NewName)
            {
                return true;
            }
            else if (FieldExist(OldName))
            {
                AGPExtField f = FieldItem(OldName);
                f.FldName = NewName;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// False for an empty or unknown name; otherwise the first field with that name is removed.
        /// </summary>
        public bool DeleteField(string Index)
        {
            if (string.IsNullOrEmpty(Index))
            {
                return false;
            }
            else if (!FieldExist(Index))
            {
                return false;
            }
            else
            {
                AGPExtField f = FieldItem(Index);
                return _Fields.Remove(f);
            }
        }
    }

    /// <summary>
    /// One installed extension: its name, package template, XML definition file, flags, run-time
    /// data and the project-level settings tree in PROJ.
    /// </summary>
    [System.Serializable]
    public class AGPExtension
    {
        string _Name = string.Empty;

        /// <summary>
        /// Extension Name
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return _Name; }
            // Null is stored as an empty string, so the XML attribute and later comparisons never
            // see null.
            set { AGPVars.IsDirty = true; _Name = value ?? string.Empty; }
        }

        string _Template = string.Empty;

        /// <summary>
        /// Extension Template (package name)
        /// </summary>
        [XmlAttribute("Template")]
        public string Template
        {
            get { return _Template; }
            set { AGPVars.IsDirty = true; _Template = value ?? string.Empty; }
        }

        string _XmlFile = string.Empty;

        /// <summary>
        /// Extension XML file
        /// </summary>
        [XmlAttribute("XmlFile")]
        public string XmlFile
        {
            get { return _XmlFile; }
            set { AGPVars.IsDirty = true; _XmlFile = value ?? string.Empty; }
        }

        /// <summary>
        /// Persisted through Enabled_Serialized as "1" or "0"; that setter writes this field
        /// directly, so loading from XML leaves the dirty flag alone, while assigning Enabled
        /// raises it.
        /// </summary>
        bool _Enabled = false;

        /// <summary>
        /// Enabled
        /// </summary>
        [XmlIgnore]
        public bool Enabled
        {
            get { return _Enabled; }
            set { AGPVars.IsDirty = true; _Enabled = value; }
        }

        /// <summary>
        /// Enabled serialized property
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlAttribute("Enabled")]
        public string Enabled_Serialized { get { return Enabled ? "1" : "0"; } set { _Enabled = common.ConvertToBoolean(value); } }

        bool _IsViewTemplate = false;

        /// <summary>
        /// Custom view template extension
        /// </summary>
        [XmlIgnore]
        public bool IsViewTemplate
        {
            get { return _IsViewTemplate; }
            set { AGPVars.IsDirty = true; _IsViewTemplate = value; }
        }

        /// <summary>
        /// DefaultValue("0") makes XmlSerializer omit the attribute when the flag is false; the
        /// setter writes the field directly, as Enabled_Serialized does.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [XmlAttribute("IsViewTemplate")]
        [System.ComponentModel.DefaultValue("0")]
        public string IsViewTemplate_Serialized { get { return IsViewTemplate ? "1" : "0"; } set { _IsViewTemplate = common.ConvertToBoolean(value); } }

        /// <summary>
        /// Stored and serialized the same way as the view template flag.
        /// </summary>
        bool _IsEditTemplate = false;

        /// <summary>
        /// Custom edit template extension
        /// </summary>
        [XmlIgnore]
        public bool IsEditTemplate
        {
            get { return _IsEditTemplate; }
            set { AGPVars.IsDirty = true; _IsEditTemplate = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        [XmlAttribute("IsEditTemplate")]
        [System.ComponentModel.DefaultValue("0")]
        public string IsEditTemplate_Serialized { get { return IsEditTemplate ? "1" : "0"; } set { _IsEditTemplate = common.ConvertToBoolean(value); } }

        /// <summary>
        /// Sequence (renumbered on load)
        /// </summary>
        [XmlIgnore]
        public int Seq { get; set; }

        /// <summary>
        /// Extension folder (run time)
        /// </summary>
        [XmlIgnore]
        public string Folder { get; set; } = string.Empty;

        /// <summary>
        /// Package validated (run time)
        /// </summary>
        [XmlIgnore]
        public bool IsValidated { get; set; }

        /// <summary>
        /// Project level extension data
        /// </summary>
        [XmlElement("ExtProject")]
        [System.Runtime.InteropServices.ComVisible(false)]
        public AGPExtProj PROJ = new AGPExtProj();

        /// <summary>
        /// A single setting; Type names the conversion that common.cData applies, and Value is an
        /// object so it can hold the converted result.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public class AGExtProperty
        {
            public string Id = string.Empty;
            public string Type = string.Empty;
            public object Value;
        }

        /// <summary>
        /// Holds no state; each method takes the list to work on, so one instance serves any level.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public class AGExtProperties
        {
            public bool PropertyExists(List<AGExtProperty> list, string name)
            {
                // A null list reports false instead of throwing.
                return list != null && list.Exists(p => p.Id == name);
            }

            public object GetProperty(List<AGExtProperty> list, string name)
            {
                // Returns null for a null list or an unknown Id, unlike the GetV methods, which
                // return an empty string; values are converted with the cData flag false.
                var p = list?.Find(p => p.Id == name);
                return p != null ? common.cData(p.Value, p.Type, false) : null;
            }

            /// <summary>
            /// Type of property: from the list, else from the extension XML file, else "String"
            /// </summary>
            public string GetPropertyType(List<AGExtProperty> list, string name, string extName, string xpath)
            {
                // Resolution order: a non-empty Type on the listed entry; otherwise the type
                // attribute of the first node under xpath in the extension's XML file whose name
                // attribute equals name; otherwise "String".
                var p = list?.Find(p => p.Id == name);
                if (p != null && !string.IsNullOrEmpty(p.Type))
                    return p.Type;
                AGPExtension ext = AGPVars.PROJ.ExtensionItem(extName);
                if (ext != null && !string.IsNullOrEmpty(ext.XmlFile))
                {
                    // Any failure loading the file or selecting nodes ends in the "String"
                    // default.
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        // The file is read again from ext.Folder and ext.XmlFile on every call;
                        // nothing is cached.
                        doc.Load(common.CombinePath(ext.Folder, ext.XmlFile));
                        foreach (XmlNode node in common.SelectNodes(doc.DocumentElement, xpath))
                        {
                            // Example: if the first node named "RecPerPage" has type "Integer",
                            // that is returned; if it has no type, the loop stops and "String" is
                            // used even when later nodes share the name.
                            if (common.GetNodeAtt(node, "name") == name)
                            {
                                string type = common.GetNodeAtt(node, "type");
                                if (!string.IsNullOrEmpty(type))
                                    return type;
                                break;
                            }
                        }
                    }
                    catch
                    {
                        //safe to catch.
                    }
                }
                return "String";
            }

            public void SetProperty(ref List<AGExtProperty> list, string name, string type, object value)
            {
                // The list is passed by ref, so a null list is replaced by a new one that the
                // caller sees.
                if (list == null)
                    list = new List<AGExtProperty>();
                var p = list.Find(p => p.Id == name);
                if (p == null)
                {
                    p = new AGExtProperty { Id = name };
                    list.Add(p);
                }
                // An empty type keeps the entry's current type: an existing "Boolean" entry set
                // with type "" still has its value converted to Boolean, while a new entry given
                // no type stores the value unconverted.
                if (!string.IsNullOrEmpty(type))
                    p.Type = type;
                p.Value = string.IsNullOrEmpty(p.Type) ? value : common.cData(value, p.Type, false);
                // Raised on every call, even when the value is unchanged.
                AGPVars.IsDirty = true;
            }

            /// <summary>
            /// Load the Attribute definitions at xpath (add missing ones, update types, keep values)
            /// </summary>
            public void Load(XmlNode root, string xpath, ref List<AGExtProperty> list, bool isNew)
            {
                // Passed by ref as in SetProperty; entries absent from the XML are kept, and
                // existing values are never reset to the default.
                if (list == null)
                    list = new List<AGExtProperty>();
                foreach (XmlNode node in common.SelectNodes((XmlElement)root, xpath))
                {
                    string name = common.GetNodeAtt(node, "name");
                    string type = common.GetNodeAtt(node, "type");
                    // A node without a type attribute is treated as "String".
                    if (string.IsNullOrEmpty(type))
                        type = "String";
                    var p = list.Find(p => p.Id == name);
                    if (p == null)
                    {
                        // A new entry takes the node's default attribute, converted to the
                        // declared type.
                        list.Add(new AGExtProperty { Id = name, Type = type, Value = common.cData(common.GetNodeAtt(node, "default"), type, false) });
                    }
                    else if (p.Type != type)
                    {
                        // Only a type change touches an existing entry, converting its stored
                        // value to the new type; entries whose type matches keep their value, and
                        // Load never raises IsDirty.
                        p.Type = type;
                        p.Value = common.cData(p.Value, type, false);
                    }
                }
            }
        }
    }
}
