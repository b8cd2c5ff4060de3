using UnityEngine;

namespace Echo
{
	/// <summary>
	/// The player car's swipe sensitivity (debug-tunable) and the tint of the player's bullets.
	/// </summary>
	public class PlayerDyn : MonoBehaviour
	{
		private static float s_swipeSensitivity = 5f;

		[SerializeField]
		private Color m_bulletTint = Color.white;

		/// <summary>
		/// Debug-tunable from 1 to 15.
		/// </summary>
		public static float SwipeSensitivity
		{
			get { return s_swipeSensitivity; }
			set { s_swipeSensitivity = value; }
		}

		public Color BulletTint { get { return m_bulletTint; } }
	}
}
