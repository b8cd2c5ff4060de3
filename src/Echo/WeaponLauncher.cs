using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Muzzle point on a car: projectiles spawn at its position, facing its forward.
	/// </summary>
	public class WeaponLauncher : MonoBehaviour
	{
	}
}
