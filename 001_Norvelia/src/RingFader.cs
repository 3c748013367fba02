/*
 * Pulses a UI Image as a growing, fading ring: after Delay, ratio rises by Speed per second, scale
 * moves from StartScale toward EndScale and alpha falls from 1 to 0, then ratio restarts at 0.
 */
using UnityEngine;
using System.Collections;

public class RingFader : MonoBehaviour {
    public float StartScale = 1;
    public float EndScale = 2;
    
    public float Speed = 5;
    
    public float Delay;
    
    private UnityEngine.UI.Image _image;
    
    private Transform _transform;
    
    private UnityEngine.UI.Image CachedImage
    {
        get
        {
            if(_image == null)
            {
                _image = GetComponent<UnityEngine.UI.Image>();
            }
            return _image;
        }
    }

    private Transform CachedTransform
    {
        get
        {
            if(_transform == null)
            {
                _transform = GetComponent<Transform>();
            }
            return _transform;
        }
    }
    
    private float ratio = 0;
    
    /// <summary>
    /// Hidden and at StartScale until the loop starts, so nothing shows during Delay.
    /// </summary>
    void Awake() {
		DisplayUtils.SetAlpha(CachedImage, 0.0f);
        CachedTransform.localScale = Vector3.one * StartScale;
    }
    
    IEnumerator Start () {
        
        yield return new WaitForSeconds(Delay);
        
        while(true)
        {
            // With Speed 5 one ring takes 0.2 s; at ratio 0.5 the defaults give scale 1.5 and
            // alpha 0.5. The frame where ratio passes 1 is drawn with that value before the reset.
            ratio += (Time.deltaTime * Speed);
            CachedTransform.localScale = Vector3.one *(StartScale + (EndScale-StartScale)*ratio);
			DisplayUtils.SetAlpha(CachedImage, 1.0f - ratio);
			if(ratio >= 1)
			{
				ratio = 0;	
			}
            
            yield return null;
        }
    }
}
