// Stands in for UnityEngine.MonoBehaviour of the Unity engine: the base of the game's scripts, with coroutines,
// delayed Invoke, and print. The player loop (EngineHost) sends it its messages.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;        // Awake has run
		internal bool m_started;       // Start has run (or is running, for an IEnumerator Start)
		internal bool m_onEnabled;     // OnEnable has run and OnDisable not since

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = ScriptMessages.Call(this, methodName, value, true) as IEnumerator;
			if(routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine);
		}
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time); }

		public static void print(object message) { Debug.Log(message); }
	}
}
