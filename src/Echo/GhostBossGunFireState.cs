/*
 * Makes an animator state play back and forth: on each update, once playback reaches the end it is
 * moving toward, the sign of the "Speed" float flips.
 */
using UnityEngine;

namespace Echo
{
	public class GhostBossGunFireState : StateMachineBehaviour 
	{
		public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// A Speed of exactly zero matches neither case, so it is never flipped.
			if (stateInfo.normalizedTime >= 1.0f && animator.GetFloat("Speed") > 0.0f ||
				stateInfo.normalizedTime <= 0.0f && animator.GetFloat("Speed") < 0.0f)
			{
				animator.SetFloat("Speed", -animator.GetFloat("Speed"));
			}
		}	
	}
}
