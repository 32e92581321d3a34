/*
 * Holds the stored settings of one chart (AGPChart) and a table-scoped accessor (AGPCharts) that
 * passes each chart operation to the table object returned by AGPVars.PROJ.DB.TableItem. A new
 * AGPChart starts from its field initialisers. LoadDefault then overwrites any public property
 * whose name matches a value under the current user's registry Chart settings key. Every property
 * setter except those of ChartSeq and ChartVar sets the shared AGPVars.IsDirty flag, so registry
 * loading, deserialization and edits all mark the project as changed. Integer and boolean settings
 * go to XML through string twin properties ("1"/"0" and decimal text) and to JSON through the
 * typed properties. GetV and SetV read and write the same properties by name through reflection.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace DORLERO
{
    /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='AGPChart']/*" />
    [Serializable()]
    public class AGPChart
    {

        /// <summary>
        /// Backing fields hold the starting values of a new chart before LoadDefault runs. Every
        /// string field starts as string.Empty, and its setter keeps it non-null.
        /// </summary>
        private string _ChartName = string.Empty;
        private bool _ShowChart = true;
        /// <summary>
        /// Left out of JSON. No property wraps this field, so the reflection lookups in
        /// LoadDefault, GetV and SetV can never reach it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        internal string _ChartGenList2 = string.Empty;
        private string _ChartGenList = string.Empty;
        private string _ChartXFldName = string.Empty;
        private string _ChartYFldName = string.Empty;
        private string _ChartSeriesYAxis = string.Empty;
        private string _ChartSeriesRenderAs = string.Empty;
        private string _ChartNameFldName = string.Empty;
        private string _ChartSeriesFldName = string.Empty;
        private string _ChartSeriesFldOrder = string.Empty;
        private string _ChartSummaryType = string.Empty;
        /// <summary>
        /// Integer settings start at 0, except _ChartPosition, which starts at 4.
        /// </summary>
        private int _ChartType = 0;
        private int _ChartSeriesType = 0;
        /// <summary>
        /// _ChartHtml5, _ChartShowNames, _ChartShowValues and _ChartShowHover start true, matching
        /// the DefaultValue("1") on their string twins, so XmlSerializer omits those attributes
        /// while they keep this value.
        /// </summary>
        private bool _ChartHtml5 = true;
        private int _ChartWidth = 0;
        private int _ChartHeight = 0;
        private string _ChartBgColor = string.Empty;
        private string _ChartCaption = string.Empty;
        private string _ChartChartBgColor = string.Empty;
        private string _ChartChartBorderColor = string.Empty;
        private int _ChartNumGridLines = 0;
        private string _ChartGridColor = string.Empty;
        private string _ChartXAxisName = string.Empty;
        private bool _ChartXAxisNameRotated = false;
        private string _ChartYAxisName = string.Empty;
        private string _ChartPYAxisName = string.Empty;
        private string _ChartSYAxisName = string.Empty;
        private bool _ChartYAxisNameRotated = false;
        /// <summary>
        /// The y-axis bounds are long. LoadDefault converts them with Convert.ToInt64, and their
        /// string twins parse with it too.
        /// </summary>
        private long _ChartYAxisMinValue = 0L;
        private long _ChartYAxisMaxValue = 0L;
        private bool _ChartShowNames = true;
        private bool _ChartShowValues = true;
        private bool _ChartShowHover = true;
        private int _ChartAlpha = 0;
        private string _ChartColorPalette = string.Empty;
        private int _ChartSortType = 0;
        private string _ChartSortSeq = string.Empty;
        /// <summary>
        /// Starts at 4 to match DefaultValue("4") on ChartPosition_Serialized, so an unchanged
        /// position is not written to XML.
        /// </summary>
        private int _ChartPosition = 4;
        private string _ChartDrillTable = string.Empty;
        private string _ChartDrillSourceFields = string.Empty;
        private string _ChartDrillTargetFields = string.Empty;
        /// <summary>
        /// Ignored by both JSON and XML serialization, so it is never stored with the chart, and a
        /// deserialized chart has only the empty list built here.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlIgnore]
        public AGControlItems ControlList = new AGControlItems();

        /// <summary>
        /// Applies registry defaults on top of the field initialisers, so the registry wins for any
        /// property it names.
        /// </summary>
        internal AGPChart()
        {
            LoadDefault();
        }
        /// <summary>
        /// Copies per-user defaults from the registry into this chart. Each value name is matched
        /// to a public property of the same name, and the value is converted by the property's
        /// type.
        /// </summary>
        private void LoadDefault()
        {
            // HKEY_CURRENT_USER, so each Windows user has separate chart defaults.
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
            string regSubKey = common.reg_Section_Settings + "\\" + "Chart";
            using Microsoft.Win32.RegistryKey rsk = rk.OpenSubKey(regSubKey);

            // OpenSubKey returns null when the key doesn't exist. In that case nothing changes and
            // the initialisers stand.
            if (rsk != null)
            {
                foreach (string regName in rsk.GetValueNames())
                {
                    // GetValue returns an int for a REG_DWORD value and a string for a REG_SZ
                    // value; which one arrives decides whether the conversions below succeed.
                    object regValue = rsk.GetValue(regName);
                    Microsoft.Win32.RegistryValueKind regValueKind = rsk.GetValueKind(regName);
                    // GetProperty with only a name is case-sensitive and finds public members
                    // only. So a value named "chartwidth" or "_ChartWidth" is skipped. A value
                    // named after a _Serialized twin is string-typed and takes the final branch
                    // below.
                    PropertyInfo pi = this.GetType().GetProperty(regName);
                    if (pi != null)
                    {
                        try
                        {
                            // Bool, int and long properties are converted first. A DWORD 1 becomes
                            // true through Convert.ToBoolean(int), and a REG_SZ "True" also
                            // parses, but a REG_SZ "1" throws FormatException. Any other type gets
                            // the raw value, so a DWORD aimed at a string property makes SetValue
                            // throw ArgumentException. Each SetValue runs the property setter,
                            // which sets AGPVars.IsDirty and, for ChartName, recomputes ChartVar.
                            if (pi.PropertyType == typeof(bool))
                                pi.SetValue(this, Convert.ToBoolean(regValue), null);
                            else if (pi.PropertyType == typeof(int))
                                pi.SetValue(this, Convert.ToInt32(regValue), null);
                            else if (pi.PropertyType == typeof(long))
                                pi.SetValue(this, Convert.ToInt64(regValue), null);
                            else
                                pi.SetValue(this, regValue, null);
                        }
                        catch (Exception ex)
                        {
                            // Any conversion or assignment failure leaves the constructor, so one
                            // malformed registry value stops the chart from being created at all.
                            throw ex;
                        }
                    }
                }
            }
        }


        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSeq']/*" />
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartSeq { get; set; }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartName"), DefaultValue("")]
        public string ChartName
        {
            get { return _ChartName; }
            set
            {
                // Dirty flag first. Then both null and empty are stored as string.Empty.
                AGPVars.IsDirty = true;
                _ChartName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
                // ChartVar is recomputed from the stored name each time ChartName is set. ChartVar
                // is XmlIgnore and has no dirty tracking, so after an XML load its only source is
                // this line.
                ChartVar = AGPVars.strfieldName(_ChartName, "");
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartVar']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public string ChartVar { get; set; }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ShowChart']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public bool ShowChart
        {
            get { return _ShowChart; }
            set
            {
                // ShowChart is XmlIgnore but not JsonIgnore, so JSON stores this bool while XML
                // goes through ShowChart_Serialized.
                AGPVars.IsDirty = true;
                _ShowChart = value;
            }
        }
        /// <summary>
        /// XML twin of ShowChart. It writes "1" or "0" and reads only an exact "1" as true, so
        /// "true" or "True" in a file loads as false. It has no DefaultValue, so this attribute is
        /// always written.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ShowChart")]
        public string ShowChart_Serialized
        {
            get { return ((ShowChart) ? "1" : "0"); }
            set { ShowChart = (value == "1"); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartGenList']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartGenList"), DefaultValue("")]
        public string ChartGenList
        {
            get { return _ChartGenList; }
            set
            {
                AGPVars.IsDirty = true;
                // Shared pattern of the plain string properties: mark dirty, then turn null or
                // empty into string.Empty, so getters never return null.
                _ChartGenList = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartXFldName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartXFldName"), DefaultValue("")]
        public string ChartXFldName
        {
            get { return _ChartXFldName; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartXFldName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartYFldName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartYFldName"), DefaultValue("")]
        public string ChartYFldName
        {
            get { return _ChartYFldName; }
            set
            {
                AGPVars.IsDirty = true;
                // Windows line breaks become pipes, e.g. "Sales\r\nCost" is stored as
                // "Sales|Cost". A lone "\n" is kept as is, and an input already using "|" passes
                // through unchanged.
                _ChartYFldName = (string.IsNullOrEmpty(value)) ? string.Empty : value.Replace("\r\n", "|");
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSeriesYAxis']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartSeriesYAxis"), DefaultValue("")]
        public string ChartSeriesYAxis
        {
            get { return _ChartSeriesYAxis; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSeriesYAxis = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSeriesRenderAs']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartSeriesRenderAs"), DefaultValue("")]
        public string ChartSeriesRenderAs
        {
            get { return _ChartSeriesRenderAs; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSeriesRenderAs = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartNameFldName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartNameFldName"), DefaultValue("")]
        public string ChartNameFldName
        {
            get { return _ChartNameFldName; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartNameFldName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSeriesFldName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartSeriesFldName"), DefaultValue("")]
        public string ChartSeriesFldName
        {
            get { return _ChartSeriesFldName; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSeriesFldName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSeriesFldOrder']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartSeriesFldOrder"), DefaultValue("")]
        public string ChartSeriesFldOrder
        {
            get
            {
                return _ChartSeriesFldOrder;
            }
            set
            {
                AGPVars.IsDirty = true;
                // Same normalisation as the other strings; the value is stored as given, with no
                // parsing of its contents.
                _ChartSeriesFldOrder = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSummaryType']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartSummaryType"), DefaultValue("")]
        public string ChartSummaryType
        {
            get { return _ChartSummaryType; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSummaryType = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartType']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartType
        {
            get { return _ChartType; }
            set
            {
                AGPVars.IsDirty = true;
                // The typed value is what JSON carries; XML reads and writes it only through
                // ChartType_Serialized below.
                _ChartType = value;
            }
        }
        /// <summary>
        /// XML twin of ChartType. DefaultValue("0") lets XmlSerializer omit it when the type is 0.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartType"), DefaultValue("0")]
        public string ChartType_Serialized
        {
            get { return ChartType.ToString(); }
            // Empty text gives 0. Non-numeric text such as "bar" makes Convert.ToInt32 throw
            // FormatException before the ChartType setter runs. An absent attribute never calls
            // this setter, so the constructed value stays.
            set { ChartType = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSeriesType']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartSeriesType
        {
            get { return _ChartSeriesType; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSeriesType = value;
            }
        }
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartSeriesType"), DefaultValue("0")]
        public string ChartSeriesType_Serialized
        {
            get { return ChartSeriesType.ToString(); }
            // Parses like ChartType_Serialized: empty gives 0, non-numeric text throws.
            set { ChartSeriesType = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartHtml5']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public bool ChartHtml5
        {
            get { return _ChartHtml5; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartHtml5 = value;
            }
        }
        /// <summary>
        /// DefaultValue("1") matches the true initialiser, so only a false ChartHtml5 appears in
        /// XML.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartHtml5"), DefaultValue("1")]
        public string ChartHtml5_Serialized
        {
            get { return ((ChartHtml5) ? "1" : "0"); }
            // Only an exact "1" gives true; "0", "" or "yes" all switch HTML5 output off.
            set { ChartHtml5 = (value == "1"); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartWidth']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartWidth
        {
            get { return _ChartWidth; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartWidth = value;
            }
        }
        /// <summary>
        /// No DefaultValue, so the width attribute is always written, even when it is 0.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartWidth")]
        public string ChartWidth_Serialized
        {
            get { return ChartWidth.ToString(); }
            // An empty attribute sets width 0, the same as the initialiser.
            set { ChartWidth = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartHeight']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartHeight
        {
            get { return _ChartHeight; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartHeight = value;
            }
        }
        /// <summary>
        /// Same as ChartWidth_Serialized: always written, and empty text parses to 0.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartHeight")]
        public string ChartHeight_Serialized
        {
            get { return ChartHeight.ToString(); }
            set { ChartHeight = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartBgColor']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartBgColor"), DefaultValue("")]
        public string ChartBgColor
        {
            get { return _ChartBgColor; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartBgColor = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartCaption']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartCaption"), DefaultValue("")]
        public string ChartCaption
        {
            get { return _ChartCaption; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartCaption = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartChartBgColor']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartChartBgColor"), DefaultValue("")]
        public string ChartChartBgColor
        {
            get { return _ChartChartBgColor; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartChartBgColor = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartChartBorderColor']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartChartBorderColor"), DefaultValue("")]
        public string ChartChartBorderColor
        {
            get { return _ChartChartBorderColor; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartChartBorderColor = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartNumGridLines']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartNumGridLines
        {
            get { return _ChartNumGridLines; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartNumGridLines = value;
            }
        }
        /// <summary>
        /// Omitted from XML while the count is 0; empty text also loads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartNumGridLines"), DefaultValue("0")]
        public string ChartNumGridLines_Serialized
        {
            get { return ChartNumGridLines.ToString(); }
            set { ChartNumGridLines = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartGridColor']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartGridColor"), DefaultValue("")]
        public string ChartGridColor
        {
            get { return _ChartGridColor; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartGridColor = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartXAxisName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartXAxisName"), DefaultValue("")]
        public string ChartXAxisName
        {
            get { return _ChartXAxisName; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartXAxisName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartXAxisNameRotated']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public bool ChartXAxisNameRotated
        {
            get { return _ChartXAxisNameRotated; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartXAxisNameRotated = value;
            }
        }
        /// <summary>
        /// DefaultValue("0") matches the false initialiser, so the attribute appears only when the
        /// name is rotated.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartXAxisNameRotated"), DefaultValue("0")]
        public string ChartXAxisNameRotated_Serialized
        {
            get { return ((ChartXAxisNameRotated) ? "1" : "0"); }
            // Only an exact "1" sets rotation; any other text clears it.
            set { ChartXAxisNameRotated = (value == "1"); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartYAxisName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartYAxisName"), DefaultValue("")]
        public string ChartYAxisName
        {
            get { return _ChartYAxisName; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartYAxisName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartPYAxisName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartPYAxisName"), DefaultValue("")]
        public string ChartPYAxisName
        {
            get { return _ChartPYAxisName; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartPYAxisName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSYAxisName']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartSYAxisName"), DefaultValue("")]
        public string ChartSYAxisName
        {
            get { return _ChartSYAxisName; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSYAxisName = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartYAxisNameRotated']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public bool ChartYAxisNameRotated
        {
            get { return _ChartYAxisNameRotated; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartYAxisNameRotated = value;
            }
        }
        /// <summary>
        /// Same "1"/"0" mapping as the x-axis flag, omitted while false.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartYAxisNameRotated"), DefaultValue("0")]
        public string ChartYAxisNameRotated_Serialized
        {
            get { return ((ChartYAxisNameRotated) ? "1" : "0"); }
            set { ChartYAxisNameRotated = (value == "1"); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartYAxisMinValue']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public long ChartYAxisMinValue
        {
            get { return _ChartYAxisMinValue; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartYAxisMinValue = value;
            }
        }
        /// <summary>
        /// Uses Convert.ToInt64 to match the long property. Text beyond the long range throws
        /// OverflowException, and empty text gives 0.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartYAxisMinValue"), DefaultValue("0")]
        public string ChartYAxisMinValue_Serialized
        {
            get { return ChartYAxisMinValue.ToString(); }
            // The minimum is not compared with ChartYAxisMaxValue here, so any pair of bounds can
            // be stored.
            set { ChartYAxisMinValue = Convert.ToInt64((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartYAxisMaxValue']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public long ChartYAxisMaxValue
        {
            get { return _ChartYAxisMaxValue; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartYAxisMaxValue = value;
            }
        }
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartYAxisMaxValue"), DefaultValue("0")]
        public string ChartYAxisMaxValue_Serialized
        {
            get { return ChartYAxisMaxValue.ToString(); }
            // Parses like the minimum: empty gives 0, out-of-range text throws OverflowException.
            set { ChartYAxisMaxValue = Convert.ToInt64((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartShowNames']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public bool ChartShowNames
        {
            get { return _ChartShowNames; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartShowNames = value;
            }
        }
        /// <summary>
        /// Written only when names are hidden, because the DefaultValue("1") matches the true
        /// initialiser.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartShowNames"), DefaultValue("1")]
        public string ChartShowNames_Serialized
        {
            get { return ((ChartShowNames) ? "1" : "0"); }
            set { ChartShowNames = (value == "1"); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartShowValues']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public bool ChartShowValues
        {
            get { return _ChartShowValues; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartShowValues = value;
            }
        }
        /// <summary>
        /// Same pattern as ChartShowNames_Serialized: written only when false, and only "1" reads
        /// as true.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartShowValues"), DefaultValue("1")]
        public string ChartShowValues_Serialized
        {
            get { return ((ChartShowValues) ? "1" : "0"); }
            set { ChartShowValues = (value == "1"); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartShowHover']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public bool ChartShowHover
        {
            get { return _ChartShowHover; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartShowHover = value;
            }
        }
        /// <summary>
        /// Same pattern for the hover flag: omitted while true.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartShowHover"), DefaultValue("1")]
        public string ChartShowHover_Serialized
        {
            get { return ((ChartShowHover) ? "1" : "0"); }
            set { ChartShowHover = (value == "1"); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartAlpha']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartAlpha
        {
            get { return _ChartAlpha; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartAlpha = value;
            }
        }
        /// <summary>
        /// No DefaultValue, so alpha is always written. Empty text gives 0, and the value isn't
        /// range-checked.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartAlpha")]
        public string ChartAlpha_Serialized
        {
            get { return ChartAlpha.ToString(); }
            set { ChartAlpha = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartColorPalette']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartColorPalette"), DefaultValue("")]
        public string ChartColorPalette
        {
            get { return _ChartColorPalette; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartColorPalette = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSortType']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartSortType
        {
            get { return _ChartSortType; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSortType = value;
            }
        }
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartSortType"), DefaultValue("0")]
        public string ChartSortType_Serialized
        {
            get { return ChartSortType.ToString(); }
            // Empty text gives 0; an unchanged 0 is omitted from XML.
            set { ChartSortType = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartSortSeq']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartSortSeq"), DefaultValue("")]
        public string ChartSortSeq
        {
            get { return _ChartSortSeq; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartSortSeq = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartPosition']/*" />
        [System.Xml.Serialization.XmlIgnore()]
        public int ChartPosition
        {
            get { return _ChartPosition; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartPosition = value;
            }
        }
        /// <summary>
        /// XML twin of ChartPosition, omitted while the position is 4.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Xml.Serialization.XmlAttribute("ChartPosition"), DefaultValue("4")]
        public string ChartPosition_Serialized
        {
            get { return ChartPosition.ToString(); }
            // Empty text gives 0, not the starting 4. A missing attribute leaves the constructed
            // value, which is 4 unless the registry supplied another.
            set { ChartPosition = Convert.ToInt32((string.IsNullOrEmpty(value)) ? "0" : value); }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartDrillTable']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartDrillTable"), DefaultValue("")]
        public string ChartDrillTable
        {
            get { return _ChartDrillTable; }
            set
            {
                AGPVars.IsDirty = true;
                // The drill table and its source and target field lists are stored as plain
                // strings; nothing here checks that they agree.
                _ChartDrillTable = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartDrillSourceFields']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartDrillSourceFields"), DefaultValue("")]
        public string ChartDrillSourceFields
        {
            get { return _ChartDrillSourceFields; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartDrillSourceFields = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartDrillTargetFields']/*" />
        [System.Xml.Serialization.XmlAttribute("ChartDrillTargetFields"), DefaultValue("")]
        public string ChartDrillTargetFields
        {
            get { return _ChartDrillTargetFields; }
            set
            {
                AGPVars.IsDirty = true;
                _ChartDrillTargetFields = (string.IsNullOrEmpty(value)) ? string.Empty : value;
            }
        }
        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='GetV']/*" />
        public object GetV(string Name)
        {
            // Finds a public property by exact name and returns its boxed value. For example,
            // GetV("ChartWidth") returns an int, and GetV("ChartWidth_Serialized") returns its
            // text. An unknown name, or a field such as ControlList, returns string.Empty, the
            // same result as an empty string property.
            PropertyInfo pi = this.GetType().GetProperty(Name);
            if (pi != null)
                return pi.GetValue(this, null);
            else
                return string.Empty;
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='SetV']/*" />
        public bool SetV(string Name, object Value)
        {
            // Converts Value to the property's type with Convert.ChangeType and then runs the
            // setter, which marks AGPVars.IsDirty. For example, SetV("ChartWidth", "640") stores
            // 640 and returns true, and SetV("ShowChart", "1") returns false because "1" isn't
            // valid bool text; SetV("ShowChart_Serialized", "1") does work.
            PropertyInfo pi = this.GetType().GetProperty(Name);
            if (pi != null)
            {
                try
                {
                    // A null Value works for string properties, where the setter stores
                    // string.Empty. For int, long or bool properties it throws and so returns
                    // false.
                    pi.SetValue(this, Convert.ChangeType(Value, pi.PropertyType), null);
                    return true;
                }
                catch (Exception)
                {
                    // Any conversion or setter exception is swallowed and reported only as false.
                    // When conversion fails, the setter is never reached, so the old value and
                    // dirty flag stay.
                    return false;
                }
            }
            else
            {
                // An unknown or wrongly cased name also returns false.
                return false;
            }
        }
    }

    /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='AGPCharts']/*" />
    [System.Reflection.DefaultMember("Item")]
    public class AGPCharts
    {
        /// <summary>
        /// Table name used by curName, curSeq, Count, ChartExist, Item, Seq, SetItem and SetSeq. It
        /// is empty until code in this assembly assigns it.
        /// </summary>
        internal string TblName = string.Empty;
        /// <summary>
        /// Internal, so only this assembly creates accessors and sets TblName on them.
        /// </summary>
        internal AGPCharts()
        {
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='curName']/*" />
        public string curName
        {
            // Resolved through TableItem on each read, so it follows the table's current chart
            // without caching.
            get { return AGPVars.PROJ.DB.TableItem(TblName).CurrentChartName; }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='curSeq']/*" />
        public int curSeq
        {
            get { return AGPVars.PROJ.DB.TableItem(TblName).CurrentChartSequence; }
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='Add']/*" />
        public bool Add(string TblName, string Name)
        {
            // Add, Change and Delete use their own TblName parameter, which hides the field. They
            // act on the table the caller names, not the one held by this instance.
            return AGPVars.PROJ.DB.TableItem(TblName).AddChart(Name);
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='Change']/*" />
        public bool Change(string TblName, string OldName, string NewName)
        {
            // Renaming is done by the table object; the boolean it returns is passed back
            // unchanged.
            return AGPVars.PROJ.DB.TableItem(TblName).ChangeChart(OldName, NewName);
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='Count']/*" />
        public int Count()
        {
            // A method, not a property, and read from the table each call.
            return AGPVars.PROJ.DB.TableItem(TblName).ChartCount;
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='Delete']/*" />
        public bool Delete(string TblName, string Index)
        {
            // Here the chart is chosen by a string Index, while ChartExist and Item take an
            // object.
            return AGPVars.PROJ.DB.TableItem(TblName).DeleteChart(Index);
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='ChartExist']/*" />
        public bool ChartExist(object Index)
        {
            // The Index is passed on as an object unchanged; how it is matched is up to the
            // table's ChartExist.
            return AGPVars.PROJ.DB.TableItem(TblName).ChartExist(Index);
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='Item']/*" />
        public AGPChart Item(object Index)
        {
            // DefaultMember("Item") on AGPCharts makes this the default member for late-bound
            // callers, so an index on the collection resolves here.
            return AGPVars.PROJ.DB.TableItem(TblName).ChartItem(Index);
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='Seq']/*" />
        public AGPChart Seq(int Index)
        {
            // Chooses a chart by integer sequence, while Item takes an object index.
            return AGPVars.PROJ.DB.TableItem(TblName).ChartSeq(Index);
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='SetItem']/*" />
        public void SetItem(object Index)
        {
            // Returns nothing, so callers get no sign of whether the chart was found; curName and
            // curSeq show the result.
            AGPVars.PROJ.DB.TableItem(TblName).SetChartItem(Index);
        }

        /// <include file="..\Includes\pmcharts.xml" path="*/member[@name='SetSeq']/*" />
        public void SetSeq(int Index)
        {
            // The sequence form of SetItem, forwarded to the table in the same way.
            AGPVars.PROJ.DB.TableItem(TblName).SetChartSeq(Index);
        }
    }
}
