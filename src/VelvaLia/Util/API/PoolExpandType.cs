namespace VelvaLia.Util.API
{
	/// <summary>
	/// How a pool grows when it has no inactive copy left: INCREMENT adds one copy at a time.
	/// </summary>
	public enum PoolExpandType
	{
		INCREMENT
	}
}
