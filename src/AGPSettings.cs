/*
 * Reads default project settings from the XML file named by the ConfigFile registry default and
 * adds the ones a project's property list lacks. The file is parsed once per instance and cached
 * in _Doc. A missing file leaves an empty document, so every lookup then returns an empty string
 * and Load adds nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DORLERO
{
    // Default project settings from the settings file (common.LoadRegDefault("ConfigFile")):
    // <ew-setting><section id="Project"><setting id="..." type="..." value="..."/></section></ew-setting>
    internal class AGPSettings
    {
        private XmlDocument _Doc = null;

        // Load the settings file once
        private XmlNodeList Settings()
        {
            if (_Doc == null)
            {
                _Doc = new XmlDocument();
                string xmlFile = common.LoadRegDefault("ConfigFile");
                if (File.Exists(xmlFile))
                    _Doc.Load(xmlFile);
            }
            // The XPath query runs again on every call, over the cached document.
            return _Doc.SelectNodes("/ew-setting/section/setting");
        }

        private XmlElement SettingItem(string category, string id)
        {
            foreach (XmlElement node in Settings())
            {
                // Both the setting id and its section's id must match; the first match in document
                // order wins, and null means no match.
                if (node.GetAttribute("id") == id && ((XmlElement)node.ParentNode).GetAttribute("id") == category)
                    return node;
            }
            return null;
        }

        // Add the settings missing in the project properties
        public void Load(ref List<AGPProject.AGProperty> props)
        {
            // Unlike the two lookups, this takes settings from every section, not only one
            // category.
            foreach (XmlElement node in Settings())
            {
                string id = node.GetAttribute("id");
                // A property already in the list keeps its value, so project values win over the
                // file; when an id repeats in the file, only its first occurrence is added.
                if (props.Exists(p => p.Id == id))
                    continue;
                string type = node.GetAttribute("type");
                props.Add(new AGPProject.AGProperty() { Id = id, Type = type, Value = common.cData(node.GetAttribute("value"), type) });
            }
        }

        public string LoadSettingType(string category, string id)
        {
            return SettingItem(category, id)?.GetAttribute("type") ?? "";
        }

        public string LoadSettingValue(string category, string id)
        {
            return SettingItem(category, id)?.GetAttribute("value") ?? "";
        }
    }
}
