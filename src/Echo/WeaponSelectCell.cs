using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
	/// <summary>
	/// Root of the weapon select cell prefab; its badge shows that an upgrade is available.
	/// </summary>
	public class WeaponSelectCell : MonoBehaviour
	{
		[SerializeField]
		private Image m_badgeImage;

		public Image BadgeImage { get { return m_badgeImage; } }
	}
}
