/*
 * Moves the local position from where it sat at Awake toward that point plus Offset, using one of
 * three coroutines picked on each enable: one timed move shaped by a MathFX curve, an endless sine
 * swing, or a single trip out and back. Awake fixes both end points, OnEnable snaps back to the
 * start before starting, and each coroutine waits Delay seconds first.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Custom/Mover")]
public class Mover : MonoBehaviour {
    public Vector3 Offset = new Vector3(0, 0, 0);
    public float Duration = 1f;
    public float Frequency = 1f;
    public float Delay;
    
    public bool pingPong = false;
    public bool Sine = false;
    
    public enum Tangents { Linear, Flat, EaseOut, EaseIn, Burp }
    public Tangents TangentType = Tangents.Linear;
    
    private Vector3 OriginalPosition;
    private Transform _Transform;
    private float Tween;
    
    /// <summary>
    /// Computed once in Awake as the start plus Offset; all three coroutines read it every frame.
    /// </summary>
    [HideInInspector]
    public Vector3 Destination;
    
    void Awake()
    {
        _Transform = transform;
        OriginalPosition = _Transform.localPosition;
        Destination = OriginalPosition + Offset;
    }
    
    void OnEnable()
    {
        _Transform.localPosition = OriginalPosition;
        
        // Sine wins over pingPong if both are set; with neither, the one-way move runs.
        if(Sine == true)
        {
            StartCoroutine("wave");
        }
        else if(pingPong == true)
        {
            StartCoroutine("pingpong");
        }
        else
        {
            StartCoroutine("move");
        }
    }
    
    IEnumerator move()
    {
        yield return new WaitForSeconds(Delay);
        
        float delta = 0f;
        
        while (delta < Duration)
        {
            // The fraction delta / Duration runs from 0 toward 1; with Duration 2 and delta 0.5 it
            // is 0.25, which Flat maps to 0.25 * 0.25 * (3 - 0.5) = 0.156. Only the branch
            // matching TangentType writes a position.
            if (TangentType == Tangents.Linear)
            {
                _Transform.localPosition = Vector3.Lerp(OriginalPosition, Destination, delta / Duration);
            }
            
            if (TangentType == Tangents.Flat)
            {
                _Transform.localPosition = MathFX.Flat(OriginalPosition, Destination, delta / Duration);
            }
            
            if (TangentType == Tangents.EaseIn)
            {
                _Transform.localPosition = MathFX.EaseIn(OriginalPosition, Destination, delta / Duration);
            }
            
            if (TangentType == Tangents.EaseOut)
            {
                _Transform.localPosition = MathFX.EaseOut(OriginalPosition, Destination, delta / Duration);
            }
            
            if (TangentType == Tangents.Burp)
            {
                _Transform.localPosition = MathFX.Burp(OriginalPosition, Destination, delta / Duration);
            }
            
            delta += Time.deltaTime;
            yield return null;
        }
    }
    
    IEnumerator wave()
    {
        yield return new WaitForSeconds(Delay);
        
        while(true)
        {
            // Sine output in [-1, 1] is mapped to [0, 1]; with Frequency 1 a full swing out and
            // back takes about 6.28 seconds. It reads global Time.time, so the phase does not
            // restart on enable.
            Tween = Mathf.Sin(Time.time * Frequency) * 0.5f + 0.5f;
            gameObject.transform.localPosition = Vector3.Lerp(OriginalPosition, Destination, Tween);
            
            yield return null;
        }
    }
    
    IEnumerator pingpong()
    {
        yield return new WaitForSeconds(Delay);
        
        // Each leg gets half of Duration, so Duration 1 gives 0.5 s out and 0.5 s back; both legs
        // ease out, slowing into their end point. The trip runs once.
        float t = Duration * 0.5f;
        float delta = 0f;
        
        while (delta < t)
        {
            gameObject.transform.localPosition = MathFX.EaseOut(OriginalPosition, Destination, delta / t);
            delta += Time.deltaTime;
            yield return null;
        }
        
        delta = 0f;
        while (delta < t)
        {
            gameObject.transform.localPosition = MathFX.EaseOut(Destination, OriginalPosition, delta / t);
            delta += Time.deltaTime;
            yield return null;
        }
    }
}
