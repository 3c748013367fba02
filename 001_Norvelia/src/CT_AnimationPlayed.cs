using UnityEngine;

/// <summary>
/// Fires this module's trigger when its Source starts playing the animation named AnimationName.
/// </summary>
public class CT_AnimationPlayed : CT_BaseTrigger
{
    public string AnimationName = string.Empty;

    public CT_AnimationPlayed()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        TriggerType = CineModTrigger.AnimationPlayed;

        BattleEvents.OnAnimationPlayed += OnAnimationPlayed;
    }

    public override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnAnimationPlayed -= OnAnimationPlayed;
    }

    private void OnAnimationPlayed(string animName, CharacterManager character, AnimatorStateInfo stateInfo)
    {
        if (Source == null)
        {
            return;
        }

        // Every instance receives every animation event; only our own Source counts.
        if (Source != character)
        {
            return;
        }

        if (animName != AnimationName)
        {
            return;
        }

        Trigger(null);
    }
}
