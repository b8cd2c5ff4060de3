namespace Echo
{
	/// <summary>
	/// The player's input of this frame, read by the fire managers (tap, double tap, swipes, held
	/// input).
	/// </summary>
	public interface IESPInput
	{
		/// <summary>A finger or the fire key is held.</summary>
		bool IsInputDown { get; }
		bool Tapped { get; }
		bool DoubleTapped { get; }
		bool SwipedUp { get; }
		bool SwipedDown { get; }
	}
}
