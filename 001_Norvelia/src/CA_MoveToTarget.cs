/*
 * Tweens the acting character's local position to TargetPos, optionally recomputed first as a
 * point near the first sub-target.
 */
using UnityEngine;

public class CA_MoveToTarget : CA_BaseAction
{
    public bool MoveToCharacter;

    public Vector3 TargetPos;
    public float OffsetDistance;
    public float Duration = 1f;

    public CA_MoveToTarget() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.MoveToTarget;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (Source == null)
        {
            return;
        }

        if (MoveToCharacter)
        {
            if (SubTargets != null && SubTargets.Count > 0)
            {
                Vector3 dir = Source.GetWorldObject().transform.position - SubTargets[0].GetWorldObject().transform.position;
                dir.Normalize();

                // Stops OffsetDistance short of the target on the source's side: source at
                // (0,0,0), target at (4,0,0) and offset 1 give (3,0,0).
                Vector3 worldTarget = SubTargets[0].GetWorldObject().transform.position + (dir * OffsetDistance);
                Transform parent = Source.GetWorldObject().transform.parent;
                // Converted into the parent's space because the tween moves the local position.
                TargetPos = parent != null ? parent.InverseTransformPoint(worldTarget) : worldTarget;
            }
            else
            {
                Debug.Log("No subtargets");
            }
        }

        // With no sub-targets, the last stored TargetPos is reused.
        LeanTween.moveLocal(Source.GetWorldObject(), TargetPos, Duration);
    }
}
