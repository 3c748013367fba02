/**
 * Specifies the triggers for particular floating popups explaining game logic.
 */
public enum QueuedTextTriggers
{
	/// <summary>
	/// Selects when a queued text is shown relative to the battle flow.
	/// </summary>
	Immediate,
	OnVisualImpact,
	OnAbilityComplete,
	OnRoundEnd
}
