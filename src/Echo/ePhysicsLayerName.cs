namespace Echo
{
	/// <summary>
	/// Physics layer names; ToString() gives the layer name, the value its index in the layer table.
	/// </summary>
	public enum ePhysicsLayerName
	{
		Fodder = 8,
		Player = 9,
		AiCar = 10,
		StaticHazard = 11,
		FodderRamp = 12
	}
}
