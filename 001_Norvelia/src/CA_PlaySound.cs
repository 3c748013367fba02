/*
 * Builds a SoundSource for the clip at load and, on each activation, calls Stop and then Play on
 * its controller.
 */
using UnityEngine;

public class CA_PlaySound : CA_BaseAction
{
    public AudioClip Clip;
    public bool Loops;
    private SoundSource _soundSource;  // For stopping and playing sounds

    public bool MayTriggerRepeatedly = true;
    public bool IsStackable = true;

    public CA_PlaySound() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        // Validate input
        if (Clip == null)
        {
            return;
        }

        // With no Clip, ActionType is not set and no SoundSource is created, so activation does
        // nothing.
        ActionType = CineModAction.PlaySound;

        // Settings are copied at load; changing these fields later does not reach the SoundSource.
        _soundSource = this.gameObject.AddComponent<SoundSource>();
        _soundSource.Sound = this.Clip;
        _soundSource.PlayOnStart = false;
        _soundSource.SoundType = SoundManager.SoundTypes.FX;
        _soundSource.DelayInSecondsMax = 0;  // Avoid added latency...
        _soundSource.MayTriggerRepeatedly = this.MayTriggerRepeatedly;
        _soundSource.IsStackable = this.IsStackable;
        _soundSource.Loops = this.Loops;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (_soundSource != null)
        {
            _soundSource.Controller.Stop();
            _soundSource.Controller.Play();
        }
    }
}
