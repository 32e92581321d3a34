/*
 * Acts as a facade over state kept in AGPVars: the current project, a status object and a script
 * engine that are created on first use, a window handle, and a trace text. Script calls go
 * straight to Engine. Named settings are read and written either through reflection on the
 * project's public properties or through its Properties list. Extensions are registered from their
 * folders and XML definition files. Their project, database, table, chart and field attributes are
 * then loaded under fixed XPath paths, each gated by CheckCond. The extension attribute setters
 * create missing table, chart or field entries by reloading that XML first, so a project must be
 * in place before most members are used.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.ClearScript;
using Newtonsoft.Json.Linq;

namespace DORLERO
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public partial class AGP
	{
		// MAIN OBJECT COLLECTION
		// ======================
		internal AGPStatus Progress
		{
			// Creates the AGPStatus on first read and keeps it in AGPVars._STATUS, so later reads
			// return that same instance until the setter replaces it.
			get
			{
				if (AGPVars._STATUS == null)
					AGPVars._STATUS = new AGPStatus();

				return AGPVars._STATUS;
			}
			// Assigning null is allowed; the next read then creates a fresh AGPStatus.
			set { AGPVars._STATUS = value; }
		}

		/// <summary>
		/// Reads and writes AGPVars.PROJ directly. Members that dereference Project without a null
		/// check (ProjErr, Cancelled, SetV, the extension methods) need a project set first, for
		/// example through AddProj.
		/// </summary>
		public AGPProject Project {
			get { return AGPVars.PROJ; }
			set { AGPVars.PROJ = value; }
		}
        public Engine Engine
        {
            // The engine is created on first access and stored in AGPVars.ScriptEngine. There is
            // no setter, so every call below goes through this one shared instance.
            get
            {
                if (AGPVars.ScriptEngine == null)
                    AGPVars.ScriptEngine = new Engine();
                return AGPVars.ScriptEngine;
            }
        }
        /// <summary>
        /// This method and the Add*Object methods after it only forward to Engine, passing the
        /// isExtension flag unchanged. What each registration exposes to scripts is decided inside
        /// Engine.
        /// </summary>
        public void AddProjectObject()
        {
            this.Engine.AddProjectObject();
        }
        public void AddTableObject(AGPTable tbl, bool isExtension = false)
        {
            this.Engine.AddTableObject(tbl, isExtension);
        }
        public void AddChartObject(AGPChart cht, bool isExtension = false)
        {
            this.Engine.AddChartObject(cht, isExtension);
        }
        public void AddFieldObject(AGPField fld, bool isExtension = false)
        {
            this.Engine.AddFieldObject(fld, isExtension);
        }
        public void AddExtensionProjectObject(AGPExtProj proj)
        {
            this.Engine.AddExtensionProjectObject(proj);
        }
        public void AddExtensionTableObject(AGPExtTable tbl)
        {
            this.Engine.AddExtensionTableObject(tbl);
        }
        public void AddExtensionChartObject(AGPExtChart cht)
        {
            this.Engine.AddExtensionChartObject(cht);
        }
        public void AddExtensionFieldObject(AGPExtField fld)
        {
            this.Engine.AddExtensionFieldObject(fld);
        }
        /// <summary>
        /// Runs script code for its effects; use GetResult or GetExecuteResult when a value is
        /// needed.
        /// </summary>
        public void Execute(string code)
        {
            this.Engine.Execute(code);
        }
        public object GetResult(string code)
        {
            return this.Engine.GetResult(code);
        }
        /// <summary>
        /// Replaces the script global FIELDS with a script-side array built by the engine's own
        /// Array.from over tbl._Fields. Any earlier FIELDS value is overwritten, not merged.
        /// </summary>
        public void AddFieldObjects(AGPTable tbl)
        {
            this.Engine.engine.Script.FIELDS = this.Engine.engine.Script.Array.from(tbl._Fields);
        }

        /// <summary>
        /// Runs the code first and then reads the script global named result. The script must
        /// assign that global for a meaningful value to come back, because the return value of
        /// Execute itself is not used.
        /// </summary>
        public object GetExecuteResult(string code)
        {
            this.Engine.Execute(code);
            return this.Engine.engine.Script.result;
        }
        public void DisposeEngine()
        {
            this.Engine.Dispose();
        }
        // Make count of available db
        // =======
        public int DBCnt
        {
            // Yields only 0 or 1. It is 1 when a project exists and both Project.DB.DBName and
            // Project.DB.DBType are non-empty. AddExtension uses a non-zero count to decide
            // whether database, table, chart and field attributes are loaded.
            get
            {
                int cnt;
                if (Project == null || string.IsNullOrEmpty(Project.DB.DBName) || string.IsNullOrEmpty(Project.DB.DBType))
                    cnt = 0;
                else
                    cnt = 1;
                return cnt;
            }
        }
        // Check if project is loaded.
        // =======
        public bool ProjInit
        {
            // True only when a project exists and its database reports at least one table; a
            // project with an empty table list counts as not loaded.
            get
            {
                return (Project != null && Project.DB.TableCount > 0);
            }
        }
        public AGPMenus MenuList
        {
            // The null-conditional returns null when no project is set, rather than throwing.
            get { return Project?.Menus; }
        }
        public AGPExtensions Extensions
        {
            get { return Project?.Extensions; }
        }
        public string PascalCase(string name)
        {
            // Both case helpers forward to common, so casing rules live there.
            return DORLERO.common.ToPascalCase(name);
        }
        public string CamelCase(string name)
        {
            return DORLERO.common.ToCamelCase(name);
        }
        // Window handler - used on open dialog and some OLE wrappers
        // ======================
        public int hwnd {
			// Stored as an int in AGPVars.lhWnd, shared with everything else that reads that
			// value.
			get
			{
				return AGPVars.lhWnd; 
			}
			set
			{
				AGPVars.lhWnd = value;
			}
		}

		// p_err = Files("p_err")
		public string ProjErr {
			// Forwards to the project; throws when Project is null.
			get { return Project.ProjErr; }
			set { Project.ProjErr = value; }
		}
		public bool Cancelled
		{
			// Reads and writes the project's flag, so the value is lost when AddProj or DeleteProj
			// replaces the project.
			get { return Project.Cancelled; }
			set { Project.Cancelled = value; }
		}

        // =======
        // p_errdb = TrimLeft(Files("p_errdb") & "")
        public string ProjErrDb
        {
            get { return Project.ProjErrDb; }
            set { Project.ProjErrDb = value; }
        }
        // Internal: Virtual type conversions. Returns value as Boolean.
    
        internal bool GetVBoolean(string Name)
        {
            object v = GetV(Name);
            bool b;
            if (v is bool)
                b = (bool)v;
            else if (v is string)
                b = (Convert.ToString(v) == "1");
            else
                Boolean.TryParse(Convert.ToString(v), out b);

            return b;
        }


        public object GetV(string Name)
        {
            // Lookup is done by the project's GetV; this only forwards.
            return Project.GetV(Name);
        }
        
		// Sets virtual values of PHPMaker objects
		// 
		// It returns true/false - true on success, false of failed.

		public bool SetV(string Name, object Value)
		{
            // Reflection lookup is by exact, case-sensitive public property name on the project's
            // runtime type.
            PropertyInfo prop = Project.GetType().GetProperty(Name);
            if (prop != null)
            {
                // Convert.ChangeType adapts the value to the property's type. For an Int32
                // property, "5" becomes 5, while "abc" throws FormatException and the method
                // returns false. A failing setter also returns false.
                try
                {
                    prop.SetValue(Project, Convert.ChangeType(Value, prop.PropertyType), null);
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            else
            {
                // Names that are not real properties go to the Properties list. This path always
                // reports success.
                SetProperty(Name, Value);
            }
			return true;
		}

        /// <summary>
        /// Checks the reflected public properties first, then the Properties list by exact Id
        /// match.
        /// </summary>
        private bool PropertyExists(string Name)
        {
            PropertyInfo prop = Project.GetType().GetProperty(Name);
            if (prop != null)
                return true;
            AGPProject.AGProperty property = Project.Properties.Find(p => p.Id == Name);
            return (property != null);
        }

        /// <summary>
        /// Maps the runtime type to a type name used by settings. Null and any type not listed
        /// (decimal, short, DateTime and others) fall through to "String".
        /// </summary>
        private string GetValueType(object Value)
        {
            if (Value is bool)
                return "Boolean";
            else if (Value is int)
                return "Integer";
            else if (Value is long)
                return "Long";
            else if (Value is float)
                return "Single";
            else if (Value is double)
                return "Double";
            else
                return "String";
        }

        /// <summary>
        /// Upserts an entry in Project.Properties. The type comes from the settings for the product
        /// section and falls back to GetValueType. The value is then stored through common.cData
        /// with that type.
        /// </summary>
        private void SetProperty(string Name, object Value)
        {
            AGPProject.AGProperty property = Project.Properties.Find(p => p.Id == Name);
            // The double negation reduces to "non-empty and starts with theme". For example,
            // "ThemeColor" or "themeFont" look up "Theme" settings, while everything else,
            // including null or empty names, looks up "Project".
            string productName = !(string.IsNullOrEmpty(Name) || !Name.ToLowerInvariant().StartsWith("theme")) ? "Theme" : "Project";
            // Create the property if not exists
            string type = Project.Settings.LoadSettingType(productName, Name);
            if (string.IsNullOrEmpty(type))
                type = GetValueType(Value);
            // A new entry takes the computed type. An existing entry keeps its stored Type, but
            // its value is still converted with the type computed here.
            if (property == null)
            {
                property = new AGPProject.AGProperty();
                property.Id = Name;
                property.Type = type;
                Project.Properties.Add(property);
            }
            property.Value = DORLERO.common.cData(Value, type, true);
        }
        /// <summary>
        /// Same upsert as SetProperty, but into AGPVars.Properties_Loaded. The type is still read
        /// from Project.Settings, so a project must be present.
        /// </summary>
        private void SetProperty_Loaded(string Name, object Value)
        {
            AGPProject.AGProperty property = AGPVars.Properties_Loaded.Find(p => p.Id == Name);
            string productName = !(string.IsNullOrEmpty(Name) || !Name.ToLowerInvariant().StartsWith("theme")) ? "Theme" : "Project";
            // Create the property if not exists
            string type = Project.Settings.LoadSettingType(productName, Name);
            if (string.IsNullOrEmpty(type))
                type = GetValueType(Value);
            if (property == null)
            {
                property = new AGPProject.AGProperty();
                property.Id = Name;
                property.Type = type;
                AGPVars.Properties_Loaded.Add(property);
            }
            property.Value = DORLERO.common.cData(Value, type, true);
        }
        // Reads value from the registry.
        // If value does not exists, returns empty string.
        // 

        public string ReadRegValue(
						string sClass,		// Name of the Registry class
						string sSection,	// Section name within the class - for example: PhpMaker Menus
						string sKey)		// Name of the key to be saved - for example: Title
		{
			// Forwards to common.LoadRegValue; all three arguments pass through unchanged.
			return DORLERO.common.LoadRegValue (sClass, sSection, sKey);
		}

		// Add custom trace info

		public void AddTrace(string str)
		{
			// If starting - add line feed
			if(AGPVars.p_projtrace != "")
			{
				// The separator is added only when there is already text, so the first entry has
				// no leading line break. "a" then "b" gives "a", Environment.NewLine, "b".
				AGPVars.p_projtrace += Environment.NewLine;
			}
			AGPVars.p_projtrace += str;
		}
		// ======================
		// Project handling routines
		public void AddProj(string strProjName)
		{
			// Replaces any current project outright, so extensions, properties and errors held by
			// the old object are no longer reachable through Project.
			AGPVars.PROJ = new AGPProject();

			// With a null or empty name the new project keeps whatever ProjName its constructor
			// sets.
			if(!string.IsNullOrEmpty(strProjName))
				AGPVars.PROJ.ProjName = strProjName;

			// Defaults are copied after the new project is stored in AGPVars.PROJ, so LoadDefault
			// works on this new instance.
			LoadDefault(); // Copy default properties
		}

		// Delete project object
		public void DeleteProj()
		{
			// After deletion Project is an empty AGPProject rather than null, so null-checking
			// members such as MenuList see a project object.
			AGPVars.PROJ = null;
			AGPVars.PROJ = new AGPProject();
		}
        /// <summary>
        /// Maps "*" to sDefaultExt and returns any other value unchanged, null included.
        /// </summary>
        private string LoadExt(string Ext)
        {
            // Default
            string sRet = "";

            // Conditions:
            if (Ext == "*")
                sRet = sDefaultExt;
            else
                sRet = Ext;

            return sRet;
        }

        // =======
        // Add a Extension - send name, XML attributes file name.
        public bool AddViewTemplateExtension(string sName, string sXmlFile)
        {
            // The extension is added only when common resolves a custom view tag folder for the
            // XML file; with no folder nothing is added.
            string folder = common.GetCustomViewTagFolder(sXmlFile);
            if (string.IsNullOrEmpty(folder))
                return false;

            else if (Extensions.Add(sName))
            {
                // This works only after Extensions.Add(sName) reports true. A false result leaves
                // the collection unchanged and returns false. Extensions is null without a
                // project, so a project is required.
                AGPExtension extension = Extensions.Item(sName);
                extension.XmlFile = sXmlFile;
                // The template name comes from package.json beside the XML file, and is empty when
                // the lookup fails.
                extension.Template = ExtensionTemplateFile(folder, sXmlFile);
                extension.Enabled = true;
                extension.IsViewTemplate = true;
                extension.Folder = folder;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Resolves the scoped folder and requires the XML file to exist and load as XML. It then
        /// returns the "name" attribute of the package.json in that file's directory. Empty inputs,
        /// a missing file, or any exception give an empty string.
        /// </summary>
        private string ExtensionTemplateFile(string ExtFolder, string XmlFile)
        {
            if (!string.IsNullOrEmpty(ExtFolder) && !string.IsNullOrEmpty(XmlFile))
            {
                ExtFolder = common.GetScopedFolder(ExtFolder, XmlFile);
                string file = common.CombinePath(ExtFolder, XmlFile);
                if (System.IO.File.Exists(file))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(file);
                        XmlElement rootNode = doc.DocumentElement;
                        string Package = common.CombinePath(common.GetFilePath(file), "package.json");
                        return common.GetJsonFileAttribute(Package, "name");
                    }
                    catch
                    {
                    }
                }
            }
            return string.Empty;
        }
        public bool AddEditTemplateExtension(string sName, string sXmlFile)
        {
            // Same flow as AddViewTemplateExtension, except the folder comes from the custom edit
            // tag lookup and IsEditTemplate is set instead of IsViewTemplate.
            string folder = common.GetCustomEditTagFolder(sXmlFile);
            if (string.IsNullOrEmpty(folder))
                return false;

            else if (Extensions.Add(sName))
            {
                AGPExtension extension = Extensions.Item(sName);
                extension.XmlFile = sXmlFile;
                extension.Template = ExtensionTemplateFile(folder, sXmlFile);
                extension.Enabled = true;
                extension.IsEditTemplate = true;
                extension.Folder = folder;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registers an extension and loads its attribute data from its XML file. It returns true
        /// once the extension is newly added, even if the XML fails to load or loading stops
        /// partway, because every exception in that phase is swallowed.
        /// </summary>
        public bool AddExtension(string sName, string sTemplate, string sXmlFile)
        {
            // Define a folder for the extension
            string extFolder = common.GetExtensionFolder(sXmlFile, false);

            // No folder - we cant load - exit
            if (string.IsNullOrEmpty(extFolder))
            {
                // Add to the collection - we might want to show it in list
                if (Project.AddExtension(sName))
                {
                    AGPExtension extension = Project.ExtensionItem(sName);
                    extension.Template = sTemplate;
                    extension.XmlFile = sXmlFile;
                    extension.Enabled = true;
                }
                return false;
            }

            // Check if extension exists - add if required
            if (Project.AddExtension(sName))
            {
                // Set internal properties
                AGPExtension extension = Project.ExtensionItem(sName);

                // Check if Template property is empty, if so - get the default from json
                if (string.IsNullOrEmpty(sTemplate))
                {
                    string file = System.IO.Path.Combine(extFolder, "package.json");
                    sTemplate = common.GetJsonFileAttribute(file, "name");
                }
                extension.Template = sTemplate;
                extension.Folder = extFolder;
                extension.XmlFile = sXmlFile;
                extension.Enabled = true;

                // Now, load project's data
                if (!string.IsNullOrEmpty(sXmlFile))
                {
                    // Load file
                    string  strXMLFileName = common.CombinePath(extension.Folder, sXmlFile);
                    try
                    {
                        // Create an XML object
                        XmlDocument doc = new XmlDocument();
                        doc.Load(strXMLFileName);
                        XmlElement rootNode = doc.DocumentElement;

                        // A non-empty file node in the XML overrides both the passed template and
                        // the package.json name.
                        XmlNode Node = common.SelectSingleNode(rootNode, "//file");
                        if (Node != null && !string.IsNullOrEmpty(Node.InnerText))
                        {
                            // Set file template to the root file name
                            extension.Template = Node.InnerText;
                        }

                        // Load project data
                        AGPExtProj proj = extension.PROJ;

                        Node = common.SelectSingleNode(rootNode, "//Project");
                        string NodeCond = common.LoadNodeCondition(Node);
                        // Project attributes load only when a Project node exists and its
                        // condition passes; CheckCond receives no table, chart or field here.
                        if (Node != null && this.CheckCond(NodeCond, null, null, null))
                        {
                            proj.ExtProperties.Load(rootNode, "//Project/Attribute", ref proj.Properties, true);
                        }
                        // Database-level data is read only when DBCnt reports a named, typed
                        // database.
                        if (this.DBCnt != 0)
                        {
                            AGPExtDb db = proj.DB;
                            Node = common.SelectSingleNode(rootNode, "//Project/Database");
                            NodeCond = common.LoadNodeCondition(Node);
                            if (Node != null && this.CheckCond(NodeCond, null, null, null))
                            {
                                db.ExtProperties.Load(rootNode, "//Project/Database/Attribute", ref db.Properties, true);
                            }

                            // Read tables
                            Node = common.SelectSingleNode(rootNode, "//Project/Database/Table");
                            if(Node != null){
                                // Only tables flagged TblLoaded are extended, and each gets its
                                // own condition check inside the AddExtended* helpers.
                                foreach (AGPTable table in Project.DB._Tables)
                                {
                                    if(table.TblLoaded){
                                        XmlNodeList attNodes = common.SelectNodes(rootNode, "//Project/Database/Table/Attribute");
                                        // Table attributes are added only when the XML defines at
                                        // least one table Attribute node.
                                        if(attNodes.Count > 0)
                                        {
                                            if (!AddExtendedTable(sName,table.TblName, rootNode))
                                            {
                                                // When the table cannot be added (missing, condition
                                                // false, or AddTable refuses), its charts and fields
                                                // are skipped and the loop moves to the next table.
                                                continue;
                                            }
                                        }

                                        // Read charts
                                        Node = common.SelectSingleNode(rootNode, "//Project/Database/Table/Chart");
                                        if(Node != null){
                                            // A failed chart does not stop the loop; the continue
                                            // is the last statement, so the next chart is simply
                                            // tried.
                                            foreach (AGPChart chart in table._Charts)
                                            {
                                                if (!AddExtendedChart(sName, table.TblName, chart.ChartName, rootNode))
                                                {
                                                    continue;
                                                } 
                                            }
                                        }
                                        // Read fields
                                        Node = common.SelectSingleNode(rootNode, "//Project/Database/Table/Field");
                                        if(Node != null){
                                            // Fields are handled like charts: each one is
                                            // attempted independently.
                                            foreach (AGPField fld in table._Fields)
                                            {
                                                if (!AddExtendedField(sName, table.TblName, fld.FldName, rootNode))
                                                {
                                                    continue;
                                                } 
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        // =======
        public object GetExtDefault(string sExtName, string sNodeType, string sAttName)
        {
            string Option = string.Empty;
            // The node type is matched case-insensitively, and any unknown value falls back to the
            // project attribute path. For example, "Chart" selects
            // //Project/Database/Table/Chart/Attribute.
            switch (sNodeType.ToLowerInvariant())
            {
                case "project":
                    Option = "//Project/Attribute";
                    break;
                case "database":
                    Option = "//Project/Database/Attribute";
                    break;
                case "table":
                    Option = "//Project/Database/Table/Attribute";
                    break;
                case "chart":
                    Option = "//Project/Database/Table/Chart/Attribute";
                    break;
                case "field":
                    Option = "//Project/Database/Table/Field/Attribute";
                    break;
                default:
                    Option = "//Project/Attribute";
                    break;
            }
            string sId = string.Empty;
            string sType = string.Empty;
            string sValue = string.Empty;
            AGPExtension extension = Project.ExtensionItem(sExtName);
            // A missing extension, an unreadable XML file, or a failure in cData all give null.
            if (extension != null)
            {
                string xmlFileName = common.CombinePath(extension.Folder, extension.XmlFile);
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xmlFileName);
                    XmlNodeList nodes = common.SelectNodes(doc.DocumentElement, Option);
                    // The first node whose name attribute equals sAttName wins, and a missing type
                    // defaults to "String". When nothing matches, an empty value and an empty type
                    // go to cData.
                    foreach (XmlNode node in nodes)
                    {
                        sId = common.GetNodeAtt(node, "name");
                        if (sId == sAttName)
                        {
                            sType = common.GetNodeAtt(node, "type");
                            sValue = common.GetNodeAtt(node, "default");
                            if (string.IsNullOrEmpty(sType))
                                sType = "String";
                            break;
                        }
                    }
                    return common.cData(sValue, sType, false);
                }
                catch
                {
                    //safe to catch.
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the extension is not found. Otherwise it creates any missing
        /// PROJ or ExtProperties, resolves the attribute type against the project attribute path,
        /// and stores the value.
        /// </summary>
        public bool SetExtProjAtt(string sExtName, string sAttName, object val)
        {
            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension != null)
            {
                if (extension.PROJ == null) extension.PROJ = new AGPExtProj();
                if (extension.PROJ.ExtProperties == null) extension.PROJ.ExtProperties = new AGPExtension.AGExtProperties();
                string propertyType = extension.PROJ.ExtProperties.GetPropertyType(extension.PROJ.Properties, sAttName, sExtName, "//Project/Attribute");
                extension.PROJ.ExtProperties.SetProperty(ref extension.PROJ.Properties, sAttName, propertyType, val);
                return true;
            }
            return false;
        }

        public object GetExtProjAtt(string sExtName, string sAttName)
        {
            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            // Nothing is created here. PROJ and its ExtProperties must already exist, and an
            // absent attribute gives null.
            if (extension != null && extension.PROJ.ExtProperties.PropertyExists(extension.PROJ.Properties, sAttName))
            {
                return extension.PROJ.ExtProperties.GetProperty(extension.PROJ.Properties, sAttName);
            }

            return null;
        }

        /// <summary>
        /// Like SetExtProjAtt but at database level: it creates any missing PROJ, DB or
        /// DB.ExtProperties. The type lookup uses the project-level ExtProperties with the database
        /// attribute path, and the value stores into DB.Properties.
        /// </summary>
        public bool SetExtDbAtt(string sExtName, string sAttName, string val)
        {
            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension != null)
            {
                if (extension.PROJ == null) extension.PROJ = new AGPExtProj();
                if (extension.PROJ.DB == null) extension.PROJ.DB = new AGPExtDb();
                if (extension.PROJ.DB.ExtProperties == null) extension.PROJ.DB.ExtProperties = new AGPExtension.AGExtProperties();
                string propertyType = extension.PROJ.ExtProperties.GetPropertyType(extension.PROJ.DB.Properties, sAttName, sExtName, "//Project/Database/Attribute");
                extension.PROJ.DB.ExtProperties.SetProperty(ref extension.PROJ.DB.Properties, sAttName, propertyType, val);
                return true;
            }
            return false;
        }

        public object GetExtDbAtt(string sExtName, string sAttName)
        {
            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            // Requires PROJ.DB and its ExtProperties to exist already; an absent attribute gives
            // null.
            if (extension != null && extension.PROJ.DB.ExtProperties.PropertyExists(extension.PROJ.DB.Properties, sAttName))
            {
                return extension.PROJ.DB.ExtProperties.GetProperty(extension.PROJ.DB.Properties, sAttName);
            }

            return null;
        }

        /// <summary>
        /// The table must exist in the base project database, otherwise the call returns false
        /// before the extension is examined.
        /// </summary>
        public bool SetExtTblAtt(string sExtName, string sTblName, string sAttName, object val)
        {
            // Get the base table
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return false;

            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension != null)
            {
                // If table does not exist in extension - Try to add it - just in case
                if (extension.PROJ == null) extension.PROJ = new AGPExtProj();
                if (extension.PROJ.DB == null) extension.PROJ.DB = new AGPExtDb();
                AGPExtDb extdb = extension.PROJ.DB;

                // Just in case table extension doesn't exist
                if (!extdb.TableExist(sTblName))
                {
                    string xmlFileName = common.CombinePath(extension.Folder, extension.XmlFile);
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(xmlFileName);
                        XmlNode rootNode = doc.DocumentElement;
                        AddExtendedTable(sExtName, sTblName, rootNode);
                    }
                    catch
                    {
                        //safe to catch.
                    }
                }
                AGPExtTable exttable = extdb.TableItem(sTblName);
                if (exttable != null)
                {
                    // The type is resolved by the project-level ExtProperties against the table
                    // attribute path before the value is stored.
                    string AttType = extension.PROJ.ExtProperties.GetPropertyType(exttable.Properties, sAttName, sExtName, "//Project/Database/Table/Attribute");

                    // Set value
                    exttable.ExtProperties.SetProperty(ref exttable.Properties, sAttName, AttType, val);
                    return true;
                }
            }

            return false;
        }

        public object GetExtTblAtt(string sExtName, string sTblName, string sAttName)
        {
            // Get the base table
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return null;

            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            // Unlike the setter, this creates nothing; a table not yet present in the extension
            // gives null.
            if (extension != null && extension.PROJ.DB.TableExist(sTblName))
                return extension.PROJ.DB.TableItem(sTblName).ExtProperties.GetProperty(extension.PROJ.DB.TableItem(sTblName).Properties, sAttName);
            else
                return null;
        }

        /// <summary>
        /// Requires both the base table and its chart. It then makes sure the extension has the
        /// table and then the chart, reloading the XML file separately for each missing level
        /// before setting the value.
        /// </summary>
        public bool SetExtChartAtt(string sExtName, string sTblName, string sChartName, string sAttName, object val)
        {
            // Get the base table
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return false;

            // Get the chart
            AGPChart chart = table.ChartItem(sChartName);
            if (chart == null)
                return false;

            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension != null)
            {
                // If table does not exist in extension - Try to add it - just in case
                if (extension.PROJ == null) extension.PROJ = new AGPExtProj();
                if (extension.PROJ.DB == null) extension.PROJ.DB = new AGPExtDb();
                AGPExtDb extdb = extension.PROJ.DB;

                // Just in case table extension doesn't exist
                if (!extdb.TableExist(sTblName))
                {
                    string xmlFileName = common.CombinePath(extension.Folder, extension.XmlFile);
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(xmlFileName);
                        XmlNode rootNode = doc.DocumentElement;
                        AddExtendedTable(sExtName, sTblName, rootNode);
                    }
                    catch
                    {
                        //safe to catch.
                    }
                }
                AGPExtTable exttable = extdb.TableItem(sTblName);
                if(exttable != null)
                {
                    // Just in case chart extension doesn't exist
                    if (!exttable.ChartExist(sChartName))
                    {
                        string xmlFileName = common.CombinePath(extension.Folder, extension.XmlFile);
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(xmlFileName);
                            XmlNode rootNode = doc.DocumentElement;
                            AddExtendedChart(sExtName, sTblName, sChartName, rootNode);
                        }
                        catch
                        {
                            //safe to catch.
                        }
                    }
                    AGPExtChart extchart = exttable.ChartItem(sChartName);
                    if (extchart != null)
                    {
                        string AttType = extension.PROJ.ExtProperties.GetPropertyType(extchart.Properties, sAttName, sExtName, "//Project/Database/Table/Chart/Attribute");

                        // Set value
                        extchart.ExtProperties.SetProperty(ref extchart.Properties, sAttName, AttType, val);
                        return true;
                    }
                }
            }

            return false;
        }
        public object GetExtChartAtt(string sExtName, string sTblName, string sChartName, string sAttName)
        {
            // Get the base table
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return null;

            // Get the chart
            AGPChart chart = table.ChartItem(sChartName);
            if (chart == null)
                return null;

            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            // Reads only what already exists: the base table and chart, plus the extension's table
            // and chart entries. Any missing level gives null.
            if (extension != null && extension.PROJ.DB.TableExist(sTblName) && extension.PROJ.DB.TableItem(sTblName).ChartExist(sChartName))
                return extension.PROJ.DB.TableItem(sTblName).ChartItem(sChartName).ExtProperties.GetProperty(extension.PROJ.DB.TableItem(sTblName).ChartItem(sChartName).Properties, sAttName);
            else
                return null;
        }

        /// <summary>
        /// Same pattern as SetExtChartAtt but for a field. Here the type lookup uses the field's
        /// own ExtProperties instead of the project-level one.
        /// </summary>
        public bool SetExtFldAtt(string sExtName, string sTblName, string sFldName, string sAttName, object val)
        {
            // Get the base table
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return false;

            // Get the field
            AGPField fld = table.FieldItem(sFldName);
            if (fld == null)
                return false;

            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension != null)
            {
                // If table does not exist in extension - Try to add it - just in case
                if (extension.PROJ == null) extension.PROJ = new AGPExtProj();
                if (extension.PROJ.DB == null) extension.PROJ.DB = new AGPExtDb();
                AGPExtDb extdb = extension.PROJ.DB;

                // Just in case table extension doesn't exist
                if (!extdb.TableExist(sTblName))
                {
                    string xmlFileName = common.CombinePath(extension.Folder, extension.XmlFile);
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(xmlFileName);
                        XmlNode rootNode = doc.DocumentElement;
                        AddExtendedTable(sExtName, sTblName, rootNode);
                    }
                    catch
                    {
                        //safe to catch.
                    }
                }
                AGPExtTable exttable = extdb.TableItem(sTblName);
                if (exttable != null)
                {
                    // Just in case field extension doesn't exist
                    if (!exttable.FieldExist(sFldName))
                    {
                        string xmlFileName = common.CombinePath(extension.Folder, extension.XmlFile);
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(xmlFileName);
                            XmlNode rootNode = doc.DocumentElement;
                            AddExtendedField(sExtName, sTblName, sFldName, rootNode);
                        }
                        catch
                        {
                            //safe to catch.
                        }
                    }
                    AGPExtField extfld = exttable.FieldItem(sFldName);
                    if (extfld != null)
                    {
                        string AttType = extfld.ExtProperties.GetPropertyType(extfld.Properties, sAttName, sExtName, "//Project/Database/Table/Field/Attribute");

                        // Set value
                        extfld.ExtProperties.SetProperty(ref extfld.Properties, sAttName, AttType, val);
                        return true;
                    }
                }
            }

            return false;
        }

        public object GetExtFldAtt(string sExtName, string sTblName, string sFldName, string sAttName)
        {
            // Get the base table
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return null;

            // Get the field
            AGPField fld = table.FieldItem(sFldName);
            if (fld == null)
                return null;

            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            // Each missing level, base or extension, gives null; nothing is created.
            if (extension != null && extension.PROJ.DB.TableExist(sTblName) && extension.PROJ.DB.TableItem(sTblName).FieldExist(sFldName))
                return extension.PROJ.DB.TableItem(sTblName).FieldItem(sFldName).ExtProperties.GetProperty(extension.PROJ.DB.TableItem(sTblName).FieldItem(sFldName).Properties, sAttName);
            else
                return null;
        }

        /// <summary>
        /// Adds the table to the extension and loads its table attributes. It is used both by
        /// AddExtension and by the lazy path in the setters.
        /// </summary>
        private bool AddExtendedTable(string sExtName, string sTblName, XmlNode root)
        {
            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension == null)
                return false;

            // Get the base object
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return false;

            // Get conditional info
            XmlNode Node = common.SelectSingleNode((XmlElement)root, "//Project/Database/Table");
            string NodeCond = common.LoadNodeCondition(Node);

            // Ensure selected database is the table's db.
            Project.DB.SetTableItem(table.TblName);

            if (!this.CheckCond(NodeCond, null, null, null))
                return false;

            // Table must exist on extension too
            if (!extension.PROJ.DB.AddTable(sTblName))
                return false;

            AGPExtTable extTable = extension.PROJ.DB.TableItem(table.TblName);

            // Load table data add to collection
            extTable.ExtProperties.Load(root, "//Project/Database/Table/Attribute", ref extTable.Properties, true);
            return true;
        }

        private bool AddExtendedChart(string sExtName, string sTblName, string sChartName, XmlNode root)
        {
            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension == null)
                return false;

            // Get the base object
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return false;

            // Get the chart
            AGPChart chart = table.ChartItem(sChartName);
            if (chart == null)
                return false;

            // Get conditional info
            XmlNode Node = common.SelectSingleNode((XmlElement)root, "//Project/Database/Table/Chart");
            string NodeCond = common.LoadNodeCondition(Node);

            // Ensure selected database is the table's db.
            this.Project.DB.SetTableItem(table.TblName);

            // Ensure chart
            table.SetChartItem(chart.ChartName);

            if (!this.CheckCond(NodeCond, null, null, null))
                return false;

            // Table must exist on extension too
            if (!extension.PROJ.DB.AddTable(sTblName))
                return false;

            AGPExtTable extTable = extension.PROJ.DB.TableItem(sTblName);

            if (!extTable.AddChart(sChartName))
                return false;

            AGPExtChart extChart = extTable.ChartItem(sChartName);

            // Load chart data add to collection
            extChart.ExtProperties.Load(root, "//Project/Database/Table/Chart/Attribute", ref extChart.Properties, true);
            return true;
        }

        private bool AddExtendedField(string sExtName, string sTblName, string sFldName, XmlNode root)
        {
            // Get the extension object
            AGPExtension extension = Project.ExtensionItem(sExtName);

            if (extension == null)
                return false;

            // Get the base object
            AGPTable table = Project.DB.TableItem(sTblName);
            if (table == null)
                return false;

            // Get the field
            AGPField fld = table.FieldItem(sFldName);
            if (fld == null)
                return false;

            // Get conditional info
            XmlNode Node = common.SelectSingleNode((XmlElement)root, "//Project/Database/Table/Field");
            string NodeCond = common.LoadNodeCondition(Node);

            // Ensure selected database is the table's db.
            this.Project.DB.SetTableItem(table.TblName);

            // Ensure fld
            table.SetFieldItem(fld.FldName);

            if (!this.CheckCond(NodeCond, null, null, null))
                return false;

            // Table must exist on extension too
            if (!extension.PROJ.DB.AddTable(sTblName))
                return false;

            AGPExtTable extTable = extension.PROJ.DB.TableItem(sTblName);

            if (!extTable.AddField(sFldName))
                return false;

            AGPExtField extFld = extTable.FieldItem(sFldName);

            // Load fld data add to collection
            extFld.ExtProperties.Load(root, "//Project/Database/Table/Field/Attribute", ref extFld.Properties, true);
            return true;

        }
        public bool DeleteExtension(string sName)
        {
            // Removal and its result are decided entirely by the project.
            return Project.DeleteExtension(sName);
        }
        public bool AddMasterDetail(string sMasterTable, string sDetailTable)
        {
            // Always reports true; empty names are skipped silently, so the result says nothing
            // about whether a link was added.
            if (!string.IsNullOrEmpty(sMasterTable) && !string.IsNullOrEmpty(sDetailTable))
            {
                Project.AddMasterDetail(sMasterTable, sDetailTable);
            }
            return true;
        }

        public bool AddMasterDetailRelation(string sMasterTable, string sDetailTable, string sMasterField, string sDetailField)
        {
            // All four names must be non-empty. The relation is added only when the master-detail
            // pair already exists, and the method returns true either way.
            if (!string.IsNullOrEmpty(sMasterTable) && !string.IsNullOrEmpty(sDetailTable) && !string.IsNullOrEmpty(sMasterField) && !string.IsNullOrEmpty(sDetailField))
            {
                if (Project.MasterDetailExist(sMasterTable, sDetailTable))
                {
                    Project.MasterDetailItem(sMasterTable, sDetailTable).AddRelation(sMasterField, sDetailField);
                }
            }
            return true;
        }
    }
}
