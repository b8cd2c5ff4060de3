// Stands in for DOTween's Ease (DG.Tweening): the easing curves the game uses, with the usual
// formulas (the "back" curves overshoot by the standard 1.70158). OutQuad is the default ease of
// a tweener.
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		OutQuad,
		OutBack,
		InOutBack
	}

	internal static class EaseFunctions
	{
		const float kBack = 1.70158f;

		internal static float Evaluate(Ease ease, float t)
		{
			switch(ease)
			{
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((kBack + 1f) * t + kBack) + 1f;
				case Ease.InOutBack:
				{
					float s = kBack * 1.525f;
					t *= 2f;
					if(t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
					t -= 2f;
					return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
				}
				default:
					return t;
			}
		}
	}
}
