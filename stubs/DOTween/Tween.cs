// Stands in for DOTween's Tween, Tweener and Sequence (DG.Tweening). A tweener moves one value
// from where it is when it starts to its end value over its duration, through its ease; a
// sequence plays tweens placed at given times. Both are advanced by the DOTween runner each frame
// (Time.deltaTime); at the end OnComplete is called. A tween whose target object was destroyed is
// killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);

	public abstract class Tween
	{
		internal object id;
		internal TweenCallback onComplete;
		internal Ease ease = Ease.OutQuad;
		internal float duration;
		internal float elapsed;
		internal bool active = true;
		internal bool started;
		internal bool completed;
		internal Sequence parent;
		// the object the tween drives (null for DOTween.To); once destroyed the tween is killed
		internal UnityEngine.Object target;
		internal bool hasTarget;

		public bool IsActive() { return active; }

		/// <summary>Stops the tween; with complete, first jumps it to its end (calling OnComplete).</summary>
		public void Kill(bool complete = false)
		{
			if(!active) return;
			if(complete && !completed) Goto(duration);
			active = false;
		}

		internal bool TargetLost { get { return hasTarget && target == null; } }

		// moves the tween to local time `time` (seconds from its start); completes it at its end
		internal void Goto(float time)
		{
			if(!active || completed) return;
			elapsed = time;
			if(!started) { started = true; OnStart(); }
			float p = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
			Apply(p, time);
			if(p >= 1f)
			{
				completed = true;
				if(parent == null) active = false;
				if(onComplete != null) onComplete();
			}
		}

		internal abstract void OnStart();
		internal abstract void Apply(float progress, float time);
	}

	public abstract class Tweener : Tween
	{
	}

	/// <summary>Tweener over a value of type T read by a getter and written by a setter.</summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> m_getter;
		readonly DOSetter<T> m_setter;
		readonly T m_end;
		readonly Func<T, T, float, T> m_interp;   // (start, end, eased progress)
		T m_start;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> interp)
		{
			m_getter = getter;
			m_setter = setter;
			m_end = end;
			m_interp = interp;
			this.duration = duration;
		}

		internal override void OnStart() { m_start = m_getter(); }

		internal override void Apply(float progress, float time)
		{
			m_setter(m_interp(m_start, m_end, EaseFunctions.Evaluate(ease, progress)));
		}
	}

	public sealed class Sequence : Tween
	{
		struct Entry { public float at; public Tween tween; }
		readonly List<Entry> m_entries = new List<Entry>();

		internal Sequence() { ease = Ease.Linear; }

		/// <summary>Places a tween so that it starts atTime seconds after the sequence starts.</summary>
		public Sequence Insert(float atTime, Tween t)
		{
			DOTween.Detach(t);
			t.parent = this;
			m_entries.Add(new Entry { at = atTime, tween = t });
			duration = Mathf.Max(duration, atTime + t.duration);
			return this;
		}

		/// <summary>Sequences play on their own once made; Play only resumes one (nothing to do here).</summary>
		public Sequence Play() { return this; }

		internal override void OnStart() { }

		internal override void Apply(float progress, float time)
		{
			foreach(Entry e in m_entries.ToArray())
			{
				Tween t = e.tween;
				if(!t.active || t.completed) continue;
				if(t.TargetLost) { t.active = false; continue; }
				// at the sequence's end every tween in it is at its own end
				float local = progress >= 1f ? t.duration : time - e.at;
				if(local >= 0f) t.Goto(local);
			}
		}
	}

	/// <summary>Chained settings (as DOTween's TweenSettingsExtensions); each returns the tween.</summary>
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}
