/*
 * Draws a screen-covering texture tinted by a color that moves toward a target color each frame.
 * FadeTo creates one instance, kept across scene loads, when none exists.
 */
using System;
using UnityEngine;

public class FadeToColor : MonoBehaviour
{
    // Methods
    private void Awake()
    {
        // A second instance removes only its own component, so FadeTo keeps driving the first one.
        if ((bool) FadeToColor.mInstance && (FadeToColor.mInstance != this))
        {
            UnityEngine.Object.Destroy(this);
        }
        else
        {
            FadeToColor.mInstance = this;
            this.tex = new Texture2D(1, 1);
            this.tex.SetPixel(1, 1, Color.white);
            this.tex.Apply();
        }
    }
    
    public static void FadeTo(Color color, float speed = 10f)
    {
        if (FadeToColor.mInstance == null)
        {
            FadeToColor.mInstance = new GameObject("FadeToColorInstance").AddComponent<FadeToColor>();
            UnityEngine.Object.DontDestroyOnLoad(FadeToColor.mInstance.gameObject);
        }
        FadeToColor.mInstance.targetColor = color;
        FadeToColor.mInstance.fadeSpeed = speed;
        FadeToColor.mInstance.enabled = true;
    }
    
    private void OnGUI()
    {
        GUI.color = this.currentColor;
        GUI.DrawTexture(new Rect(-5f, -5f, Screen.width + 10, Screen.height + 10), this.tex);
    }
    
    private void Update()
    {
        if (this.targetColor != this.currentColor)
        {
            // MoveTowards steps all four channels together by deltaTime times fadeSpeed in RGBA
            // distance; fading black to clear at speed 10 with 0.02 s frames moves 0.2 a frame,
            // five frames in all.
            this.currentColor = (Color) Vector4.MoveTowards((Vector4) this.currentColor, (Vector4) this.targetColor, Time.deltaTime * this.fadeSpeed);
        }
        else if (this.currentColor.a == 0f)
        {
            // Disabling also stops OnGUI drawing, and it only happens at a fully transparent
            // target, so an opaque target stays drawn.
            base.enabled = false;
        }
    }
    
    // Fields
    private static FadeToColor mInstance;
    public float fadeSpeed = 10f;
    public Color targetColor = Color.black;
    private Texture2D tex;
    private Color currentColor;
}
