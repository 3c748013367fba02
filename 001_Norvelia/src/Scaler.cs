/*
 * Pulses local scale between its Awake value and that value times Size, easing in on each leg,
 * after a random start delay of up to one second so copies fall out of step.
 */
using UnityEngine;
using System.Collections;

public class Scaler : MonoBehaviour {
    public float Size = 1.2f;
    public float Speed = 4f;
    
    public bool IsActive = false;
    
    private Transform t;
    private Vector3 startSize;
    private Vector3 endSize;
    
    private float timer;
    private bool invert;
    
    void Awake()
    {
        t = transform;       
        startSize = t.localScale;
        endSize = startSize * Size;
    }
    
    IEnumerator Start () {
        
        yield return new WaitForSeconds(Random.Range(0f, 1f));

        IsActive = true;
    }
    
    void Update () {
        
        if (!IsActive) 
            return;
        
        // timer reaches 1 after 1 / Speed seconds (0.25 s at Speed 4), then restarts and invert
        // swaps the direction.
        timer += Time.deltaTime * Speed;
        if (timer >= 1)
        {
            timer = 0;  
            invert = invert ? false : true;         
        }
        
        t.localScale = MathFX.EaseIn(invert ? endSize : startSize, invert ? startSize : endSize, timer);
    }
    
    /// <summary>
    /// endSize is rebuilt from the scale captured in Awake, so Size stays relative to the original
    /// scale.
    /// </summary>
    public void Set(float size, float speed) {
        Size = size;
        Speed = speed;
        endSize = startSize * Size;
    }
}
