/*
 * Holds one serializable menu entry, and every setter sets the global AGPVars.IsDirty flag, so any
 * change, including one made during XML deserialization, marks the project as modified. Integer
 * and boolean values stay typed for code and for JSON. XML reads and writes them through paired
 * *_Serialized string attributes, which Json.NET skips. String setters turn null into an empty
 * string.
 */
using System;

namespace DORLERO
{
    //Individual Menu item
    [Serializable]
    public class AGPMenu
    {
        //These props are non-nullable, use a default value when setting to null
        [System.Xml.Serialization.XmlIgnore]
        public Int32 MenuId
        {
            // Setting any value, even an unchanged one, flips AGPVars.IsDirty to true before
            // storing it.
            set 
            {
                AGPVars.IsDirty = true;
                _MenuId = value;
            }
            get { return _MenuId; }
        }
        /// <summary>
        /// XML carries MenuId as the MenuID attribute string. An empty value stores 0, and
        /// non-numeric text makes Convert.ToInt32 throw a FormatException; for example, "12" stores
        /// 12.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuID")]
        public string MenuId_Serialized
        {
            set { MenuId = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); }
            get { return MenuId.ToString(); }
        }

        /// <summary>
        /// These initializers are the defaults for any attribute absent from the XML, since the
        /// matching setters are then never called. Constructing a menu does not mark the project
        /// dirty, because fields are set directly.
        /// </summary>
        private Int32 _MenuId = 0;
        private String _MenuText = string.Empty;
        private Int32 _MenuParentId = -1; //Default = -1
        private bool _MenuGroup = false; //Default = False
        private String _MenuSource = string.Empty;
        private String _MenuExtUrl = string.Empty;
        private Int32 _MenuAnonymous = 0; //Default = 0
        private String _MenuSecurity = string.Empty;
        private String _MenuUrl = string.Empty;
        private String _MenuType = string.Empty; //Default = Blank
        private bool _MenuCustomUrl = false;
        private Int32 _MenuLevel = 0; //Default = 0
        private bool _MenuShow = true; //Default = True
        private int _MenuDisplayOrder = 0;
        private String _MenuIconClass = string.Empty;
        private bool _MenuNavbar = false;

        [System.Xml.Serialization.XmlAttribute("MenuText")]
        public String MenuText 
        {
            // Null or empty input stores string.Empty, so the getter never returns null. The same
            // rule applies to every string property below.
            set
            {
                AGPVars.IsDirty = true;
                _MenuText = String.IsNullOrEmpty(value) ? string.Empty : value;
            }
            get
            {
                return _MenuText;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Int32 MenuParentId {
            set 
            {
                AGPVars.IsDirty = true;
                _MenuParentId = value;
            }
            get
            {
                return _MenuParentId;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuParentID")]
        public string MenuParentId_Serialized {
            // An empty attribute maps to 0 rather than to the field's -1 default. So empty
            // MenuParentID text yields parent 0, while an absent attribute keeps -1.
            set { MenuParentId = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); }
            get { return MenuParentId.ToString(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MenuGroup 
        {
            set 
            {
                AGPVars.IsDirty = true;
                _MenuGroup = value;
            }
            get
            {
                return _MenuGroup;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuGroup")]
        public string MenuGroup_Serialized 
        {
            // Only the exact string "1" reads as true. "true", "True", "yes" or an empty value all
            // give false, and output is always "1" or "0".
            set { MenuGroup = (value == "1"); }
            get { return MenuGroup ? "1" : "0"; }
        }

        [System.Xml.Serialization.XmlAttribute("MenuSource")]
        public String MenuSource 
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuSource = String.IsNullOrEmpty(value) ? string.Empty : value;
            }
            get
            {
                return _MenuSource;
            }
        }

        [System.Xml.Serialization.XmlAttribute("MenuExtUrl")]
        public String MenuExtUrl 
        {
            set 
            {
                AGPVars.IsDirty = true;
                _MenuExtUrl = String.IsNullOrEmpty(value) ? string.Empty : value;
            }
            get 
            {
                return _MenuExtUrl;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Int32 MenuAnonymous
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuAnonymous = value;
            }
            get
            {
                return _MenuAnonymous;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuAnonymous")]
        public string MenuAnonymous_Serialized {
            // Uses the same empty-to-0 rule as MenuId, so a blank attribute matches the field
            // default of 0.
            set { MenuAnonymous = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); }
            get { return MenuAnonymous.ToString(); }
        }

        [System.Xml.Serialization.XmlAttribute("MenuSecurity")]
        public string MenuSecurity
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuSecurity = String.IsNullOrEmpty(value) ? string.Empty : value;
            }
            get
            {
                return _MenuSecurity;
            }
        }

        [System.Xml.Serialization.XmlAttribute("MenuUrl")]
        public string MenuUrl
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuUrl = String.IsNullOrEmpty(value) ? string.Empty : value;
            }
            get
            {
                return _MenuUrl;
            }
        }

        /// <summary>
        /// MenuType starts blank, and setting null or empty returns it to that blank value.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("MenuType")]
        public string MenuType
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuType = String.IsNullOrEmpty(value) ? string.Empty : value;
            }
            get
            {
                return _MenuType;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MenuCustomUrl 
        {
            set 
            {
                AGPVars.IsDirty = true;
                _MenuCustomUrl = value;
            }
            get
            {
                return _MenuCustomUrl;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuCustomUrl")]
        public string MenuCustomUrl_Serialized 
        {
            // Follows the same "1"-only rule as MenuGroup, so any other text, including "True",
            // stores false.
            set { MenuCustomUrl = (value == "1"); }
            get { return MenuCustomUrl ? "1" : "0"; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Int32 MenuLevel
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuLevel = value;
            }
            get
            {
                return _MenuLevel;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuLevel")]
        public string MenuLevel_Serialized
        {
            // Convert.ToInt32 accepts surrounding whitespace and a leading sign, so " -2" stores
            // -2, while "1.5" throws.
            set { MenuLevel = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); }
            get { return MenuLevel.ToString(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MenuShow
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuShow = value;
            }
            get
            {
                return _MenuShow;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuShow")]
        public string MenuShow_Serialized
        {
            // Because the field defaults to true, only an absent MenuShow attribute keeps the item
            // shown. An empty or "0" value sets it to false.
            set { MenuShow = (value == "1"); }
            get { return MenuShow ? "1" : "0"; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int MenuDisplayOrder
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuDisplayOrder = value;
            }
            get
            {
                return _MenuDisplayOrder;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuDisplayOrder")]
        public string MenuDisplayOrder_Serialized {
            // Empty text gives order 0, matching the field default, so items without an order all
            // share 0.
            set { MenuDisplayOrder = Convert.ToInt32(String.IsNullOrEmpty(value) ? "0" : value); }
            get { return MenuDisplayOrder.ToString(); }
        }

        [System.Xml.Serialization.XmlAttribute("MenuIconClass")]
        public String MenuIconClass 
        {
            set
            {
                AGPVars.IsDirty = true;
                _MenuIconClass = String.IsNullOrEmpty(value) ? string.Empty : value;
            }
            get
            {
                return _MenuIconClass;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MenuNavbar 
        {
            set 
            {
                AGPVars.IsDirty = true;
                _MenuNavbar = value;
            }
            get
            {
                return _MenuNavbar;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlAttribute("MenuNavbar")]
        public string MenuNavbar_Serialized {
            // Writes "1" or "0" for XML. JSON takes the typed MenuNavbar property instead, since
            // Json.NET skips this string one.
            set { MenuNavbar = (value == "1"); }
            get { return MenuNavbar ? "1" : "0"; }
        }
    }
}
