using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Marks the object whose children hold a car's fire managers (looked up by the debug car page).
	/// </summary>
	public class FireConfigManager : MonoBehaviour
	{
	}
}
