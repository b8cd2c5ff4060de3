/*
 * A pooled bomb that falls from its spawn height to the ground and detonates on its first trigger
 * contact. The contacted object takes direct damage and a hit effect is spawned. On the next
 * Update, every object with a HealthComp on the "Fodder" or "AiCar" layers within a radius of 50
 * takes the same damage. The bomb is then returned through the prefab factory.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Echo
{
	class DropBomb : VelvaLia.Util.Impl.TALDEVANPoolable_Generic
	{
		public GameObject m_hitSfx;
		public float m_targetHeight;

		public float m_damage = 50.0f;
		bool m_detonated;
		float m_height;
		float m_timeSinceStart;


		/// <summary>
		/// Start runs only once per component, so a pooled bomb that is reused resets its fall and
		/// detonation state here.
		/// </summary>
		public override void OnPoolGet()
		{
			InitializeForActivate();
		}

		public override void OnRepool()
		{
			
			base.OnRepool();
		}

		void InitializeForActivate()
		{
			m_detonated = false;
			m_height = transform.position.y;
			m_timeSinceStart = 0f;
		}

		// Use this for initialization
		void Start()
		{
			InitializeForActivate();
		}

		// Update is called once per frame
		void Update()
		{
			if (m_detonated)
			{
				updateDetonated();
				return;
			}
			// Once it reaches the ground, the bomb stops moving but stays live until something
			// enters its trigger.
			if (m_height <= 0)
				return;


			m_timeSinceStart += Time.deltaTime;

			// The drop each frame is the square of 10 × FeetToMeters × elapsed time, so the fall
			// speeds up quickly; the height is then clamped to the range 0 to 100.
			float gravityval = 10.0f * MathHelper.FeetToMeters * m_timeSinceStart;

			gravityval *= gravityval;

			m_height -= gravityval;
			m_height = Mathf.Clamp(m_height, 0, 100);

			transform.position = new Vector3(transform.position.x, m_height, transform.position.z);
		}

		void updateDetonated()
		{
			int projectileMask = LayerMask.GetMask("Fodder") | LayerMask.GetMask("AiCar");
			Collider[] targetsHit = Physics.OverlapSphere(transform.position,50, projectileMask);


			for (int i = 0; i < targetsHit.Length; i++)
			{
				GameObject thisObj = targetsHit[i].gameObject;
				HealthComp health = thisObj.GetComponent<HealthComp>();
				if (health != null)
				{

					if (Debug.isDebugBuild)
						Debug.Log("PROJECTILE HIT: " + targetsHit[i].name);

					RaycastHit hit = new RaycastHit();
					hit.point = transform.position;
					health.TakeDamage(m_damage, hit, null, "Drop Bomb");
				}
        	}
			EchoServiceLocator.singleton.PrefabFactory.Exterminate(gameObject, 0);
		}

		void OnTriggerEnter(Collider other)
		{
			if (m_detonated)
				return;

			HealthComp _otherHealth = other.gameObject.GetComponent<HealthComp>();
			if (_otherHealth)
				_otherHealth.TakeDamage(m_damage, transform.position, null, "Drop Bomb");
			
			GameObject effect = Instantiate(m_hitSfx, transform.position, transform.rotation);

			VelvaLia.Util.Impl.TALDEVANGameObject.Exterminate(effect, 2);

			// Detonation is deferred to the next Update, where the area damage and return to the
			// factory happen.
			m_detonated = true;
		}
	}
}
