using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// A list of item keys; GameInfo's m_initCarUnlocks names the cars owned from the start.
	/// </summary>
	[CreateAssetMenu(fileName = "_InventoryManifest", menuName = "Inventory/Inventory Manifest", order = 3)]
	public class InventoryManifest : ScriptableObject
	{
		public List<string> Items = new List<string>();
	}
}
