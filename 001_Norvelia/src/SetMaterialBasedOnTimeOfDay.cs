/*
 * At Start, reads the machine's local clock, picks one of four materials for TargetObject by time
 * band, and registers a day or night sound event with AlertManager. Set stores the index, assigns
 * that material and writes 0 to its _Blend property.
 */
using UnityEngine;
using System;

public class SetMaterialBasedOnTimeOfDay : MonoBehaviour {
    public float Cycle = 24 * 60 * 60;

    public Renderer TargetObject = null;
    public Material[] Materials;

    private int currentIndex = 0;
    private float blend = 0;

    void Start()
    {
        TimeSpan currentTime = DateTime.Now.TimeOfDay;

        TimeSpan morningEvent = new TimeSpan(6, 0, 0);
        TimeSpan middayEvent = new TimeSpan(9, 0, 0);
        TimeSpan afternoonEvent = new TimeSpan(17, 0, 0);
        TimeSpan eveningEvent = new TimeSpan(20, 0, 0);

        // Bands are half-open: 06:00 to 08:59 gives index 0, 09:00 to 16:59 gives 1, 17:00 to
        // 19:59 gives 2, and anything else, midnight included, gives 3. At 18:30 the result is
        // index 2 with playnight.
        if (currentTime >= morningEvent && currentTime < middayEvent)    // 6-9
        {
			AlertManager.RegisterEvent(1.0f, (object[] o) => {
				SoundManager.ExecuteSoundEvent("playday");
			});
            Set(0);
        }
        else if (currentTime >= middayEvent && currentTime < afternoonEvent) // 9-17
        {
			AlertManager.RegisterEvent(1.0f, (object[] o) => {
				SoundManager.ExecuteSoundEvent("playday");
			});
            Set(1);
        }
        else if(currentTime >= afternoonEvent && currentTime < eveningEvent) // 17-20
        {
			AlertManager.RegisterEvent(1.0f, (object[] o) => {
				SoundManager.ExecuteSoundEvent("playnight");
			});
            Set(2);
        }
        else // 20-6
        {
			AlertManager.RegisterEvent(1.0f, (object[] o) => {
				SoundManager.ExecuteSoundEvent("playnight");
			});
            Set(3);
        }
    }
    
	private void Set(int index) {
		currentIndex = index;
		blend = 0;
		// Materials needs at least four entries, since index 3 is reachable.
		TargetObject.material = Materials[currentIndex];
		TargetObject.material.SetFloat("_Blend", blend);
	}
}
