// Stands in for PlayMaker's PlayMakerFSM component (global namespace, as PlayMaker's is): a state
// machine whose graph is scene data, built here in code by the host (AddState, AddGlobalTransition,
// StartState). SendEvent follows the active state's transition for the event, else a global one;
// SetState enters a state directly; entering a state runs its actions in order (stopping if one
// of them moves the FSM on). The start state is entered on Start, or at the first event or
// SetState if that comes sooner. Delayed events belong to the state that started them and are
// dropped when it is left; they are ticked in Update. Disabling the component resets it to no
// state (entered again on the next use), as PlayMaker's "reset on disable".
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	public string FsmName = "FSM";
	public string StartState;
	public List<FsmState> States = new List<FsmState>();
	public Dictionary<string, string> GlobalTransitions = new Dictionary<string, string>();

	private readonly FsmVariables m_variables = new FsmVariables();
	private FsmState m_active;
	private int m_entryCount;

	class PendingEvent { public string fsmEvent; public float remaining; public bool realTime; }
	private readonly List<PendingEvent> m_pending = new List<PendingEvent>();

	public FsmVariables FsmVariables { get { return m_variables; } }

	public string ActiveStateName { get { return m_active == null ? "" : m_active.Name; } }

	// ---- building ----
	/// <summary>Adds a state; the first one added becomes the start state unless StartState is set.</summary>
	public FsmState AddState(string name)
	{
		FsmState s = new FsmState(name);
		States.Add(s);
		if(string.IsNullOrEmpty(StartState)) StartState = name;
		return s;
	}

	public void AddGlobalTransition(string fsmEvent, string toState) { GlobalTransitions[fsmEvent] = toState; }

	public FsmState GetState(string name) { return States.Find(s => s.Name == name); }

	// ---- running ----
	public void SendEvent(string fsmEvent)
	{
		EnsureStarted();
		string to;
		if(m_active != null && m_active.Transitions.TryGetValue(fsmEvent, out to)) { SetState(to); return; }
		if(GlobalTransitions.TryGetValue(fsmEvent, out to)) SetState(to);
	}

	public void SetState(string stateName)
	{
		FsmState s = GetState(stateName);
		if(s == null)
		{
			Debug.LogError("PlayMakerFSM " + FsmName + ": no state '" + stateName + "'");
			return;
		}
		Enter(s);
	}

	/// <summary>Used by FsmState.SendEventAfter: the event goes out after the delay if the FSM is
	/// still in the state it is in now.</summary>
	public void SendEventAfter(string fsmEvent, float seconds, bool realTime)
	{
		m_pending.Add(new PendingEvent { fsmEvent = fsmEvent, remaining = seconds, realTime = realTime });
	}

	void Start()
	{
		EnsureStarted();
	}

	void Update()
	{
		int entry = m_entryCount;
		foreach(PendingEvent p in m_pending.ToArray())
		{
			if(m_entryCount != entry) break;   // the state changed: the rest were dropped
			p.remaining -= p.realTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if(p.remaining <= 0f)
			{
				m_pending.Remove(p);
				SendEvent(p.fsmEvent);
			}
		}
	}

	void OnDisable()
	{
		m_active = null;
		m_pending.Clear();
	}

	void EnsureStarted()
	{
		if(m_active == null && !string.IsNullOrEmpty(StartState)) SetState(StartState);
	}

	void Enter(FsmState s)
	{
		m_active = s;
		int entry = ++m_entryCount;
		m_pending.Clear();
		foreach(System.Action<PlayMakerFSM> a in s.Actions.ToArray())
		{
			a(this);
			if(m_entryCount != entry) return;
		}
	}
}
