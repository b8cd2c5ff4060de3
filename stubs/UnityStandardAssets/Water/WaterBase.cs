// Stands in for Unity Standard Assets' WaterBase (UnityStandardAssets.Water): the water surface
// component that the water scripts in src require; they read only its shared material.
using UnityEngine;

namespace UnityStandardAssets.Water
{
	public class WaterBase : MonoBehaviour
	{
		public Material sharedMaterial;
	}
}
