using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Script of the "Startup"/"Player Rear Cleanup Trigger" prefab (a trigger collider tagged
	/// PlayerRearCleanupTrigger). It follows the player at a fixed distance behind; each road tile
	/// whose "RoadExtents" boundary falls behind it is cleaned up and the next block is built, and
	/// fodder and hazards that reach it go back to their pool (FodderPoolable reports them to the
	/// spawner).
	/// </summary>
	public class PlayerRearCleanupTrigger : MonoBehaviour
	{
		[SerializeField]
		private float m_distanceBehindPlayer = 30f;

		void LateUpdate()
		{
			CarScript player = EchoServiceLocator.singleton.PlayerCar;
			if (player == null)
				return;

			Vector3 pos = transform.position;
			pos.z = player.transform.position.z - m_distanceBehindPlayer;
			transform.position = pos;
		}

		void OnTriggerEnter(Collider _other)
		{
			FodderPoolable fodder = _other.GetComponentInParent<FodderPoolable>();
			if (fodder != null)
			{
				EchoServiceLocator.singleton.PrefabFactory.Exterminate(fodder.gameObject, 0);
			}
		}

		// A tile is behind the trigger once the trigger has left its extents forwards.
		void OnTriggerExit(Collider _other)
		{
			if (!_other.gameObject.CompareTag("RoadExtents") || _other.bounds.max.z > transform.position.z)
				return;

			RoadBuilder roadBuilder = EchoServiceLocator.singleton.LaneBuilder;
			roadBuilder.CleanupBlock(_other.gameObject);
			roadBuilder.BuildNextBlock();
			if (Debug.isDebugBuild) Debug.Log("Road: " + _other.transform.parent.name + " cleaned up behind z " + transform.position.z + ", road built to z " + roadBuilder.Blocks[roadBuilder.Blocks.Count - 1].transform.position.z);
		}
	}
}
