// Stands in for Thunder and Lightning's LightningBoltScript (DigitalRuby.ThunderAndLightning):
// the component that makes bolts. It keeps the bolts it made in ActiveBolts, ages them each frame
// by Time.deltaTime, and ends each one Delay + LifeTime seconds after it was made.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	public class LightningBoltScript : MonoBehaviour
	{
		private readonly List<LightningBolt> m_activeBolts = new List<LightningBolt>();

		/// <summary>The bolts made here that are still alive.</summary>
		public List<LightningBolt> ActiveBolts { get { return m_activeBolts; } }

		public LightningBolt CreateLightningBolt(LightningBoltParameters p)
		{
			LightningBolt bolt = new LightningBolt(p);
			m_activeBolts.Add(bolt);
			return bolt;
		}

		public void DestroyBolt(LightningBolt bolt)
		{
			if(ReferenceEquals(bolt, null)) return;
			bolt.IsActive = false;
			m_activeBolts.RemoveAll(b => ReferenceEquals(b, bolt));
		}

		void Update()
		{
			float dt = Time.deltaTime;
			for(int i = m_activeBolts.Count - 1; i >= 0; i--)
			{
				LightningBolt b = m_activeBolts[i];
				b.Elapsed += dt;
				if(b.Elapsed >= b.Parameters.Delay + b.Parameters.LifeTime)
				{
					b.IsActive = false;
					m_activeBolts.RemoveAt(i);
				}
			}
		}

		void OnDestroy()
		{
			foreach(LightningBolt b in m_activeBolts) b.IsActive = false;
			m_activeBolts.Clear();
		}
	}
}
