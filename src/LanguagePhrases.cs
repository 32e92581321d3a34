/*
 * Serializes the project, menu, table and field phrase lists under the XML root LanguagePhrases.
 * Each item is written as a repeated element with no wrapping list element.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace DORLERO
{
    [System.Serializable, XmlRoot("LanguagePhrases")]
    public class AGPLanguagePhrases
    {
        /// <summary>
        /// JsonIgnore leaves these lists out of Json.NET output, and ComVisible(false) hides them
        /// from COM callers.
        /// </summary>
        [JsonIgnore]
        [ComVisible(false)]
        [XmlElement("ProjectPhrase")]
        public List<AGPLanguage.AGProjectPhrase> ProjectPhrases = new List<AGPLanguage.AGProjectPhrase>();
        [ComVisible(false)]
        [XmlElement("MenuPhrase")]
        [JsonIgnore]
        public List<AGPLanguage.AGMenuPhrase> MenuPhrases = new List<AGPLanguage.AGMenuPhrase>();
        [ComVisible(false)]
        [XmlElement("TablePhrase")]
        [JsonIgnore]
        public List<AGPLanguage.AGTablePhrase> TablePhrases = new List<AGPLanguage.AGTablePhrase>();
        [ComVisible(false)]
        [XmlElement("FieldPhrase")]
        [JsonIgnore]
        public List<AGPLanguage.AGFieldPhrase> FieldPhrases = new List<AGPLanguage.AGFieldPhrase>();
    }
}
