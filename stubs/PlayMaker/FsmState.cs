// Stands in for PlayMaker's FSM states (HutongGames.PlayMaker), in a form built in code: a state
// has a name, actions run in order when it is entered, and transitions event -> state.
// Helpers make the usual actions: call a method on a GameObject, send an event now or after a
// delay (game or real time), or any Action<PlayMakerFSM> (e.g. setting a variable).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmState
	{
		public string Name;
		public List<Action<PlayMakerFSM>> Actions = new List<Action<PlayMakerFSM>>();
		public Dictionary<string, string> Transitions = new Dictionary<string, string>();

		public FsmState(string name) { Name = name; }

		/// <summary>Adds an action run on entering the state.</summary>
		public FsmState Do(Action<PlayMakerFSM> action) { Actions.Add(action); return this; }

		/// <summary>On entry, calls method on target (SendMessage, a receiver is required); a null
		/// target means the FSM's own GameObject.</summary>
		public FsmState CallMethod(GameObject target, string method)
		{
			return Do(fsm => (target != null ? target : fsm.gameObject).SendMessage(method));
		}

		/// <summary>On entry, calls method on the FSM's own GameObject.</summary>
		public FsmState CallMethod(string method) { return CallMethod(null, method); }

		/// <summary>On entry, sends the event to this FSM at once.</summary>
		public FsmState SendEvent(string fsmEvent)
		{
			return Do(fsm => fsm.SendEvent(fsmEvent));
		}

		/// <summary>On entry, sends the event to this FSM after the delay, unless the FSM has left
		/// the state by then; realTime counts unscaled time.</summary>
		public FsmState SendEventAfter(string fsmEvent, float seconds, bool realTime = false)
		{
			return Do(fsm => fsm.SendEventAfter(fsmEvent, seconds, realTime));
		}

		/// <summary>Adds the transition taken when the event arrives in this state.</summary>
		public FsmState On(string fsmEvent, string toState) { Transitions[fsmEvent] = toState; return this; }
	}
}
