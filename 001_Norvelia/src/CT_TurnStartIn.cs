/*
 * Fires this cinematic trigger at each turn-start-in event while loaded, provided its Source
 * character is among the current battle's characters.
 */
using UnityEngine;

public class CT_TurnStartIn : CT_BaseTrigger
{
    public CT_TurnStartIn()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        TriggerType = CineModTrigger.TurnStartIn;

        // Paired with the removal in OnUnload so a module that is unloaded stops receiving events.
        BattleEvents.OnTurnStartIn += OnTurnStartIn;
    }

    public override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnTurnStartIn -= OnTurnStartIn;
    }

    private void OnTurnStartIn()
    {
        if (Source == null)
        {
            return;
        }

        Debug.Log(Source.CachedCharacter.GetName() + " calling CinematicModule OnTurnStartIn.");

        // Is this character in our battle?
        foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
        {
            if (cm == Source)
            {
                Debug.Log(Source.CachedCharacter.GetName() + " calling CinematicModule OnTurnStartIn::Trigger");

                // Stops after the first match, so one event gives at most one trigger.
                Trigger(null);
                break;
            }
        }
    }
}
