using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// The master car list, on the prefab that asset bundle "initial_cml" serves as "InitCars_CML".
	/// </summary>
	public class CarManifestList : MonoBehaviour
	{
		[SerializeField]
		private List<CarManifest> m_carManifests = new List<CarManifest>();

		public List<CarManifest> CarManifests { get { return m_carManifests; } }
	}
}
