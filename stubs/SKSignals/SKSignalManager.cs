// Stands in for SKSignals.SKSignalManager: a hub of named signals with 0..4 typed parameters.
// A derived hub registers its signals with AddSignal. A name that was never added is created on
// first use (subscribe or emit) with the parameter types of that use; afterwards every use must
// give the same types: a use with other types logs an error and calls nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SKSignals
{
	public class SKSignalManager
	{
		readonly Dictionary<string, object> m_signals = new Dictionary<string, object>();

		public SKSignalManager() { }

		// ---- registration ----
		public void AddSignal(string name, SKSignal signal) { m_signals[name] = signal; }
		public void AddSignal<T>(string name, SKSignal<T> signal) { m_signals[name] = signal; }
		public void AddSignal<T1, T2>(string name, SKSignal<T1, T2> signal) { m_signals[name] = signal; }
		public void AddSignal<T1, T2, T3>(string name, SKSignal<T1, T2, T3> signal) { m_signals[name] = signal; }
		public void AddSignal<T1, T2, T3, T4>(string name, SKSignal<T1, T2, T3, T4> signal) { m_signals[name] = signal; }

		// ---- emit ----
		public void EmitSignal(string name)
		{
			SKSignal s = Find<SKSignal>(name, "emitted", true);
			if(s != null) s.Emit();
		}
		public void EmitSignal<T>(string name, T p)
		{
			SKSignal<T> s = Find<SKSignal<T>>(name, "emitted", true);
			if(s != null) s.Emit(p);
		}
		public void EmitSignal<T1, T2>(string name, T1 p1, T2 p2)
		{
			SKSignal<T1, T2> s = Find<SKSignal<T1, T2>>(name, "emitted", true);
			if(s != null) s.Emit(p1, p2);
		}
		public void EmitSignal<T1, T2, T3>(string name, T1 p1, T2 p2, T3 p3)
		{
			SKSignal<T1, T2, T3> s = Find<SKSignal<T1, T2, T3>>(name, "emitted", true);
			if(s != null) s.Emit(p1, p2, p3);
		}
		public void EmitSignal<T1, T2, T3, T4>(string name, T1 p1, T2 p2, T3 p3, T4 p4)
		{
			SKSignal<T1, T2, T3, T4> s = Find<SKSignal<T1, T2, T3, T4>>(name, "emitted", true);
			if(s != null) s.Emit(p1, p2, p3, p4);
		}

		// ---- subscribe ----
		public void SubscribeToSignal(string name, Action handler)
		{
			SKSignal s = Find<SKSignal>(name, "subscribed", true);
			if(s != null) s.Subscribe(handler);
		}
		public void SubscribeToSignal<T>(string name, Action<T> handler)
		{
			SKSignal<T> s = Find<SKSignal<T>>(name, "subscribed", true);
			if(s != null) s.Subscribe(handler);
		}
		public void SubscribeToSignal<T1, T2>(string name, Action<T1, T2> handler)
		{
			SKSignal<T1, T2> s = Find<SKSignal<T1, T2>>(name, "subscribed", true);
			if(s != null) s.Subscribe(handler);
		}
		public void SubscribeToSignal<T1, T2, T3>(string name, Action<T1, T2, T3> handler)
		{
			SKSignal<T1, T2, T3> s = Find<SKSignal<T1, T2, T3>>(name, "subscribed", true);
			if(s != null) s.Subscribe(handler);
		}
		public void SubscribeToSignal<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> handler)
		{
			SKSignal<T1, T2, T3, T4> s = Find<SKSignal<T1, T2, T3, T4>>(name, "subscribed", true);
			if(s != null) s.Subscribe(handler);
		}

		// ---- unsubscribe (a name never used has nothing to remove) ----
		public void UnsubscribeToSignal(string name, Action handler)
		{
			SKSignal s = Find<SKSignal>(name, "unsubscribed", false);
			if(s != null) s.Unsubscribe(handler);
		}
		public void UnsubscribeToSignal<T>(string name, Action<T> handler)
		{
			SKSignal<T> s = Find<SKSignal<T>>(name, "unsubscribed", false);
			if(s != null) s.Unsubscribe(handler);
		}
		public void UnsubscribeToSignal<T1, T2>(string name, Action<T1, T2> handler)
		{
			SKSignal<T1, T2> s = Find<SKSignal<T1, T2>>(name, "unsubscribed", false);
			if(s != null) s.Unsubscribe(handler);
		}
		public void UnsubscribeToSignal<T1, T2, T3>(string name, Action<T1, T2, T3> handler)
		{
			SKSignal<T1, T2, T3> s = Find<SKSignal<T1, T2, T3>>(name, "unsubscribed", false);
			if(s != null) s.Unsubscribe(handler);
		}
		public void UnsubscribeToSignal<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> handler)
		{
			SKSignal<T1, T2, T3, T4> s = Find<SKSignal<T1, T2, T3, T4>>(name, "unsubscribed", false);
			if(s != null) s.Unsubscribe(handler);
		}

		// The signal under that name if it has the wanted types; created when missing and create is set.
		S Find<S>(string name, string use, bool create) where S : class, new()
		{
			object found;
			if(!m_signals.TryGetValue(name, out found))
			{
				if(!create) return null;
				S made = new S();
				m_signals[name] = made;
				return made;
			}
			S s = found as S;
			if(s == null)
				Debug.LogError("SKSignalManager: signal '" + name + "' is " + TypeName(found.GetType()) + " but was " + use + " as " + TypeName(typeof(S)));
			return s;
		}

		static string TypeName(Type t)
		{
			if(!t.IsGenericType) return t.Name;
			string n = t.Name.Substring(0, t.Name.IndexOf('`'));
			return n + "<" + string.Join(",", t.GetGenericArguments().Select(a => a.Name)) + ">";
		}
	}
}
