/*
 * Once Delay seconds have passed since enable, either swings scale between StartScale and EndScale
 * by the absolute sine of Time.time times Frequency, or grows linearly from StartScale to EndScale
 * over Duration and holds there. OnEnable restores the Awake scale and restarts the clock, so that
 * scale shows during Delay.
 */
using UnityEngine;

public class ScalerOLD : MonoBehaviour {
    public Vector3 StartScale;
    public Vector3 EndScale;
    public Vector3 Range = new Vector3(1,1,1);
    public float Frequency = 1;
    public float Speed = 1;
    public float Duration = 1;
    public float Delay;
	
    public bool Sine = false;

    private float StartTime;
    private float tempScale;
    
    private Transform _Transform;
    private Vector3 OriginalScale;
    private float tempTime;
	
	void Awake()
	{
		_Transform = transform;
        OriginalScale = transform.localScale;
		StartTime = Time.time;
	}
	
	void OnEnable()
	{
		transform.localScale = OriginalScale;
		StartTime = Time.time;
	}
	
	void Update()
	{
		if(Time.time - StartTime > Delay)
		{
			if(Sine == true)
			{
                tempTime = Mathf.Abs(Mathf.Sin(Time.time*Frequency));
                _Transform.localScale = Vector3.Lerp(StartScale, EndScale, tempTime);
			}
			else
			{
                // With Delay 1 and Duration 2, two seconds after enable the fraction is 0.5;
                // Clamp01 holds EndScale once time passes Delay + Duration.
                tempTime = Mathf.Clamp01((Time.time - (StartTime + Delay))/Duration);
                _Transform.localScale = Vector3.Lerp(StartScale, EndScale, tempTime);
			}
		}
	}
}
