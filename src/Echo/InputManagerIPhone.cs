using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Touch input (iPhone, Android), the first finger's: a short touch that hardly moves is a tap
	/// (two within the double-tap time are a double tap); a mostly vertical stroke is a swipe up or
	/// down when the finger lifts.
	/// </summary>
	public class InputManagerIPhone : MonoBehaviour, IESPInput
	{
		[SerializeField]
		private float m_tapMaxTime = 0.25f;
		[SerializeField]
		private float m_tapMaxMove = 0.02f;		// fraction of the screen width
		[SerializeField]
		private float m_swipeMinMove = 0.08f;		// fraction of the screen height
		[SerializeField]
		private float m_doubleTapTime = 0.3f;

		private Vector2 m_touchStartPos;
		private float m_touchStartTime;
		private float m_lastTapTime = -1000f;

		public bool IsInputDown { get; private set; }
		public bool Tapped { get; private set; }
		public bool DoubleTapped { get; private set; }
		public bool SwipedUp { get; private set; }
		public bool SwipedDown { get; private set; }

		void Update()
		{
			Tapped = false;
			DoubleTapped = false;
			SwipedUp = false;
			SwipedDown = false;
			IsInputDown = Input.touchCount > 0;
			if (!IsInputDown)
			{
				return;
			}

			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began)
			{
				m_touchStartPos = touch.position;
				m_touchStartTime = Time.time;
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				Vector2 move = touch.position - m_touchStartPos;
				if (Mathf.Abs(move.y) >= m_swipeMinMove * Screen.height && Mathf.Abs(move.y) > Mathf.Abs(move.x))
				{
					SwipedUp = move.y > 0f;
					SwipedDown = move.y < 0f;
				}
				else if (Time.time - m_touchStartTime <= m_tapMaxTime && move.magnitude <= m_tapMaxMove * Screen.width)
				{
					Tapped = true;
					DoubleTapped = Time.time - m_lastTapTime <= m_doubleTapTime;
					m_lastTapTime = DoubleTapped ? -1000f : Time.time;
				}
			}
		}
	}
}
