/*
 * Drives the child Animator's "Idle02" float with a one-second elastic tween whose values scale
 * with a stack count.
 */
using UnityEngine;

public class GrowthEffect : MonoBehaviour
{
	public void Init(int stacks)
	{
		// The end value is clamped to 0.16–1: 0 stacks tweens from 0 to 0.16, and 10 stacks tweens
		// from 1.6 to 1.
		float tweenFrom = stacks * .16f;

		iTween.ValueTo(gameObject, iTween.Hash("from", tweenFrom, "to", Mathf.Min(1f, Mathf.Max(0.16f, tweenFrom)), "time", 1.0f, "onupdatetarget", gameObject, "onupdate", "TweenOnUpdateCallBack", "easetype", iTween.EaseType.easeOutElastic));
	}


	public void TweenOnUpdateCallBack(float val)
	{
		Animator anim = gameObject.GetComponentInChildren<Animator>();
		if(anim == null)
		{
			return;
		}

		anim.SetFloat("Idle02", val);
	}
}
