using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Keyboard input (editor and desktop): space taps (twice quickly for a
	/// double tap) and is the held input, up/W and down/S are swipes up and down.
	/// </summary>
	public class InputManagerKeyboard : MonoBehaviour, IESPInput
	{
		[SerializeField]
		private float m_doubleTapTime = 0.3f;

		private float m_lastTapTime = -1000f;

		public bool IsInputDown { get; private set; }
		public bool Tapped { get; private set; }
		public bool DoubleTapped { get; private set; }
		public bool SwipedUp { get; private set; }
		public bool SwipedDown { get; private set; }

		void Update()
		{
			IsInputDown = Input.GetKey(KeyCode.Space);
			Tapped = Input.GetKeyDown(KeyCode.Space);
			DoubleTapped = false;
			if (Tapped)
			{
				DoubleTapped = Time.time - m_lastTapTime <= m_doubleTapTime;
				// A double tap starts a new pair, so a third quick tap is not a second double tap.
				m_lastTapTime = DoubleTapped ? -1000f : Time.time;
			}
			SwipedUp = Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W);
			SwipedDown = Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S);
		}
	}
}
