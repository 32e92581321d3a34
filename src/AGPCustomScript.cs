/*
 * Keeps one custom script for the project file: its type, code type, name, control ID and two keys
 * as XML attributes, and its code as a CDATA child element. Every setter raises the shared
 * AGPVars.IsDirty flag and stores null as an empty string, so reading a script with XmlSerializer
 * sets IsDirty too. Seq is left out of both XML and JSON.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace DORLERO
{
    // Custom script (<CustomScript>), code kept as CDATA
    [Serializable]
    public class AGPCustomScript
    {
        [JsonIgnore, XmlIgnore]
        public int Seq { get; set; }

        /// <summary>
        /// With DefaultValue("") XmlSerializer writes the attribute only when the value is not
        /// empty; a missing attribute reads back as the empty initial value.
        /// </summary>
        [XmlAttribute("ScriptType"), DefaultValue("")]
        public string ScriptType { get => _ScriptType; set { AGPVars.IsDirty = true; _ScriptType = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _ScriptType = string.Empty;

        [XmlAttribute("ScriptCodeType"), DefaultValue("")]
        public string ScriptCodeType { get => _ScriptCodeType; set { AGPVars.IsDirty = true; _ScriptCodeType = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _ScriptCodeType = string.Empty;

        [XmlAttribute("ScriptName"), DefaultValue("")]
        public string ScriptName { get => _ScriptName; set { AGPVars.IsDirty = true; _ScriptName = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _ScriptName = string.Empty;

        [XmlAttribute("ScriptCtrlID"), DefaultValue("")]
        public string ScriptCtrlID { get => _ScriptCtrlID; set { AGPVars.IsDirty = true; _ScriptCtrlID = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _ScriptCtrlID = string.Empty;

        [XmlAttribute("ScriptL1Key"), DefaultValue("")]
        public string ScriptL1Key { get => _ScriptL1Key; set { AGPVars.IsDirty = true; _ScriptL1Key = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _ScriptL1Key = string.Empty;

        [XmlAttribute("ScriptL2Key"), DefaultValue("")]
        public string ScriptL2Key { get => _ScriptL2Key; set { AGPVars.IsDirty = true; _ScriptL2Key = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _ScriptL2Key = string.Empty;

        [XmlIgnore]
        public string ScriptCode { get => _ScriptCode; set { AGPVars.IsDirty = true; _ScriptCode = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _ScriptCode = string.Empty;
        /// <summary>
        /// XML carries the code only through this twin, as CDATA, so characters such as &lt; and
        /// &amp; stay unescaped in the file; JSON skips the twin and writes ScriptCode itself.
        /// </summary>
        [JsonIgnore, XmlElement("ScriptCode")]
        public XmlCDataSection ScriptCode_Serialized
        {
            get { return new XmlDocument().CreateCDataSection(ScriptCode); }
            // A missing element gives null here, which the ScriptCode setter stores as an empty
            // string.
            set { ScriptCode = value?.Value; }
        }
    }
}
