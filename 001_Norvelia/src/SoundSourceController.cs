using UnityEngine;
using System.Collections;

/// <summary>
/// Sound source controller.
/// 
/// This component should be added to any GameObject that emits sounds.
/// </summary> 
public class SoundSourceController : MonoBehaviour
{
    /// <summary>
    /// The name of the sound types.
    /// </summary>
    public SoundManager.SoundTypes SoundType = SoundManager.SoundTypes.MUSIC;
    /// <summary>
    /// If set to true the sound will play on Start.
    /// </summary>
    public bool PlayOnStart = false;
    /// <summary>
    /// If set to true the sound will loop.
    /// </summary>
    public bool Loops = false;
    /// <summary>
    /// The name of the play event that the sound source controler will catch from the SoundManager.
    /// </summary>
    public string PlayEventTrigger = string.Empty;
    /// <summary>
    /// The name of the stop event that the sound source controler will catch from the SoundManager.
    /// </summary>
    public string StopEventTrigger = string.Empty;
    /// <summary>
    /// If set to true the sound can be triggered more than once.
    /// </summary>
    public bool MayTriggerRepeatedly = false;
    /// <summary>
    /// If set to true the sound will be able to overlap itself.
    /// 
    /// This will only have an effect if the same sound is triggered more than once while it's still playing.
    /// </summary>
    public bool IsStackable = false;
    /// <summary>
    /// The name of the On Start event that the sound source controller will send to the SoundManager and any additional receiver.
    /// </summary>
    public string OnStartEvent = string.Empty;
    /// <summary>
    /// The name of the On Completed event that the sound source controller will send to the SoundManager and any additional receiver.
    /// </summary>
    public string OnCompletedEvent = string.Empty;
    /// <summary>
    /// Any ancillary object that may listen to the On Completed and On Start events from the sound source controller.
    /// 
    /// Optional.
    /// </summary>
    public GameObject AdditionalEventReceiver = null;
    /// <summary>
    /// The sound to be played.
    /// </summary>
    public AudioClip Sound;
    /// <summary>
    /// The maximum delay in seconds before the sound is played.
    /// </summary>
    public float DelayInSecondsMax = 1.0f;
    /// <summary>
    /// The mimimum delay in seconds before the sound is played.
    /// </summary>
    public float DelayInSecondsMin = 0.0f;
    /// <summary>
    /// The pitch range minimum.
    /// </summary>
    public float PitchRangeMin = 1.0f;
    /// <summary>
    /// The pitch range maximum.
    /// </summary>
    public float PitchRangeMax = 1.0f;
    /// <summary>
    /// The automatically generated unique ID of the sound source controller. Valid IDs are greater than zero.
    /// </summary>
    [HideInInspector]
    public int ID = -1;
    /// <summary>
    /// The AudioSource that will be created by the sound source controller.
    /// </summary>
    [HideInInspector]
    public AudioSource Source;

    /// <summary>
    /// Overall flags to control state logic.
    /// </summary>
    bool isPlaying = false;
    /// <summary>
    /// True only while PlayWithDelayTimer waits, so Play and Stop know whether that coroutine needs
    /// stopping.
    /// </summary>
    bool isDelayed = false;
    /// <summary>
    /// Latched forever on the first matching play event; with MayTriggerRepeatedly false every
    /// later play event is ignored, even after the sound stops.
    /// </summary>
    bool hasTriggeredPlay;
    bool hasTriggeredStop;

    /// <summary>
    /// An event that matches PlayEventTrigger is handled as play only, so if both trigger names are
    /// equal the stop branch is never reached.
    /// </summary>
    public void ExternalSoundEvent(string e)
    {
        if (e == PlayEventTrigger)
        {
            if (!MayTriggerRepeatedly && hasTriggeredPlay)
                return;

            hasTriggeredPlay = true;

            // FX pitch follows the current time scale so effects slow down and speed up with the
            // game; the "Knockout" trigger keeps whatever pitch it had.
            if (SoundType == SoundManager.SoundTypes.FX && PlayEventTrigger != "Knockout")
            {
                Source.pitch = Time.timeScale;
            }

            Play();
        }
        else if (e == StopEventTrigger)
        {
            if (!MayTriggerRepeatedly && hasTriggeredStop)
                return;

            hasTriggeredStop = true;

            Stop();
        }
    }

    void Start()
    {
        // The AudioSource is only created here, so ExternalSoundEvent, Stop and the fades must not
        // run on this object before Start.
        Source = gameObject.AddComponent<AudioSource>();
        Source.clip = Sound;
        Source.loop = Loops;
        Source.volume = SoundManager.GlobalVolume * GetMultiplierForSoundType(SoundType);
        // playOnAwake is set after the source has already awoken, so playback on start comes only
        // from the Play call below.
        Source.playOnAwake = PlayOnStart;

        SoundManager.RegisterSound(this);

        if (PlayOnStart)
        {
            Play();
        }
    }

    /// <summary>
    /// Sends the completion events even when the sound was never played or was cut off, so
    /// listeners always get one.
    /// </summary>
    void OnDestroy()
    {
        OnPlayCompleted();
    }

    #region API
    /// <summary>
    /// Initiates playback based on current conditions (e.g. Delay).
    /// </summary>
    public void Play()
    {
        if (!gameObject.activeInHierarchy)
            return;

        // Restarts cleanly: the running timers are stopped so completion fires only for the newest
        // play.
        if (isPlaying)
        {
            StopCoroutine("PlayTimer");
        }

        if (isDelayed)
        {
            StopCoroutine("PlayWithDelayTimer");
        }

        // A maximum delay of zero or less means no delay at all, whatever DelayInSecondsMin holds.
        if (DelayInSecondsMax > 0)
        {
            StartCoroutine("PlayWithDelayTimer");
        }
        else
        {
            StartCoroutine("PlayTimer");
        }
    }

    /// <summary>
    /// Stops the audio.
    /// </summary>
    public void Stop()
    {
        // Stopping this way sends no OnCompletedEvent, because the coroutine that would call
        // OnPlayCompleted is stopped first.
        if (!gameObject.activeInHierarchy)
            return;

        if (isPlaying)
        {
            StopCoroutine("PlayTimer");
        }

        if (isDelayed)
        {
            StopCoroutine("PlayWithDelayTimer");
        }

        Source.Stop();
    }

    /// <summary>
    /// Initiates playback ignoring any conditions (e.g. starts the audio immediately even if it has a defined delay).
    /// </summary>
    public void PlayImmediate()
    {
        if (isPlaying)
        {
            StopCoroutine("PlayTimer");
        }

        if (isDelayed)
        {
            StopCoroutine("PlayWithDelayTimer");
        }

        StartCoroutine("PlayTimer");
    }
    #endregion

    #region PlayTimers
    private void OnPlayCompleted()
    {
        SoundManager.ExecuteSoundEvent(OnCompletedEvent);

        if (AdditionalEventReceiver != null)
        {
            AdditionalEventReceiver.SendMessage(OnCompletedEvent, SendMessageOptions.DontRequireReceiver);
        }

        // isPlaying is cleared before Play is called again, so a looping sound does not stop a
        // coroutine that is already ending.
        isPlaying = false;

        // Looping is done here by restarting the timers, with a fresh random delay and pitch each
        // time; AudioSource.loop is also set, so the clip itself keeps looping in between.
        if (Loops)
        {
            Play();
        }
    }

    IEnumerator PlayWithDelayTimer()
    {
        isDelayed = true;
        // Example: with a minimum of 0 and a maximum of 1, the wait is a random value between 0
        // and 1 seconds of scaled time, so it stretches when the game slows down.
        yield return new WaitForSeconds((float)MathUtils.GetRandomFloat(DelayInSecondsMin, DelayInSecondsMax));
        isDelayed = false;
        StartCoroutine("PlayTimer");
    }

    IEnumerator PlayTimer()
    {
        // With no clip, no start or completion events are ever sent.
        if (Source.clip == null)
            yield break;

        isPlaying = true;

        if (PitchRangeMin != PitchRangeMax)
        {
            Source.pitch = (float)MathUtils.GetRandomFloat(PitchRangeMin, PitchRangeMax);
        }

        // A source that is still playing is left alone unless IsStackable is set, but the start
        // event is sent either way.
        if (!Source.isPlaying || IsStackable)
        {
            Source.Play();
        }

        SoundManager.ExecuteSoundEvent(OnStartEvent);

        if (AdditionalEventReceiver != null)
        {
            AdditionalEventReceiver.SendMessage(OnStartEvent, SendMessageOptions.DontRequireReceiver);
        }

        // The wait uses scaled game time and ignores pitch, so the completion event can fire
        // before or after the audio actually ends.
        yield return new WaitForSeconds(Source.clip.length);

        OnPlayCompleted();
    }
    #endregion

    #region Fade functions
    public void FadeOut()
    {
        // Ramps volume to 0 over one second and keeps the current pitch.
        iTween.AudioTo(gameObject, 0.0f, Source.pitch, 1.0f);
    }

    public void FadeIn()
    {
        // Restores the volume that Start calculated from the global and per-type settings.
        iTween.AudioTo(gameObject, SoundManager.GlobalVolume * GetMultiplierForSoundType(SoundType), Source.pitch, 1.0f);
    }

    /// <summary>
    /// This function makes the gameObject fade and destroys itself.
    /// </summary>
    public void FadeOutAndDestroy()
    {
        if (this != null && gameObject.activeInHierarchy)
        {
            StartCoroutine(FadeOutAndDestroyRoutine());
        }
    }

    IEnumerator FadeOutAndDestroyRoutine()
    {
        iTween.AudioTo(gameObject, 0.0f, Source.pitch, 1.0f);
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }
    #endregion

    #region Private functions
    float GetMultiplierForSoundType(SoundManager.SoundTypes type)
    {
        switch (type)
        {
            case SoundManager.SoundTypes.AMBIENT:
                return SoundManager.AmbientVolume;
            case SoundManager.SoundTypes.FX:
                return SoundManager.FXVolume;
            case SoundManager.SoundTypes.MUSIC:
                return SoundManager.MusicVolume;
        }
        // Any sound type not listed here plays at the global volume.
        return 1.0f;
    }
    #endregion
}
