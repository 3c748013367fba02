/*
 * Lerps the Light's intensity from startIntensity to endIntensity over Duration, starting Delay
 * seconds after awake.
 */
using UnityEngine;
[AddComponentMenu("Custom/Light Fader")]
public class LightFader : MonoBehaviour {
    public float startIntensity = 1.0f;
    public float endIntensity;
    public float Duration=0.5f;
	public float Delay = 0f;
	private float StartTime;

	void Awake()
	{
		StartTime = Time.time;
	}

    void Update() {
		// Mathf.Lerp clamps its factor, so after Delay + Duration the intensity stays at
		// endIntensity.
		if(Time.time - StartTime > Delay)
       		 GetComponent<Light>().intensity = Mathf.Lerp(startIntensity, endIntensity, (Time.time - StartTime - Delay) / Duration);
    }
}
