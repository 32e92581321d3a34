/*
 * Writes a list of extensions as one JSON object keyed by extension name. Each entry holds the
 * extension's public properties and, when the extension has a project, a nested Project object.
 * That object holds the project's properties plus a Tables object, and each table holds its own
 * properties, Charts and Fields. The whole tree is built as dictionaries, serialized in one pass,
 * and then written raw into the outer writer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Dynamic;

namespace DORLERO
{
	public class ExtensionsConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var exts = (List<AGPExtension>)value;
			Dictionary<string, object> dictExts = new Dictionary<string, object>();
			foreach (AGPExtension ext in exts)
			{
				var dictExt = new Dictionary<string, object>();
				var propInfos = ext.GetType().GetProperties();
				foreach (var propInfo in propInfos)
				{
					// Properties whose names end in _Serialized are left out, as are Template and
					// Key; every other public property is written with its current value.
					if (propInfo.Name.EndsWith("_Serialized") || propInfo.Name=="Template" || propInfo.Name=="Key") 
						continue;
					dictExt.Add(propInfo.Name, propInfo.GetValue(ext, null));
				}
				if (ext.PROJ != null)
				{
					var dictProj = new Dictionary<string, object>();
					var proj = ext.PROJ;
					foreach (AGPExtension.AGExtProperty prop in proj.Properties)
					{
						// Add throws if a property id repeats here; the table, chart and field
						// loops below instead keep the first value for a repeated id.
						dictProj.Add(prop.Id, common.cData(prop.Value, prop.Type, true));
					}
					var DB = proj.DB;
					if (DB != null && DB.TableCount > 0) 
					{
						var dictTables = new Dictionary<string, object>();
						foreach (AGPExtTable tbl in proj.DB._Tables)
						{
							var dictTable = new Dictionary<string, object>();
							foreach (AGPExtension.AGExtProperty prop in tbl.Properties)
							{
								if (!dictTable.ContainsKey(prop.Id))
								{
									var val = common.cData(prop.Value, prop.Type, true);
									dictTable.Add(prop.Id, val);
								}
							}
							var dictCharts = new Dictionary<string, object>();
							foreach (AGPExtChart chart in tbl._Charts)
							{
								var dictChart = new Dictionary<string, object>();
								foreach (AGPExtension.AGExtProperty prop in chart.Properties)
								{
									if (!dictChart.ContainsKey(prop.Id))
									{
										// A boolean chart property with an empty value is written
										// as JSON null instead of being converted.
										var val = prop.Type.ToLowerInvariant()=="boolean" && string.IsNullOrEmpty(Convert.ToString(prop.Value)) ? null : common.cData(prop.Value, prop.Type, true);
										dictChart.Add(prop.Id, val);
									}
								}
								// Chart, field and table names are added as dictionary keys with
								// Add, so each name must be unique within its parent or an
								// ArgumentException is thrown.
								dictCharts.Add(chart.ChartName, dictChart);
							}
							dictTable.Add("Charts", dictCharts);
							var dictFields = new Dictionary<string, object>();
							foreach (AGPExtField fld in tbl._Fields)
							{
								var dictField = new Dictionary<string, object>();
								foreach (AGPExtension.AGExtProperty prop in fld.Properties)
								{
									if (!dictField.ContainsKey(prop.Id))
									{
										var val = common.cData(prop.Value, prop.Type, true);
										dictField.Add(prop.Id, val);
									}
								}
								dictFields.Add(fld.FldName, dictField);
							}
							dictTable.Add("Fields", dictFields);
							dictTables.Add(tbl.TblName, dictTable);
						}
						dictProj.Add("Tables", dictTables);
					}
					dictExt.Add("Project", dictProj);
				}
				// When two extensions share a name, only the first one in the list is written.
				if (!dictExts.ContainsKey(ext.Name))
					dictExts.Add(ext.Name, dictExt);
			}
			// The FormatJson value in the current user's registry settings chooses indented or
			// single-line text; WriteRawValue then inserts that text unchanged.
			var formatting = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "FormatJson");
			bool formatJson = common.ConvertToBoolean(formatting);
			var jsonStr = JsonConvert.SerializeObject(dictExts, formatJson ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
			writer.WriteRawValue(jsonStr);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			AGPExtension ext = new AGPExtension();
			return ext;
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(AGPExtension);
		}
	}
}
