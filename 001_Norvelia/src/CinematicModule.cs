using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the cinematic triggers (CT_) and actions (CA_) placed on a character's prefab. Load
/// gives the module its Source and runs OnLoad; a trigger activates the actions under it, which
/// wait ActivationDelay seconds and then run OnActivate with the trigger's sub-targets. OnUnload
/// runs when the module is destroyed.
/// </summary>
public class CinematicModule : MonoBehaviour
{
    public float ActivationDelay;

    [HideInInspector]
    public CharacterManager Source;
    [HideInInspector]
    public List<CharacterManager> SubTargets;

    private bool loaded = false;

    public CinematicModule()
    {
    }

    public void Load(CharacterManager source)
    {
        Source = source;
        loaded = true;

        OnLoad();
    }

    /// <summary>
    /// Starts the action after its activation delay; a delay of 0 or less runs it at once.
    /// </summary>
    public void Activate(List<CharacterManager> subTargets)
    {
        SubTargets = subTargets;

        if (ActivationDelay > 0)
        {
            StartCoroutine(ActivateAfterDelay());
        }
        else
        {
            OnActivate();
        }
    }

    private IEnumerator ActivateAfterDelay()
    {
        yield return new WaitForSeconds(ActivationDelay);

        OnActivate();
    }

    public virtual void OnLoad()
    {
    }

    public virtual void OnActivate()
    {
    }

    public virtual void OnUnload()
    {
    }

    public virtual string GetString()
    {
        return GetType().Name;
    }

    /// <summary>
    /// The time after the trigger at which the module has done its work; actions that last longer
    /// add their own duration.
    /// </summary>
    public virtual float GetDerivedValue()
    {
        return ActivationDelay;
    }

    private void OnDestroy()
    {
        if (!loaded)
        {
            return;
        }

        loaded = false;
        OnUnload();
    }
}
