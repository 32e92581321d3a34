/*
 * Keeps one locale's settings as a JSON object, stored in the project XML as compact JSON text
 * inside a CDATA Properties element and identified by the Id attribute.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DORLERO
{
    // Locale settings (<Locale Id="en-US"><Properties>{json}</Properties></Locale>)
    [Serializable]
    public class AGPLocale
    {
        [XmlAttribute("Id")]
        public string Id { get => _Id; set { AGPVars.IsDirty = true; _Id = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        private string _Id = string.Empty;

        [XmlIgnore]
        public JObject Values = new JObject();

        [JsonIgnore, XmlElement("Properties")]
        public XmlCDataSection Values_Serialized
        {
            get { return new XmlDocument().CreateCDataSection(Values.ToString(Newtonsoft.Json.Formatting.None)); }
            // An empty or missing element gives an empty object, while malformed JSON makes
            // JObject.Parse throw.
            set { Values = string.IsNullOrEmpty(value?.Value) ? new JObject() : JObject.Parse(value.Value); }
        }

        // Set a property (null removes it)
        public void SetProperty(string name, JValue v)
        {
            AGPVars.IsDirty = true;
            // Both a null reference and a JSON null remove the key, so a stored property is never
            // null.
            if (v == null || v.Type == JTokenType.Null)
                Values.Remove(name);
            else
                Values[name] = v;
        }

        public JObject ToJson()
        {
            // Returns a deep copy, so callers can change the result without affecting Values or
            // raising IsDirty.
            return (JObject)Values.DeepClone();
        }
    }
}
