/*
 * Plays every clip of the Animation component once, one after another, waiting each state's length
 * before starting the next; without an Animation component it does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiClipAsset : MonoBehaviour {

    private IEnumerator Start()
    {
        Animation cachedAnimation = gameObject.GetComponent<Animation>();
        if(cachedAnimation == null)
        {
            yield break;
        }

        // The states are gathered into a list first, and playback then walks that list.
        List<AnimationState> states = new List<AnimationState>();
        foreach(AnimationState state in cachedAnimation)
        {
            states.Add(state);
        }

        foreach(AnimationState state in states)
        {
            cachedAnimation.Play(state.name);
            yield return new WaitForSeconds(state.length);
        }

        yield break;
    }
}
