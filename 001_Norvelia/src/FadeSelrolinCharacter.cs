/*
 * Tweens the _Fresnel_Trans_Switch float on the material of the first skinned mesh renderer found
 * here or in children, then removes this component, not its GameObject, once the tween ends.
 */
using System;
using UnityEngine;

public class FadeSelrolinCharacter : MonoBehaviour
{
    private SkinnedMeshRenderer skr;
    
    private void Awake()
    {
        this.skr = base.GetComponentInChildren<SkinnedMeshRenderer>();
    }
    
    private void DestroySelf()
    {
        UnityEngine.Object.Destroy(this);
    }
    
    public void Fade(float from, float to, float time)
    {
        LeanTween.value(base.gameObject, this.updateAlpha, from, to, time).setOnComplete(this.DestroySelf);
    }
    
    private void updateAlpha(float alpha)
    {
        if (this.skr != null)
        {
            this.skr.material.SetFloat("_Fresnel_Trans_Switch", alpha);
        }
    }
}
