using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Marker: a projectile carrying it survives the player's rear cleanup trigger.
	/// </summary>
	public class DontCleanUp : MonoBehaviour
	{
	}
}
