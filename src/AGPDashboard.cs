/*
 * Keeps one dashboard item of a table for the project file: its name, kind, source table or chart,
 * and a chart size. Setters raise AGPVars.IsDirty and store null as an empty string. The two
 * integer sizes reach XML through string twins that format and parse them.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace DORLERO
{
    // Dashboard item (<Table><DashboardItem>)
    [Serializable]
    public class AGPDashboard
    {
        [JsonIgnore, XmlIgnore]
        public int Seq { get; set; }

        [XmlAttribute("Name"), DefaultValue("")]
        public string Name { get => _Name; set { AGPVars.IsDirty = true; _Name = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _Name = string.Empty;

        // "table" or "chart"
        [XmlAttribute("Type"), DefaultValue("")]
        public string Type { get => _Type; set { AGPVars.IsDirty = true; _Type = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _Type = string.Empty;

        [XmlAttribute("SourceTable"), DefaultValue("")]
        public string SourceTable { get => _SourceTable; set { AGPVars.IsDirty = true; _SourceTable = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _SourceTable = string.Empty;

        [XmlAttribute("SourceChart"), DefaultValue("")]
        public string SourceChart { get => _SourceChart; set { AGPVars.IsDirty = true; _SourceChart = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _SourceChart = string.Empty;

        /// <summary>
        /// XML ignores this int because ChartWidth_Serialized carries it, while JSON writes the int
        /// and skips the twin.
        /// </summary>
        [XmlIgnore]
        public int ChartWidth { get => _ChartWidth; set { AGPVars.IsDirty = true; _ChartWidth = value; } }
        private int _ChartWidth = 0;
        [JsonIgnore]
        [XmlAttribute("ChartWidth")]
        public string ChartWidth_Serialized
        {
            get { return ChartWidth.ToString(); }
            // An empty or missing attribute reads as 0 and "300" reads as 300, while text that is
            // not an integer, such as "300px", makes Convert.ToInt32 throw a FormatException; the
            // same holds for ChartHeight below.
            set { ChartWidth = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); }
        }

        [XmlIgnore]
        public int ChartHeight { get => _ChartHeight; set { AGPVars.IsDirty = true; _ChartHeight = value; } }
        private int _ChartHeight = 0;
        [JsonIgnore]
        [XmlAttribute("ChartHeight")]
        public string ChartHeight_Serialized
        {
            get { return ChartHeight.ToString(); }
            set { ChartHeight = Convert.ToInt32(string.IsNullOrEmpty(value) ? "0" : value); }
        }
    }
}
