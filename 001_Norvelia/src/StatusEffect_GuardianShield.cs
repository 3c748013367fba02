/*
 * Makes the afflicted character take no damage. Activate loads the shield visual. The visual is
 * rebuilt at battle start and whenever the target's model loads, and LoadFX refuses to build a
 * second one. The effect ends when the target or the source is defeated, when the source is null
 * at any defeat, or when an effect of this type from the same source is added, which then takes
 * its place.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_GuardianShield : StatusEffect
{
    public override void Init()
    {
        base.Init();

        BattleEvents.OnBattleStartIn += OnBattleStartIn;
        BattleEvents.OnDamageAllocation += OnDamageAllocation;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
    }

    public override void Activate()
    {
        base.Activate();
        LoadFX();
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnBattleStartIn -= OnBattleStartIn;
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

        if (fx != null)
        {
            UnityEngine.Object.Destroy(fx);
        }
    }

    protected override string IconId()
    {
        return "iS9";
    }

    void OnBattleStartIn()
    {
        // At battle start the visual is only rebuilt for an effect that had already activated.
        if (Data.HasActivated == false) return;
        LoadFX();
    }

    void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != target) return;
        // Once the player has forfeited, the shield no longer zeroes damage.
        if (BattleManager.Instance.PlayerForfeited) return;
        value = 0;
    }

    void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter == character || SourceCharacter == null || SourceCharacter == character)
        {
            TargetCharacter.RemoveEffect(this);
        }
    }

    void OnCharacterLoaded(CharacterManager character)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        LoadFX();
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Source != Data.Source) return;
        // The incoming application isn't cancelled, so the newer effect from that source replaces
        // this one.
        TargetCharacter.RemoveEffect(this);
    }

    void LoadFX()
    {
        if (fx != null) return;
        if (TargetCharacter == null) return;
        if (TargetCharacter.GetWorldObject() == null) return;
        fx = BattleManager.LoadFX("GuardianShield", TargetCharacter.GetWorldObject(), "b_Origin");
    }
}
