namespace Echo
{
	/// <summary>
	/// Tag names looked up by code; ToString() gives the tag.
	/// </summary>
	public enum ePhysicsTagName
	{
		PlayerRearCleanupTrigger
	}
}
