/*
 * Follows a target object from a fixed offset and fixed rotation, and layers a timed, fading shake
 * on top. Each Update first recomputes the follow position. While a shake is running, UpdateShake
 * then adds an accumulated sine offset. When the shake timer runs out, the camera's x and y go
 * back to where they were when the shake started. The target defaults to the player car and is
 * swapped by SetTarget, and the "kPlayerDeathStart" signal starts a fixed shake.
 */
using UnityEngine;

namespace Echo
{
	public class CarChaseCamera : MonoBehaviour 
	{	
		float m_shakePeriod = 0.015f;
		float m_maxShakeMag = 0.8f;
		float m_camShakeMagScalar = 1.0f;
		/// <summary>
		/// Seconds of shake left; only a value above zero makes Update run UpdateShake.
		/// </summary>
		float m_camShakeRemainingTimer=0f;
		float m_camShakeTimer=0;
		float m_maxShakeTime;
		Vector3 m_preShakePos;
		Quaternion m_preShakeRot;
		Vector3 m_shakeCamOffset = Vector3.zero;
		float m_shakeFadeOutTime;
		
		public GameObject pTarget;
		public Vector3 m_offset;
		public Vector3 m_rotation;
		private bool m_playerDeathStarted =false;
		private float m_playerDeathTime=0;
		
		void Awake()
		{
			pTarget = EchoServiceLocator.singleton.PlayerCar.gameObject;
			Echo.EchoSignalManager.Instance.SubscribeToSignal("kPlayerDeathStart", PlayerDeathStart);	
		}
		
		void OnDestroy()
		{
			Echo.EchoSignalManager.Instance.UnsubscribeToSignal("kPlayerDeathStart", PlayerDeathStart);	
		}
		
		void PlayerDeathStart() 
		{
			m_playerDeathStarted = true;
			m_playerDeathTime = 1.0f;
			// The death shake lasts 2.5 s at magnitude 1, with a 0.025 period and a 1 s fade.
			StartShake( 2.5f, 1.0f, 0.025f, 1.0f );
		}

		public void SetTarget(GameObject _target)
		{
			pTarget = _target;
		}

		void Update()
		{
			if( pTarget == null )
			{
				return;
			}
		    // The position we want to achieve, target position + the transforms local positions
		    Vector3 newPosition;
			// With a blend factor of 1, Lerp returns its end value, so x is 75% of the target's x
			// plus the offset. For example, a target x of 4 with offset 0 gives 3.
			newPosition.x = Mathf.Lerp(transform.position.x * 0.75f, pTarget.transform.position.x * 0.75f + m_offset.x, 1.0f );
			newPosition.y = pTarget.transform.position.y + m_offset.y;
			newPosition.z = pTarget.transform.position.z + m_offset.z;
			
			// Set the rotation along the x axis
		    transform.rotation = Quaternion.Euler(m_rotation);
		    transform.position = newPosition;
			
			
			
			
			if(m_camShakeRemainingTimer > 0)
			{
				UpdateShake();
				m_camShakeRemainingTimer -= Time.deltaTime;
				
				if(m_camShakeRemainingTimer <=0f)
				{
					// z is left at the freshly computed follow value; only x, y and the rotation
					// revert to the pre-shake pose.
					transform.position = new Vector3(m_preShakePos.x,m_preShakePos.y,transform.position.z);
					transform.rotation = m_preShakeRot;
				}
					
			}
		}		

		public Vector3 GetObjectNormalizedScreenPosition(GameObject _obj)
		{
			Camera thiscam = GetComponent<Camera>();
			Vector3 vec = thiscam.WorldToScreenPoint(_obj.transform.position);
			// Dividing pixel coordinates by the screen size gives 0 to 1 across the visible
			// screen; the depth is dropped.
			Vector3 retVec = new Vector3( vec.x / Screen.width, vec.y / Screen.height, 0 );
			return retVec;
		}

		public void StartShake(float shakeTime, float shakeMag, float shakePeriod, float shakeFadeOutTime)
		{
			m_preShakePos = transform.position;
			m_preShakeRot = transform.rotation;
			
			m_maxShakeMag = shakeMag;
			m_shakePeriod = shakePeriod;
			m_camShakeRemainingTimer = shakeTime;
			m_maxShakeTime = shakeTime;
			m_camShakeTimer=0;
			m_shakeCamOffset = Vector3.zero;
			
			m_shakeFadeOutTime = shakeFadeOutTime;
		}
		
		void UpdateShake()
		{
			// The magnitude fades with the time remaining. shakeTime must be non-zero, otherwise
			// this divides by zero.
			float shakeMag = m_maxShakeMag * m_camShakeMagScalar * m_camShakeRemainingTimer / m_maxShakeTime;
			m_camShakeTimer+=Time.deltaTime;
			// Each axis is a sine of the elapsed shake time. x uses 0.8 of the period, so it
			// oscillates faster and the two axes drift out of step.
			Vector3 newShakeOffset = new Vector3( Mathf.Sin( m_camShakeTimer / (m_shakePeriod*0.8f)), Mathf.Sin(m_camShakeTimer / m_shakePeriod), 0 );
			
			if( m_shakeFadeOutTime > 0 )
			{
				// The fade counts from the start of the shake. With a fade time of 1, the new
				// offset is scaled by 0.75 at 0.25 s in, and from 1 s on it adds nothing.
				float vMult = 1.0f - Mathf.Clamp((m_camShakeTimer) / m_shakeFadeOutTime,0.0f,1.0f);
				newShakeOffset *= vMult;
			}
			
			m_shakeCamOffset += newShakeOffset;
			
			// Multiplying the running sum by the magnitude each frame makes older contributions
			// die away whenever the magnitude is below 1.
			m_shakeCamOffset *= shakeMag;
			
			transform.position += m_shakeCamOffset;
			transform.rotation.SetLookRotation(m_shakeCamOffset);
		}
		
	}
}
