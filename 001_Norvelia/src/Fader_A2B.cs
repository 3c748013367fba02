/*
 * Fades the alpha of this renderer's material color from StartOpacity to TargetOpacity over
 * Duration seconds, starting after Delay, on every enable. Awake picks the color property and
 * records its starting color. OnEnable restores that color before each fade, so a re-enabled
 * object fades from its original state.
 */
using UnityEngine;
using System.Collections;

public class Fader_A2B : MonoBehaviour {
    public float StartOpacity = 1;
    public float TargetOpacity;
    public float Duration = 1;
    public float Delay;
    public bool sharedMaterials;
    private Material mat;
    float alpha;
    Color startColor;
    string colorProperty;

    void Awake () {
        if (sharedMaterials) mat = transform.GetComponent<Renderer>().sharedMaterial;
        else mat = transform.GetComponent<Renderer>().material;
        
        if (mat.HasProperty("_mainColor"))
        {
            colorProperty = "_mainColor";
        }
        else if (mat.HasProperty("_TintColor"))
        {
            colorProperty = "_TintColor";
        }
        else
        {
            Debug.Log("Color to fade not found");
            return;
        }
        startColor = mat.GetColor(colorProperty);
    }

    void OnEnable () {
        mat.SetColor(colorProperty, startColor);
        StartCoroutine("Fade");
    }

    IEnumerator Fade() {
        yield return new WaitForSeconds(Delay);
        float delta = 0;
        while (delta<Duration) {
            // The fade is linear in elapsed time. For example, going from 1 to 0 over 1 second
            // gives alpha 0.75 after 0.25 s.
            alpha = Mathf.Lerp(StartOpacity, TargetOpacity, delta/Duration);
            Color tempColor = mat.GetColor(colorProperty);
            tempColor.a = alpha;
            mat.SetColor(colorProperty, tempColor);
            delta += Time.deltaTime;            
            yield return null;
        }
        // The loop stops before the time fraction reaches 1, so the exact target alpha is written
        // at the end.
        Color endColor = mat.GetColor(colorProperty);
        endColor.a = TargetOpacity;
        mat.SetColor(colorProperty, endColor);
        
    }
    
}
