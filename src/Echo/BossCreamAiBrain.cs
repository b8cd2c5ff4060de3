using UnityEngine;

namespace Echo
{
	/// <summary>
	/// Brain of the cream boss ("Bosses"/"BossCream"); IsWave marks a boss spawned as an
	/// endless-mode wave. Its presence makes AiNavBrain delay the death report by the death delay.
	/// </summary>
	public class BossCreamAiBrain : MonoBehaviour
	{
		public bool IsWave { get; set; }
	}
}
