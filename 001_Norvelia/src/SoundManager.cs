/*
 * Lazily created singleton, reached through ins, that loads four saved volume levels, makes sure a
 * SoundListener object with an AudioListener exists, and keeps a registry of sound controllers
 * keyed by ID. Static methods broadcast events, stop, pause, resume, fade and pitch changes across
 * the registered controllers, skipping entries whose objects have been destroyed. SoundSource
 * components draw IDs from NextId and parent their controllers under GetContainer.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager
{
	public enum SoundTypes
	{
		AMBIENT,
		FX,
		MUSIC		
	}

    private int _snId = 0;
    public static SoundManager _singleton;
	private AudioListener listener;
	private GameObject listenerObject;
	private Transform soundContainer;

    private Dictionary<int, SoundSourceController> _activeSounds = new Dictionary<int, SoundSourceController>();

    private float _globalVolume = 1.0f;
	private float _fxVolume = 1.0f;
	private float _musicVolume = 1.0f;
	private float _ambientVolume = 1.0f;
	
    public SoundManager()
	{
		// Missing keys are seeded with full volume 1.0 so the reads below always find a value.
		if(!PlayerPrefs.HasKey("s_gv"))
		{
			PlayerPrefs.SetFloat("s_gv", 1.0f);
		}
		if(!PlayerPrefs.HasKey("s_mu"))
		{
			PlayerPrefs.SetFloat("s_mu", 1.0f);
		}
		if(!PlayerPrefs.HasKey("s_fx"))
		{
			PlayerPrefs.SetFloat("s_fx", 1.0f);
		}
		if(!PlayerPrefs.HasKey("s_am"))
		{
			PlayerPrefs.SetFloat("s_am", 1.0f);
		}

		_globalVolume = PlayerPrefs.GetFloat("s_gv");
		_fxVolume = PlayerPrefs.GetFloat("s_fx");
		_musicVolume = PlayerPrefs.GetFloat("s_mu");
		_ambientVolume = PlayerPrefs.GetFloat("s_am");

        listenerObject = GameObject.Find("SoundListener");

		if(listenerObject == null)
		{
			listenerObject = new GameObject("SoundListener");
			// A newly made listener is handed to ManagerInit.AddChild; a found one is used as is.
			ManagerInit.AddChild(listenerObject.transform);
		}

		listener = listenerObject.GetComponent<AudioListener>();

		if(listener == null)
		{
			listener = listenerObject.AddComponent<AudioListener>();
		}

        _activeSounds.Clear();
	}

    public static void ExecuteSoundEvent(string e)
	{
        if(e == string.Empty)
		{
			return;
		}

        // The null check uses Unity's overloaded comparison, so destroyed but still registered
        // controllers are skipped.
        foreach(SoundSourceController source in ins._activeSounds.Values)
		{
            if(source != null)
			{
                source.ExternalSoundEvent(e);
			}
		}
	}

    public static void RegisterSound(SoundSourceController source)
	{
		if(source == null)
		{
			Debug.LogError("SoundManager.RegisterSound: SoundSourceController is null.");
			return;
		}
		if(source.Sound == null)
		{
			Debug.LogError("SoundManager.RegisterSound: SoundSourceController.Sound is null.");
			return;
		}
		// A duplicate ID returns silently, keeping the first registered controller.
		if(ins._activeSounds.ContainsKey(source.ID))
		{
			return;
		}

        // Destroyed controllers are pruned before each add so dead entries do not pile up.
        ins.Cleanup();
        ins._activeSounds.Add(source.ID, source);
	}

	public static SoundSourceController GetSoundSourceById(int id)
	{
        // An unknown ID logs an error and yields null, so callers must check the result.
        if(!ins._activeSounds.ContainsKey(id))
		{
			Debug.LogError("SoundManager.GetSoundSourceById: No sound exists with the given Id[" + id + "].");
			return null;
		}

        return ins._activeSounds[id];
	}

	public static void StopAllSounds()
	{
        foreach(SoundSourceController source in ins._activeSounds.Values)
		{
            if(source != null)
			{
                source.Stop();
			}
		}
	}

    public static void PauseAllSounds()
	{
        foreach(SoundSourceController source in ins._activeSounds.Values)
		{
            if(source != null)
			{
                source.Source.Pause();
			}
		}
	}

    public static void ResumeAllSounds()
	{
        foreach(SoundSourceController source in ins._activeSounds.Values)
		{
            // Only sources whose playback position is past zero resume; ones at their start stay
            // silent.
            if(source != null && source.Source.time != 0)
			{
                source.Source.Play();
			}
		}
	}

    public static void MatchTimeScale()
    {
        foreach (SoundSourceController source in ins._activeSounds.Values)
        {
            if (source != null && source.SoundType == SoundManager.SoundTypes.FX && source.PlayEventTrigger != "Knockout")
            {
                // FX pitch follows the time scale, so at timeScale 0.5 effects play at half pitch;
                // sources triggered by Knockout keep theirs.
                source.Source.pitch = Time.timeScale;
            }
        }
    }

	public static void FadeOutAllSounds()
	{
		foreach(SoundSourceController source in ins._activeSounds.Values)
		{
			if(source != null)
			{
				source.FadeOut();
			}
		}
	}

	public static void FadeInAllSounds()
	{
        foreach(SoundSourceController source in ins._activeSounds.Values)
		{
            if(source != null)
			{
                source.FadeIn();
			}
		}
    }

    public static float GlobalVolume { get { return ins._globalVolume; }
        set{
            // An unchanged value does nothing; otherwise the level is stored in memory and
            // FadeInAllSounds runs on every controller.
            if(value == ins._globalVolume){ return; }
            ins._globalVolume = value;
			FadeInAllSounds();
		}
    }

	public static float FXVolume { get { return ins._fxVolume; }
        set{
            if(value == ins._fxVolume){ return; }
            ins._fxVolume = value;
			FadeInAllSounds();
		}
	}

	public static float MusicVolume { get { return ins._musicVolume; }
        set{
            if(value == ins._musicVolume){ return; }
            ins._musicVolume = value;
			FadeInAllSounds();
		}
	}

	public static float AmbientVolume { get { return ins._ambientVolume; }
        set{
            if(value == ins._ambientVolume){ return; }
            ins._ambientVolume = value;
			FadeInAllSounds();
		}
	}

    public static Transform GetContainer()
	{
        if(ins == null) { return null; }
		// Returns null if the listener object is gone; otherwise the container is the listener's
		// transform, cached on first use.
		if(ins.listenerObject == null) { return null; }

		if (ins.soundContainer == null)
		{
			ins.soundContainer = ins.listenerObject.transform;
		}

		return ins.soundContainer;
	}
		
	void Cleanup()
	{
        // Live controllers are copied out, then the dictionary is cleared and refilled, since
        // entries cannot be removed while enumerating it.
        List<SoundSourceController> list = new List<SoundSourceController>();

        foreach(SoundSourceController source in ins._activeSounds.Values)
		{
            if(source != null)
			{
                list.Add(source);
			}
		}

        ins._activeSounds.Clear();

		foreach(SoundSourceController source in list)
		{
            ins._activeSounds.Add(source.ID, source);
		}
	}

    /// <summary>
    /// Pre-increment makes the first ID 1, keeping it distinct from the -1 that SoundSource
    /// reports.
    /// </summary>
    public static int NextId { get { return ++ins._snId; } }
        /// <summary>
        /// The first access runs the constructor's PlayerPrefs and listener setup.
        /// </summary>
        public static SoundManager ins {
        	get{
        		if(_singleton == null)
        		{
        			_singleton = new SoundManager();
        		}
        		return _singleton;
        	}
        }
}
