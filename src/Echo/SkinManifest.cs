using UnityEngine;

namespace Echo
{
	/// <summary>
	/// One paint job of a car. Skin unlocks are saved by CodeName alone, so codes are unique
	/// across cars.
	/// </summary>
	[CreateAssetMenu(fileName = "_SkinManifest", menuName = "Inventory/Skin Manifest", order = 6)]
	public class SkinManifest : ScriptableObject
	{
		public string CodeName;
		public int Cost;
		public Color DefaultColor = Color.white;
		public Material GarageSkin;
	}
}
