/*
 * Drives one color property of this renderer's material from a curve. Awake picks the material and
 * disables the component if the property is missing, OnEnable restarts the clock, and Update
 * blends ColorA toward ColorB by the curve value at elapsed time times speed.
 */
using UnityEngine;

public class MaterialColorAnimator : MonoBehaviour {
    public string materialProperty = "_GlowColor";
    
    public Color ColorA = Color.white;
    public Color ColorB = Color.black;
    
    public float speed = 1;
    public AnimationCurve curve;
    
    public bool sharedMaterials = true;
    
    private Material mat;
    private float startTime;
    
    private float temp;
    
    void Awake()
    {
        // The shared material is the asset every renderer using it draws with, so changes show on
        // all of them; material gives this renderer its own copy.
        if (sharedMaterials == true)
        {
            mat = GetComponent<Renderer>().sharedMaterial;
        }
        else
        {
            mat = GetComponent<Renderer>().material;
        }

        if (mat.HasProperty(materialProperty) == false)
        {
            Debug.Log("Hey fool! " + mat.name + " does not have " + materialProperty);
            enabled = false;
        }
    }
    
    void OnEnable() {
        startTime = Time.time;
    }
    
    void Update () {
        
        // Color.Lerp clamps the curve value to [0, 1], so curve values outside that range hold at
        // ColorA or ColorB.
        temp = curve.Evaluate((Time.time - startTime) * speed);
    
        mat.SetColor(materialProperty, Color.Lerp(ColorA, ColorB, temp));
    }
}
