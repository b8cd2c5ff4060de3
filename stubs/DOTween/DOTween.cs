// Stands in for DOTween's static DOTween class (DG.Tweening) and its update loop. Tweens made
// through it are advanced once a frame by a hidden MonoBehaviour (made on first use on a
// DontDestroyOnLoad GameObject named "[DOTween]") by Time.deltaTime; if that object is gone (the
// host reset the engine), the next tween makes a new one and the old tweens are dropped.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> s_tweens = new List<Tween>();
		static DOTweenComponent s_runner;

		public static Sequence Sequence()
		{
			Sequence s = new Sequence();
			Add(s);
			return s;
		}

		/// <summary>Tweens an int read by getter and written by setter to endValue over duration seconds.</summary>
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			TweenerCore<int> t = new TweenerCore<int>(getter, setter, endValue, duration,
				(a, b, p) => Mathf.RoundToInt(a + (b - a) * p));
			Add(t);
			return t;
		}

		/// <summary>Kills every running tween with this id; with complete, each first jumps to its end.
		/// Returns how many were killed.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach(Tween t in s_tweens.ToArray())
			{
				if(t.active && t.id != null && t.id.Equals(targetOrId))
				{
					t.Kill(complete);
					n++;
				}
			}
			s_tweens.RemoveAll(x => !x.active);
			return n;
		}

		internal static void Add(Tween t)
		{
			if(s_runner == null)
			{
				s_tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				s_runner = go.AddComponent<DOTweenComponent>();
			}
			s_tweens.Add(t);
		}

		// a tween placed in a sequence is run by the sequence from then on
		internal static void Detach(Tween t) { s_tweens.Remove(t); }

		internal static void Tick(float dt)
		{
			foreach(Tween t in s_tweens.ToArray())
			{
				if(!t.active) continue;
				if(t.TargetLost) { t.active = false; continue; }
				t.Goto(t.elapsed + dt);
			}
			s_tweens.RemoveAll(x => !x.active);
		}
	}

	/// <summary>The runner: advances every tween once a frame.</summary>
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Tick(Time.deltaTime);
		}
	}
}
