/*
 * Fires this cinematic trigger at each turn-start-out event while loaded, as long as its Source
 * character belongs to the current battle.
 */
using UnityEngine;

public class CT_TurnStartOut : CT_BaseTrigger
{
    public CT_TurnStartOut()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        TriggerType = CineModTrigger.TurnStartOut;

        // Removed again in OnUnload, so only loaded modules react to the event.
        BattleEvents.OnTurnStartOut += OnTurnStartOut;
    }

    public override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnTurnStartOut -= OnTurnStartOut;
    }

    private void OnTurnStartOut()
    {
        if (Source == null)
        {
            return;
        }

        Debug.Log(Source.CachedCharacter.GetName() + " calling CinematicModule OnTurnStartOut.");

        // Is this character in our battle?
        foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
        {
            if (cm == Source)
            {
                Debug.Log(Source.CachedCharacter.GetName() + " calling CinematicModule OnTurnStartOut::Trigger");

                // Leaving the loop here limits each event to a single trigger.
                Trigger(null);
                break;
            }
        }
    }
}
