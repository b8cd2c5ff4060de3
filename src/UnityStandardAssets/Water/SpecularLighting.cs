/*
 * Each frame, copies the assigned light's forward direction into the water material's
 * _WorldLightDir, fetching the WaterBase again if the reference is missing.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
	[ExecuteInEditMode]
	[RequireComponent (typeof(WaterBase))]
	public class SpecularLighting : MonoBehaviour
	{
		public Transform specularLight;
		private WaterBase m_WaterBase;

		public void Start ()
		{
			m_WaterBase = (WaterBase)gameObject.GetComponent (typeof(WaterBase));
		}

		public void Update ()
		{
			if (!m_WaterBase) {
				m_WaterBase = (WaterBase)gameObject.GetComponent (typeof(WaterBase));
			}

			// Skipped when no light is assigned or the water has no shared material.
			if (specularLight && m_WaterBase.sharedMaterial) {
				m_WaterBase.sharedMaterial.SetVector ("_WorldLightDir", specularLight.transform.forward);
			}
		}
	}
}
