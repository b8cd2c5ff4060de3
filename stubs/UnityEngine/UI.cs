// Stands in for the Unity engine's UI: RectTransform and Canvas (UnityEngine), UnityEvent/UnityAction
// (UnityEngine.Events), and the uGUI components of UnityEngine.UI (Graphic, MaskableGraphic, Text, Image,
// Selectable, Button, Slider, ScrollRect). Nothing is drawn or laid out: components keep their values.
// RectTransform follows Unity's anchor model: its rect is sizeDelta plus the anchored share of the parent's
// rect (a root screen-space Canvas is the size of the Screen), anchoredPosition is the pivot's place relative to
// the anchors (kept in the Transform's localPosition), offsetMin/offsetMax are the corners relative to the anchors.
// A Button is clicked by onClick.Invoke(), as the host's input would do. A scene builder wires a button as the
// Inspector would with onClick.AddPersistentListener (copied by Instantiate); AddListener adds a run-time one.
// A GameObject gets a RectTransform instead of its Transform through new GameObject(name, typeof(RectTransform))
// or AddComponent<RectTransform>() (handled by the core's GameObject/EngineHost).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
	}

	public class RectTransform : Transform
	{
		[SerializeField] Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_sizeDelta = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		// A root Canvas drawn on the screen covers the screen.
		bool IsScreenCanvas
		{
			get
			{
				if(m_parent is RectTransform) return false;
				Canvas canvas = gameObject != null ? gameObject.GetComponent<Canvas>() : null;
				return canvas != null && canvas.renderMode != RenderMode.WorldSpace;
			}
		}

		Rect ParentRect
		{
			get
			{
				RectTransform parentRect = m_parent as RectTransform;
				return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 size;
				if(IsScreenCanvas) size = new Vector2(Screen.width, Screen.height);
				else
				{
					Rect parent = ParentRect;
					size = new Vector2(m_sizeDelta.x + parent.width * (m_anchorMax.x - m_anchorMin.x),
						m_sizeDelta.y + parent.height * (m_anchorMax.y - m_anchorMin.y));
				}
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}

		// Where, in the parent's space, an anchoredPosition of zero puts the pivot.
		Vector2 AnchorReference
		{
			get
			{
				Rect parent = ParentRect;
				return new Vector2(parent.x + parent.width * Mathf.Lerp(m_anchorMin.x, m_anchorMax.x, m_pivot.x),
					parent.y + parent.height * Mathf.Lerp(m_anchorMin.y, m_anchorMax.y, m_pivot.y));
			}
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 r = AnchorReference; return new Vector2(m_localPosition.x - r.x, m_localPosition.y - r.y); }
			set { Vector2 r = AnchorReference; m_localPosition = new Vector3(r.x + value.x, r.y + value.y, m_localPosition.z); }
		}

		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }

		/// <summary>The lower left corner relative to the lower left anchor.</summary>
		public Vector2 offsetMin
		{
			get { Vector2 p = anchoredPosition; return new Vector2(p.x - m_sizeDelta.x * m_pivot.x, p.y - m_sizeDelta.y * m_pivot.y); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_sizeDelta -= offset;
				Vector2 p = anchoredPosition;
				anchoredPosition = new Vector2(p.x + offset.x * (1f - m_pivot.x), p.y + offset.y * (1f - m_pivot.y));
			}
		}

		/// <summary>The upper right corner relative to the upper right anchor.</summary>
		public Vector2 offsetMax
		{
			get { Vector2 p = anchoredPosition; return new Vector2(p.x + m_sizeDelta.x * (1f - m_pivot.x), p.y + m_sizeDelta.y * (1f - m_pivot.y)); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_sizeDelta += offset;
				Vector2 p = anchoredPosition;
				anchoredPosition = new Vector2(p.x + offset.x * m_pivot.x, p.y + offset.y * m_pivot.y);
			}
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>
	/// Listeners wired in the editor (here: AddPersistentListener, a host hook for the scene builders) belong to the
	/// event's data: Instantiate copies them, pointed at the copies. Listeners added with AddListener at run time
	/// belong to this event object only and are not copied, as in Unity.
	/// </summary>
	[Serializable]
	public class UnityEvent
	{
		static readonly ConditionalWeakTable<UnityEvent, List<UnityAction>> s_runtime = new ConditionalWeakTable<UnityEvent, List<UnityAction>>();

		List<UnityAction> m_persistent = new List<UnityAction>();

		List<UnityAction> Runtime { get { return s_runtime.GetValue(this, e => new List<UnityAction>()); } }

		public void AddPersistentListener(UnityAction call) { m_persistent.Add(call); }
		public void AddListener(UnityAction call) { Runtime.Add(call); }
		public void RemoveListener(UnityAction call) { Runtime.Remove(call); }

		public void Invoke()
		{
			foreach(UnityAction call in m_persistent.ToArray()) call();
			foreach(UnityAction call in Runtime.ToArray()) call();
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}

	/// <summary>value is kept within minValue..maxValue (set by the host, 0..1 by default); a change of value raises
	/// onValueChanged (its listeners, wired as the Inspector's no-parameter calls, are not handed the value).</summary>
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent { }

		public float minValue = 0f;
		public float maxValue = 1f;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if(v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke();
			}
		}
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
	}

	public class ScrollRect : MonoBehaviour
	{
		[SerializeField] RectTransform m_Content;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
	}
}
