using UnityEngine;

/// <summary>
/// Plays a named animation on each sub-target other than the Source, skipping those marked visually
/// dead.
/// </summary>
public class CA_PlayTargetAnimation : CA_BaseAction
{
    public bool UseParam;
    public string AnimationName = string.Empty;

    public CA_PlayTargetAnimation()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.PlayTargetAnimation;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Validate input
        if (AnimationName.Length == 0)
        {
            return;
        }

        if (SubTargets == null)
        {
            return;
        }

        // A null entry is skipped before the visual-dead check.
        foreach (CharacterManager target in SubTargets)
        {
            // Skip the source if it's in this list
            if (target == Source)
            {
                continue;
            }

            // We block if the character is masked as being visually dead through the impact behavior
            if (target == null || target.isVisuallyDead)
            {
                continue;
            }

            PlayTargetAnimation(target);
        }
    }

    private void PlayTargetAnimation(CharacterManager target)
    {
        // Validate input
        if (target == null)
        {
            return;
        }

        // We fire this directly as if a target had been impacted to have the ImpactAction have
        //   a chance to catch and block the ability cinematic sequence.
        BattleEvents.TargetImpact(Source, target);

        Animator animator = target.GetWorldObject().GetComponentInChildren<Animator>();
        // An animator slowed to 0.01 or below is treated as frozen and left alone.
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
