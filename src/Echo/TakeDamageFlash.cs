using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// Flashes the car's renderers in a colour for a moment when it takes damage.
	/// </summary>
	public class TakeDamageFlash : MonoBehaviour
	{
		[SerializeField]
		private Color m_flashColor = Color.red;
		[SerializeField]
		private float m_flashTime = 0.1f;

		private float m_flashTimer;
		private List<Material> m_materials = new List<Material>();
		private List<Color> m_colors = new List<Color>();

		/// <summary>
		/// A hit during a flash restarts its timer; the colours kept are those from before the
		/// first hit.
		/// </summary>
		public void Flash()
		{
			if (m_flashTimer <= 0f)
			{
				m_materials.Clear();
				m_colors.Clear();
				Renderer[] renderers = GetComponentsInChildren<Renderer>();
				for (int i = 0; i < renderers.Length; i++)
				{
					Material m = renderers[i].material;
					m_materials.Add(m);
					m_colors.Add(m.GetColor("_Color"));
					m.SetColor("_Color", m_flashColor);
				}
			}
			m_flashTimer = m_flashTime;
		}

		void Update()
		{
			if (m_flashTimer > 0f)
			{
				m_flashTimer -= Time.deltaTime;
				if (m_flashTimer <= 0f)
				{
					Restore();
				}
			}
		}

		void OnDisable()
		{
			if (m_flashTimer > 0f)
			{
				m_flashTimer = 0f;
				Restore();
			}
		}

		private void Restore()
		{
			for (int i = 0; i < m_materials.Count; i++)
			{
				if (m_materials[i] != null)
				{
					m_materials[i].SetColor("_Color", m_colors[i]);
				}
			}
			m_materials.Clear();
			m_colors.Clear();
		}
	}
}
