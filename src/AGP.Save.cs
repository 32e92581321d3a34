using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using Devart.Data.Universal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using Soltys.ChangeCase;
using Pluralize.NET;

namespace DORLERO {
public partial class AGP {

	// Send report changes to sync
	public void SyncReport(string sTable) {
		if (this.DBCnt == 0) return; // No tables
		AGPTable t = this.Project.DB.TableItem(sTable); // Get report table
		if (t == null) return; // Table not found
		if (t.TblReportType == "custom") return; // Ignore custom SQL report
		if (t.TblReportType == "dashboard") return; // Ignore dashboard
		if (!this.Project.DB.TableExist(t.TblRptSrc)) { // Table not in connected database
			t.TblCustomError = "Source Table not found";
			t.TblSyncMessage = t.TblCustomError;
			this.AddSyncItem("C", t.TblType, t.TblName, String.Empty, t.TblSyncMessage, "", "");
		} else { // Found, sync with source
			AGPTable ts = this.Project.DB.TableItem(t.TblRptSrc); // Get source table
			if (!String.IsNullOrEmpty(ts.TblCustomError)) {
				t.TblCustomError = "Source Table Error";
				t.TblSyncMessage = t.TblCustomError;
				this.AddSyncItem("C", t.TblType, t.TblName, String.Empty, t.TblSyncMessage, "", "");
			} else {
				this.CopyTableSchema(ref t, ts, false); // Copy table schema only
				List<string> fldNames;

				// Uncheck all report fields
				foreach (var f in t._Fields) {
					// Custom fields are preset as synced so the delete pass never removes them;
					// every other report field must be matched by a source field below to survive.
					if (f.FldIsCustom) // Custom fields always keep
						f.FldSync = true;
					else
						f.FldSync = false;
				}

				// Uncheck all source fields
				foreach (var f in ts._Fields) {
					if (f.FldIsCustom) // Custom fields always keep
						f.FldSync = true;
					else
						f.FldSync = false;
				}

				// Update report fields based on source fields
				foreach (AGPField fs in ts._Fields) {
					AGPField f = t.FieldItem(fs.FldName);
					if (f != null) { // Found exisitng report field, sync report field
						// Passing false copies the schema only, so settings already made on the
						// existing report field are kept.
						var errDict = this.CopyFieldSchema(fs, ref f, false); // Copy field schema only
						if (errDict.Count > 0) {
							// Aggregate without a seed throws on an empty sequence, which the
							// Count check rules out. Entries A→1 and B→2 give "A (1), B (2)".
							f.FldSyncMessage = errDict.Select(x => x.Key + " (" + x.Value + ")").Aggregate((s1, s2) => s1 + ", " + s2);
							this.AddSyncItem("C", "Field", t.TblName, f.FldName, f.FldSyncMessage, "", "");
						}
						f.FldAlias = fs.FldAlias;
						f.FldSourceName = fs.FldSourceName;
						f.FldSourceTable = fs.FldSourceTable;
						f.FldSourceField = fs.FldSourceField;
						f.FldSync = true;
						fs.FldSync = true;
					} else { // Add new report field
						if (t.AddField(fs.FldName)) {
							f = t.FieldItem(fs.FldName);
							f.FldSyncMessage = "Add field";
							this.AddSyncItem("A", "Field", t.TblName, f.FldName, f.FldSyncMessage, "", "");
							f.FldSync = true;
							// Passing true copies attributes and header as well, since a new field
							// has none yet; errors from this copy are not reported.
							var errDict = this.CopyFieldSchema(fs, ref f, true); // Copy field attribute and header
							this.AddFieldToExtensions(t.TblName, f.FldName);
						}
					}
				}

				// Delete report fields which source field does not exist anymore
				fldNames = new List<string>();
				// Any field still unflagged after the matching pass has no source field and is not
				// custom, so it is removed. Names are gathered first and deleted afterwards so the
				// collection being iterated is not changed mid-loop.
				foreach (var f in t._Fields) {
					if (!f.FldSync) {
						this.AddSyncItem("D", "Field", t.TblName, f.FldName, "Delete field", "", "");
						fldNames.Add(f.FldName);
					}
				}
				foreach (string fld in fldNames)
					t.DeleteField(fld);
				t.SetFieldSeq(1);
				t.TblCustomError = String.Empty;
			}
		}
	}

	// Check orphan master / detail and delete them
	private void SyncMasterDetails() {
		// Pairs are collected first and deleted after the loop so MasterDetails is not changed
		// while it is enumerated.
		List<KeyValuePair<string, string>> delRel = new List<KeyValuePair<string, string>>();

		// Detect missing tables and fields
		foreach (var md in this.Project.MasterDetails) {
			bool isValid = this.Project.DB.TableExist(md.MasterTable) && this.Project.DB.TableExist(md.DetailTable);
			if (isValid) {
				AGPTable tblMaster = this.Project.DB.TableItem(md.MasterTable);
				AGPTable tblDetail = this.Project.DB.TableItem(md.DetailTable);
				// Relations are checked only once both tables exist, so TableItem does not return
				// null here. One missing field on either side invalidates the whole master/detail
				// pair.
				foreach (var rel in md.Relations) { // Iterate relations
					if (!tblMaster.FieldExist(rel.MasterField) || !tblDetail.FieldExist(rel.DetailField)) {
						isValid = false;
						break;
					}
				}
			}
			if (!isValid)
				delRel.Add(new KeyValuePair<string, string>(md.MasterTable, md.DetailTable));
		}

		// Delete
		foreach (var list in delRel)
			this.Project.DeleteMasterDetail(list.Key, list.Value);
	}

	// Check add / delete menu items
	private void SyncMenu() {
		string sTable = String.Empty;
		List<int> delMenus = new List<int>();

		// Delete menu records if table not exist (except for normal records)
		foreach (var row in this.Project._Menus) {
			// Only menu items with no source and no custom URL are tied to a table through
			// MenuUrl; other items are never deleted here.
			if (String.IsNullOrEmpty(row.MenuSource) && !row.MenuCustomUrl) { // Not normal record
				sTable = row.MenuUrl;
				// The short-circuit ensures TableItem is only called for a table that exists.
				if (!this.Project.DB.TableExist(sTable) || !this.Project.DB.TableItem(sTable).TblLoaded) // Not in database
					delMenus.Add(row.MenuId);
			}
		}
		foreach (int menuId in delMenus)
			this.Project.DeleteMenu(menuId);

		// Add menu for tables not available
		foreach (var t in this.Project.DB._Tables) {
			if (t.TblLoaded) { // Table found in database
				if (!this.Project.MenuHasTable(String.Empty, t.TblName))
					this.Project.AddMenu(-1, t.TblCaption, -1, false, String.Empty, String.Empty, 0,
						String.Empty, t.TblName, false, 0, t.TblList && t.TblGen, -1, "", false);
			}
		}
	}

	// Get project file in JSON string
	public String Json() {
		string v = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "FormatJson");
		bool formatJson = common.ConvertToBoolean(v);
		JObject jo = JObject.FromObject(this.Project);
		AddProperties(ref jo); // ** Properties
		String json = JsonConvert.SerializeObject(jo, formatJson ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
		return json;
	}

	// Save project file as JSON file
	public bool JsonToFile(String path) {
		String s = Json();
		return SaveDataToFile(path, s, false);
	}

	// Add / convert properties
	private void AddProperties(ref JObject jo) {

		// Global properties
		foreach (var p in this.Project.Properties) {
			// Properties already produced by serializing the project win; a global property only
			// fills a missing key.
			if (!jo.ContainsKey(p.Id)) {
				object o = common.cData(p.Value, p.Type, false);
				// JToken.FromObject cannot take null, so a null converted value is written as an
				// explicit JSON null.
				JToken jt = o == null ? JValue.CreateNull() : JToken.FromObject(o);
				jo.Add(p.Id, jt);
			}
		}

		// Registry properties
		string[] regProp = new string[] { "ExtensionsFolder", "ExtensionsFolder2" }; // Registry properties
		foreach (string prop in regProp) {
			string s = common.LoadRegValue("HKCU", common.reg_Section_Extensions, prop);
			// Empty registry values are left out rather than written as empty strings.
			if (!String.IsNullOrEmpty(s)) {
				if (!jo.ContainsKey(prop))
					jo.Add(prop, s);
			}
		}
	}

	// Get project file in JSON string
	public String ProjJson() {
		string v = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "FormatJson");
		bool formatJson = common.ConvertToBoolean(v);
		JObject jo = JObject.FromObject(this.Project, JsonSerializer.Create(new JsonSerializerSettings() { ContractResolver = new ProjectContractResolver() }));
		AddProperties(ref jo); // ** Properties
		String json = JsonConvert.SerializeObject(jo, formatJson ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None,
			new JsonSerializerSettings() { ContractResolver = new ProjectContractResolver() });
		return json;
	}

	// Save project file as JSON file
	public bool ProjJsonToFile(String path) {
		String s = ProjJson();
		return SaveDataToFile(path, s, false);
	}

	// Save project to json file
	public void SaveToJsonFile(string jsonFile) {
		XmlSerializer xs = new XmlSerializer(typeof(AGPProject));
		try {
			String json = Json(); // Convert to Json

			// Write Json to file
			using TextWriter txtWriter = new StreamWriter(jsonFile);
			txtWriter.Write(json);
			txtWriter.Close();
		} catch (Exception ex) {
			this.Project.ProjErr = ex.Message;
		}
	}

	// Save project to xml file
	public void Save(string projFile) {
		this.Project.ProjErr = string.Empty;

		// Validate project name
		Regex r1 = new Regex("^[a-zA-Z0-9_]*$");
		Regex r2 = new Regex("^[0-9]");
		// Both checks must pass: only letters, digits and underscores, and no leading digit.
		// "Proj_1" passes; "1Proj" and "My-Proj" fail.
		if (!r1.IsMatch(this.Project.ProjName) || r2.IsMatch(this.Project.ProjName)) {
			this.Project.ProjErr = "A project name should consist of alphanumeric characters only and should not start with digit.";
			return;
		}

		// Check Git remote URL
		int ret = CheckGitRemoteUrl(false); // Check Git remote URL
		if (ret != 0) {
			this.Project.ProjErr = "Invalid Git Remote URL. Project is not saved.";
			return;
		}

		AGPVars.ProjectFileName = projFile;
		// View/edit templates are removed before serializing and must be restored on every later
		// exit, including the failed backup below and the catch path.
		RemoveViewEditTemplates();
		ValidateProject(); // Validate project
		SortSeq(); // Sort Seq

		// Limit project backup
		string v = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "MaxProjectBackupCount");
		int n;
		int.TryParse(v, out n);
		// A missing, unparsable, zero or negative setting falls back to keeping 10 backups.
		if (n <= 0) n = 10;
		// If the backup fails, the project file is not overwritten.
		if (!BackupProject(projFile, AGPVars.BackupFolder, n)) { // Back up failed, not save
			SetupViewEditTemplates();
			return;
		}

		XmlSerializer xs = new XmlSerializer(typeof(AGPProject));
		try {
			Progress.ShowStatus2("Saving project. Please wait...");
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// An empty prefix mapped to an empty namespace keeps XmlSerializer from writing the
			// xsi and xsd declarations on the root element.
			ns.Add("", "");
			using TextWriter writer = new StreamWriter(projFile);
			xs.Serialize(writer, this.Project, ns);
			writer.Close();
			this.Progress.CloseStatus();
			CommitProject(projFile, true);
		} catch (Exception ex) {
			this.Progress.CloseStatus();
			this.Project.ProjErr = ex.Message;
		}
		SetupViewEditTemplates();
		// The dirty flag is cleared only when nothing above set ProjErr, so a failed save still
		// counts as unsaved.
		if (String.IsNullOrEmpty(this.Project.ProjErr))
			ResetDirtyFlag();
	}

	// Delete file
	private void DeleteFile(string fn) {
		if (File.Exists(fn)) File.Delete(fn);
	}

	// Save language phrases to file
	public bool SaveLanguagePhrasesToFile(string FileName) {
		AGPLanguagePhrases xmlobject = new AGPLanguagePhrases();
		xmlobject.ProjectPhrases = this.Project.ProjectPhrases;
		xmlobject.MenuPhrases = this.Project.MenuPhrases;
		xmlobject.TablePhrases = this.Project.TablePhrases;
		xmlobject.FieldPhrases = this.Project.FieldPhrases;
		XmlSerializer xs = new XmlSerializer(typeof(AGPLanguagePhrases));
		try {
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add("", "");
			using TextWriter writer = new StreamWriter(FileName);
			xs.Serialize(writer, xmlobject, ns);
			writer.Close();
			return true;
		} catch (Exception ex) {
			this.Project.ProjErr = ex.Message;
			return false;
		} finally {
			xmlobject = null;
		}
	}

	// Load language phrases from file
	public bool LoadLanguagePhrasesFromFile(string FileName) {
		XmlSerializer xs = new XmlSerializer(typeof(AGPLanguagePhrases));
		XmlTextReader reader = new XmlTextReader(FileName);
		// With no resolver, external entities and DTDs referenced by the file are not fetched.
		reader.XmlResolver = null;
		try {
			AGPLanguagePhrases xmlobject = (AGPLanguagePhrases)xs.Deserialize(reader);
			this.Project.ProjectPhrases = xmlobject.ProjectPhrases;
			this.Project.MenuPhrases = xmlobject.MenuPhrases;
			this.Project.TablePhrases = xmlobject.TablePhrases;
			this.Project.FieldPhrases = xmlobject.FieldPhrases;
			xmlobject = null;
		} catch (Exception ex) {
			this.Project.ProjErr = ex.Message;
			return false;
		} finally {
			reader.Close();
		}
		return true;
	}

	// Check if project is dirty
	public bool IsDirty() {
		return AGPVars.IsDirty;
	}

	// Reset Dirty flag
	private void ResetDirtyFlag() {
		AGPVars.IsDirty = false;
	}

	// Save data to file
	private bool SaveDataToFile(string sFile, string sData, bool bAscii) {
		// An empty path returns false without setting ProjErr.
		if (String.IsNullOrEmpty(sFile))
			return false;
		try {
			if (File.Exists(sFile)) {
				File.Delete(sFile);
			}

			// Write file with ASCII or UTF-8 (without BOM) encoding
			if (bAscii) {
				using (StreamWriter writer = new StreamWriter(sFile, false, System.Text.Encoding.ASCII)) { // ASCII
					writer.Write(sData);
				}
			} else {
				UTF8Encoding encoding = new UTF8Encoding(false); // UTF-8 without BOM
				using (StreamWriter writer = new StreamWriter(sFile, false, encoding)) { // UTF-8 without BOM
					writer.Write(sData);
				}
			}
			return true;
		} catch (Exception ex) {
			this.Project.ProjErr = "Saving file '" + sFile + "' error: " + ex.Message;
			return false;
		}
	}

	// Convert boolean to 0 / 1
	private string ConvertBoolean(object v) {
		try {
			// Any value that cannot be converted to a boolean, including null, yields "0".
			return Convert.ToBoolean(v) ? "1" : "0";
		} catch {
			return "0";
		}
	}

	// Save attribute
	private void SaveAttribute(XmlElement elem, string Name, string Value) {
		XmlAttribute attr = elem.OwnerDocument.CreateAttribute(Name);
		attr.InnerText = Value;
		elem.Attributes.SetNamedItem(attr);
	}

	// Save CData
	private void SaveCData(XmlElement elem, string val) {
		XmlCDataSection cdata = elem.OwnerDocument.CreateCDataSection(val);
		elem.AppendChild(cdata);
	}

	// Update properties
	private void UpdateProjectSettings() {

		// Check DB loaded
		if (this.Project.DB == null) return;

		// Copy loaded properties
		foreach (var prop in AGPVars.Properties_Loaded)
			SetV(prop.Id, prop.Value);
		this.Project.Settings.Load(ref this.Project.Properties);

		// Tables
		int seq = 0;
		foreach (var t in this.Project.DB._Tables) {
			// Sequence numbers are rebuilt from the current list order, starting at 1, so SortSeq
			// keeps that order when saving.
			seq++; // Start from 1
			t.TblSeq = seq;

			// Charts
			int i = 0;
			foreach (AGPChart c in t._Charts) {
				i++; // Start from 1
				c.ChartSeq = i;
			}

			// Dashboard items
			i = 0;
			foreach (AGPDashboard d in t._DashboardItems) {
				i++; // Start from 1
				d.Seq = i;
			}

			// Fields
			int iSeq = 0;
			foreach (var fld in t._Fields) {
				iSeq++; // Start from 1
				fld.FldSeq = iSeq;
				// An integer or float field whose max length equals its size has the max length
				// cleared to 0.
				if ((fld.IsInteger || fld.IsFloat) && fld.FldTagMaxLength > 0 && fld.FldSize == fld.FldTagMaxLength) // For compatibility with old projects
					fld.FldTagMaxLength = 0;
			}

			// For compatibility with old projects
			if (!t.TblLoaded && (!this.Project.DynamicLoadDB || iSeq > 0))
				t.TblLoaded = true;
		}

		// Database
		seq = 0;
		foreach (AGPLinkDatabase db in this.Project.LinkDBs) {
			seq++; // Start from 1
			db.DBSeq = seq;
			db.DBVar = db.DBID;
		}

		// Extensions
		seq = 0; // Start from 1
		foreach (AGPExtension ext in this.Project._Extensions) {
			seq++;
			ext.Seq = seq;

			// Update extension table / field extra sequence number
			ext.Folder = common.GetExtensionFolder(ext.XmlFile, false);
			if (!String.IsNullOrEmpty(ext.XmlFile)) {
				String folder = ext.Folder;
				if (!String.IsNullOrEmpty(folder)) {
					String file = common.CombinePath(folder, ext.XmlFile);
					try {
						XmlDocument doc = new XmlDocument();
						doc.Load(file);

						// Load properties
						XmlNode elem = doc.DocumentElement;
						ext.PROJ.ExtProperties.Load(elem, "//Project/Attribute", ref ext.PROJ.Properties, false);
						ext.PROJ.DB.ExtProperties.Load(elem, "//Project/Database/Attribute", ref ext.PROJ.DB.Properties, false);
						foreach (var extTable in ext.PROJ.DB._Tables) {
							extTable.ExtProperties.Load(elem, "//Project/Database/Table/Attribute", ref extTable.Properties, false);
							foreach (AGPExtChart extChart in extTable._Charts) {
								extChart.ExtProperties.Load(elem, "//Project/Database/Table/Chart/Attribute", ref extChart.Properties, false);
							}
							foreach (AGPExtField extField in extTable._Fields) {
								extField.ExtProperties.Load(elem, "//Project/Database/Table/Field/Attribute", ref extField.Properties, false);
							}
						}
					} catch { } // Ignore error
				}
			}
		}

		// Update master detail sequence
		seq = 0; // Start from 1
		foreach (AGPMasterDetail md in this.Project.MasterDetails) {
			seq++;
			md.Seq = seq;
		}

		// Custom scripts
		seq = 0; // Start from 1
		foreach (AGPCustomScript script in this.Project.CustomScripts) {
			seq++;
			script.Seq = seq;
		}
	}

	// Sort all SEQ
	private void SortSeq() {

		// Check loaded
		if (this.Project.DB == null) return;

		// Sort extension seq
		this.Project._Extensions.Sort(delegate(AGPExtension x, AGPExtension y) {
			// List.Sort is not stable, so items with equal Seq values may change relative order.
			return x.Seq.CompareTo(y.Seq); });

		// Sort master details
		this.Project.MasterDetails.Sort(delegate(AGPMasterDetail x, AGPMasterDetail y) {
			return x.Seq.CompareTo(y.Seq);
		});

		// Sort chart and field seq
		foreach (AGPTable t in this.Project.DB._Tables) {
			t._Charts.Sort(delegate(AGPChart x, AGPChart y) {
				return x.ChartSeq.CompareTo(y.ChartSeq); });
			t._Fields.Sort(delegate(AGPField x, AGPField y) {
				return x.FldSeq.CompareTo(y.FldSeq); });
		}

		// Sort tables
		this.Project.DB._Tables.Sort(delegate(AGPTable x, AGPTable y) {
			return x.TblSeq.CompareTo(y.TblSeq); });
	}
}}
