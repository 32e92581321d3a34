/*
 * Adds project tables from views, custom views and reports, and adds charts, to the in-memory
 * database model. It copies settings between tables, fields and charts by reflection, pushes new
 * charts and fields into extensions whose XML definition declares matching attributes, unloads the
 * model, and runs schema checks. Errors are reported through Project.ProjErr rather than
 * exceptions, and most public methods clear it on success. After a table or chart is added, the
 * code registers it with extensions, then calls SyncMenu and CheckTblVar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace DORLERO
{
	public partial class AGP
	{
		/// <summary>
		/// Registers an existing chart with each extension whose XML file declares chart-level
		/// attributes, via AddExtendedChart. It returns silently if no database is loaded, or if
		/// the table is missing, not loaded, or has no such chart.
		/// </summary>
		private void AddChartToExtensions(string sTableName, string sChartName)
		{
			if (this.DBCnt == 0)
			{
				return;
			}
			AGPTable table = this.Project.DB.TableItem(sTableName);
			if (table == null)
			{
				return;
			}
			if (!table.TblLoaded)
			{
				return;
			}
			AGPChart chart = table.ChartItem(sChartName);
			if (chart == null)
			{
				return;
			}
			foreach (AGPExtension extension in this.Project._Extensions)
			{
				// Extensions without an XML definition have no attributes to extend, so they are
				// skipped.
				if (string.IsNullOrEmpty(extension.XmlFile))
				{
					continue;
				}
				string xmlFile = common.CombinePath(extension.Folder, extension.XmlFile);
				// Any failure to load or query one extension's XML is swallowed, so only that
				// extension is skipped and the loop goes on with the rest.
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(xmlFile);
					XmlElement documentElement = xmlDocument.DocumentElement;
					if (common.SelectSingleNode(documentElement, "//Project/Database/Table/Chart") == null)
					{
						continue;
					}
					this.AddExtendedChart(extension.Name, sTableName, sChartName, documentElement);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// After a chart copy, creates the new chart in each extension that already holds the old
		/// chart. It then copies every chart attribute declared in that extension's XML from the
		/// old extension chart to the new one. Both charts must already exist in the main table, so
		/// CopyChart adds the new chart before calling this.
		/// </summary>
		public void CopyChartToExtensions(string sTableName, string sOldChartName, string sNewChartName)
		{
			if (this.DBCnt == 0)
			{
				return;
			}
			AGPTable table = this.Project.DB.TableItem(sTableName);
			if (table == null)
			{
				return;
			}
			if (!table.TblLoaded)
			{
				return;
			}
			AGPChart oldChart = table.ChartItem(sOldChartName);
			if (oldChart == null)
			{
				return;
			}
			AGPChart newChart = table.ChartItem(sNewChartName);
			if (newChart == null)
			{
				return;
			}
			foreach (AGPExtension extension in this.Project._Extensions)
			{
				if (string.IsNullOrEmpty(extension.XmlFile))
				{
					continue;
				}
				string xmlFile = common.CombinePath(extension.Folder, extension.XmlFile);
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(xmlFile);
					XmlElement documentElement = xmlDocument.DocumentElement;
					// The extension's own model must contain the table, because the extension
					// table is fetched from it on the next line without a null check.
					if (common.SelectSingleNode(documentElement, "//Project/Database/Table/Chart") == null || !extension.PROJ.DB.TableExist(sTableName))
					{
						continue;
					}
					AGPExtTable extTable = extension.PROJ.DB.TableItem(sTableName);
					if (!extTable.ChartExist(sOldChartName))
					{
						continue;
					}
					// If the extension refuses the new chart, no attribute values are copied into
					// it.
					if (!this.AddExtendedChart(extension.Name, sTableName, sNewChartName, documentElement))
					{
						continue;
					}
					AGPExtChart oldExtChart = extTable.ChartItem(sOldChartName);
					AGPExtChart newExtChart = extTable.ChartItem(sNewChartName);
					// The attribute names listed in the XML decide which values are carried over.
					// Each value is read with its declared type from the old chart and written
					// into the new chart's Properties by reference.
					XmlNodeList xmlNodeList = common.SelectNodes(documentElement, "//Project/Database/Table/Chart/Attribute");
					foreach (XmlNode item in xmlNodeList)
					{
						string nodeAtt = common.GetNodeAtt(item, "name");
						object property = oldExtChart.ExtProperties.GetProperty(oldExtChart.Properties, nodeAtt);
						string propertyType = oldExtChart.ExtProperties.GetPropertyType(oldExtChart.Properties, nodeAtt, extension.Name, "//Project/Database/Table/Chart/Attribute");
						newExtChart.ExtProperties.SetProperty(ref newExtChart.Properties, nodeAtt, propertyType, property);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Field counterpart of AddChartToExtensions: it passes the field to AddExtendedField for
		/// every extension whose XML declares field-level attributes. The same silent early returns
		/// and per-extension exception swallowing apply.
		/// </summary>
		private void AddFieldToExtensions(string sTableName, string sFieldName)
		{
			if (this.DBCnt == 0)
			{
				return;
			}
			AGPTable table = this.Project.DB.TableItem(sTableName);
			if (table == null)
			{
				return;
			}
			if (!table.TblLoaded)
			{
				return;
			}
			AGPField field = table.FieldItem(sFieldName);
			if (field == null)
			{
				return;
			}
			foreach (AGPExtension extension in this.Project._Extensions)
			{
				if (string.IsNullOrEmpty(extension.XmlFile))
				{
					continue;
				}
				string xmlFile = common.CombinePath(extension.Folder, extension.XmlFile);
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(xmlFile);
					XmlElement documentElement = xmlDocument.DocumentElement;
					if (common.SelectSingleNode(documentElement, "//Project/Database/Table/Field") == null)
					{
						continue;
					}
					this.AddExtendedField(extension.Name, sTableName, sFieldName, documentElement);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Creates a custom view named sTableName from sSQL by passing all current connection
		/// settings to DB.LoadCustomView. It fails with ProjErr if no database is loaded or the
		/// name is already taken.
		/// </summary>
		public void LoadCustomView(string sTableName, string sSQL, bool bCopyFields)
		{
			if (this.DBCnt == 0)
			{
				this.Project.ProjErr = "Database not loaded.";
				return;
			}
			if (this.Project.DB.TableExist(sTableName))
			{
				this.Project.ProjErr = "Table/View " + sTableName + " already exists.";
				return;
			}
			this.Progress.ShowStatus2("Loading " + sTableName + ". Please wait...");
			// Lets the status text paint before the blocking load runs.
			Application.DoEvents();
			int rc = this.Project.DB.LoadCustomView(this.Project.DB.DBName, this.Project.DB.DBType, this.Project.DB.DBPath, this.Project.DB.DBPhyPath, this.Project.DB.DBUseServerMapPath, this.Project.DB.DBConnstr, this.Project.DB.DBSchema, this.Project.DB.DBHost, this.Project.DB.DBPort, this.Project.DB.DBUID, this.Project.DB.DBPwd, this.Project.DB.DBSID, this.Project.DB.DBConnectionMethod, this.Project.DB.DBURL, this.Project.DB.DBEncoding, sTableName, sSQL);
			this.Progress.CloseStatus();
			// A non-zero result keeps any error message the loader already set, and falls back to
			// a generic one only when none was set.
			if (rc != 0)
			{
				if (string.IsNullOrEmpty(this.Project.ProjErr))
				{
					this.Project.ProjErr = "Load custom view failed.";
				}
				return;
			}
			AGPTable table = this.Project.DB.TableItem(sTableName);
			// Fields that have a source expression but no resolved source table or field get it
			// parsed by LoadSourceNames, so the copy step below can find them.
			foreach (AGPField field in table._Fields)
			{
				if (!string.IsNullOrEmpty(field.FldSourceName) && (string.IsNullOrEmpty(field.FldSourceTable) || string.IsNullOrEmpty(field.FldSourceField)))
				{
					this.LoadSourceNames(table.TblName, field.FldName);
				}
			}
			if (bCopyFields)
			{
				// Only fields whose source resolved to both a table and a field get settings
				// copied. The exception list is honoured and phrases are not copied.
				foreach (AGPField field in table._Fields)
				{
					if (!string.IsNullOrEmpty(field.FldSourceTable) && !string.IsNullOrEmpty(field.FldSourceField))
					{
						this._CopyFieldSettings(field.FldSourceTable, field.FldSourceField, table.TblName, field.FldName, true, false);
					}
				}
			}
			this.AddTableToExtensions(sTableName);
			this.SyncMenu();
			this.CheckTblVar(false);
			this.Project.ProjErr = string.Empty;
		}

		/// <summary>
		/// Loads a database view through LoadTable and stops if that set ProjErr or produced no
		/// table. With bCopyFields, sSQL is used to find each field's source so its settings can be
		/// copied, and the source information is then cleared so the table behaves as a plain view.
		/// </summary>
		public void LoadView(string sViewName, string sSQL, bool bCopyFields)
		{
			if (this.DBCnt == 0)
			{
				this.Project.ProjErr = "Database not loaded.";
				return;
			}
			this.LoadTable(sViewName);
			if (!string.IsNullOrEmpty(this.Project.ProjErr))
			{
				return;
			}
			if (!this.Project.DB.TableExist(sViewName))
			{
				return;
			}
			AGPTable table = this.Project.DB.TableItem(sViewName);
			// A table loaded without a type is treated as a view.
			if (string.IsNullOrEmpty(table.TblType))
			{
				table.TblType = "VIEW";
			}
			if (bCopyFields)
			{
				// TblSQL keeps the SQL, but TblCustomSQL is set only long enough for
				// ParseCustomSql to work from it, and is emptied again after the field loop.
				table.TblSQL = sSQL;
				table.TblCustomSQL = sSQL;
				table.ParseCustomSql();
				foreach (AGPField field in table._Fields)
				{
					if (!string.IsNullOrEmpty(field.FldSourceTable) && !string.IsNullOrEmpty(field.FldSourceField))
					{
						this._CopyFieldSettings(field.FldSourceTable, field.FldSourceField, table.TblName, field.FldName, true, false);
					}
					// Source links are cleared after the copy so the view's fields no longer point
					// at other tables.
					field.FldAlias = false;
					field.FldSourceName = string.Empty;
					field.FldSourceTable = string.Empty;
					field.FldSourceField = string.Empty;
				}
				table.TblCustomSQL = string.Empty;
			}
		}

		/// <summary>
		/// Replaces a custom view with the real database view named TargetName while keeping the
		/// custom view's table object and its settings. It returns false, usually with ProjErr set,
		/// if either name is empty, the source is not an error-free CUSTOMVIEW, the view cannot be
		/// loaded, or the field sets differ.
		/// </summary>
		public bool ChangeCustomViewToView(string SourceName, string TargetName)
		{
			if (string.IsNullOrEmpty(SourceName) || string.IsNullOrEmpty(TargetName))
			{
				return false;
			}
			if (!this.Project.DB.TableExist(SourceName))
			{
				return false;
			}
			AGPTable customView = this.Project.DB.TableItem(SourceName);
			if (customView.TblType != "CUSTOMVIEW")
			{
				this.Project.ProjErr = "Source table is not a custom view.";
				return false;
			}
			if (!string.IsNullOrEmpty(customView.TblCustomError))
			{
				this.Project.ProjErr = "Custom view has error.";
				return false;
			}
			// The target's schema is loaded into a separate temporary database that holds only
			// TargetName. CustomViewSchema is reset to null on each return path below.
			this.Project.CustomViewSchema = new AGPDatabase();
			this.Project.CustomViewSchema.DBLoadSchema = true;
			int rc = this.Project.CustomViewSchema.LoadDb(this.Project.DB.DBName, this.Project.DB.DBType, this.Project.DB.DBPath, this.Project.DB.DBPhyPath, this.Project.DB.DBUseServerMapPath, this.Project.DB.DBConnstr, this.Project.DB.DBSchema, this.Project.DB.DBHost, this.Project.DB.DBPort, this.Project.DB.DBUID, this.Project.DB.DBPwd, this.Project.DB.DBSID, this.Project.DB.DBConnectionMethod, this.Project.DB.DBURL, this.Project.DB.DBEncoding, TargetName, string.Empty);
			// Exactly one table must come back, namely the requested view.
			if (rc != 0 || this.Project.CustomViewSchema.TableCount != 1)
			{
				this.Project.CustomViewSchema = null;
				this.Project.ProjErr = "Load view failed.";
				return false;
			}
			AGPTable view = this.Project.CustomViewSchema.TableItem(1);
			// The field counts must be equal, and each view field name must exist in the custom
			// view. For example, a view with columns ID and Name matches a custom view with the
			// same two names.
			if (view.FieldCount != customView.FieldCount)
			{
				this.Project.CustomViewSchema = null;
				this.Project.ProjErr = "Fields mismatched.";
				return false;
			}
			foreach (AGPField field in view._Fields)
			{
				if (!customView.FieldExist(field.FldName))
				{
					this.Project.CustomViewSchema = null;
					this.Project.ProjErr = "Fields mismatched.";
					return false;
				}
			}
			// Schema details come from the real view, while the custom view's other settings stay,
			// and source links are dropped because the fields now belong to the view itself.
			foreach (AGPField field in view._Fields)
			{
				if (!customView.FieldExist(field.FldName))
				{
					continue;
				}
				AGPField targetField = customView.FieldItem(field.FldName);
				Dictionary<string, string> dictionary = this.CopyFieldSchema(field, ref targetField, false);
				targetField.FldAlias = false;
				targetField.FldSourceName = string.Empty;
				targetField.FldSourceTable = string.Empty;
				targetField.FldSourceField = string.Empty;
			}
			// The table takes the loaded type and loses its custom SQL, so it is no longer treated
			// as a custom view.
			customView.TblType = view.TblType;
			customView.TblCustomSQL = string.Empty;
			this.Project.CustomViewSchema = null;
			// When the names differ, the table is renamed in the project and TblRptSrc records the
			// database view name.
			if (TargetName != SourceName)
			{
				customView.TblRptSrc = TargetName;
				this.Project.DB.ChangeTable(SourceName, TargetName);
			}
			return true;
		}

		/// <summary>
		/// Public entry point that always copies phrases along with the table settings.
		/// </summary>
		public bool CopyTableSettings(string SourceTable, string TargetTable, bool CopyMasterDetails, bool CopyEvents = false)
		{
			return this._CopyTableSettings(SourceTable, TargetTable, true, CopyMasterDetails, CopyEvents);
		}

		/// <summary>
		/// Copies each public readable table property to a same-named writable property on the
		/// target. Names in TableSyncExceptionList or ending in "_Serialized" are skipped, and null
		/// source values leave the target value unchanged. It returns false only when either table
		/// is missing.
		/// </summary>
		private bool _CopyTableSettings(string SourceTable, string TargetTable, bool CopyPhrase = false, bool CopyMasterDetail = false, bool CopyEvents = false)
		{
			if (!this.Project.DB.TableExist(SourceTable))
			{
				return false;
			}
			AGPTable srcTable = this.Project.DB.TableItem(SourceTable);
			if (!this.Project.DB.TableExist(TargetTable))
			{
				return false;
			}
			AGPTable destTable = this.Project.DB.TableItem(TargetTable);
			// Master/detail links and events are copied before the properties.
			if (CopyMasterDetail)
			{
				this._CopyMasterDetails(srcTable, destTable);
			}
			if (CopyEvents)
			{
				this._CopyEvents(srcTable, destTable);
			}
			PropertyInfo[] properties = srcTable.GetType().GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				if (AGPVars.TableSyncExceptionList.Contains(propertyInfo.Name) || propertyInfo.Name.EndsWith("_Serialized"))
				{
					continue;
				}
				PropertyInfo property = destTable.GetType().GetProperty(propertyInfo.Name);
				if (property != null && property.CanWrite)
				{
					object value = propertyInfo.GetValue(srcTable, null);
					if (value != null)
					{
						property.SetValue(destTable, value, null);
					}
				}
			}
			// Fields are matched by name. When the target lacks a field, _CopyFieldSettings
			// returns false, and that result is ignored, so the field is skipped.
			foreach (AGPField field in srcTable._Fields)
			{
				this._CopyFieldSettings(SourceTable, field.FldName, TargetTable, field.FldName, true, CopyPhrase);
			}
			if (CopyPhrase)
			{
				// New phrases are collected in a separate list and appended afterwards, because
				// adding to TablePhrases while enumerating it would invalidate the enumerator.
				// Phrases are appended without checking for existing target entries.
				List<AGPLanguage.AGTablePhrase> list = new List<AGPLanguage.AGTablePhrase>();
				foreach (AGPLanguage.AGTablePhrase tablePhrase in this.Project.TablePhrases)
				{
					if (!string.IsNullOrEmpty(tablePhrase.Phrase) && tablePhrase.TableName == SourceTable)
					{
						AGPLanguage.AGTablePhrase newPhrase = new AGPLanguage.AGTablePhrase();
						newPhrase.LanguageId = tablePhrase.LanguageId;
						newPhrase.TableName = TargetTable;
						newPhrase.TableAttribute = tablePhrase.TableAttribute;
						newPhrase.Phrase = tablePhrase.Phrase;
						list.Add(newPhrase);
					}
				}
				this.Project.TablePhrases.AddRange(list);
			}
			return true;
		}

		/// <summary>
		/// Duplicates every master/detail link the source table takes part in, with the target in
		/// the source's place. For example, if Orders is master of Items, copying Orders to Orders2
		/// adds Orders2 as master of Items. Links that already exist, or that AddMasterDetail
		/// rejects, are left alone.
		/// </summary>
		private bool _CopyMasterDetails(AGPTable SourceTable, AGPTable TargetTable)
		{
			// FindAll takes a snapshot, so adding links inside the loop does not change the
			// collection being enumerated.
			List<AGPMasterDetail> list = this.Project.MasterDetails.FindAll((AGPMasterDetail md) => md.MasterTable == SourceTable.TblName || md.DetailTable == SourceTable.TblName);
			foreach (AGPMasterDetail item in list)
			{
				if (item.MasterTable == SourceTable.TblName && !this.Project.MasterDetailExist(TargetTable.TblName, item.DetailTable) && this.Project.AddMasterDetail(TargetTable.TblName, item.DetailTable))
				{
					AGPMasterDetail mdn = this.Project.MasterDetailItem(TargetTable.TblName, item.DetailTable);
					this._CopyMasterDetail(item, mdn);
				}
				if (item.DetailTable == SourceTable.TblName && !this.Project.MasterDetailExist(item.MasterTable, TargetTable.TblName) && this.Project.AddMasterDetail(item.MasterTable, TargetTable.TblName))
				{
					AGPMasterDetail mdn = this.Project.MasterDetailItem(item.MasterTable, TargetTable.TblName);
					this._CopyMasterDetail(item, mdn);
				}
			}
			return true;
		}

		/// <summary>
		/// Copies the cascade and integrity flags and appends each master/detail field pair to the
		/// new link.
		/// </summary>
		private bool _CopyMasterDetail(AGPMasterDetail mdo, AGPMasterDetail mdn)
		{
			mdn.CascadeDelete = mdo.CascadeDelete;
			mdn.CascadeUpdate = mdo.CascadeUpdate;
			mdn.EnforceReferentialIntegrity = mdo.EnforceReferentialIntegrity;
			foreach (AGPRelation relation in mdo.Relations)
			{
				mdn.AddRelation(relation.MasterField, relation.DetailField);
			}
			return true;
		}

		/// <summary>
		/// Copies custom scripts whose first-level key is the source table to the target table. A
		/// field-level script, one with a non-empty second key, is copied only when the target has
		/// a field of that name. An existing script with the same keys is reused and its code
		/// overwritten; otherwise one is added first.
		/// </summary>
		private bool _CopyEvents(AGPTable SourceTable, AGPTable TargetTable)
		{
			List<AGPCustomScript> list = this.Project.CustomScripts.FindAll((AGPCustomScript scr) => scr.ScriptL1Key == SourceTable.TblName);
			foreach (AGPCustomScript item in list)
			{
				if (string.IsNullOrEmpty(item.ScriptL2Key) || TargetTable.FieldExist(item.ScriptL2Key))
				{
					AGPCustomScript script = this.Project.ScriptItem(item.ScriptType, item.ScriptCodeType, item.ScriptName, item.ScriptCtrlID, TargetTable.TblName, item.ScriptL2Key);
					if (script == null && this.Project.AddScript(item.ScriptType, item.ScriptCodeType, item.ScriptName, item.ScriptCtrlID, TargetTable.TblName, item.ScriptL2Key))
					{
						script = this.Project.ScriptItem(item.ScriptType, item.ScriptCodeType, item.ScriptName, item.ScriptCtrlID, TargetTable.TblName, item.ScriptL2Key);
					}
					if (script != null)
					{
						script.ScriptCode = item.ScriptCode;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Public entry point: honours the field exception list and also copies template scripts
		/// and phrases.
		/// </summary>
		public bool CopyFieldSettings(string SourceTable, string SourceField, string TargetTable, string TargetField)
		{
			return this._CopyFieldSettings(SourceTable, SourceField, TargetTable, TargetField, true, true);
		}

		/// <summary>
		/// Reflection copy between two fields. It returns false if either table or field is
		/// missing. With bCheckException false, names in FieldSyncExceptionList are copied too,
		/// while "_Serialized" properties are always skipped. Null source values leave the target
		/// value unchanged.
		/// </summary>
		private bool _CopyFieldSettings(string SourceTable, string SourceField, string TargetTable, string TargetField, bool bCheckException = true, bool bCopyPhrase = false)
		{
			if (!this.Project.DB.TableExist(SourceTable))
			{
				return false;
			}
			AGPTable srcTable = this.Project.DB.TableItem(SourceTable);
			if (!srcTable.FieldExist(SourceField))
			{
				return false;
			}
			AGPField srcField = srcTable.FieldItem(SourceField);
			if (!this.Project.DB.TableExist(TargetTable))
			{
				return false;
			}
			AGPTable destTable = this.Project.DB.TableItem(TargetTable);
			if (!destTable.FieldExist(TargetField))
			{
				return false;
			}
			AGPField destField = destTable.FieldItem(TargetField);
			PropertyInfo[] properties = srcField.GetType().GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				bool copyProperty;
				copyProperty = !propertyInfo.Name.EndsWith("_Serialized");
				// The non-short-circuit & on two bools gives the same result as &&, so the
				// exception list is consulted only when the property is still a candidate.
				if (copyProperty & bCheckException)
				{
					copyProperty = !AGPVars.FieldSyncExceptionList.Contains(propertyInfo.Name);
				}
				if (copyProperty)
				{
					PropertyInfo property = destField.GetType().GetProperty(propertyInfo.Name);
					if (property != null && property.CanWrite)
					{
						object value = propertyInfo.GetValue(srcField, null);
						if (value != null)
						{
							property.SetValue(destField, value, null);
						}
					}
				}
			}
			if (bCopyPhrase)
			{
				// Template scripts move together with the phrases, and only when bCopyPhrase is
				// set.
				this._CopyCustomViewEditTag(srcTable, srcField, destTable, destField);
				// New phrases are collected in a separate list and appended afterwards, because
				// adding to FieldPhrases while enumerating it would invalidate the enumerator.
				List<AGPLanguage.AGFieldPhrase> list = new List<AGPLanguage.AGFieldPhrase>();
				foreach (AGPLanguage.AGFieldPhrase fieldPhrase in this.Project.FieldPhrases)
				{
					if (!string.IsNullOrEmpty(fieldPhrase.Phrase) && fieldPhrase.TableName == SourceTable && fieldPhrase.FieldName == SourceField)
					{
						AGPLanguage.AGFieldPhrase newPhrase = new AGPLanguage.AGFieldPhrase();
						newPhrase.LanguageId = fieldPhrase.LanguageId;
						newPhrase.TableName = TargetTable;
						newPhrase.FieldName = TargetField;
						newPhrase.FieldAttribute = fieldPhrase.FieldAttribute;
						newPhrase.Phrase = fieldPhrase.Phrase;
						list.Add(newPhrase);
					}
				}
				this.Project.FieldPhrases.AddRange(list);
			}
			return true;
		}

		/// <summary>
		/// Copies the field's view and edit template scripts to the destination field, each only
		/// when the source field has that template set and a matching script exists.
		/// </summary>
		private bool _CopyCustomViewEditTag(AGPTable SrcTable, AGPField SrcField, AGPTable DestTable, AGPField DestField)
		{
			if (!string.IsNullOrEmpty(SrcField.FldViewTemplate))
			{
				AGPCustomScript viewScript = this.Project.ScriptItem("Template", "Field", "ViewTemplate", "", SrcTable.TblName, SrcField.FldName);
				if (viewScript != null)
				{
					// The result of AddScript is not checked, and the lookup that follows finds
					// either the new script or one already there, so the destination code is
					// overwritten in both cases.
					this.Project.AddScript("Template", "Field", "ViewTemplate", "", DestTable.TblName, DestField.FldName);
					AGPCustomScript newViewScript = this.Project.ScriptItem("Template", "Field", "ViewTemplate", "", DestTable.TblName, DestField.FldName);
					if (newViewScript != null)
					{
						newViewScript.ScriptCode = viewScript.ScriptCode;
					}
				}
			}
			if (!string.IsNullOrEmpty(SrcField.FldEditTemplate))
			{
				AGPCustomScript editScript = this.Project.ScriptItem("Template", "Field", "EditTemplate", "", SrcTable.TblName, SrcField.FldName);
				if (editScript != null)
				{
					this.Project.AddScript("Template", "Field", "EditTemplate", "", DestTable.TblName, DestField.FldName);
					AGPCustomScript newEditScript = this.Project.ScriptItem("Template", "Field", "EditTemplate", "", DestTable.TblName, DestField.FldName);
					if (newEditScript != null)
					{
						newEditScript.ScriptCode = editScript.ScriptCode;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Resolves a field's source expression of the form table.field into FldSourceTable and
		/// FldSourceField. For example, with quote strings "[" and "]", "[Orders].[ID]" gives
		/// Orders and ID. Nothing is set unless both names exist in the project database.
		/// </summary>
		private void LoadSourceNames(string sTableName, string sFieldName)
		{
			AGPTable table = this.Project.DB.TableItem(sTableName);
			if (table == null)
			{
				return;
			}
			AGPField field = table.FieldItem(sFieldName);
			if (field == null)
			{
				return;
			}
			string fldSourceName = field.FldSourceName;
			if (string.IsNullOrEmpty(fldSourceName))
			{
				return;
			}
			string[] parts = fldSourceName.Split('.');
			// Only a single dot is accepted, so a three-part name such as schema.table.field
			// leaves the field unresolved.
			if (parts.Length != 2)
			{
				return;
			}
			string tableName = parts[0].Trim();
			if (tableName.StartsWith(this.Project.DB.DBQuoteS) && tableName.EndsWith(this.Project.DB.DBQuoteE))
			{
				// This strips exactly one character from each end, so it matches only
				// single-character quote strings.
				tableName = tableName.Substring(1, tableName.Length - 2);
			}
			string fieldName = parts[1].Trim();
			if (fieldName.StartsWith(this.Project.DB.DBQuoteS) && fieldName.EndsWith(this.Project.DB.DBQuoteE))
			{
				fieldName = fieldName.Substring(1, fieldName.Length - 2);
			}
			if (this.Project.DB.TableExist(tableName) && this.Project.DB.TableItem(tableName).FieldExist(fieldName))
			{
				field.FldSourceTable = tableName;
				field.FldSourceField = fieldName;
			}
		}

		/// <summary>
		/// Adds a REPORT table named sTableName. When sFromTableName is given, it copies every
		/// source field's settings and then switches off the report field's add, view, edit,
		/// search, multi-update and register flags. The name check is case-insensitive, so a name
		/// that differs only in case is rejected.
		/// </summary>
		public bool LoadReport(string sTableName, string sFromTableName)
		{
			if (this.DBCnt == 0)
			{
				this.Project.ProjErr = "Database not loaded.";
				return false;
			}
			if (!string.IsNullOrEmpty(this.Project.DB.TableExistWithDifferentCase(sTableName)))
			{
				this.Project.ProjErr = "Table/View " + sTableName + " already exists.";
				return false;
			}
			AGPTable sourceTable = null;
			// sourceTable stays null when no source name is given, and the copy block below uses
			// the same test, so it is never dereferenced then.
			if (!string.IsNullOrEmpty(sFromTableName))
			{
				sourceTable = this.Project.DB.TableItem(sFromTableName);
				if (sourceTable == null || !sourceTable.TblLoaded)
				{
					this.Project.ProjErr = "Table/View " + sFromTableName + " not exist or loaded.";
					return false;
				}
			}
			this.Progress.ShowStatus2("Loading " + sTableName + ". Please wait...");
			Application.DoEvents();
			// If AddTable fails, the status is closed and false is returned without setting
			// ProjErr here.
			if (!this.Project.DB.AddTable(sTableName))
			{
				this.Progress.CloseStatus();
				return false;
			}
			AGPTable reportTable = this.Project.DB.TableItem(sTableName);
			reportTable.TblType = "REPORT";
			reportTable.TblRptSrc = sFromTableName;
			reportTable.TblLoaded = true;
			reportTable.TblGen = true;
			reportTable.LoadTableDefault();
			if (!string.IsNullOrEmpty(sFromTableName))
			{
				reportTable.TblUserIDFld = sourceTable.TblUserIDFld;
				reportTable.TblSecurity = sourceTable.TblSecurity;
				foreach (AGPField field in sourceTable._Fields)
				{
					if (reportTable.AddField(field.FldName))
					{
						AGPField reportField = reportTable.FieldItem(field.FldName);
						// Settings are copied with the exception list ignored, so the report field
						// gets every copyable property before the flags below override it.
						this._CopyFieldSettings(sourceTable.TblName, field.FldName, reportTable.TblName, reportField.FldName, false, false);
						reportField.FldAdd = false;
						reportField.FldView = false;
						reportField.FldEdit = false;
						reportField.FldSearch = false;
						reportField.FldBasicSearch = false;
						reportField.FldExtendedBasicSearch = false;
						reportField.FldMultiUpdate = false;
						reportField.FldRegister = false;
					}
				}
			}
			// The key is set only after all fields are present.
			reportTable.SetTblKey();
			this.Progress.CloseStatus();
			this.AddTableToExtensions(sTableName);
			this.SyncMenu();
			this.CheckTblVar(false);
			this.Project.ProjErr = string.Empty;
			return true;
		}

		/// <summary>
		/// Adds an empty chart to a table and registers it with extensions and menus. It returns
		/// false with ProjErr when no database is loaded, the table is missing, the chart name is
		/// taken, or AddChart fails. SetChartItem runs last, after the sync steps.
		/// </summary>
		public bool LoadChart(string sChartName, string sTableName)
		{
			if (this.DBCnt == 0)
			{
				this.Project.ProjErr = "Database not loaded.";
				return false;
			}
			AGPTable table = this.Project.DB.TableItem(sTableName);
			if (table == null)
			{
				this.Project.ProjErr = "Chart source " + sTableName + " does not exist.";
				return false;
			}
			if (table.ChartExist(sChartName))
			{
				this.Project.ProjErr = "Chart " + sChartName + " already exists.";
				return false;
			}
			if (!table.AddChart(sChartName))
			{
				this.Project.ProjErr = "Add Chart " + sChartName + " failed.";
				return false;
			}
			this.Project.ProjErr = string.Empty;
			this.AddChartToExtensions(sTableName, sChartName);
			this.SyncMenu();
			this.CheckTblVar(false);
			table.SetChartItem(sChartName);
			return true;
		}

		/// <summary>
		/// Creates sNewChartName on the table and copies the old chart's public properties into it
		/// by reflection, then repeats the copy in extensions. It fails with ProjErr under the same
		/// conditions as LoadChart, and also when the old chart is missing.
		/// </summary>
		public bool CopyChart(string sOldChartName, string sNewChartName, string sTableName)
		{
			if (this.DBCnt == 0)
			{
				this.Project.ProjErr = "Database not loaded.";
				return false;
			}
			AGPTable table = this.Project.DB.TableItem(sTableName);
			if (table == null)
			{
				this.Project.ProjErr = "Chart source " + sTableName + " does not exist.";
				return false;
			}
			AGPChart oldChart = table.ChartItem(sOldChartName);
			if (oldChart == null)
			{
				this.Project.ProjErr = "Chart " + sOldChartName + " does not exist.";
				return false;
			}
			if (table.ChartExist(sNewChartName))
			{
				this.Project.ProjErr = "Chart " + sNewChartName + " already exists.";
				return false;
			}
			if (!table.AddChart(sNewChartName))
			{
				this.Project.ProjErr = "Add Chart " + sNewChartName + " failed.";
				return false;
			}
			AGPChart newChart = table.ChartItem(sNewChartName);
			PropertyInfo[] properties = oldChart.GetType().GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				// Names in ChartSyncExceptionList or ending in "_Serialized" are skipped, and so
				// is the caption, matched in any case, so the copy keeps the caption set when it
				// was added.
				if (AGPVars.ChartSyncExceptionList.Contains(propertyInfo.Name) || propertyInfo.Name.EndsWith("_Serialized") || propertyInfo.Name.ToLowerInvariant() == "chartcaption")
				{
					continue;
				}
				PropertyInfo property = newChart.GetType().GetProperty(propertyInfo.Name);
				if (property != null && property.CanWrite)
				{
					object value = propertyInfo.GetValue(oldChart, null);
					if (value != null)
					{
						property.SetValue(newChart, value, null);
					}
				}
			}
			this.CopyChartToExtensions(sTableName, sOldChartName, sNewChartName);
			this.SyncMenu();
			table.SetChartItem(sNewChartName);
			return true;
		}

		/// <summary>
		/// Drops the loaded model by replacing the database, linked databases, extensions,
		/// master/detail links, scripts and menus with new empty instances. It also resets language
		/// settings, errors and security. A forced collection and finalizer wait then release the
		/// old model at once instead of waiting for the collector.
		/// </summary>
		public void UnLoadDB()
		{
			if (this.DBCnt == 0)
			{
				return;
			}
			this.Project.DB = null;
			this.Project.DB = new AGPDatabase();
			this.Project.LinkDBs = null;
			this.Project.LinkDBs = new List<AGPLinkDatabase>();
			this.Project._Extensions = null;
			this.Project._Extensions = new List<AGPExtension>();
			this.Project.MasterDetails = null;
			this.Project.MasterDetails = new List<AGPMasterDetail>();
			this.Project.CustomScripts = null;
			this.Project.CustomScripts = new List<AGPCustomScript>();
			this.Project._Menus = null;
			this.Project._Menus = new List<AGPMenu>();
			this.Project.Language.InitSettings();
			this.Project.ProjErr = string.Empty;
			this.ClearSecuritySetting();
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Resets security to the "None" type and empties every login, password and security
		/// table/field setting.
		/// </summary>
		private void ClearSecuritySetting()
		{
			this.Project.SecType = "None";
			this.Project.SecLoginID = string.Empty;
			this.Project.SecPasswd = string.Empty;
			this.Project.SecTbl = string.Empty;
			this.Project.SecLoginIDFld = string.Empty;
			this.Project.SecPasswdFld = string.Empty;
		}

		/// <summary>
		/// Runs the schema check on all tables, then the custom view, link table and report checks,
		/// and returns the sum of their results. It returns 0 when no database is loaded, when the
		/// schema check sets ProjErr, or when an exception occurs, in which case the exception
		/// message goes into ProjErr.
		/// </summary>
		public int CheckDB()
		{
			if (this.DBCnt == 0)
			{
				return 0;
			}
			this.Project.ProjErr = string.Empty;
			this.Project.ProjErrDb = string.Empty;
			try
			{
				AGPVars._STATUS.ShowStatus2("Loading database schema. Please wait...");
				int count = this.ChkSchema("");
				if (!string.IsNullOrEmpty(this.Project.ProjErr))
				{
					return 0;
				}
				count += this.ChkAllCustoms();
				count += this.ChkAllLinkTables();
				return count + this.ChkAllReports();
			}
			catch (Exception ex)
			{
				this.Project.ProjErr = ex.Message;
				return 0;
			}
			finally
			{
				// The status display is closed on every exit, including the early return and the
				// exception path.
				this.Progress.CloseStatus();
			}
		}

		/// <summary>
		/// Checks a single table by dispatching on its type: custom views go to ChkCustom, tables
		/// and views to ChkSchema, and link tables to ChkLinkTables. It returns 1 with ProjErr for
		/// a missing table, an unsupported type, or an exception, and 0 when no database is loaded.
		/// </summary>
		public int CheckTable(string TableName)
		{
			if (this.DBCnt == 0)
			{
				return 0;
			}
			if (!this.Project.DB.TableExist(TableName))
			{
				this.Project.ProjErr = "Table not exist.";
				return 1;
			}
			AGPTable table = this.Project.DB.TableItem(TableName);
			if (table.TblType != "TABLE" && table.TblType != "VIEW" && table.TblType != "CUSTOMVIEW" && table.TblType != "LINKTABLE")
			{
				this.Project.ProjErr = "Incorrect table type.";
				return 1;
			}
			try
			{
				if (table.TblType == "CUSTOMVIEW")
				{
					return this.ChkCustom(TableName);
				}
				if (table.TblType != "LINKTABLE")
				{
					return this.ChkSchema(TableName);
				}
				// A link table is checked through the batch routine using a one-element list that
				// pairs its name in the linked database with its project name.
				AGPLinkTable linkTable = new AGPLinkTable();
				linkTable.TableName = table.LinkTableName;
				linkTable.ProjectTableName = TableName;
				List<AGPLinkTable> list = new List<AGPLinkTable>();
				list.Add(linkTable);
				return this.ChkLinkTables(table.LinkDBID, list);
			}
			catch (Exception ex)
			{
				this.Project.ProjErr = ex.Message;
				return 1;
			}
			finally
			{
				this.Progress.CloseStatus();
			}
		}
	}
}
