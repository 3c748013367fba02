/*
 * Tweens the acting character back to its recorded starting position over Duration; with no
 * Source, nothing moves.
 */
using UnityEngine;

public class CA_MoveToDefaultPosition : CA_BaseAction
{
    public float Duration = 1f;

    public CA_MoveToDefaultPosition() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        // Validate input
        if (Source == null)
        {
            return;
        }

        // ActionType is assigned only when a Source exists at load time.
        ActionType = CineModAction.MoveToDefaultPosition;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Validate input
        if (Source == null)
        {
            return;
        }

        // The starting position is a world position.
        LeanTween.move(Source.GetWorldObject(), Source.StartingPosition, Duration);
    }
}
