/*
 * Eases the local position from its Awake value to that value plus Offset along Curve, restarting
 * from the start each time the component is enabled.
 */
using UnityEngine;

public class Mover_Simple : MonoBehaviour {
    
    public AnimationCurve Curve;
    public Vector3 Offset = Vector3.zero;
    public float Duration = 1;
    
    private Transform _Transform;
    private Vector3 OriginalPosition;
    private Vector3 Destination;
    private float StartTime;
    
    void Awake() {
        
        _Transform = transform;
        OriginalPosition = _Transform.localPosition;
        Destination = OriginalPosition + Offset;
    }
    
    void OnEnable() {
        
        _Transform.localPosition = OriginalPosition;        
        StartTime = Time.time; 
    }
    
    void Update() {
        
        float t = (Time.time - StartTime) / Duration;
        // Curve is sampled at elapsed time over Duration and clamped to [0, 1], so keys outside
        // that range cannot push past either end; with Duration 2, one second in samples the curve
        // at 0.5.
        float time = Mathf.Clamp(Curve.Evaluate(t), 0, 1);
        _Transform.localPosition = Vector3.Lerp(OriginalPosition, Destination, time);
    }
}
