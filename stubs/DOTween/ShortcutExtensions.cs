// Stands in for DOTween's shortcut extension methods (DG.Tweening): tweens on a Transform, a UI
// Slider and a UI Text, each with its object as target (destroying the object kills the tween).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, LerpV3);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration,
				(a, b, p) => snapping ? Round(LerpV3(a, b, p)) : LerpV3(a, b, p));
		}

		/// <summary>Shakes the scale about where it starts: the offset swings between +punch and
		/// -punch*elasticity, vibrato half-swings over the duration, dying away to nothing at the end.</summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Tweener t = Make(target, () => target.localScale, v => target.localScale = v, punch, duration,
				(start, p0, p) =>
				{
					float wave = Mathf.Sin(p * Mathf.PI * vibrato);
					if(wave < 0f) wave *= elasticity;
					return start + punch * (wave * (1f - p));
				});
			t.ease = Ease.Linear;
			return t;
		}

		public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.value, v => target.value = v, endValue, duration,
				(a, b, p) => snapping ? Mathf.Round(a + (b - a) * p) : a + (b - a) * p);
		}

		public static Tweener DOFade(this Text target, float endValue, float duration)
		{
			return Make(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration,
				(a, b, p) => a + (b - a) * p);
		}

		static Tweener Make<T>(Object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, System.Func<T, T, float, T> interp)
		{
			TweenerCore<T> t = new TweenerCore<T>(getter, setter, end, duration, interp);
			t.target = target;
			t.hasTarget = true;
			DOTween.Add(t);
			return t;
		}

		static Vector3 LerpV3(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }
		static Vector3 Round(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)); }
	}
}
