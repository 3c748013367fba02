/*
 * Fires this cinematic trigger when its own Source character is tapped and is one of the current
 * battle's characters. The event handler is added in OnLoad and removed in OnUnload, so it only
 * listens while loaded.
 */
using UnityEngine;

public class CT_TappedCharacter : CT_BaseTrigger
{
    public CT_TappedCharacter()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        TriggerType = CineModTrigger.TappedCharacter;

        BattleEvents.OnCharacterTapped += OnCharacterTapped;
    }

    public override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnCharacterTapped -= OnCharacterTapped;
    }

    private void OnCharacterTapped(CharacterManager source, ref bool value)
    {
        if (Source == null)
        {
            return;
        }

        // Taps on any other character are ignored.
        if (Source != source)
        {
            return;
        }

        Debug.Log(Source.CachedCharacter.GetName() + " calling CinematicModule OnTappedCharacter.");

        // Is this character in our battle?
        foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
        {
            if (cm == Source)
            {
                Debug.Log(Source.CachedCharacter.GetName() + " calling CinematicModule OnTappedCharacter::Trigger");

                Trigger(null);
                // Breaking keeps it to one trigger per tap even if Source is listed twice.
                break;
            }
        }
    }
}
