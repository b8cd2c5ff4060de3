namespace Echo
{
	/// <summary>
	/// One shot of a fire manager's volley: which launcher fires which "Weapons" prefab, after what
	/// delay, turned by what spread (degrees), and with what homing settings (-1 = not set).
	/// </summary>
	[System.Serializable]
	public class ManagedShot
	{
		public WeaponLauncher m_launcher;
		public string m_projectileType;
		public float m_delay = 0f;
		public float m_hSpread = 0f;
		public float m_vSpread = 0f;
		public float m_pitchSmoother = -1f;
		public float m_headingSmoother = -1f;
		public float m_homingRadius = -1f;
	}
}
