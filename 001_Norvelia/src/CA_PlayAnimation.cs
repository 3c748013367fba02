/*
 * Plays a named animation on the acting character's first Animator, as a trigger parameter when
 * UseParam is set or as a state otherwise.
 */
using UnityEngine;

public class CA_PlayAnimation : CA_BaseAction
{
    public bool UseParam;
    public string AnimationName = string.Empty;

    public CA_PlayAnimation()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.PlayAnimation;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Validate input
        if (Source == null)
        {
            return;
        }

        if (AnimationName.Length == 0)
        {
            return;
        }

        Animator animator = Source.GetWorldObject().GetComponentInChildren<Animator>();
        // Animators with speed at or below 0.01, such as a paused one at 0, are left alone.
        if (animator != null && animator.speed > 0.01f)
        {
            if (UseParam)
            {
                animator.SetTrigger(AnimationName);
            }
            else
            {
                animator.Play(AnimationName);
            }
        }
    }
}
