/*
 * Declares an effect type that adds no behaviour to its base class BattleAbilityEffect.
 */
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;


[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Immortality : BattleAbilityEffect
{
}
