using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// Added at run time to each car of an AiFormationGroup. After its start delay it drives the car
	/// through its formation blocks, each holding a lane and a separation ahead of the player for
	/// the block's time (the last block is held), and reports its death to the group.
	/// </summary>
	public class AiFormationBrain : MonoBehaviour
	{
		private const float kSpeedPerMeter = 1f;
		private const float kMaxSpeedDelta = 30f;

		private List<AiFormationGroup.FormationBlock> m_blocks;
		private GameObject m_formationGroup;
		private float m_startDelay;
		private float m_blockTimer;
		private int m_blockIndex = -1;

		public void SetAiFormationBlocks(List<AiFormationGroup.FormationBlock> _blocks)
		{
			m_blocks = _blocks;
		}

		public void SetFormationGroup(GameObject _group)
		{
			m_formationGroup = _group;
		}

		public void SetStartSequenceDelay(float _delay)
		{
			m_startDelay = _delay;
		}

		void Update()
		{
			if (m_startDelay > 0f)
			{
				m_startDelay -= Time.deltaTime;
				return;
			}

			if (m_blocks.Count == 0)
				return;

			m_blockTimer -= Time.deltaTime;
			if (m_blockTimer <= 0f && m_blockIndex < m_blocks.Count - 1)
			{
				m_blockIndex++;
				m_blockTimer = m_blocks[m_blockIndex].time;
				GetComponent<AiNavBrain>().ForceToLane = (int)m_blocks[m_blockIndex].lane;
			}

			CarScript player = EchoServiceLocator.singleton.PlayerCar;
			if (player == null)
				return;

			float separation = transform.position.z - player.transform.position.z;
			float speedDelta = Mathf.Clamp((m_blocks[m_blockIndex].sepDistance - separation) * kSpeedPerMeter, -kMaxSpeedDelta, kMaxSpeedDelta);
			GetComponent<CarScript>().SetTargetSpeed(player.Speed + speedDelta);
		}

		void OnDestroy()
		{
			if (m_formationGroup != null)
			{
				m_formationGroup.GetComponent<AiFormationGroup>().FormationAiDied(gameObject);
			}
		}
	}
}
