/*
 * Turns the acting character toward its first sub-target, preferring a focus controller found
 * under this object's parent and otherwise rotating over Duration toward either PositionOverride
 * or the target's position.
 */
using UnityEngine;

public class CA_FaceTarget : CA_BaseAction
{
    public bool UsePosition;
    public Vector3 PositionOverride;
    public float Duration = 1f;

    public CA_FaceTarget() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.FaceTarget;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (Source == null)
        {
            return;
        }

        if (SubTargets == null)
        {
            return;
        }

        if (SubTargets.Count == 0)
        {
            return;
        }

        Transform transform = this.transform;
        // The focus controller is looked up from the parent, so an unparented module cannot act.
        if (transform == null || transform.parent == null)
        {
            Debug.LogWarning("CA_FaceTarget: Attempted to access Transform.parent for null transform");
            return;
        }

        CharacterFocusController cfc = transform.parent.GetComponentInChildren<CharacterFocusController>();
        // A controller flagged ignoreForAbilities is treated as absent and falls through to the
        // rotation branches.
        if(cfc != null && !cfc.ignoreForAbilities)
        {
            cfc.FocusOnCharacter(SubTargets[0]);
        }
        else if(UsePosition)
        {
            // PositionOverride is used as given, with no link to the sub-target.
            iTween.LookTo(Source.GetWorldObject(), iTween.Hash("time", Duration, "looktarget", PositionOverride, "easetype", iTween.EaseType.linear));
        }
        else
        {
            GameObject target = SubTargets[0].GetWorldObject();
            // Validate input
            if (target == null)
            {
                return;
            }

            iTween.LookTo(Source.GetWorldObject(), iTween.Hash("time", Duration, "looktarget", target.transform.position, "easetype", iTween.EaseType.linear));
        }
    }
}
