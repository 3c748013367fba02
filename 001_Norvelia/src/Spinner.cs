/*
 * Once Delay seconds have passed since Awake, rotates the object each frame by Spin times Duration
 * degrees per second; Spin.y 90 with Duration 1 gives a quarter turn per second.
 */
using UnityEngine;

[AddComponentMenu("Custom/Spinner")]
public class Spinner : MonoBehaviour {
    public Vector3 Spin;
    public float Duration = 1.0f;
    public float Delay;
    
    private float tempRotation;
    private Transform _Transform;
    
    private float StartTime;
    
    void Awake()
    {
        StartTime = Time.time;
        _Transform = transform;
    }
	
    void Update() {
		if(Time.time - StartTime > Delay)
		{
        	_Transform.Rotate(Spin.x*Time.deltaTime*Duration,
							  Spin.y*Time.deltaTime*Duration,
							  Spin.z*Time.deltaTime*Duration);
		}
    }
}
