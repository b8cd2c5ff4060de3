/*
 * Spawns a group of AI cars behind the player and wakes them one at a time. SpawnGroup creates one
 * car per FormationCarDesc, gives it an AiFormationBrain loaded with that entry's blocks, a
 * staggered start delay and a link back to this group, and records it in m_fCars. Update then
 * speeds those cars up in list order, one per second. Each dying car is expected to report through
 * FormationAiDied, which keeps the wake-up index in line with the shrinking list and destroys the
 * group when no cars are left.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
    public class AiFormationGroup : MonoBehaviour
    {
        /// <summary>
        /// Per-car entries passed unchanged to AiFormationBrain.SetAiFormationBlocks; this class
        /// never reads their fields.
        /// </summary>
        [System.Serializable]
        public class FormationBlock
        {
            public float 	lane 		= 0;
            public float 	sepDistance = 0; 
            public float 	time		= 0;
        };

        [System.Serializable]
        public class FormationCarDesc
        {
            public GameObject  		m_carPrefab = null;
            public List<FormationBlock> m_info = new List<FormationBlock>();
        };

        public float 		   m_introTime 			= 2;

        /// <summary>
        /// Index into m_fCars of the next car Update will speed up, and the seconds left until it
        /// does. The timer starts at zero, so the first car wakes on the first Update after
        /// SpawnGroup.
        /// </summary>
        private int m_wakeUpIndex 	= 0;
        private float m_wakeUpTimer = 0;

        /// <summary>
        /// Step for each car's start delay: with 1.0 the cars get 0, 1, 2 s and so on, in list
        /// order.
        /// </summary>
        public float _staggeredDelay 	= 1.0f;
        
        public List<FormationCarDesc>   m_carFormations = new List<FormationCarDesc>();
        private List<GameObject>        m_fCars         = new List<GameObject>();

        public float IntroTime { get { return m_introTime; } }
        
        private void Awake()
        {
        }

        private void OnDestroy()
        {
        }

        public void SpawnGroup()
        {
            GameObject targetObj    = EchoServiceLocator.singleton.PlayerCar.gameObject;
            float playerCarPos      = targetObj.transform.position.z;
            // The spawn point is 20 ft left of the centre line and 20 ft behind the player,
            // converted to metres. For example, a player at z = 100 gives z = 100 - 20 *
            // FeetToMeters.
            Vector3 spawnPos        = new Vector3(-20.0f * MathHelper.FeetToMeters, 0.0f, playerCarPos - (20.0f * MathHelper.FeetToMeters));
           
            // A player on the negative-x side gets the cars on the positive side. A player at x >=
            // 0 gets them at -20 ft, so the group always starts across the centre line from the
            // player.
            if (targetObj.transform.position.x < 0) 
            {
                spawnPos.x *= -1;
            }

            for (int i = 0; i < m_carFormations.Count; ++i) 
            {
                FormationCarDesc desc = m_carFormations[i];
                // Every car in the group uses this same position and the player's rotation.
                GameObject newAI      = Instantiate(desc.m_carPrefab, spawnPos, targetObj.transform.rotation);
                newAI.AddComponent<AiFormationBrain>();

                AiFormationBrain newAIBrain = newAI.GetComponent<AiFormationBrain>();
                newAIBrain.enabled          = true;
                newAIBrain.SetAiFormationBlocks(desc.m_info);
                newAIBrain.SetFormationGroup(this.gameObject);

                CarScript cs = newAI.GetComponent<CarScript>();
                // Cars start level with the player's speed. Update later raises each one to 1.25
                // times the player's speed at the moment it wakes.
                cs.Speed = EchoServiceLocator.singleton.PlayerCar.Speed;

                newAIBrain.SetStartSequenceDelay(i * _staggeredDelay);
                
                newAI.transform.parent = this.gameObject.transform;
                m_fCars.Add(newAI);
            }
        }

        private void Update()
        {
            // Bounded by the cars still alive, since m_fCars shrinks when a formation car dies.
            if (m_wakeUpIndex >= m_fCars.Count) {
                return;
            }

            // A player at speed 40 gives the woken car 50. The timer then resets to 1 s, so the
            // next car in the list follows one second later.
            if (m_wakeUpTimer <= 0) {
                CarScript cs = m_fCars[m_wakeUpIndex].GetComponent<CarScript>();
                cs.Speed = EchoServiceLocator.singleton.PlayerCar.Speed * 1.25f;
                m_wakeUpTimer = 1.0f;
                m_wakeUpIndex++;
            }

            m_wakeUpTimer -= Time.deltaTime;
        }

        /// <summary>
        /// Drops the reporting car from the list. The whole group is destroyed once the last car is
        /// gone.
        /// </summary>
        public void FormationAiDied(GameObject _fai)
        {
            int index = m_fCars.IndexOf( _fai );
            m_fCars.Remove( _fai );
            // Later cars shift down one, so the next car to wake does too.
            if ( index < m_wakeUpIndex ) {
                m_wakeUpIndex--;
            }
            if ( m_fCars.Count == 0 ) {
                Destroy( gameObject );
            }
        }
    }
}
