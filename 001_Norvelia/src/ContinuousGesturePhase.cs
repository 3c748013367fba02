/**
 * Specifies the phase of a continuous gesture.
 */
public enum ContinuousGesturePhase
{
	/// <summary>
	/// None means no continuous gesture is active; Started, Updated and Ended follow in order.
	/// </summary>
	None,
	Started,
	Updated,
	Ended
}
