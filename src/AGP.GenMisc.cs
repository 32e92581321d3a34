/*
 * Produces a project's non-page output: copies the user stylesheet, header logo, favicon and
 * language folder, and writes per-language phrase files (XML or JSON), locale JSON files and a
 * configuration XML. Most generators run in two passes chosen by testrun: the test pass registers
 * an item in Project.ControlList and writes nothing, and the real pass looks the item up again and
 * writes only when its ItemGen flag is set or the item is absent. The locale methods read and edit
 * Project.Locales by case-insensitive id, and CreateLocaleFile reads back through LoadLocale.
 * Locale and JSON errors are recorded in Project.ProjErr.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json.Serialization;

namespace DORLERO {
	public partial class AGP {

		// Project Create/Misc methods

		// Generate miscellaneous files
		private int GenMisc(bool testrun) {
			// Running count returned to the caller; the css and logo blocks add to it only in the
			// test run, while the favicon, language and locale blocks add whenever their helper
			// returns true.
			int GenMisc = 0;
			string sFld = string.Empty;
			string sDestFld = "";
			string srootfolder = "";

			// Copy css file
			if (!string.IsNullOrEmpty(Project.CSS)) {
				string cssfile = common.GetFileName(Project.CSS);
				srootfolder = GetFolderByID("_css");
				sDestFld = OutDSN(srootfolder, cssfile, testrun);
				// Skips the copy when the resolved destination equals the source path, so a
				// stylesheet already in the output folder is not copied onto itself.
				if (Project.CSS != sDestFld) {
					if (testrun) {
						// The "@cssfile" key registered here is the one the real pass looks up to
						// read ItemGen.
						Project.ControlList.Add("@cssfile", sDestFld, true, "Copy user CSS");
						Project.ControlList.Item("@cssfile").ItemHasHeaderFooter = false;
						GenMisc++;
					} else {
						bool ItemGen = true;
						// A missing control item defaults to generating, so a real run with no
						// prior test run still copies.
						if (Project.ControlList.ItemExist("@cssfile")) ItemGen = Project.ControlList.Item("@cssfile").ItemGen;
						// The source file's existence is checked only in the real pass; the test
						// run registers the item even when the file is absent.
						if (ItemGen && File.Exists(Project.CSS)) {
							Progress.SendMessage("Copying css " + cssfile + "...\r\n", false);
							File.Copy(Project.CSS, sDestFld, true);
							WriteGenLog(sDestFld);
							UpdateProgress();
						}
					}
				}
			}

			// Copy logo file
			sFld = Project.HeaderLogo;
			// Unlike the stylesheet, the logo must exist in both passes, so a missing logo
			// registers nothing and is not counted.
			if (!string.IsNullOrEmpty(sFld) && File.Exists(sFld)) {
				// In the test run the item is named by the bare file name; the destination under
				// the "_images" folder is resolved only in the real pass.
				sDestFld = common.GetFileName(sFld);
				if (testrun) {
					Project.ControlList.Add("@logo", sDestFld, true, "Copy logo");
					Project.ControlList.Item("@logo").ItemHasHeaderFooter = false;
					GenMisc++;
				} else {
					srootfolder = GetFolderByID("_images");
					string destfld = OutDSN(srootfolder, sDestFld, testrun);
					bool itemGen = true;
					if (Project.ControlList.ItemExist("@logo"))
						itemGen = Project.ControlList.Item("@logo").ItemGen;
					if (itemGen) {
						Progress.SendMessage("Copying logo...\r\n", false);
						File.Copy(sFld, destfld, true);
						UpdateProgress();
					}
				}
			}

			// Copy favicon file
			sFld = Project.FavIcon;
			if (!string.IsNullOrEmpty(sFld)) {
				// An empty destination folder is passed to CopyFileToDest, unlike the css and logo
				// copies, which resolve a folder id.
				srootfolder = string.Empty;
				if (CopyFileToDest("@favicon", "Copying favicon...", "Copy favicon", sFld, srootfolder, testrun))
					GenMisc++;
			}

			string outfile, sids;

			// Copy language folder
			AGPVars.LanguageFolder = common.LoadRegDefault("LanguageFolder");
			srootfolder = GetFolderByID("_language");
			sids = string.Empty;
			// Multi-language projects generate every listed language; otherwise only the default
			// language file is generated.
			if (Project.MultiLanguage) // No main language (multi-language)
				sids = Project.LanguageFiles;
			else // Has main language
				sids = Project.DefaultLanguageFile;
			// Called with an empty file name to get the destination folder shared by the bulk copy
			// and the template pass.
			outfile = OutDSN(srootfolder, "", testrun);
			GenFolder(AGPVars.LanguageFolder, outfile, testrun);
			// Runs after the folder copy, so a .php file with script code is written over the
			// copied file of the same name.
			GenLanguageTemplate(AGPVars.LanguageFolder, outfile, testrun, "*.php"); // Create language template file
			if (!string.IsNullOrEmpty(sids)) {
				// For example "en,fr" gives two passes, each creating "<ProjVar>.en.xml" or
				// "<ProjVar>.fr.xml" and a locale file for that id; ids are not trimmed, so a
				// space after a comma stays part of the id.
				string[] lang = sids.Split(new char[] { ',' });
				for (int li = 0; li <= lang.Length - 1; li++) {
					string sid = lang[li]; // Language ID
					// Only the file name of the resolved language file is kept, then recombined
					// with the language folder to form the template path passed below.
					sFld = Path.GetFileName(GetLanguageFile(AGPVars.LanguageFolder, sid, "")); // Language file
					string projvar = Project.ProjVar + "." + sid + ".xml"; // project var
					// UseJson is false, so this call writes XML; IsMultiLanguage decides whether
					// phrases are looked up in Project.Language before falling back to object
					// properties.
					if (CreateLangFile(sid, "@lang_" + projvar, "Creating language file " + projvar + "...", "Create language file", AGPVars.LanguageFolder + "\\" + sFld, srootfolder, projvar, testrun, Project.MultiLanguage, false))
						GenMisc++;
					// Adds nothing when Project.Locales holds no locale with this id.
					if (CreateLocaleFile(sid, testrun))
						GenMisc++;
				}
			}
	
			return GenMisc;
		}

		// genfolder
		private void GenFolder(string infolder, string outfolder, bool testrun, string pattern = "*") {
			// Copies top-level files only, since GetFiles does not recurse; each file becomes an
			// item keyed "@" plus its name, and a missing source folder returns at once.
			DirectoryInfo di = new DirectoryInfo(infolder);
			if (!di.Exists) return;
			FileInfo[] fi = di.GetFiles(pattern);
			foreach (FileInfo i in fi) {
				string fileName = i.Name;
				string itemId = "@" + fileName;
				CopyFileToDest(itemId, "Copying " + fileName + "...", "Copy " + fileName,
					Path.Combine(infolder, fileName), outfolder, testrun);
			}
		}

		// genlanguagetemplate
		private void GenLanguageTemplate(string infolder, string outfolder, bool testrun, string pattern="*") {
			// Nothing is registered here, so the template files get no control item of their own;
			// ItemGen is read from any "@"+name item, such as one added by GenFolder.
			DirectoryInfo di = new DirectoryInfo(infolder);
			if (!di.Exists) return;
			FileInfo[] fi = di.GetFiles(pattern);
			foreach (FileInfo i in fi) {
				string fileName = i.Name;
				string itemId = "@" + fileName;
				bool itemGen = true;
				if (Project.ControlList.ItemExist(itemId))
					itemGen = Project.ControlList.Item(itemId).ItemGen;
				string[] sa;
				// The segments before and after the first dot pick the script item, for example
				// "english.php" gives "english" and "php", and "a.b.php" gives "a" and "b".
				sa = fileName.Split(new char[] { '.' });
						if (sa.Length >= 2 & itemGen && !testrun) {
							// A missing script item or empty script code writes nothing, leaving
							// the copied file in place.
							string sPHP = Project.ScriptItem("Server", "Language", sa[0], "", sa[1], "")?.ScriptCode ?? "";
							if (!string.IsNullOrEmpty(sPHP))
								SaveDataToFile(Path.Combine(outfolder, fileName), sPHP, false);
						}
			}
		}

		// Get available locale id's as csv string
		public string GetLocales() {
			// Ids are joined in list order, for example "en-US,fr-FR"; an empty list gives an
			// empty string.
			return string.Join(",", Project.Locales.Select(l => l.Id).ToArray());
		}

		// Delete locale
		public bool DeleteLocale(string localeId) {
			if (string.IsNullOrEmpty(localeId))
				return false;
			// Ids match case-insensitively, and only the first match is removed; an empty id or no
			// match returns false.
			var item = Project.Locales.Find(p => p.Id.ToLowerInvariant() == localeId.ToLowerInvariant());
			if (item != null) {
				return Project.Locales.Remove(item);
			}
			return false;
		}

		// Load locale as Json string
		public string LoadLocale(string localeId) {
			string json;
			if (string.IsNullOrEmpty(localeId))
				return string.Empty;
			var locale = Project.Locales.Find(p => p.Id.ToLowerInvariant() == localeId.ToLowerInvariant());
			if (locale != null) {
				try {
					// A serialization error is stored in ProjErr and returns an empty string, the
					// same result as an unknown id, so CreateLocaleFile cannot tell the two apart.
					json = JsonConvert.SerializeObject(locale.ToJson());
				} catch (System.Exception ex) {
					Project.ProjErr = ex.Message;
					json = string.Empty;
				}
			} else {
				json = string.Empty;
			}
			return json;
		}

		// Save locale
		public bool SaveLocale(string localeId, string json) {
			if (string.IsNullOrEmpty(localeId) || string.IsNullOrEmpty(json))
				return false;
			try {
				// Parsing happens before the lookup, so malformed JSON fails without adding a new
				// locale.
				var obj = JObject.Parse(json);
				var locale = Project.Locales.Find(p => p.Id.ToLowerInvariant() == localeId.ToLowerInvariant());
				if (locale == null) {
					locale = new AGPLocale();
					// A new locale keeps the caller's casing of the id, while later lookups ignore
					// case.
					locale.Id = localeId;
					Project.Locales.Add(locale);
				}
				// Properties are applied in order, and each value is cast to JValue; a nested
				// object or array throws, leaving earlier properties set, and any newly added
				// locale stays in the list.
				foreach (KeyValuePair<string, JToken> kv in obj) {
					locale.SetProperty(kv.Key, (JValue)kv.Value);
				}
			} catch (System.Exception ex) {
				Project.ProjErr = ex.Message;
				return false;
			}
			return true;
		}

		// ew_PROJFILE: Create configuration file
		private bool CreateConfigFile(string outfile) {
			// Writes one "configuration" root holding a single project element with one table
			// child per loaded table; only an empty path returns false, and errors from Save
			// propagate to the caller.
			if (!string.IsNullOrEmpty(outfile)) {

				// Create xml file
				XmlDocument xmldoc = new XmlDocument();
				System.Xml.XmlDeclaration docNode = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
				XmlElement root = xmldoc.DocumentElement;
				// DocumentElement is still null on the new document, so the declaration becomes
				// the first node and the root appended below follows it.
				xmldoc.InsertBefore(docNode, root);

				// Create root node
				XmlElement rootNode = xmldoc.CreateElement(string.Empty, "configuration", string.Empty);
				// Date is zero-padded as yyyy/MM/dd, whereas the language file's date is not
				// padded.
				rootNode.SetAttribute("date", common.ZeroPad(DateTime.Now.Year, 4) + "/" + common.ZeroPad(DateTime.Now.Month, 2) + "/" + common.ZeroPad(DateTime.Now.Day, 2));
				rootNode.SetAttribute("author", "pelbeDex Technology Ltd.");
				xmldoc.AppendChild(rootNode);

				// Create project node
				string projid = Project.ProjID;
				string relatedproject = Project.AppRelatedProject;
				string relatedid = string.Empty;
				XmlElement projNode;
				// The related project's ProjID is read only when the file exists and its root
				// element is "project"; load or parse errors are swallowed, so the relatedid
				// attribute is simply left out.
				if (!string.IsNullOrEmpty(relatedproject)) {
					// Load related project
					if (File.Exists(relatedproject)) {
						XmlDocument relatedDoc = new XmlDocument();
						try {
							relatedDoc.Load(relatedproject);
							XmlElement docRoot = relatedDoc.DocumentElement;
							if (docRoot.Name?.ToLowerInvariant() == "project")
								relatedid = common.GetNodeAtt(docRoot, "ProjID");
						} catch (Exception) {
						}
					}
				}
				projNode = xmldoc.CreateElement(string.Empty, "project", string.Empty);
				projNode.SetAttribute("id", projid);
				projNode.SetAttribute("file", AGPVars.ProjectFileName);
				projNode.SetAttribute("name", Project.ProjVar);
				projNode.SetAttribute("product", AGPVars.ProductName);
				projNode.SetAttribute("version", AGPVars.ProductVersion);
				string datetime = common.ZeroPad(DateTime.Now.Year, 4) + "/" + common.ZeroPad(DateTime.Now.Month, 2) + "/" + common.ZeroPad(DateTime.Now.Day, 2) +
					" " + common.ZeroPad(DateTime.Now.Hour, 2) + ":" + common.ZeroPad(DateTime.Now.Minute, 2) + ":" + common.ZeroPad(DateTime.Now.Second, 2);
				projNode.SetAttribute("datetime", datetime);
				projNode.SetAttribute("languagefolder", GetFolderByID("_language"));
				string userlevelsettings = Project.DB.SecDefault;
				// An anonymous level -2 entry is put in front of the project's default security
				// list, separated by ";"; for example "0,\"Default\",0" becomes
				// "-2,\"Anonymous\",0;0,\"Default\",0".
				userlevelsettings = "-2,\"Anonymous\",0;" + userlevelsettings;
				projNode.SetAttribute("userlevel", userlevelsettings);
				if (!string.IsNullOrEmpty(relatedid))
					projNode.SetAttribute("relatedid", relatedid);
				rootNode.AppendChild(projNode);

				// Create table nodes
				foreach (AGPTable tbl in Project.DB._Tables) {
					// Unloaded tables are skipped here, the same filter the language file uses.
					if (!tbl.TblLoaded)
						continue;
					XmlElement tableNode = xmldoc.CreateElement(string.Empty, "table", string.Empty);
					tableNode.SetAttribute("id", tbl.TblVar);
					tableNode.SetAttribute("name", tbl.TblName);
					tableNode.SetAttribute("caption", tbl.TblCaption);
					userlevelsettings = tbl.TblSecurity;
					// Table lists get the same anonymous prefix, but with the table's own
					// TblAnonymous value as its third part.
					userlevelsettings = "-2,\"Anonymous\"," + System.Convert.ToString(tbl.TblAnonymous) + ";" + userlevelsettings;
					tableNode.SetAttribute("userlevel", userlevelsettings);
					tableNode.SetAttribute("priv", tbl.TblUserLevelPriv ? "1" : "0");
					projNode.AppendChild(tableNode);
				}

				// Save to file
				xmldoc.Save(outfile);
				return true;
			} else {
				return false;
			}
		}

		// ew_LANGUAGE: Create language file
		private bool CreateLangFile(string LangId, string ItemId, string ItemMsg,
			string ItemRemark, string infile, string outfolder, string outfile, bool testrun, bool IsMultiLanguage, bool UseJson) {

			// in file (from bundle)
			if (string.IsNullOrEmpty(infile) || !File.Exists(infile)) // Check template file
				return false;

			// out file
			string sFileName = outfile;
			// The template file is only checked for existence and is not read; the phrases come
			// from project objects and Project.Language.
			string OutFile = OutDSN(outfolder, sFileName, testrun);

			// Test run
			if (testrun) {
				// The test run registers the item and reports success before any XML is built.
				Project.ControlList.Add(ItemId, sFileName, true, ItemRemark);
				Project.ControlList.Item(ItemId).ItemHasHeaderFooter = false;
				return true;
			}

			// Convert
			bool itemGen = true;
			// A missing item defaults to generating, as in GenMisc.
			if (Project.ControlList.ItemExist(ItemId))
				itemGen = Project.ControlList.Item(ItemId).ItemGen;
			if (itemGen) {
				Progress.SendMessage(ItemMsg + "\r\n", false);
				XmlDocument xmldoc = null;
				try {
					xmldoc = new XmlDocument();
					xmldoc.AppendChild(xmldoc.CreateElement("ew-language"));
					XmlElement root = xmldoc.DocumentElement;
					string id = LangId; // Language ID
					// Date parts are not padded, for example month 3 is written as "3".
					root.SetAttribute("date", DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.Day.ToString());
					root.SetAttribute("id", id);
					root.SetAttribute("author", "pelbeDex Technology Limited");

					// Save project attribute
					XmlNode pnode = xmldoc.CreateElement("project");
					root.AppendChild(pnode);
					// The setting holds a comma list of property names; each name is first looked
					// up as a current-language phrase when multi-language, then read by reflection
					// from AGPVars.PROJ using the exact, case-sensitive name, and empty results
					// are left out.
					string attributes = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "LanguageProjectAttributes");
					if (!string.IsNullOrEmpty(attributes)) {
						string[] att = attributes.Split(new char[] { ',' });
						foreach (string attid_ in att) {
							string attid = attid_.Trim();
							string attvalue = string.Empty;
							if (IsMultiLanguage)
								attvalue = Project.Language.GetProjectPhrase(id, attid); // Get from current language
							if (string.IsNullOrEmpty(attvalue)) { // Get from project
								System.Reflection.PropertyInfo fi = AGPVars.PROJ.GetType().GetProperty(attid);
								if (fi != null) // Found property
									attvalue = fi.GetValue(AGPVars.PROJ, null)?.ToString() ?? string.Empty;
							}
							if (!string.IsNullOrEmpty(attvalue)) { // Output
								XmlNode anode = xmldoc.CreateElement("phrase");
								pnode.AppendChild(anode);
								((XmlElement)anode).SetAttribute("id", attid.ToLowerInvariant());
								((XmlElement)anode).SetAttribute("value", attvalue);
							}
						}
					}

					// Save menu attributes
					attributes = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "LanguageMenuAttributes");
					if (!string.IsNullOrEmpty(attributes)) {
						string[] att = attributes.Split(new char[] { ',' });
						// Menus are indexed from 1 to MenuCount inclusive, and each menu element
						// is written even when none of its attributes yields a value.
						for (int i = 1; i <= Project.MenuCount; i++) {
							AGPMenu mnu = Project.MenuItem(i);
							XmlNode mnode = xmldoc.CreateElement("menu");
							((XmlElement)mnode).SetAttribute("id", (mnu.MenuId).ToString());
							pnode.AppendChild(mnode);
							foreach (string attid_ in att) {
								string attid = attid_.Trim();
								string attvalue = string.Empty;
								if (IsMultiLanguage)
									attvalue = Project.Language.GetMenuPhrase(id, (mnu.MenuId).ToString(), attid); // Get from current language
								if (string.IsNullOrEmpty(attvalue)) { // Get from menu
									System.Reflection.PropertyInfo fi = mnu.GetType().GetProperty(attid);
									if (fi != null) // Found property
										attvalue = fi.GetValue(mnu, null)?.ToString() ?? string.Empty;
								}
								if (!string.IsNullOrEmpty(attvalue)) { // Output
									XmlNode anode = xmldoc.CreateElement("phrase");
									mnode.AppendChild(anode);
									((XmlElement)anode).SetAttribute("id", attid.ToLowerInvariant());
									((XmlElement)anode).SetAttribute("value", attvalue);
								}
							}
						}
					}

					// Save table attributes
					string tbl_attributes = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "LanguageTableAttributes");
					string fld_attributes = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "LanguageFieldAttributes");
					string chart_attributes = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "LanguageChartAttributes");
					// Charts and fields are nested inside this check, so an empty table attribute
					// list also suppresses all chart and field phrases.
					if (!string.IsNullOrEmpty(tbl_attributes)) {
						string[] att = tbl_attributes.Split(new char[] { ',' });
						foreach (AGPTable tbl in Project.DB._Tables) {
							if (!tbl.TblLoaded)
								continue;
							XmlNode tnode = xmldoc.CreateElement("table");
							string tblVar = tbl.TblVar;
							((XmlElement)tnode).SetAttribute("id", tblVar.ToLowerInvariant());
							pnode.AppendChild(tnode);
							foreach (string attid_ in att) {
								string attid = attid_.Trim();
								string attvalue = string.Empty;
								// Page captions are pipe-separated and numbered from 1; for
								// example "List|Edit" gives phrases tblpagecaption1 and
								// tblpagecaption2, and RemoveEmptyEntries makes "A||B" number as 1
								// and 2.
								if (attid.ToLowerInvariant() == "tblpagecaptions") { // Table page captions
									if (!string.IsNullOrEmpty(tbl.TblPageCaptions)) {
										var tblPageCaptions = tbl.TblPageCaptions.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
										for (int ip = 0; ip < tblPageCaptions.Length; ip++) {
											string attid2 = "TblPageCaption" + System.Convert.ToString(ip + 1);
											attvalue = string.Empty;
											if (IsMultiLanguage)
												attvalue = Project.Language.GetTablePhrase(id, tbl.TblName, attid2); // Get from current language
											if (string.IsNullOrEmpty(attvalue))
												attvalue = AGPVars.doublequote(tblPageCaptions[ip]);
											if (!string.IsNullOrEmpty(attvalue)) { // Output
												XmlNode anode = xmldoc.CreateElement("phrase");
												tnode.AppendChild(anode);
												((XmlElement)anode).SetAttribute("id", attid2.ToLowerInvariant());
												((XmlElement)anode).SetAttribute("value", attvalue);
											}
										}
									}
								} else { // Others
									if (IsMultiLanguage)
										attvalue = Project.Language.GetTablePhrase(id, tbl.TblName, attid); // Get from current language
									if (string.IsNullOrEmpty(attvalue)) { // Get from table
										System.Reflection.PropertyInfo fi = tbl.GetType().GetProperty(attid);
										if (fi != null) // Found property
											attvalue = fi.GetValue(tbl, null)?.ToString() ?? string.Empty;
									}
									if (!string.IsNullOrEmpty(attvalue)) { // Output
										XmlNode anode = xmldoc.CreateElement("phrase");
										tnode.AppendChild(anode);
										((XmlElement)anode).SetAttribute("id", attid.ToLowerInvariant());
										((XmlElement)anode).SetAttribute("value", attvalue);
									}
								}
							}

							// Save chart attributes
							if (!string.IsNullOrEmpty(chart_attributes)) {
								string[] chart_att = chart_attributes.Split(new char[] { ',' });
								foreach (AGPChart chartObj in tbl._Charts) {
									XmlNode chnode = xmldoc.CreateElement("chart");
									((XmlElement)chnode).SetAttribute("id", chartObj.ChartVar.ToLowerInvariant());
									tnode.AppendChild(chnode);
									foreach (string attid_ in chart_att) {
										string attid = attid_.Trim();
										string attvalue = string.Empty;
										if (IsMultiLanguage)
											attvalue = Project.Language.GetChartPhrase(id, tbl.TblName, chartObj.ChartName, attid); // Get from current language
										if (string.IsNullOrEmpty(attvalue)) { // Get from chart
											System.Reflection.PropertyInfo fi = chartObj.GetType().GetProperty(attid);
											if (fi != null) // Found property
												attvalue = fi.GetValue(chartObj, null)?.ToString() ?? string.Empty;
										}
										if (!string.IsNullOrEmpty(attvalue)) { // Output
											XmlNode anode = xmldoc.CreateElement("phrase");
											chnode.AppendChild(anode);
											((XmlElement)anode).SetAttribute("id", attid.ToLowerInvariant());
											((XmlElement)anode).SetAttribute("value", attvalue);
										}
									}
								}
							}

							// Save field attributes
							if (!string.IsNullOrEmpty(fld_attributes)) {
								string[] fld_att = fld_attributes.Split(new char[] { ',' });
								foreach (AGPField fldObj in tbl._Fields) {
									XmlNode fnode = xmldoc.CreateElement("field");
									((XmlElement)fnode).SetAttribute("id", fldObj.FldParm.ToLowerInvariant());
									tnode.AppendChild(fnode);
									foreach (string attid_ in fld_att) {
										string attid = attid_.Trim();
										string attvalue  = string.Empty;
										string attvalue2 = string.Empty;
										// Tag values are "value,caption" pairs separated by "|"; a
										// pair with fewer than two parts is skipped, but the index
										// t still advances, so numbering follows the original
										// position.
										if (attid.ToLowerInvariant() == "fldtagvalues") { // Field tag values
											if (!string.IsNullOrEmpty(fldObj.FldTagValues)) {
												var fldTagValues = fldObj.FldTagValues.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
												for (int t = 0; t < fldTagValues.Length; t++) {
													string[] Tags = fldTagValues[t].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
													if (Tags.Length >= 2) {
														// JSON mode collects every pair into one value, for
														// example "a,Apple|b,Banana" becomes
														// [["a","Apple"],["b","Banana"]], and only the
														// caption is looked up for translation.
														if (UseJson) { // Serialize in JSON
															string attid2 = "FldTagValue" + System.Convert.ToString(t + 1);
															if (!string.IsNullOrEmpty(attvalue2))
																attvalue2 += ",";
															string tagvalue = AGPVars.doublequote(Tags[0]); // tag value is not translatable
															attvalue = string.Empty; // tag caption
															if (IsMultiLanguage)
																attvalue = Project.Language.GetFieldPhrase(id, tbl.TblName, fldObj.FldName, attid2); // Get from current language
															if (string.IsNullOrEmpty(attvalue))
																attvalue = AGPVars.doublequote(Tags[1]);
															attvalue2 += "[\"" + tagvalue + "\",\"" + attvalue + "\"]";
														} else { // Save as phrase elements (not recommended, use for backward compatibility only)
															string attid2 = "FldTagValue" + System.Convert.ToString(t + 1); // tag value
															attvalue = AGPVars.doublequote(Tags[0]); // tag value is not translatable
															XmlNode anode = xmldoc.CreateElement("phrase");
															fnode.AppendChild(anode);
															((XmlElement)anode).SetAttribute("id", attid2.ToLowerInvariant());
															((XmlElement)anode).SetAttribute("value", attvalue);
															attid2 = "FldTagCaption" + System.Convert.ToString(t + 1); // tag caption
															attvalue = string.Empty;
															if (IsMultiLanguage)
																attvalue = Project.Language.GetFieldPhrase(id, tbl.TblName, fldObj.FldName, attid2); // Get from current language
															if (string.IsNullOrEmpty(attvalue))
																attvalue = AGPVars.doublequote(Tags[1]);
															anode = xmldoc.CreateElement("phrase");
															fnode.AppendChild(anode);
															((XmlElement)anode).SetAttribute("id", attid2.ToLowerInvariant());
															((XmlElement)anode).SetAttribute("value", attvalue);
														}
													}
												}
												// The combined phrase keeps the mixed-case id
												// "FldTagValues", which SaveLangToJson later turns
												// into the key "tagValues".
												if (UseJson && !string.IsNullOrEmpty(attvalue2)) {
													attvalue2 = "[" + attvalue2 + "]";
													XmlNode anode = xmldoc.CreateElement("phrase");
													fnode.AppendChild(anode);
													((XmlElement)anode).SetAttribute("id", "FldTagValues");
													((XmlElement)anode).SetAttribute("value", attvalue2);
												}
											}
										} else { // Others
											if (IsMultiLanguage)
												attvalue = Project.Language.GetFieldPhrase(id, tbl.TblName, fldObj.FldName, attid); // Get from current language
											if (string.IsNullOrEmpty(attvalue)) { // Get from field
												System.Reflection.PropertyInfo fi = fldObj.GetType().GetProperty(attid);
												if (fi != null) // Found property
													attvalue = fi.GetValue(fldObj, null)?.ToString() ?? string.Empty;
											}
											if (!string.IsNullOrEmpty(attvalue)) { // Output
												XmlNode anode = xmldoc.CreateElement("phrase");
												fnode.AppendChild(anode);
												((XmlElement)anode).SetAttribute("id", attid.ToLowerInvariant());
												((XmlElement)anode).SetAttribute("value", attvalue);
											}
										}
									}
								}
							}
						}
					}

					// Save file
					common.ForceFolder(Path.GetDirectoryName(OutFile));
					// The XML tree is the intermediate form in both modes; the JSON path converts
					// it instead of saving it.
					if (UseJson) {
						SaveLangToJson(OutFile, xmldoc);
					} else {
						xmldoc.Save(OutFile);
					}
					UpdateProgress();
				} catch (Exception ex) {
					// Any failure, including one rethrown by SaveLangToJson, is reported through
					// Progress and returns false.
					Progress.SendMessage("Create language file " + outfile + " failed: " + ex.Message + "\r\n", true);
					return false;
				} finally {
					xmldoc = null;
				}
			}
			// Returns itemGen, so an item switched off returns false and is not counted by
			// GenMisc.
			return itemGen;
		}

		// Save language file in Json
		void SaveLangToJson(string langFile, XmlDocument xmldoc) {
			// Builds the JSON by concatenating string pieces: root attributes as "__" keys, global
			// phrases, a "project" object, a "__menu" map and a "__tables" map with captions and
			// fields. Nothing is written unless the root is "ew-language", and errors are stored
			// in ProjErr and rethrown.
			try {
				var objStream = new List<string>();
				XmlElement root = xmldoc.DocumentElement;
				if (root.Name.ToLowerInvariant() == "ew-language") {
					objStream.Add("{ ");
					// Root attributes are joined with no trailing comma, so the ", " added before
					// each global phrase keeps the JSON valid, for example
					// {"__date":"...","__id":"en".
					SaveLangNodeToJson(ref objStream, root, true); // Save root node attributes
					// CreateLangFile writes no global element, so for its documents this loop adds
					// nothing.
					XmlNodeList gnodes = common.SelectNodes(root, "global/phrase");
					foreach (XmlNode pnode in gnodes) {
						string json = LangPhraseToJson(pnode);
						if (!string.IsNullOrEmpty(json)) {
							objStream.Add(", ");
							objStream.Add(json);
						}
					}
					XmlNodeList pnodes = common.SelectNodes(root, "project/phrase");
					objStream.Add(",\r\n");
					objStream.Add("\"project\": {");
					int i = 0;
					foreach (XmlNode pnode in pnodes) {
						string json = LangPhraseToJson(pnode);
						if (!string.IsNullOrEmpty(json)) {
							if (i > 0) objStream.Add(", ");
							i++;
							objStream.Add(json);
						}
					}
					objStream.Add("},\r\n");
					XmlNodeList mnodes = common.SelectNodes(root, "project/menu");
					objStream.Add("\"__menu\": {");
					i = 0;
					foreach (XmlNode mnode in mnodes) {
						string id = common.GetNodeAtt(mnode, "id");
						// Only the first phrase of each menu is used, and a key starting with a
						// digit is prefixed, so menu id "12" becomes "_12".
						XmlNode pnode = common.SelectSingleNode((XmlElement)mnode, "phrase");
						if (pnode != null) {
							string value = common.GetNodeAtt(pnode, "value");
							if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(value)) {
								if (System.Text.RegularExpressions.Regex.IsMatch(id[0].ToString(), "[0-9]")) id = "_" + id; // Add "_" for numeric ID
								if (i > 0) objStream.Add(", ");
								i++;
								objStream.Add("\"" + AGPVars.JsEncode2(id) + "\": \"" + AGPVars.JsEncode2(value) + "\"");
							}
						}
					}
					objStream.Add("},\r\n");
					XmlNodeList tnodes = common.SelectNodes(root, "project/table");
					objStream.Add("\"__tables\": {");
					i = 0;
					foreach (XmlNode tnode in tnodes) {
						string id = common.GetNodeAtt(tnode, "id");
						i++;
						// The table key is its lowercased id, and the caption comes from the
						// table's first phrase whatever its id, so the order of the table
						// attribute setting decides it.
						objStream.Add("\"" + AGPVars.JsEncode2(id) + "\": {");
						XmlNode pnode = common.SelectSingleNode((XmlElement)tnode, "phrase");
						if (pnode != null) {
							string value = common.GetNodeAtt(pnode, "value");
							if (!string.IsNullOrEmpty(value))
								objStream.Add("\"caption\": \"" + AGPVars.JsEncode2(value) + "\", ");
						}
						XmlNodeList fnodes = common.SelectNodes((XmlElement)tnode, "field");
						objStream.Add("\"fields\": {");
						int k = 0;
						foreach (XmlNode fnode in fnodes) {
							string fldId = common.GetNodeAtt(fnode, "id");
							XmlNodeList fpnodes = common.SelectNodes((XmlElement)fnode, "phrase");
							string json = string.Empty;
							foreach (XmlNode fpnode in fpnodes) {
								string phraseId = common.GetNodeAtt(fpnode, "id");
								string value = common.GetNodeAtt(fpnode, "value");
								string pValue = string.Empty;
								if (!string.IsNullOrEmpty(phraseId) && !string.IsNullOrEmpty(value)) {
									// Field phrase ids lose the "fld" prefix and lowercase their
									// next letter, for example "fldcaption" becomes "caption" and
									// "FldTagValues" becomes "tagValues"; phrases without the
									// prefix are dropped.
									if (phraseId.Length > 3 && phraseId.ToLowerInvariant().StartsWith("fld")) {
										pValue = phraseId.Substring(3);
										pValue = pValue.Substring(0, 1).ToLowerInvariant() + pValue.Substring(1);
									} else
										pValue = string.Empty;
									if (!string.IsNullOrEmpty(pValue)) {
										if (!string.IsNullOrEmpty(json)) json += ", ";
										json += "\"" + pValue + "\": \"" + AGPVars.JsEncode2(value) + "\"";
									}
								}
							}
							// A field with no mapped phrases is left out entirely; k counts the
							// fields written so commas appear only between them.
							if (!string.IsNullOrEmpty(json))
								objStream.Add((k++ > 0 ? ", " : string.Empty) + "\"" + AGPVars.JsEncode2(fldId) + "\": {" +
									json + "}");
						}
						objStream.Add("}");
						// A comma follows each table object except the last, found by comparing
						// the running count i with tnodes.Count.
						objStream.Add("}" + (i < tnodes.Count ? "," : string.Empty) + "\r\n");
					}
					objStream.Add("}\r\n");
					objStream.Add("}\r\n");
					// Overwrites the file as UTF-8 with a byte order mark.
					using (var objStreamWriter = new StreamWriter(langFile, false, new System.Text.UTF8Encoding(true))) {
						objStreamWriter.Write(string.Concat(objStream.ToArray()));
					}
				}
			} catch (Exception ex) {
				Project.ProjErr = ex.Message;
				throw;
			}
		}

		// Write language file attributes to Json stream
		private void SaveLangNodeToJson(ref List<string> objStream, XmlNode node, bool isRoot = false) {
			int cnt = node.Attributes.Count;
			int i = 0;
			foreach (XmlAttribute attr in node.Attributes) {
				i++;
				bool isLast = (i == cnt);
				SaveAttributeToJson(ref objStream, attr, isLast, false, isRoot);
			}
		}

		// Write language file attribute to Json stream
		private void SaveAttributeToJson(ref List<string> objStream, XmlAttribute attr, bool isLast, bool valueOnly, bool isRoot = false) {
			string val = attr.Value;
			// The literal strings "true" and "false" are written unquoted as JSON booleans; every
			// other value is quoted and escaped.
			if (val == "true" || val == "false") { // Condition
			} else { // Literal
				val = "\"" + AGPVars.JsEncode2(val) + "\"";
			}
			if (valueOnly) { // Write value only
				objStream.Add(val + (isLast ? "" : ","));
			} else { // Write name and value
				string q = attr.Name;
				// Root attributes get a "__" prefix, for example id becomes "__id", which keeps
				// them apart from phrase keys.
				if (isRoot) q = "__" + q;
				objStream.Add("\"" + AGPVars.JsEncode2(q) + "\":" + val + (isLast ? "" : ","));
			}
		}

		// Write language file phrase to Json stream
		private string LangPhraseToJson(XmlNode node) {
			string id = common.GetNodeAtt(node, "id");
			// A key starting with a digit gets a leading underscore, for example "404" becomes
			// "_404".
			if (System.Text.RegularExpressions.Regex.IsMatch(id[0].ToString(), "[0-9]")) id = "_" + id; // Add "_" for numeric ID
			string value = common.GetNodeAtt(node, "value");
			// An empty id or value returns an empty string, and callers skip it.
			if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(value))
				return "\"" + AGPVars.JsEncode2(id) + "\": \"" + AGPVars.JsEncode2(value) + "\"";
			else
				return string.Empty;
		}

		// Create locale language file
		private bool CreateLocaleFile(string locale, bool testrun, string outfolder = "") {
			if (string.IsNullOrEmpty(locale))
				return false;
			string langFile = locale + ".json";
			// An unknown locale or a load failure returns false before any item is registered, so
			// nothing is listed in the test run.
			string localeJson = LoadLocale(locale);
			if (string.IsNullOrEmpty(localeJson))
				return false;
			string folder = string.IsNullOrEmpty(outfolder) ? GetFolderByID("_locale") : outfolder;
			string outFile = OutDSN(folder, langFile, testrun);
			// The destination folder is created even in the test run.
			common.ForceFolder(Path.GetDirectoryName(outFile));

			// Get Item ID, Remark and Message
			string itemId = "@@locale_" + locale;
			string itemRemark = "Create locale file";
			string itemMsg = "Creating locale file " + langFile + "...";
			if (testrun) {
				Project.ControlList.Add(itemId, langFile, true, itemRemark);
				Project.ControlList.Item(itemId).ItemHasHeaderFooter = false;
				return true;
			}

			// Create file
			bool itemGen = true;
			if (Project.ControlList.ItemExist(itemId))
				itemGen = Project.ControlList.Item(itemId).ItemGen;
			if (itemGen) {
				Progress.SendMessage(itemMsg + "\r\n", false);
				// Any existing file is deleted first, and the stored JSON is reformatted with
				// indentation by deserializing it and serializing it again.
				try {
					if (File.Exists(outFile))
						File.Delete(outFile);
					using (var sw = File.CreateText(outFile)) {
						JsonSerializer json = new JsonSerializer();
						string localeFormatted = JsonConvert.SerializeObject(
							JsonConvert.DeserializeObject(localeJson),
							Newtonsoft.Json.Formatting.Indented);
						sw.Write(localeFormatted);
					}
				} catch (Exception ex) {
					Project.ProjErr = ex.Message;
					return false;
				}
			}
			// Returns true even when the item is switched off, so GenMisc counts the locale either
			// way, unlike CreateLangFile.
			return true;
		}
	}
}
