// Stands in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUILayoutOption), used by the debug menu
// pages. Nothing is drawn; each control is recorded, and returns what the host's input gave it.
//
// GUIHost — how a host or test drives it:
//   GUIHost.Drawn            the controls drawn this frame, in order: Kind ("Label", "Button", "Toggle",
//                            "TextField", "HorizontalSlider"), Text (label/button text, or the field's value),
//                            Value (what the control returned), ContentColor (GUI.contentColor when drawn).
//   GUIHost.Click(text)      the next Button drawn with that text returns true, or the next Toggle drawn with
//                            that text flips, once.
//   GUIHost.SetNextValue(kind, ordinal, value)
//                            the ordinal-th (0-based) control of that kind ("TextField": string,
//                            "HorizontalSlider": float) drawn in a later frame returns that value, once.
//   GUIHost.BeginFrame()     clears Drawn and the per-frame counts; called by the first GUI call of each new
//                            frame (Time.frameCount), or by a test that draws twice in one frame.
// Otherwise a control returns the value passed in. Layout groups (Begin/End Horizontal, ScrollView, Area) must
// be closed in the frame that opened them; a mismatch is logged as an error, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		public readonly string kind;
		public readonly object value;
		internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
	}

	public static class GUIHost
	{
		public class Control
		{
			public string Kind;
			public string Text;
			public object Value;
			public Color ContentColor;
			public override string ToString() { return Kind + ": " + Text; }
		}

		public static readonly List<Control> Drawn = new List<Control>();

		static readonly List<string> s_clicks = new List<string>();
		static readonly Dictionary<(string, int), object> s_values = new Dictionary<(string, int), object>();
		static readonly Dictionary<string, int> s_counts = new Dictionary<string, int>();
		static readonly Stack<string> s_groups = new Stack<string>();
		static int s_frame = -1;

		public static void Click(string buttonText) { s_clicks.Add(buttonText); }

		public static void SetNextValue(string controlKind, int ordinal, object value) { s_values[(controlKind, ordinal)] = value; }

		public static void BeginFrame()
		{
			if(s_groups.Count > 0) Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced.");
			s_groups.Clear();
			Drawn.Clear();
			s_counts.Clear();
			s_frame = Time.frameCount;
		}

		/// <summary>Host/test hook: forgets everything, pending clicks and values too, and resets GUI.contentColor.</summary>
		public static void Reset()
		{
			s_groups.Clear();
			Drawn.Clear();
			s_counts.Clear();
			s_clicks.Clear();
			s_values.Clear();
			s_frame = -1;
			GUI.contentColor = Color.white;
		}

		internal static void Touch()
		{
			if(s_frame != Time.frameCount) BeginFrame();
		}

		internal static void Record(string kind, string text, object value)
		{
			Drawn.Add(new Control { Kind = kind, Text = text, Value = value, ContentColor = GUI.contentColor });
		}

		internal static bool TakeClick(string text)
		{
			return s_clicks.Remove(text);
		}

		// The input for the next control of this kind, if the host gave one.
		internal static bool TakeValue(string kind, out object value)
		{
			int ordinal;
			s_counts.TryGetValue(kind, out ordinal);
			s_counts[kind] = ordinal + 1;
			if(s_values.TryGetValue((kind, ordinal), out value))
			{
				s_values.Remove((kind, ordinal));
				return true;
			}
			return false;
		}

		internal static void Open(string group) { Touch(); s_groups.Push(group); }

		internal static void Close(string group)
		{
			Touch();
			if(s_groups.Count == 0 || s_groups.Peek() != group)
			{
				Debug.LogError("GUI Error: End" + group + " called without a matching Begin" + group + ".");
				return;
			}
			s_groups.Pop();
		}
	}

	public static class GUI
	{
		public static Color contentColor = Color.white;
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }

		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUIHost.Touch();
			GUIHost.Record("Label", text, null);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUIHost.Touch();
			bool clicked = GUIHost.TakeClick(text);
			GUIHost.Record("Button", text, clicked);
			return clicked;
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			GUIHost.Touch();
			if(GUIHost.TakeClick(text)) value = !value;
			GUIHost.Record("Toggle", text, value);
			return value;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			GUIHost.Touch();
			object input;
			if(GUIHost.TakeValue("TextField", out input)) text = (string)input;
			GUIHost.Record("TextField", text, text);
			return text;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			GUIHost.Touch();
			object input;
			if(GUIHost.TakeValue("HorizontalSlider", out input)) value = Convert.ToSingle(input);
			value = Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
			GUIHost.Record("HorizontalSlider", value.ToString(), value);
			return value;
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { GUIHost.Open("Horizontal"); }
		public static void EndHorizontal() { GUIHost.Close("Horizontal"); }
		public static void BeginArea(Rect screenRect) { GUIHost.Open("Area"); }
		public static void EndArea() { GUIHost.Close("Area"); }

		/// <summary>Nothing scrolls here: the position given is the position returned.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			GUIHost.Open("ScrollView");
			return scrollPosition;
		}
		public static void EndScrollView() { GUIHost.Close("ScrollView"); }
	}
}
