using UnityEngine;

namespace Echo
{
	public class CarCamera : MonoBehaviour {

		CarScript pTarget;
		Vector3 offset;
		Vector3 rotation;

		// Use this for initialization
		void Awake () {
			pTarget = EchoServiceLocator.singleton.PlayerCar;
			offset = transform.position;
			rotation = transform.eulerAngles;
		}
		
		// Update is called once per frame
		void FixedUpdate () {
			Vector3 playerPosition = pTarget.transform.position + offset;
			// X is forced to zero so the camera stays centred on the road while the car changes
			// lanes.
			playerPosition.x = 0;
			transform.position = playerPosition;
		}
	}
}
