using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RobotHordeIntroFX : MonoBehaviour
{
    ///
    /// Material:
    /// Default material for hold+disolve version
    /// This also needs to hold both mask and disolve parameters
    ///
    /// Transition Material:
    /// Transition material is used for the third phase of the transition
    /// disolving to glowy star things or other disolve things
    /// 

    public Material transitionMat;
    public AnimationCurve glowSpread;
    public AnimationCurve characterFade;

    public float speed = 1.0f;

	// Use this for initialization
	void Start ()
    {
        StartCoroutine("matSwap");
	}

    //Coroutine to transition into the next material
    IEnumerator matSwap()
    {
        SkinnedMeshRenderer r = transform.GetComponentInChildren<SkinnedMeshRenderer>();

        // Edits to this list reach the renderer only when it is assigned back to r.materials.
        List<Material> mats = new List<Material>(r.materials);

        // Runs until the later of the two curves' last keys, so a 2s glow and a 1.5s fade run for
        // 2s.
        float duration = Mathf.Max(glowSpread.keys[glowSpread.length-1].time, characterFade.keys[characterFade.length-1].time);

        if (transitionMat)
        {
            // Uses a copy so SetFloat never changes the shared transitionMat asset.
            mats.Add(new Material(transitionMat));
            r.materials = mats.ToArray();
        }
        
        // Saved so the original value is restored once the fade ends.
        float cachedValue = mats[0].GetFloat("_Fresnel_Trans_Switch");

        float t = 0;
        while (t<duration)
        {
            if (mats.Count>0)
            {
                mats[0].SetFloat("_Fresnel_Trans_Switch", Mathf.Clamp01(characterFade.Evaluate(t)));
            }

            if (transitionMat)
            {
                mats[mats.Count - 1].SetFloat("_RimPower", glowSpread.Evaluate(t));
            }
            // Speed 2 plays the curves twice as fast.
            t += Time.deltaTime * speed;
            
            yield return null;
        }

        if (mats.Count > 0)
        {
            mats[0].SetFloat("_Fresnel_Trans_Switch", cachedValue);
        }
        if (transitionMat)
        {
            // Drops the added copy, leaving the renderer's original material list.
            mats.RemoveAt(mats.Count-1);
            r.materials = mats.ToArray();
        }
    }
}
