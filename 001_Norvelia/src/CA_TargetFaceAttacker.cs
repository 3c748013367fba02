/*
 * Cinematic action that, on activation, turns each sub-target toward the Source character,
 * skipping targets that are burrowed, blind, spawn-sick or revival-ready. A target with a
 * CharacterFocusController child is turned through that controller; otherwise iTween rotates its
 * world object linearly over Duration seconds.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

//This component checks the status of a target character against an attacker, and makes the target "face" the attacker
public class CA_TargetFaceAttacker : CA_BaseAction {

    #region Variables

    /// <summary>
    /// Seconds for the iTween rotation; not used when a focus controller handles the turn.
    /// </summary>
    public float Duration;
    #endregion

    #region Setup

    public override void OnLoad() {
        base.OnLoad();

        this.ActionType = CineModAction.TargetFaceAttacker;
    }

    #endregion

    #region Methods

    public override void OnActivate() {
        base.OnActivate();

        if (this.Source == null) return;
        if (this.SubTargets == null) return;
        if (this.SubTargets.Count <= 0) return;

        foreach (CharacterManager target in this.SubTargets) {
            if (target.HasStatusEffect(EffectTypes.Burrowed) ||
                target.HasStatusEffect(EffectTypes.Blind) ||
                target.HasStatusEffect(EffectTypes.SpawnSickness) ||
                target.HasStatusEffect(EffectTypes.RevivalReady))
                continue;

            GameObject go = target.GetWorldObject();
            // A sub-target without a world object ends the whole loop, so the sub-targets after it
            // are not turned.
            if (go == null) return;

            CharacterFocusController f = go.transform.GetComponentInChildren<CharacterFocusController>();
            if (f != null) f.FocusOnCharacter(this.Source);
            else iTween.LookTo(go, iTween.Hash("looktarget", this.Source.GetWorldObject().transform.position, "time", this.Duration, "easetype", iTween.EaseType.linear));
        }
    }
    #endregion
}
