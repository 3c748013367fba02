/*
 * Scrolls the _AddTex offset of this renderer's own material instance by scrollRate per second,
 * wrapping each component with % 1.
 */
using UnityEngine;

public class ScrollingTextureAdditiveTex : MonoBehaviour {
       
    public Vector2 scrollRate;
    
    private Material toScroll;
        
    void Start() {
        
        toScroll = GetComponent<Renderer>().material;
    }
    
    void Update () {
        
        Vector2 offset = toScroll.GetTextureOffset("_AddTex");
        offset.x = (offset.x + scrollRate.x * Time.deltaTime) % 1;
        offset.y = (offset.y + scrollRate.y * Time.deltaTime) % 1;
        
        toScroll.SetTextureOffset("_AddTex", offset);
    }
}
