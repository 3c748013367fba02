/*
 * Hides a set of GameObjects while a character is defeated and shows them again when it is
 * revived. Init records the character and either deactivates the objects at once if it is already
 * dead, or subscribes to the defeat and revive events, which OnDestroy removes.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeactivateOnDeath : MonoBehaviour
{
    [HideInInspector]
    public CharacterManager Source;


    /// <summary>
    /// Hidden on defeat and shown again on revive; null entries are skipped.
    /// </summary>
    public List<GameObject> ObjectsToDeactivate;

    //<summary>
    //Called on BattleCharacterManager.Init()
    //</summary>
    public void Init(CharacterManager _Source)
    {
        if(_Source == null)
        {
            Debug.LogError("Null CharacterManager passed in, returning");
            return;
        }

        Source = _Source;

        // An already dead character is handled here without subscribing, so a later revive event
        // does not reactivate the objects.
        if(Source.CachedCharacter != null && Source.CachedCharacter.IsDead)
        {
            DeactivateAll();
            return;
        }

        if(Source.isVisuallyDead)
        {
            DeactivateAll();
            return;
        }

        BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
        BattleEvents.OnCharacterRevived += OnCharacterRevived;
    }

    //<summary>
    //Deactivates the objects when the source character is defeated.
    //</summary>
    public void OnClientCharacterDefeated(CharacterManager _Source)
    {
        // The events are static and shared, so only this component's own character is acted on.
        if(Source != _Source)
        {
            return;
        }

        DeactivateAll();
    }

    //<summary>
    //Fires when the character has been successfully revived
    //</summary>
    public void OnCharacterRevived(CharacterManager _Source)
    {
        if(Source != _Source)
        {
            return;
        }

        if(ObjectsToDeactivate == null)
        {
            return;
        }

        foreach(GameObject go in ObjectsToDeactivate)
        {
            if(go != null)
            {
                go.SetActive(true);
            }
        }
    }

    //<summary>
    //Unsubscribes from OnClientCharacterDefeated and OnCharacterRevived.
    //</summary>
    public void OnDestroy()
    {
        BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
        BattleEvents.OnCharacterRevived -= OnCharacterRevived;
    }

    private void DeactivateAll()
    {
        foreach(GameObject go in ObjectsToDeactivate)
        {
            if(go != null)
            {
                go.SetActive(false);
            }
        }
    }
}
