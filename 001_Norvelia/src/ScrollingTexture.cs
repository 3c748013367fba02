/*
 * Scrolls the _MainTex offset of material slot matNumber by scrollRate units per second.
 */
using UnityEngine;

public class ScrollingTexture : MonoBehaviour {
    public int matNumber;
       
    public Vector2 scrollRate;
    
    private Material toScroll;
        
    void Start() {
        
        toScroll = GetComponent<Renderer>().materials[matNumber];
        
        if (!toScroll.HasProperty("_MainTex")) { return; }
    }
    
    void Update () {
        
        Vector2 offset = toScroll.GetTextureOffset("_MainTex");
        // % 1 keeps each component within (-1, 1), and C# keeps the sign, so negative rates stay
        // negative; at 0.5 per second x wraps every 2 s.
        offset.x = (offset.x + scrollRate.x * Time.deltaTime) % 1;
        offset.y = (offset.y + scrollRate.y * Time.deltaTime) % 1;
        
        toScroll.SetTextureOffset("_MainTex", offset);
    }
}
