/*
 * Holds each road prefab's tile type, stage and lane restriction, which are set in the inspector
 * and read only through these properties. RoadBuilder uses them to choose the next block.
 */
using UnityEngine;

namespace Echo
{

	public class RoadTileScript : MonoBehaviour
	{
		public enum	TileType
		{
			City			= 0,
			Tunnel			= 1,
			Bridge			= 2,
			Hills			= 3,
			Forest			= 4
		}

		/// <summary>
		/// RoadBuilder branches only on Start, Mid and End; a tile at Open matches none of them.
		/// </summary>
		public enum TileStage
		{
			Open			= 0,
			Start			= 1,
			Mid				= 2,
			End				= 3
		};

		/// <summary>
		/// RoadBuilder treats any value except None as a split lane.
		/// </summary>
		public enum LaneRestriction
		{
			None			= 0,
			LeftBlocked		= 1,
			CenterBlocked	= 2,
			RightBlocked	= 3
		}

		//----------------------------------------------------------------
		[SerializeField]
		private TileType				m_tileType;
		[SerializeField]
		private TileStage				m_tileStage;
		[SerializeField]
		private LaneRestriction			m_laneRestriction;

		public TileType					MyTileType					{ get { return m_tileType; }				}
		public TileStage				MyTileStage					{ get { return m_tileStage; }				}
		public LaneRestriction			MyLaneRestriction			{ get { return m_laneRestriction; }			}
		//----------------------------------------------------------------

		void Start()
		{
		}
	};
}
