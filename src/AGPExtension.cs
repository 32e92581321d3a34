using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DORLERO
{
    [System.Serializable]
    public class AGPExtChart
    {
        string _ChartName = string.Empty;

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
                AGPVars.IsDirty = true;
                _ChartName = value;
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
                Properties = JsonConvert.DeserializeObject<List<AGPExtension.AGExtProperty>>(value.Value);
            }
        }

        /// <summary>
        /// Find Property value by name
        /// </summary>
        /// <param name="Name"> Name of parameter, ex. "RecPerPage."</param>
        public object GetV(string Name)
        {
            var p = Properties.Find(p => p.Id == Name);
            if (p != null)
                return common.cData(p.Value, p.Type, true); // Type-casting
            var t = AGPVars.PROJ.DB.CurrentTableItem;
            if (t != null)
            {
                var c = t.ChartItem(ChartName);
                if (c != null) return c.GetV(Name);
            }

            return string.Empty;
        }
    }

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

        public bool AddTable(string Index)
        {
            /**
             * Add TableItem to a List
            */
            if (!TableExist(Index))
            {
                var t = new AGPExtTable();
                t.TblName = Index;
                _Tables.Add(t);
            }

            return true;
        }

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
                Properties = JsonConvert.DeserializeObject<List<AGPExtension.AGExtProperty>>(value.Value);
            }
        }

        /// <summary>
        /// Find Property value by name
        /// </summary>
        /// <param name="Name"> Name of parameter, ex. "RecPerPage."</param>
        public object GetV(string Name)
        {
            var p = Properties.Find(p => p.Id == Name);
            if (p != null)
                return common.cData(p.Value, p.Type, true); // Type-casting
            var t = AGPVars.PROJ.DB.CurrentTableItem;
            if (t != null)
            {
                var f = t.FieldItem(FldName);
                if (f != null) return f.GetV(Name);
            }

            return string.Empty;
        }
    }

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
            return AGPVars.PROJ.GetV(Name);
        }
    }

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
}
