/*
 * Tweens the living acting character's local rotation back to its recorded starting rotation over
 * Duration.
 */
using UnityEngine;

public class CA_RotateBackToDefault : CA_BaseAction
{
    public float Duration = 1f;

    public CA_RotateBackToDefault()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.RotateBackToDefault;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Validate input
        if (Source == null)
        {
            return;
        }

		// Don't rotate dead characters
		if (Source.CachedCharacter.IsDead == true)
		{
			return;
		}

        // Only the source is rotated; sub-targets are untouched.
        LeanTween.rotateLocal(Source.GetWorldObject(), Source.StartingRotation, Duration);
    }
}
