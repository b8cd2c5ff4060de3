// Stands in for the Unity engine's script message dispatch: finds a named method (public or private,
// declared on the script's class or a base class, 0 or 1 parameter) by reflection, cached per type,
// and calls it; an exception thrown by the script is logged with Debug.LogException, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ScriptMessages
	{
		const BindingFlags k_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// (type, name) -> [method without parameter, method with one parameter]
		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Lookup(Type type, string name)
		{
			MethodInfo[] found;
			if(s_cache.TryGetValue((type, name), out found)) return found;
			found = new MethodInfo[2];
			for(Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(k_flags))
				{
					if(m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if(n < 2 && found[n] == null) found[n] = m;
				}
			}
			s_cache[(type, name)] = found;
			return found;
		}

		public static bool Has(object target, string name)
		{
			MethodInfo[] m = Lookup(target.GetType(), name);
			return m[0] != null || m[1] != null;
		}

		// Calls target.name(value) or target.name(); returns what it returned (null if it has no such method).
		public static object Call(object target, string name, object value, bool hasValue)
		{
			object result;
			TryCall(target, name, value, hasValue, out result);
			return result;
		}

		public static bool TryCall(object target, string name, object value, bool hasValue, out object result)
		{
			result = null;
			MethodInfo[] m = Lookup(target.GetType(), name);
			MethodInfo method = hasValue ? (m[1] ?? m[0]) : (m[0] ?? m[1]);
			if(method == null) return false;
			object[] args = null;
			if(method == m[1])
			{
				Type p = method.GetParameters()[0].ParameterType;
				object arg = value;
				if(arg == null && p.IsValueType) arg = Activator.CreateInstance(p);
				args = new object[] { arg };
			}
			try
			{
				result = method.Invoke(target, args);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch(ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		// A script message without value (Awake, Start, Update, OnEnable ...).
		public static object Send(object target, string name) { return Call(target, name, null, false); }
		public static object Send(object target, string name, object value) { return Call(target, name, value, true); }

		// SendMessage: every MonoBehaviour of an active object, enabled or not; true if one had the method.
		public static bool SendToObject(GameObject go, string name, object value)
		{
			if(!go.activeInHierarchy) return false;
			bool received = false;
			foreach(Component c in go.m_components.ToArray())
			{
				if(c.m_destroyed || !(c is MonoBehaviour)) continue;
				object ignored;
				received |= TryCall(c, name, value, value != null, out ignored);
			}
			return received;
		}
	}
}
