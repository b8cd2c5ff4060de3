// The framework's prefabs for the boot scene: localization, authentication and the pool manager.
using UnityEngine;
using VelvaLia.Authentication;
using VelvaLia.Util.Impl;

namespace Echo.Start
{
	public static class Framework
	{
		public static GameObject LocalizationManagerPrefab() { return Kit.Prefab("EchoLocalizationManager", typeof(EchoLocalizationManager)); }

		public static GameObject AuthenticationManagerPrefab() { return Kit.Prefab("TaldevanAuthenticationManager", typeof(TaldevanAuthenticationManager)); }

		public static TALDEVANPoolableManager PoolableManagerPrefab()
		{
			return Kit.Prefab("TALDEVANPoolableManager", typeof(TALDEVANPoolableManager)).GetComponent<TALDEVANPoolableManager>();
		}
	}
}
