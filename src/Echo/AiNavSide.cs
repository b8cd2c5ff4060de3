namespace Echo
{
	/// <summary>
	/// Side of a nav grid cell that the path search came from.
	/// </summary>
	public enum AiNavSide
	{
		NavBottom,
		NavLeft,
		NavRight
	}
}
