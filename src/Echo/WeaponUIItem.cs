using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// 3D weapon preview (the weapon manifest's Icon3D prefab): default and selected effect objects,
	/// and a grayness (0..1, 1 = locked) given to its renderers' "_Grey" shader value.
	/// </summary>
	public class WeaponUIItem : MonoBehaviour
	{
		[SerializeField]
		private List<GameObject> m_defaultEffects = new List<GameObject>();

		[SerializeField]
		private List<GameObject> m_selectedEffects = new List<GameObject>();

		public void EnableDefaultEffects(bool _enable)
		{
			for (int i = 0; i < m_defaultEffects.Count; i++)
			{
				m_defaultEffects[i].SetActive(_enable);
			}
		}

		public void EnableSelectedEffects(bool _enable)
		{
			for (int i = 0; i < m_selectedEffects.Count; i++)
			{
				m_selectedEffects[i].SetActive(_enable);
			}
		}

		public void SetGrayness(float _grayness)
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].material.SetFloat("_Grey", _grayness);
			}
		}
	}
}
