/// <summary>
/// Status type with no behaviour of its own beyond StatusEffect.
/// </summary>
public class StatusEffect_OffBoost : StatusEffect
{
}
