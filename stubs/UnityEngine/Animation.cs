// Stands in for the Unity engine's animation state machine: Animator, AnimatorStateInfo and StateMachineBehaviour.
// An Animator keeps its float parameters, records the triggers set, and runs its controller's states (scene data
// built by the host): a trigger follows the current state's transition, the state's normalized time advances each
// frame by its speed parameter over its length, and the state's behaviours get OnStateUpdate.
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

		/// <summary>The controller's states, as its asset holds them; the first is the entry state.</summary>
		public List<AnimatorState> states = new List<AnimatorState>();
		int m_state;
		float m_normalizedTime;

		public void SetTrigger(string name)
		{
			m_triggersSet.Add(name);
			string target;
			if(states.Count > 0 && states[m_state].transitions.TryGetValue(name, out target))
			{
				m_state = states.FindIndex(s => s.name == target);
				m_normalizedTime = 0f;
			}
		}

		// Called by the player loop after Update, for every active and enabled animator.
		internal static void UpdateAll(float deltaTime)
		{
			foreach(Animator a in Object.FindObjectsOfType<Animator>())
			{
				if(!a.enabled || a.states.Count == 0) continue;
				AnimatorState state = a.states[a.m_state];
				a.m_normalizedTime += deltaTime * (state.speedParameter != null ? a.GetFloat(state.speedParameter) : 1f) / state.length;
				foreach(StateMachineBehaviour b in state.behaviours) b.OnStateUpdate(a, new AnimatorStateInfo(a.m_normalizedTime), 0);
			}
		}
		public void SetFloat(string name, float value) { m_floats[name] = value; }
		public float GetFloat(string name) { float f; return m_floats.TryGetValue(name, out f) ? f : 0f; }
	}

	/// <summary>A state of an animator's controller: its clip's length, the float parameter that scales its speed, its
	/// behaviours, and its transitions by trigger name.</summary>
	public class AnimatorState
	{
		public string name;
		public float length = 1f;
		public string speedParameter;
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		public Dictionary<string, string> transitions = new Dictionary<string, string>();
	}

	/// <summary>A script on an animator state; the animator calls it while the state runs.</summary>
	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
