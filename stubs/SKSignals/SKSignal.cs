// Stands in for the SKSignals library (shipped with SplineKit Pro): a signal holds the handlers
// subscribed to it and calls each of them, in subscription order, when emitted.
// Emission runs over a snapshot, so a handler may unsubscribe itself (or others) while it runs.
// As with a C# multicast delegate, a handler subscribed twice is called twice, and unsubscribing
// removes its last occurrence; unsubscribing a handler that isn't there does nothing.
using System;
using System.Collections.Generic;

namespace SKSignals
{
	public abstract class SKSignalBase<TDelegate> where TDelegate : Delegate
	{
		readonly List<TDelegate> m_handlers = new List<TDelegate>();

		public void Subscribe(TDelegate handler)
		{
			if(handler != null) m_handlers.Add(handler);
		}

		public void Unsubscribe(TDelegate handler)
		{
			int i = m_handlers.LastIndexOf(handler);
			if(i >= 0) m_handlers.RemoveAt(i);
		}

		protected TDelegate[] Snapshot() { return m_handlers.ToArray(); }
	}

	public class SKSignal : SKSignalBase<Action>
	{
		public void Emit()
		{
			foreach(Action h in Snapshot()) h();
		}
	}

	public class SKSignal<T> : SKSignalBase<Action<T>>
	{
		public void Emit(T p)
		{
			foreach(Action<T> h in Snapshot()) h(p);
		}
	}

	public class SKSignal<T1, T2> : SKSignalBase<Action<T1, T2>>
	{
		public void Emit(T1 p1, T2 p2)
		{
			foreach(Action<T1, T2> h in Snapshot()) h(p1, p2);
		}
	}

	public class SKSignal<T1, T2, T3> : SKSignalBase<Action<T1, T2, T3>>
	{
		public void Emit(T1 p1, T2 p2, T3 p3)
		{
			foreach(Action<T1, T2, T3> h in Snapshot()) h(p1, p2, p3);
		}
	}

	public class SKSignal<T1, T2, T3, T4> : SKSignalBase<Action<T1, T2, T3, T4>>
	{
		public void Emit(T1 p1, T2 p2, T3 p3, T4 p4)
		{
			foreach(Action<T1, T2, T3, T4> h in Snapshot()) h(p1, p2, p3, p4);
		}
	}
}
