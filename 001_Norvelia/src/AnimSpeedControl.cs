/*
 * On start, sets the speed of each state on this object's legacy Animation whose name is listed in
 * AnimationClips to animSpeed. States that are not listed keep their speed.
 */
using UnityEngine;
using System.Collections.Generic;
public class AnimSpeedControl : MonoBehaviour {
    public float animSpeed;
    public List<string> AnimationClips;
    private void Start(){
        if(AnimationClips == null || AnimationClips.Count == 0)
            return;
        Animation anim = gameObject.GetComponent<Animation>();
        if(anim == null)
            return;
        foreach (AnimationState state in anim) {
            if(AnimationClips.Contains(state.name))
                state.speed = animSpeed;
        }
    }
}
