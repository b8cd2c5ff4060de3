// Stands in for the Unity engine's input: Input (keys, touches), KeyCode, Touch and TouchPhase. There is no
// device: the host sets the state.
// Host hooks: Input.SetKey(KeyCode, bool), Input.SetTouches(params Touch[]) (the touches stay until set again),
// Input.Reset(). A key pressed by the host reports GetKeyDown during the next frame that EngineHost runs, and only
// then; GetKey holds until the host releases it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		class KeyState
		{
			public bool held;
			public int downFrame = -1;
		}

		static readonly Dictionary<KeyCode, KeyState> s_keys = new Dictionary<KeyCode, KeyState>();
		static Touch[] s_touches = new Touch[0];

		// ---- host side ----

		public static void SetKey(KeyCode key, bool pressed)
		{
			KeyState state;
			if(!s_keys.TryGetValue(key, out state)) s_keys[key] = state = new KeyState();
			if(state.held == pressed) return;
			state.held = pressed;
			// EngineHost.Step counts the frame up first, so the next frame to run is frameCount + 1.
			if(pressed) state.downFrame = Time.frameCount + 1;
		}

		public static void SetTouches(params Touch[] touches) { s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

		public static void Reset()
		{
			s_keys.Clear();
			s_touches = new Touch[0];
		}

		// ---- game side ----

		public static bool GetKey(KeyCode key) { KeyState s; return s_keys.TryGetValue(key, out s) && s.held; }
		public static bool GetKeyDown(KeyCode key) { KeyState s; return s_keys.TryGetValue(key, out s) && s.downFrame == Time.frameCount; }

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
	}
}
