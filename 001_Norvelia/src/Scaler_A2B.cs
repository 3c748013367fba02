/*
 * On each enable, resets the local scale to its Awake value, waits Delay, then scales toward
 * TargetSize over Duration using the chosen MathFX curve.
 */
using UnityEngine;
using System.Collections;

public class Scaler_A2B : MonoBehaviour {
	
	private Transform t;
	private Vector3 startSize;
	
	public enum Tangents { Linear, Flat, EaseOut, EaseIn, Burp }
    public Tangents TangentType = Tangents.Linear;
    
	/// <summary>
	/// Defaults to zero, so unless it is set the object shrinks away.
	/// </summary>
	public Vector3 TargetSize = Vector3.zero;
    
    public float Duration = 1f;
    public float Delay;
	
	void Awake()
	{
		t = transform;
		startSize = t.localScale;
	}
	
	void OnEnable()
	{
		t.localScale = startSize;
		StartCoroutine("Grow");
	}
	
	IEnumerator Grow()
	{
		yield return new WaitForSeconds(Delay);
		
		float delta = 0f;
        
        // At fraction 0.5, Linear and Flat both give 0.5, EaseIn gives 1 - cos(π/4) ≈ 0.29,
        // EaseOut gives sin(π/4) ≈ 0.71, and Burp gives about 1.05, briefly passing TargetSize.
        // Only the branch for TangentType writes the scale.
        while (delta < Duration)
        {
            if (TangentType == Tangents.Linear)
            {
                t.localScale = Vector3.Lerp(startSize, TargetSize, delta / Duration);
            }
            
            if (TangentType == Tangents.Flat)
            {
                t.localScale = MathFX.Flat(startSize, TargetSize, delta / Duration);
            }
            
            if (TangentType == Tangents.EaseIn)
            {
                t.localScale = MathFX.EaseIn(startSize, TargetSize, delta / Duration);
            }
            
            if (TangentType == Tangents.EaseOut)
            {
                t.localScale = MathFX.EaseOut(startSize, TargetSize, delta / Duration);
            }
            
            if (TangentType == Tangents.Burp)
            {
                t.localScale = MathFX.Burp(startSize, TargetSize, delta / Duration);
            }
            
            delta += Time.deltaTime;
            yield return null;
        }
	}
}
