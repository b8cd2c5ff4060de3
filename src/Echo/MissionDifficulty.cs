using System;

namespace Echo
{
	/// <summary>
	/// A mission difficulty and the experience a mission of it pays on completion.
	/// </summary>
	[Serializable]
	public class MissionDifficulty
	{
		public int XP;
	}
}
