using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	public class Shockwave : MonoBehaviour
	{
	    private float m_radius;
	    private float m_damageAtCenter = 100;

		private List<GameObject> m_skipList = new List<GameObject>();

		public float DamageAtCenter 
		{ 
			get { return m_damageAtCenter; } 
			set { m_damageAtCenter = value; }
		}

		public void AddToSkipList (GameObject skipObj)
		{
			m_skipList.Add (skipObj);
		}

		void Update()
		{
            ParticleSystem particles = GetComponent<ParticleSystem>();
	        // Effect radius grows along the size curve; once it reaches a tenth of the start size,
	        // the wave is removed.
	        float startingScale = particles.startSize * 0.1f;

            var sizeModule = particles.sizeOverLifetime;

			m_radius = sizeModule.size.Evaluate(particles.time) * startingScale;

	        int fodderLayerMask = LayerMask.GetMask(new string[] { "Fodder" });
	        int aiCarLayerMask = LayerMask.GetMask(new string[] {"AiCar"});
	        int combinedLayerMask = fodderLayerMask | aiCarLayerMask;

			//Compensate for scale.  particles first size (across) is 2.  2 * 0.1 = 0.2, which is the original scale in code....
			//we let designers be free with the size, but we want the entire code to be precise....
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, m_radius, combinedLayerMask);
			
			for (int i = 0; i < hitColliders.Length; i++)
			{ 
				GameObject	hitObj = hitColliders[i].gameObject;

				// some chars are colliders and not triggers, so they'll show up twice
				if (m_skipList.Contains(hitObj))
				{
					continue;
				}

				// Each object is damaged at most once over the wave's life.
				m_skipList.Add(hitObj);

				HealthComp	healthComp = hitObj.GetComponent<HealthComp>();

				if (healthComp != null) // check it is a breakable
				{
					float	distanceFromCenter = Vector3.Distance(transform.position, hitObj.transform.position);
					// Damage falls off with distance over that tenth of start size, so a target at
					// the centre takes the full DamageAtCenter and one at the edge none.
					float	adjustmentRatio = Mathf.Clamp01(1f - distanceFromCenter / startingScale);

					RaycastHit	hitInfo = new RaycastHit();
					hitInfo.point = hitObj.transform.position;

                    healthComp.TakeDamage(m_damageAtCenter * adjustmentRatio, hitInfo, EchoServiceLocator.singleton.PlayerCar.gameObject, "Shockwave");
				}
			}

	        if (m_radius >= startingScale) // kill shockwave if it is at or beyond starting scale.
	        {
                VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(gameObject, 0);
	        }
		}
	};
}
