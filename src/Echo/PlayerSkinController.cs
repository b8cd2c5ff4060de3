using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// Puts the saved skin and tint on the in-game car: the skin's material goes on the body
	/// renderers, then its default colour or the saved colour is set as "_Color".
	/// </summary>
	public class PlayerSkinController : MonoBehaviour
	{
		[SerializeField]
		private List<SkinManifest> m_skins = new List<SkinManifest>();

		[SerializeField]
		private List<Renderer> m_renderers = new List<Renderer>();

		/// <summary>
		/// The skin with that code name, or null.
		/// </summary>
		public SkinManifest GetSkinManifest(string _codeName)
		{
			return m_skins.Find(x => x != null && x.CodeName == _codeName);
		}

		/// <summary>
		/// An unknown code leaves the car as it is.
		/// </summary>
		public void SetSkin(string _codeName)
		{
			SkinManifest skin = GetSkinManifest(_codeName);
			if (skin == null)
			{
				return;
			}

			if (skin.GarageSkin != null)
			{
				for (int i = 0; i < m_renderers.Count; i++)
				{
					m_renderers[i].material = skin.GarageSkin;
				}
			}
			SetSkinColor(skin.DefaultColor);
		}

		public void SetSkinColor(Color _color)
		{
			for (int i = 0; i < m_renderers.Count; i++)
			{
				// .material gives this car its own instance, so the shared asset keeps its colour.
				m_renderers[i].material.SetColor("_Color", _color);
			}
		}
	}
}
