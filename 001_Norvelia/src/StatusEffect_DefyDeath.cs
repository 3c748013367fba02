using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Defy Death status effect
/// </summary>
public class StatusEffect_DefyDeath : StatusEffect
{
    public StatusEffect_DefyDeath() : base()
    {
    }
}
