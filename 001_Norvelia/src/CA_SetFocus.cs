/*
 * Points the acting character's focus controller at one sub-target chosen by TargetIndex, or
 * passes no target.
 */
using UnityEngine;

public class CA_SetFocus : CA_BaseAction
{
    public int TargetIndex = -1;

    public CA_SetFocus() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.SetFocus;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (Source == null)
        {
            return;
        }

        // The controller must sit on the world object itself; children are not searched.
        CharacterFocusController cfc = Source.GetWorldObject().GetComponent<CharacterFocusController>();
        if (cfc == null)
        {
            return;
        }

        Transform t = null;
        // Index -1, or index 2 with only two sub-targets, leaves t null, so a null transform is
        // passed.
        if (TargetIndex >= 0
            && SubTargets != null
            && SubTargets.Count > TargetIndex)
        {
            t = SubTargets[TargetIndex].GetWorldObject().transform;
        }

        cfc.SetFocusTarget(t);
    }
}
