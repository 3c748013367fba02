/*
 * Sets the _MainTex offset of material slot matNumber directly from xCurve and yCurve, sampled at
 * time since enable times speed, so the curves give positions rather than rates.
 */
using UnityEngine;

public class ScrollingTexture_AnimCurve : MonoBehaviour {
	public int matNumber;
    
	public AnimationCurve xCurve;
	public AnimationCurve yCurve;
	public float speed = 1.0f;
	
	public bool randomStartTime = false;
	
	private Material toScroll;
	
	private float startTime;
        
    void Awake() {
        toScroll = GetComponent<Renderer>().materials[matNumber];
        
        if (!toScroll.HasProperty("_MainTex")) { return; }
    }
	
	void OnEnable()
	{
		if(randomStartTime == true)
		{
			// The int overload adds a whole 0 to 9 seconds, so elapsed time is negative at first
			// and the curves start at negative times.
			startTime = Time.time + Random.Range(0,10);
		}
		else
		{
			startTime = Time.time;
		}
	}
    
    void Update () 
	{
        Vector2 offset = toScroll.GetTextureOffset("_MainTex");
		
		offset.x = xCurve.Evaluate((Time.time - startTime) * speed);
		offset.y = yCurve.Evaluate((Time.time - startTime) * speed);
        
        toScroll.SetTextureOffset("_MainTex", offset);
    }
}
