using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Common base for triggers; Trigger activates every enabled action on this object and its
/// children, and GetString reports the trigger type name.
/// </summary>
public class CT_BaseTrigger : CinematicModule
{
    public CineModTrigger TriggerType;

    public CT_BaseTrigger()
    {
    }

    public override string GetString()
    {
        return (TriggerType.ToString());
    }

    /// <summary>
    /// A disabled trigger fires nothing. subTargets may be null when the trigger has no targets.
    /// </summary>
    public void Trigger(List<CharacterManager> subTargets)
    {
        if (!enabled)
        {
            return;
        }

        foreach (CA_BaseAction action in GetComponentsInChildren<CA_BaseAction>())
        {
            if (!action.enabled)
            {
                continue;
            }

            action.Activate(subTargets);
        }
    }
}
