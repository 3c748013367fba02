/**
 * Specifies the type of game logic instances.
 */
public enum QueuedTextTypes
{
	/// <summary>
	/// Damage and Heal are the only kinds of queued combat text.
	/// </summary>
	Damage,
	Heal
}
