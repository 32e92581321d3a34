// Stands in for Microsoft.ClearScript (V8ScriptEngine and its dynamic Script object): ClearScript's V8 native
// library does not load under Mono on Linux and has no arm64 build, so this small replacement hands on to the
// Jint package. Only the members that Engine and AGPMethods.cs use are here.
using System;
using System.Dynamic;
using System.Linq;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime.Interop;

namespace Microsoft.ClearScript
{
	// A script object used dynamically from .NET: members are read, set and called by name
	public class ScriptObject : DynamicObject
	{
		readonly Jint.Engine Engine;
		readonly JsValue Value;

		internal ScriptObject(Jint.Engine engine, JsValue value)
		{
			Engine = engine;
			Value = value;
		}

		// Script value to .NET: primitives (undefined → null) and host objects as they are, script objects wrapped
		internal static object ToHost(Jint.Engine engine, JsValue value)
		{
			return value is ObjectInstance && !(value is IObjectWrapper) ? new ScriptObject(engine, value) : value.ToObject();
		}

		// .NET value to script
		internal static JsValue ToScript(Jint.Engine engine, object value)
		{
			var obj = value as ScriptObject;
			return obj != null ? obj.Value : JsValue.FromObject(engine, value);
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			result = ToHost(Engine, Value.Get(binder.Name));
			return true;
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			Value.AsObject().Set(binder.Name, ToScript(Engine, value));
			return true;
		}

		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			result = ToHost(Engine, Engine.Invoke(Value.Get(binder.Name), Value, args.Select(a => ToScript(Engine, a)).ToArray()));
			return true;
		}

		public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
		{
			result = ToHost(Engine, Engine.Invoke(Value, args.Select(a => ToScript(Engine, a)).ToArray()));
			return true;
		}
	}
}

namespace Microsoft.ClearScript.V8
{
	public class V8ScriptEngine : IDisposable
	{
		readonly Jint.Engine Engine = new Jint.Engine();

		// Global scope: Script.X reads, Script.X = v sets a global
		public dynamic Script
		{
			get { return new ScriptObject(Engine, Engine.Global); }
		}

		public void AddHostObject(string itemName, object target)
		{
			if (target == null) throw new ArgumentNullException(nameof(target)); // as ClearScript: a host object is an object
			Engine.SetValue(itemName, ScriptObject.ToScript(Engine, target));
		}

		public void Execute(string code)
		{
			Engine.Execute(code);
		}

		public object Evaluate(string code)
		{
			// ClearScript returns Undefined.Value for an undefined result, but Jint gives null
			// here.
			return ScriptObject.ToHost(Engine, Engine.Evaluate(code));
		}

		public void Dispose()
		{
			Engine.Dispose();
		}
	}
}
