using UnityEngine;

namespace Echo
{
	/// <summary>
	/// The ads service's place in the service locator; the game asks nothing of it yet.
	/// </summary>
	public class AdManager : MonoBehaviour
	{
	}
}
