using Microsoft.ClearScript.V8;

namespace DORLERO
{
	// Script engine: runs JavaScript (conditions) over the project (PROJ), table (TABLE), chart (CHART) and field (FIELD)
	public class Engine
	{
		public V8ScriptEngine engine = new V8ScriptEngine();

		// Makes an object whose members are read by name with GetV (so settings in the property lists too), else the host member
		dynamic wrap;

		/// <summary>
		/// Binds a script global to a host object through the proxy, or sets the global to null in
		/// script.
		/// </summary>
		void SetObject(string name, object obj)
		{
			// The proxy factory is evaluated once, on the first non-null object, and reused for
			// every later one. Symbol keys give undefined. A name for which GetV returns '' but
			// which exists on the host falls back to the host member. Methods are bound so they
			// keep the host as their receiver.
			if (obj != null && wrap == null)
				wrap = engine.Evaluate("(function (o) { return new Proxy(o, { get: function (t, n) { if (typeof n !== 'string') return undefined; var v = t.GetV(n); if (v === '' && n in t) { v = t[n]; if (typeof v === 'function') v = v.bind(t); } return v; } }); })");
			if (obj == null) engine.Execute(name + " = null"); // a host object cannot be null: the name is cleared in script
			else engine.AddHostObject(name, wrap(obj));
		}

		// Project object (also clears the objects of an earlier call)
		public void AddProjectObject()
		{
			SetObject("PROJ", AGPVars.PROJ);
			SetObject("TABLE", null);
			SetObject("CHART", null);
			SetObject("FIELD", null);
		}

		// isExtension: core object standing in for a missing extension object (same name)
		public void AddTableObject(AGPTable tbl, bool isExtension)
		{
			SetObject("TABLE", tbl);
		}

		public void AddChartObject(AGPChart cht, bool isExtension)
		{
			SetObject("CHART", cht);
		}

		public void AddFieldObject(AGPField fld, bool isExtension)
		{
			SetObject("FIELD", fld);
		}

		// Extension project object (also clears the objects of an earlier call)
		public void AddExtensionProjectObject(AGPExtProj proj)
		{
			SetObject("PROJ", proj);
			SetObject("TABLE", null);
			SetObject("CHART", null);
			SetObject("FIELD", null);
		}

		public void AddExtensionTableObject(AGPExtTable tbl)
		{
			SetObject("TABLE", tbl);
		}

		public void AddExtensionChartObject(AGPExtChart cht)
		{
			SetObject("CHART", cht);
		}

		public void AddExtensionFieldObject(AGPExtField fld)
		{
			SetObject("FIELD", fld);
		}

		public void Execute(string code)
		{
			engine.Execute(code);
		}

		// Value of an expression: string, bool, number (double) or null (undefined)
		public object GetResult(string code)
		{
			return engine.Evaluate(code);
		}

		// Dispose (the next use gets a new engine)
		public void Dispose()
		{
			engine.Dispose();
			// The shared reference is cleared only when it points to this instance, so disposing
			// another engine leaves the current one in place.
			if (AGPVars.ScriptEngine == this)
				AGPVars.ScriptEngine = null;
		}
	}
}
