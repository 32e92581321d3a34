/*
 * Holds one chart trendline's settings and a facade that forwards trendline operations to
 * whichever chart is current. Every property setter except TrendSeq raises the shared
 * AGPVars.IsDirty flag, and string setters turn null into an empty string. XML serialization goes
 * through the string *_Serialized shadow properties, while JSON skips those shadows and uses the
 * typed properties. A new AGPTrendline takes its defaults from the current user's registry,
 * copying each registry value onto the property with the same name. AGPTrendlines keeps no state:
 * each call resolves AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem afresh, so results depend
 * on which table and chart are current at call time.
 */
namespace DORLERO
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;
	using System.Xml.XPath;
    using System.Reflection;
    using Microsoft.Win32;
    using Newtonsoft.Json;

	[Serializable()]
    public class AGPTrendline
    {
        /// <summary>
        /// Excluded from both XML and JSON. As a plain auto-property, setting it does not raise
        /// AGPVars.IsDirty.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public int TrendSeq { get; set; }

        [XmlAttribute("TrendName")]
		public string TrendName
		{
            get { return _TrendName; }
			set
			{
				AGPVars.IsDirty = true;
                // Null and empty both end up as string.Empty, so the getter never returns null.
                _TrendName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
			}
		}

        [XmlIgnore]
        public bool TrendShow
        {
            get { return _TrendShow; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendShow = value;
            }
        }

        /// <summary>
        /// Writes "1" or "0". On read only the exact text "1" gives true, so "true", "True" or a
        /// missing attribute all give false.
        /// </summary>
        [JsonIgnore, XmlAttribute("TrendShow")]
        public string TrendShow_Serialized
        {
            get { return (TrendShow) ? "1" : "0"; }
            set { TrendShow = (value == "1"); }
        }

        [XmlIgnore]
        public double TrendStartValue
        {
            get { return _TrendStartValue; }
            set
			{
				AGPVars.IsDirty = true;
                _TrendStartValue = value;
			}
        }

        /// <summary>
        /// Uses the invariant culture so that "2.75" round-trips the same on any machine locale.
        /// </summary>
        [JsonIgnore, XmlAttribute("TrendStartValue")]
        public string TrendStartValue_Serialized
        {
            get { return TrendStartValue.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            set { TrendStartValue = Convert.ToDouble((!string.IsNullOrEmpty(value)) ? value : "0", System.Globalization.CultureInfo.InvariantCulture); }
        }

        [XmlIgnore]
        public double TrendEndValue
        {
            get { return _TrendEndValue; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendEndValue = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendEndValue")]
        public string TrendEndValue_Serialized
        {
            get { return TrendEndValue.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            // Same rules as TrendStartValue_Serialized: invariant culture, and empty text gives
            // 0.0.
            set { TrendEndValue = Convert.ToDouble((!string.IsNullOrEmpty(value)) ? value : "0", System.Globalization.CultureInfo.InvariantCulture); }
        }

        [XmlAttribute("TrendColor")]
        public string TrendColor
        {
            get { return _TrendColor; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendColor = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        [XmlAttribute("TrendDisplayValue")]
        public string TrendDisplayValue
        {
            get { return _TrendDisplayValue; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendDisplayValue = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        [XmlIgnore]
        public int TrendThickness
        {
            get { return _TrendThickness; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendThickness = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendThickness")]
        public string TrendThickness_Serialized
        {
            get { return TrendThickness.ToString(); }
            // Parses with the current culture. Empty text gives 0, text such as "1.5" throws a
            // FormatException, and values beyond the Int32 range throw an OverflowException.
            set { TrendThickness = Convert.ToInt32((!string.IsNullOrEmpty(value)) ? value : "0"); }
        }

        [XmlIgnore]
        public bool TrendIsTrendZone
        {
            get { return _TrendIsTrendZone; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendIsTrendZone = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendIsTrendZone")]
        public string TrendIsTrendZone_Serialized
        {
            get { return (TrendIsTrendZone) ? "1" : "0"; }
            set { TrendIsTrendZone = (value == "1"); }
        }

        [XmlIgnore]
        public bool TrendShowOnTop
        {
            get { return _TrendShowOnTop; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendShowOnTop = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendShowOnTop")]
        public string TrendShowOnTop_Serialized
        {
            get { return (TrendShowOnTop) ? "1" : "0"; }
            set { TrendShowOnTop = (value == "1"); }
        }

        [XmlIgnore]
        public int TrendAlpha
        {
            get { return _TrendAlpha; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendAlpha = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendAlpha")]
        public string TrendAlpha_Serialized
        {
            get { return TrendAlpha.ToString(); }
            // No clamping is applied, so any Int32 text is stored as given, for example "300"
            // stays 300.
            set { TrendAlpha = Convert.ToInt32((!string.IsNullOrEmpty(value)) ? value : "0"); }
        }

        [XmlAttribute("TrendToolText")]
        public string TrendToolText
        {
            get { return _TrendToolText; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendToolText = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        [XmlIgnore]
        public bool TrendValueOnRight
        {
            get { return _TrendValueOnRight; }
            set
            {
				AGPVars.IsDirty = true;
                _TrendValueOnRight = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendValueOnRight")]
        public string TrendValueOnRight_Serialized
        {
            get { return (TrendValueOnRight) ? "1" : "0"; }
            set { TrendValueOnRight = (value == "1"); }
        }

        [XmlIgnore]
        public bool TrendDashed
        {
            get { return _TrendDashed; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendDashed = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendDashed")]
        public string TrendDashed_Serialized
        {
            get { return (TrendDashed) ? "1" : "0"; }
            set { TrendDashed = (value == "1"); }
        }

        [XmlIgnore]
        public int TrendDashLen
        {
            get { return _TrendDashLen; }
            set
            {
				AGPVars.IsDirty = true;
                _TrendDashLen = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendDashLen")]
        public string TrendDashLen_Serialized
        {
            get { return TrendDashLen.ToString(); }
            set { TrendDashLen = Convert.ToInt32((!string.IsNullOrEmpty(value)) ? value : "0"); }
        }

        [XmlIgnore]
        public int TrendDashGap
        {
            get { return _TrendDashGap; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendDashGap = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendDashGap")]
        public string TrendDashGap_Serialized
        {
            get { return TrendDashGap.ToString(); }
            set { TrendDashGap = Convert.ToInt32((!string.IsNullOrEmpty(value)) ? value : "0"); }
        }

        [XmlIgnore]
        public bool TrendSecondaryYAxis
        {
            get { return _TrendSecondaryYAxis; }
            set
            {
                AGPVars.IsDirty = true;
                _TrendSecondaryYAxis = value;
            }
        }

        [JsonIgnore, XmlAttribute("TrendSecondaryYAxis")]
        public string TrendSecondaryYAxis_Serialized
        {
            get { return (TrendSecondaryYAxis) ? "1" : "0"; }
            set { TrendSecondaryYAxis = (value == "1"); }
        }

        /// <summary>
        /// These initializers bypass the setters, so they leave AGPVars.IsDirty untouched. They run
        /// before the constructor body, which lets LoadDefault override them.
        /// </summary>
        private string _TrendName = string.Empty;
        private bool _TrendShow = false;
        private double _TrendStartValue = 0;
        private double _TrendEndValue = 0;
        private string _TrendColor = string.Empty;
        private string _TrendDisplayValue = string.Empty;
        private int _TrendThickness = 0;
        private bool _TrendIsTrendZone = false;
        private bool _TrendShowOnTop = false;
        private int _TrendAlpha = 0;
        private string _TrendToolText = string.Empty;
        private bool _TrendValueOnRight = false;
        private bool _TrendDashed = false;
        private int _TrendDashLen = 0;
        private int _TrendDashGap = 0;
        private bool _TrendSecondaryYAxis = false;
        
        /// <summary>
        /// Internal, so instances are created only inside this assembly. Construction can throw if
        /// a registry value fails to convert.
        /// </summary>
        internal AGPTrendline()
        {
            // LoadDefault assigns through the public setters, so any registry value that matches a
            // property also sets AGPVars.IsDirty to true.
            LoadDefault();
        }

		private void LoadDefault()
        {
            var regHKUR = Registry.CurrentUser;

            // Reads the Trendline subkey under the settings section path, relative to
            // HKEY_CURRENT_USER.
            string regKey = common.reg_Section_Settings + "\\Trendline";
            using var regKeyTrendlne = regHKUR.OpenSubKey(regKey);
            // When the subkey is absent, the field initializers above stay as the defaults.
            if (regKeyTrendlne != null)
            {
                foreach (string regName in regKeyTrendlne.GetValueNames())
                {
                    var regValue = regKeyTrendlne.GetValue(regName);
                    var regValueKind = regKeyTrendlne.GetValueKind(regName);
                    // Matching is by exact, case-sensitive public property name. Registry names
                    // that match no property are skipped. A name such as
                    // TrendStartValue_Serialized matches the string shadow and is parsed by its
                    // setter.
                    PropertyInfo prop = this.GetType().GetProperty(regName);
                    if (prop != null)
                    {
                        try
                        {
                            // A DWORD value converts to bool as nonzero = true. A string value
                            // converts only from "True" or "False", so a string "1" throws. Any
                            // other property type receives the raw registry object unchanged, and
                            // SetValue throws if that object is not of the property's type.
                            if (prop.PropertyType == typeof(Boolean)) prop.SetValue(this, System.Convert.ToBoolean(regValue), null); // Bool
                            else if (prop.PropertyType == typeof(Int32)) prop.SetValue(this, System.Convert.ToInt32(regValue), null); // Int
                            else if (prop.PropertyType == typeof(Int64)) prop.SetValue(this, System.Convert.ToInt64(regValue), null); // Int
                            else prop.SetValue(this, regValue, null); // string
                        }
                        catch (Exception ex)
                        {
                            // Any conversion failure escapes from LoadDefault and therefore from
                            // the constructor.
                            throw ex;
                        }
                    }                    
                }
            }
        }

    }

	/// <summary>
	/// Names Item as the default member for callers that honour DefaultMemberAttribute, such as
	/// late-bound clients.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
    public class AGPTrendlines
	{
		// Functions
				
        public string curName
        {
            // The whole chain is resolved on every read. If any link in it is null, a
            // NullReferenceException is thrown here.
            get { return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.CurrentTrendlineName; }
        }

        /// <summary>
        /// Returns the current chart's trendline sequence as reported by that chart item.
        /// </summary>
        public int curSeq
        {
            get { return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.CurrentTrendlineSequence; }
        }

        /// <summary>
        /// The result of adding is whatever boolean the current chart item's AddTrendline returns.
        /// </summary>
        public bool Add(string Name)
        {
            return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.AddTrendline(Name);
        }

		/// <summary>
		/// Renaming is handled entirely by the current chart item, which reports success as a
		/// boolean.
		/// </summary>
		public bool Change(string OldName, string NewName)
		{
			return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.ChangeTrendline(OldName, NewName);
		}

		public int Count()
		{
		    return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.TrendlineCount;
		}

        /// <summary>
        /// Index is passed through as an untyped object; the chart item decides how to interpret
        /// it.
        /// </summary>
        public bool Delete(object Index)
		{
		    return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.DeleteTrendline(Index);
		}

        public bool TrendExist(object Index)
        {
            return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.TrendlineExist(Index);
        }

        /// <summary>
        /// Index is passed through untouched to the current chart item's lookup.
        /// </summary>
        public AGPTrendline Item(object Index) // return item seq/name
		{
		    return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.TrendlineItem(Index);
		}

        /// <summary>
        /// Unlike Item, this overload accepts only an int sequence.
        /// </summary>
        public AGPTrendline Seq(int Index) // return item seq
        {
            return AGPVars.PROJ.DB.CurrentTableItem.CurrentChartItem.TrendlineSeq(Index);
        }

	    /// <summary>
	    /// Holds no fields, so every instance behaves identically.
	    /// </summary>
	    internal AGPTrendlines()
        {
        }
	}
}
