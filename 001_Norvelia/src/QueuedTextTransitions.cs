/**
 * Specifies the state machine transition for a particular queued text.
 */
public enum QueuedTextTransitions
{
	/// <summary>
	/// Selects how a queued text animates on screen.
	/// </summary>
	Floating,
	Popup,
	Static
}
