using System;
using UnityEngine;

namespace VelvaLia.Util.Impl
{
	/// <summary>
	/// Slow motion: a blend moves Time.timeScale to its target over a real-time duration, ticked by
	/// Update, and calls the blend-in or blend-out callback when it completes. Nothing in the game
	/// starts a blend yet, so only the callbacks and the blend state exist.
	/// </summary>
	public static class TALDEVANBulletTime
	{
		static Action s_blendInComplete;
		static Action s_blendOutComplete;

		static bool s_blending;
		static bool s_blendingIn;
		static float s_fromScale;
		static float s_toScale;
		static float s_blendTime;
		static float s_elapsed;

		public static void SetBlendCompleteCallbacks(Action blendInComplete, Action blendOutComplete)
		{
			s_blendInComplete = blendInComplete;
			s_blendOutComplete = blendOutComplete;
		}

		public static void Update()
		{
			if(!s_blending)
			{
				return;
			}
			s_elapsed += Time.unscaledDeltaTime;
			float t = s_blendTime > 0f ? Mathf.Clamp01(s_elapsed / s_blendTime) : 1f;
			Time.timeScale = Mathf.Lerp(s_fromScale, s_toScale, t);
			if(t < 1f)
			{
				return;
			}
			s_blending = false;
			Action complete = s_blendingIn ? s_blendInComplete : s_blendOutComplete;
			if(complete != null)
			{
				complete();
			}
		}
	}
}
