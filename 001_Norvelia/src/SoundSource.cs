/*
 * Inspector sound settings copied at Start onto a new SoundSourceController on its own Sound_<id>
 * object under the SoundManager container; destroying this component asks that controller to fade
 * out and destroy itself.
 */
using UnityEngine;

public class SoundSource : MonoBehaviour
{
	public bool MayTriggerRepeatedly = false;
    public bool IsStackable = false;
    public bool PlayOnStart = false;
    public bool Loops = false;
	
	public SoundManager.SoundTypes SoundType = SoundManager.SoundTypes.MUSIC;
    public GameObject AdditionalEventReceiver = null;
	
	public string PlayEventTrigger = string.Empty;
	public string StopEventTrigger = string.Empty;
	public string OnStartEvent = string.Empty;
	public string OnCompletedEvent = string.Empty;
		
    public AudioClip Sound = null;

    [HideInInspector]
    public SoundSourceController Controller = null;

	public float DelayInSecondsMin = 0;
	public float DelayInSecondsMax = 0;
    public float PitchRangeMin = 1;
    public float PitchRangeMax = 1;

    [HideInInspector]
    public int SourceID
	{
		get
		{
            // -1 means Start has not yet created a controller.
            if(Controller == null)
			{
				return -1;
			}

            return Controller.ID;
		}
	}

	void Start()
	{
        int newId = SoundManager.NextId;
        GameObject sourceObject = new GameObject("Sound_" + newId);

        // Passing true keeps world position; a null container leaves the object at the scene root.
        sourceObject.transform.SetParent(SoundManager.GetContainer(), true);

        Controller = sourceObject.AddComponent<SoundSourceController>();
        // The same number names the object and keys the controller, so Sound_5 has ID 5.
        Controller.ID = newId;

        // Settings are copied once, so later reassignments of these fields do not reach the
        // controller.
        Controller.SoundType = SoundType;
        Controller.PlayOnStart = PlayOnStart;
        Controller.Loops = Loops;
		
		Controller.PlayEventTrigger = PlayEventTrigger;
        Controller.StopEventTrigger = StopEventTrigger;

        Controller.MayTriggerRepeatedly = MayTriggerRepeatedly;
        Controller.IsStackable = IsStackable;
        Controller.AdditionalEventReceiver = AdditionalEventReceiver;

		Controller.OnStartEvent = OnStartEvent;
		Controller.OnCompletedEvent = OnCompletedEvent;

		Controller.Sound = Sound;

        Controller.DelayInSecondsMin = DelayInSecondsMin;
        Controller.DelayInSecondsMax = DelayInSecondsMax;

        Controller.PitchRangeMin = PitchRangeMin;
        Controller.PitchRangeMax = PitchRangeMax;
	}

    void OnDestroy()
    {
        if(Controller != null)
        {
            // The controller sits on its own object, not under this one, so it outlives this
            // component while it fades.
            Controller.FadeOutAndDestroy();
        }
    }
}
