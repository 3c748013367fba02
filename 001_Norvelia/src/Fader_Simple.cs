/*
 * Sets the alpha of this renderer's material color from Curve each frame. The curve is sampled at
 * the seconds since the last enable and clamped to 0..1. With alphaOnly off, all four channels
 * take that value, so the color becomes a gray of that level.
 */
using UnityEngine;

public class Fader_Simple : MonoBehaviour {
    public bool alphaOnly=true;
    public AnimationCurve Curve;
    public bool sharedMaterials;
    private Material mat;
	bool started;
	float alpha;
	string colorProperty;
	float startTime;
	void Awake () {
        if (sharedMaterials) mat = transform.GetComponent<Renderer>().sharedMaterial;
        else mat = transform.GetComponent<Renderer>().material;
		if (mat.HasProperty ("_mainColor"))
		{
			colorProperty = "_mainColor";
		}
		else if (mat.HasProperty ("_TintColor"))
		{
			colorProperty = "_TintColor";
		}
		else if (mat.HasProperty ("_Color"))
		{
			colorProperty = "_Color";
		}
		else
		{
			Debug.Log ("Color to fade not found");
			return;
		}
		// Applies the alpha field once before any Update, while it still holds its default of 0.
		AdjustAlpha ();
	}

	void OnEnable () {
		startTime = Time.time;
	}

	void Update (){
		alpha = Curve.Evaluate(Time.time-startTime)  ;       
		alpha = Mathf.Clamp01(alpha);
		AdjustAlpha ();
	}

	void AdjustAlpha () {
		if(mat == null){ Debug.Log("No Material"); return;}
		Color tempColor = mat.GetColor (colorProperty);
        if (alphaOnly)
            tempColor.a = alpha;
        else
            tempColor = new Color(alpha,alpha,alpha,alpha) ;
		mat.SetColor (colorProperty, tempColor);
	}
}
