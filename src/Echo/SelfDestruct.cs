using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Removes its object selfdestruct_in seconds after it starts (effects such as explosions).
	/// </summary>
	public class SelfDestruct : MonoBehaviour
	{
		public float selfdestruct_in = 1f;

		void Start()
		{
			VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(gameObject, selfdestruct_in);
		}
	}
}
