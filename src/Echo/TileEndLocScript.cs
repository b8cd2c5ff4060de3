using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Marker on the child of each road tile that sits where the next tile starts (RoadBuilder
	/// reads its position).
	/// </summary>
	public class TileEndLocScript : MonoBehaviour
	{
	}
}
