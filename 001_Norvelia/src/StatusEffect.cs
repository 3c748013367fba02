/*
 * Base component for one battle status effect, holding its BattleStatusEffectModel in Data. Stacks
 * and Potency read and write through to that model and announce every write. The source character,
 * target character and source ability are looked up through BattleManager when first read, then
 * cached. Each effect subscribes to BattleEvents in Init, marks the model activated in Activate,
 * and unsubscribes in Remove. OnDestroy runs Remove if nothing else did. Subclasses override Init,
 * Activate and Remove, call the base version first, and supply their own icon through IconId.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect : MonoBehaviour
{
    public BattleStatusEffectModel Data;

    /// <summary>
    /// Lets OnDestroy tell whether Remove already ran, so the handlers are not unsubscribed and
    /// subclass cleanup is not repeated.
    /// </summary>
    private bool hasBeenRemoved = false;
    protected bool happened = false;
    /// <summary>
    /// True from Init until the next OnTurnEndOut, but only for effects whose model has not yet
    /// activated. Subclasses read it to ignore events that fall in the same turn the effect was
    /// added.
    /// </summary>
    protected bool AddedThisTurn = false;
    protected GameObject fx;
    private CharacterManager _sourceCharacter;
    private CharacterManager _targetCharacter;
    private BattleAbility _sourceAbility;

    /// <summary>
    /// Stacks
    /// </summary>
    public int Stacks
    {
        get
        {
            // With no model attached the effect reads as zero stacks rather than throwing.
            if (Data == null) return 0;
            return Data.Stacks;
        }
        set
        {
            // A write with no model is dropped silently. Otherwise every write raises
            // StatusEffectUpdated, even one that sets the same value, so each `--Stacks` in a
            // subclass raises one event.
            if (Data == null) return;
            Data.Stacks = value;
            BattleEvents.StatusEffectUpdated(this);
        }
    }

    /// <summary>
    /// Potency
    /// </summary>
    public float Potency
    {
        get
        {
            if (Data == null) return 0;
            return Data.Potency;
        }
        set
        {
            if (Data == null) return;
            Data.Potency = value;
            BattleEvents.StatusEffectUpdated(this);
        }
    }

    /// <summary>
    /// Give effect a cached reference to its source Character
    /// </summary>
    public CharacterManager SourceCharacter
    {
        get
        {
            // Only a non-null result is cached, so a failed lookup is retried on each read. Data
            // must be set, because Data.Source is read directly here.
            if (_sourceCharacter == null)
                _sourceCharacter = BattleManager.GetCharacterManager(Data.Source);
            return _sourceCharacter;
        }
    }

    /// <summary>
    /// Give effect a cached reference to its target Character
    /// </summary>
    public CharacterManager TargetCharacter
    {
        get
        {
            if (_targetCharacter == null)
                _targetCharacter = BattleManager.GetCharacterManager(Data.Target);
            return _targetCharacter;
        }
    }

    /// <summary>
    /// Give effect a cached reference to its source Ability
    /// </summary>
    public BattleAbility SourceAbility
    {
        get
        {
            // When no source character resolves, the ability is looked up as a battle boost tied
            // to the source account instead.
            if (_sourceAbility == null)
                _sourceAbility = (SourceCharacter == null) ?
                    BattleManager.GetBattleBoost(Data.SourceAccount) :
                    BattleManager.GetBattleAbility(SourceCharacter, Data.SourceAbility);
            return _sourceAbility;
        }
    }

    public string GetIconId()
    {
        // A non-empty IconOverride wins; a null or empty one falls back to the subclass icon.
        return Data.IconOverride != null && Data.IconOverride.Length > 0 ? Data.IconOverride : IconId();
    }

    /// <summary>
    /// Start listening for battle events
    /// </summary>
    public virtual void Init()
    {
        // An effect restored with HasActivated already set does not count as added this turn, so
        // turn-gated removals in subclasses apply to it at once.
        if (!Data.HasActivated)
            AddedThisTurn = true;
        BattleEvents.OnTurnEndOut += OnTurnEndOut_Base;
    }

    public virtual void Activate()
    {
        Data.HasActivated = true;
    }

    /// <summary>
    /// Stop listening for battle events
    /// </summary>
    public virtual void Remove()
    {
        hasBeenRemoved = true;
        // The handler stays registered on BattleEvents until removed here. Subclasses unsubscribe
        // their own handlers after calling this.
        BattleEvents.OnTurnEndOut -= OnTurnEndOut_Base;
    }

    protected virtual string IconId()
    {
        // Subclasses that do not override this leave GetIconId returning an empty string unless
        // the model overrides the icon.
        return string.Empty;
    }

    private void OnTurnEndOut_Base()
    {
        AddedThisTurn = false;
    }

    private void OnDestroy()
    {
        // Because Remove is virtual, destroying the component also runs the subclass cleanup, such
        // as reverting power changes.
        if (!hasBeenRemoved)
            Remove();
        if (fx != null)
            Destroy(fx);
    }
}
