/*
 * Plays one configured clip through a SoundSource that Init adds, and only when an incoming
 * numbered event matches audioEventName.
 */
using UnityEngine;

public class BQAudioEvent : MonoBehaviour
{
    public enum AudioEventName
    {
        /// <summary>
        /// Numbering starts at 1, so Ability01 matches index 1 and BattleBoost12 matches 12.
        /// </summary>
        Ability01 = 1, Ability02, Ability03, Ability04, Ability05, Death06, Victory07, MoveForward08, MoveBack09, MoveForward_0_10, MoveBack_0_11, BattleBoost12
    }

    public AudioClip sound;
    SoundSource _soundSource;
    public AudioEventName audioEventName;


    public void Init()
    {
        _soundSource = gameObject.AddComponent<SoundSource>();
        _soundSource.Sound = sound;
        _soundSource.PlayOnStart = false;
        _soundSource.SoundType = SoundManager.SoundTypes.FX;
        _soundSource.DelayInSecondsMax = 0f;
        _soundSource.MayTriggerRepeatedly = true;
    }

    public void PlayAudio(int index)
    {
        if(_soundSource==null){
            return;
        }
        if (index == (int)audioEventName)
        {
            // Stopping first restarts the clip from the beginning if it is still playing.
            _soundSource.Controller.Stop();
            _soundSource.Controller.Play();
        }
    }
}
