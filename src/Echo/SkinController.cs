using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// The skins of one garage car (on each "Garage Cars" prefab), with the car's default colour.
	/// </summary>
	public class SkinController : MonoBehaviour
	{
		[SerializeField]
		private List<SkinManifest> m_skins = new List<SkinManifest>();

		[SerializeField]
		private Color m_defaultColor = Color.white;

		public int SkinCount { get { return m_skins.Count; } }

		/// <summary>
		/// The skin with that code name, or null.
		/// </summary>
		public SkinManifest GetSkin(string _codeName)
		{
			return m_skins.Find(x => x.CodeName == _codeName);
		}

		public SkinManifest GetSkin(int _index)
		{
			return m_skins[_index];
		}

		public Color GetDefaultColor()
		{
			return m_defaultColor;
		}
	}
}
