using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// The player car's aiming cone: points ahead of the car within a half angle around its
	/// forward and within range.
	/// </summary>
	public class TargetCone : MonoBehaviour
	{
		[SerializeField]
		private float m_halfAngle = 30f;		// degrees
		[SerializeField]
		private float m_range = 150f;

		public bool IsInCone(Vector3 _position)
		{
			Vector3 toPos = _position - transform.position;
			return toPos.magnitude <= m_range && Vector3.Angle(transform.forward, toPos) <= m_halfAngle;
		}

		/// <summary>
		/// Up to _count of the AI spawner's cars that are in the cone and within _maxRange,
		/// nearest first. The car itself is not in the list.
		/// </summary>
		public List<GameObject> GetClosestXAiInCone(int _count, float _maxRange)
		{
			List<GameObject> inCone = new List<GameObject>();
			List<GameObject> aiCars = EchoServiceLocator.singleton.AiSpawner.AiCars;
			for (int i = 0; i < aiCars.Count; i++)
			{
				if (Vector3.Distance(transform.position, aiCars[i].transform.position) <= _maxRange && IsInCone(aiCars[i].transform.position))
				{
					inCone.Add(aiCars[i]);
				}
			}
			inCone.Sort((a, b) => Vector3.Distance(transform.position, a.transform.position).CompareTo(Vector3.Distance(transform.position, b.transform.position)));
			if (inCone.Count > _count)
			{
				inCone.RemoveRange(_count, inCone.Count - _count);
			}
			return inCone;
		}
	}
}
