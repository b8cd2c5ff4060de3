// Stands in for HorizontalScrollSnap of the Unity UI Extensions (UnityEngine.UI.Extensions), in
// the project's own modified form that src uses: C# events OnScreenChange(int page), OnStarted,
// OnMoving, OnStopped, and SetCurrentSnapItem(index, animate). It sits beside a ScrollRect; the
// cells are the children of the ScrollRect's content, and snapping to a cell moves the content so
// that the cell's local x is at 0. An animated snap raises OnStarted, then OnScreenChange if the
// page changes, OnMoving every frame of the move (m_transitionTime seconds, unscaled time), and
// OnStopped on arrival; a snap without animation jumps there and raises only OnScreenChange.
using System;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public event Action<int> OnScreenChange;
		public event Action OnStarted;
		public event Action OnMoving;
		public event Action OnStopped;

		public float m_transitionTime = 0.25f;

		private int m_currentPage;
		private bool m_moving;
		private float m_moveTime;
		private float m_fromX, m_toX;

		public void SetCurrentSnapItem(int index, bool animate)
		{
			Transform content = Content();
			if(content == null || index < 0 || index >= content.childCount) return;
			float toX = -content.GetChild(index).localPosition.x;

			if(animate)
			{
				m_fromX = content.localPosition.x;
				m_toX = toX;
				m_moveTime = 0f;
				m_moving = true;
				if(OnStarted != null) OnStarted();
			}
			else
			{
				m_moving = false;
				SetX(content, toX);
			}

			if(index != m_currentPage)
			{
				m_currentPage = index;
				if(OnScreenChange != null) OnScreenChange(index);
			}
		}

		void Update()
		{
			if(!m_moving) return;
			Transform content = Content();
			if(content == null) { m_moving = false; return; }
			m_moveTime += Time.unscaledDeltaTime;
			float p = m_transitionTime > 0f ? Mathf.Clamp01(m_moveTime / m_transitionTime) : 1f;
			SetX(content, Mathf.Lerp(m_fromX, m_toX, p));
			if(OnMoving != null) OnMoving();
			if(p >= 1f)
			{
				m_moving = false;
				if(OnStopped != null) OnStopped();
			}
		}

		Transform Content()
		{
			ScrollRect scroll = GetComponent<ScrollRect>();
			return scroll == null ? null : scroll.content;
		}

		static void SetX(Transform t, float x)
		{
			Vector3 p = t.localPosition;
			p.x = x;
			t.localPosition = p;
		}
	}
}
