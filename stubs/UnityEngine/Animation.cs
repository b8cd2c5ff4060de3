// Stands in for the Unity engine's animation state machine: Animator, AnimatorStateInfo and StateMachineBehaviour.
// No animation controller runs here: an Animator keeps its float parameters and records the triggers set.
// Test hooks: Animator.TriggersSet (every SetTrigger name, in order); AnimatorStateInfo(normalizedTime) builds a
// state for a test that drives a StateMachineBehaviour itself.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly float m_normalizedTime;
		public AnimatorStateInfo(float normalizedTime) { m_normalizedTime = normalizedTime; }
		public float normalizedTime { get { return m_normalizedTime; } }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		List<string> m_triggersSet = new List<string>();

		/// <summary>Test hook: every trigger set, in order.</summary>
		public List<string> TriggersSet { get { return m_triggersSet; } }

		public void SetTrigger(string name) { m_triggersSet.Add(name); }
		public void SetFloat(string name, float value) { m_floats[name] = value; }
		public float GetFloat(string name) { float f; return m_floats.TryGetValue(name, out f) ? f : 0f; }
	}

	/// <summary>A script on an animator state; the animator calls it while the state runs.</summary>
	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
