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
			var list1 = (List<AGPExtension>)value;
			Dictionary<string, object> dict1 = new Dictionary<string, object>();
			foreach (AGPExtension ext in list1)
			{
				var dict2 = new Dictionary<string, object>();
				var values = ext.GetType().GetProperties();
				foreach (var value2 in values)
				{
					if (value2.Name.EndsWith("_Serialized") || value2.Name=="Template" || value2.Name=="Key") 
						continue;
					dict2.Add(value2.Name, value2.GetValue(ext, null));
				}
				if (ext.PROJ != null)
				{
					var dictProj = new Dictionary<string, object>();
					var proj = ext.PROJ;
					foreach (AGPExtension.AGExtProperty prop in proj.Properties)
					{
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
										var val = prop.Type.ToLowerInvariant()=="boolean" && string.IsNullOrEmpty(Convert.ToString(prop.Value)) ? null : common.cData(prop.Value, prop.Type, true);
										dictChart.Add(prop.Id, val);
									}
								}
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
					dict2.Add("Project", dictProj);
				}
				if (!dict1.ContainsKey(ext.Name))
					dict1.Add(ext.Name, dict2);
			}
			var formatting = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "FormatJson");
			bool formatJson = common.ConvertToBoolean(formatting);
			var jsonStr = JsonConvert.SerializeObject(dict1, formatJson ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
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
