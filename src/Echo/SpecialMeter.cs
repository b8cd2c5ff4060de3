using UnityEngine;

namespace Echo
{
	/// <summary>
	/// The special-weapon meter; registers itself with the service locator while it exists.
	/// </summary>
	public class SpecialMeter : MonoBehaviour
	{
		void Start()
		{
			EchoServiceLocator.singleton.SpecialMeter = this;
		}

		void OnDestroy()
		{
			if (EchoServiceLocator.singleton != null && EchoServiceLocator.singleton.SpecialMeter == this)
			{
				EchoServiceLocator.singleton.SpecialMeter = null;
			}
		}
	}
}
