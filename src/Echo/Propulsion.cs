/*
 * Moves a rigidbody forward along world z each physics step, at an eased speed plus a boost that
 * is a fraction of the base speed. Setting Speed snaps the current, target and base speeds
 * together. SetTargetSpeed and SetSpeedBoost set targets that Update eases toward. FixedUpdate
 * applies the result unless the static PropulsionPaused flag, shared by every instance, is set.
 */
using UnityEngine;

namespace Echo
{
	public class Propulsion : MonoBehaviour {
		
		public static bool PropulsionPaused = false;
		
		float m_speed;
		Rigidbody m_rb;
		Vector3 m_forwardMovement;
		
		
		float m_speedTarget;
		float m_baseSpeed;
		float m_speedBoostTarget;
		float m_speedBoost;
		
		void Awake(){
			m_baseSpeed = m_speed;
			m_speedBoost = 0;
			m_speedBoostTarget = 0;
		}

		public float Speed{
			get { return m_speed; }
			set { 
				m_speed = value;
				m_speedTarget = m_speed;
				m_baseSpeed = value;
			}
		}

		public void SetTargetSpeed( float _speedTarget ){
			m_speedTarget = _speedTarget;
		}

        public float GetTargetSpeed()
        {
            return m_speedTarget;
        }
		
		public void SetSpeedBoost( float _percent ){
			m_speedBoostTarget = _percent;
		}



        public Vector3 GetForwardMovement()
        {
            // The boost is a fraction of the base speed: base 35 with boost 0.5 moves at 35 + 17.5
            // = 52.5 once the speed has settled.
            return new Vector3(0, 0, m_speed + m_baseSpeed * m_speedBoost);
        }
		
		// Use this for initialization
		void Start () {
			m_rb = gameObject.GetComponent<Rigidbody>();			
		}
		
		// Update is called once per frame
		void Update () {
			// Closes the gap to the target by deltaTime × 5 each frame, about 8% per frame at 60
			// frames per second.
			m_speed = Mathf.Lerp(m_speed,m_speedTarget,Time.deltaTime * 5.0f );

			if( m_speedBoostTarget > 0 ){
				m_speedBoost = Mathf.Lerp(m_speedBoost,m_speedBoostTarget,Mathf.Clamp(Time.deltaTime*20,0,1));
			}else{
				m_speedBoost = Mathf.Lerp(m_speedBoost,m_speedBoostTarget,Mathf.Clamp(Time.deltaTime*20,0,1));
			}
		}
		
		void FixedUpdate(){

            if (PropulsionPaused)
            {
                return;
            }
			// move forward
			m_forwardMovement = GetForwardMovement();
			
			// The position is set directly each physics step, so forward motion does not depend on
			// rigidbody velocity.
			m_rb.position = m_rb.position + m_forwardMovement * Time.fixedDeltaTime;

            if (gameObject.CompareTag("Player"))
            {
                // Only the player reports the distance covered this step.
                EchoSignalManager.Instance.EmitSignal<float>("kPlayerMovedForward", (m_forwardMovement * Time.fixedDeltaTime).magnitude);
            }
		}
	}
}
