// Stands in for the coroutine types of the Unity engine: Coroutine and the yield instructions
// (WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction). EngineHost steps the coroutines in the player loop.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal object m_wait;          // what the routine last yielded
		internal float m_resumeTime;     // for WaitForSeconds, in Time.time
		internal bool m_done;
		internal int m_lastFrame;       // Time.frameCount when it last ran

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_waitUntil;
		public WaitForSecondsRealtime(float time)
		{
			m_waitUntil = Time.realtimeSinceStartup + time;
		}
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_waitUntil; } }
	}
}
