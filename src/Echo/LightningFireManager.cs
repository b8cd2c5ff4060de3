using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// Fires the chain-lightning weapon: while enabled and armed it spawns its shots'
	/// LightningProjectile, handing it this manager before its Start, and fires again once that
	/// one is gone. TuneLevel 0 or more forces that manifest level and keeps the lightning going
	/// (tuning); below 0 the saved weapon level and the level's duration apply.
	/// </summary>
	public class LightningFireManager : FireManager
	{
		/// <summary>
		/// Zap and stun effects for one AI car type; the AiType.MaxTypes entry is the fallback.
		/// </summary>
		[System.Serializable]
		public class ClassHitPFX
		{
			public AiChaserSpawnerScript.AiType AiCarType;
			public GameObject ZapPFXPrefab;
			public GameObject StunPFXPrefab;
		}

		[SerializeField]
		private int m_tuneLevel = -1;
		[SerializeField]
		private List<ClassHitPFX> m_classHitPFXList = new List<ClassHitPFX>();

		private List<GameObject> m_liveLightning = new List<GameObject>();

		public int TuneLevel
		{
			get { return m_tuneLevel; }
			set { m_tuneLevel = value; }
		}

		public List<ClassHitPFX> ClassHitPFXList
		{
			get { return m_classHitPFXList; }
		}

		protected override void Update()
		{
			base.Update();

			m_liveLightning.RemoveAll(x => x == null);
			if (m_liveLightning.Count == 0)
			{
				FireVolley();
			}
		}

		protected override GameObject FireShot(ManagedShot _shot, GameObject _target)
		{
			GameObject lightningObj = base.FireShot(_shot, _target);
			if (lightningObj != null)
			{
				LightningProjectile lightning = lightningObj.GetComponent<LightningProjectile>();
				if (lightning != null)
				{
					lightning.FireManager = this;
				}
				m_liveLightning.Add(lightningObj);
			}
			return lightningObj;
		}
	}
}
