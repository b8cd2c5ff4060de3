/*
 * Activates this object at Start only when the performance manager's current device level is at
 * least _EnableLevel; without a manager, the active state is left as it is.
 */
using UnityEngine;
using VelvaLia.Util.Impl;

namespace Echo
{
	public class GameObjectDPLController : MonoBehaviour
	{
		public EchoPerformanceManager.DevicePerformanceLevel _EnableLevel;

		private void Start()
		{
			UpdateActiveState();
		}

		public void UpdateActiveState()
		{
			EchoPerformanceManager performanceManager = EchoServiceLocator.singleton.PerformanceManager;
			if( performanceManager != null )
			{
				gameObject.SetActive( performanceManager.CurrentDPL >= _EnableLevel );
			}
		}
	}
}
