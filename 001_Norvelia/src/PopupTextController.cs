/*
 * Plays a one-shot pop-up animation on a text and sprite label: fade and grow in, rise, then fade
 * and shrink out. Init stores the starting y scale and y position, and the three update callbacks
 * scale and move relative to those values. LeanTween drives the callbacks while the coroutine
 * waits out each phase. The running flag ignores new Init calls until the routine finishes.
 */
using UnityEngine;
using System.Collections;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;
using UnityEngine.UI;

public class PopupTextController : MonoBehaviour
{
	public LocalizedText textTarget;
	public LocalizedText sourceTarget;
	public Image spriteTarget;

	private Transform cachedTransform;

	/// <summary>
	/// Only the y component is stored, and OnUpdateScale applies it to both x and y, so the label
	/// is scaled uniformly in the plane.
	/// </summary>
	private float originalScale;
	private float originalPosition;

	private bool running;

	public void Init(float duration)
	{
		// A second Init while running is ignored and does not restart or extend the current
		// animation.
		if (this.running)
		{
			return;
		}

		this.running = true;

		this.cachedTransform = this.transform;

		this.originalScale = this.cachedTransform.localScale.y;
		this.originalPosition = this.cachedTransform.localPosition.y;

		this.StartCoroutine(this.Init_Routine(duration));
	}

	/// <summary>
	/// Phase timing for time = 1: alpha 0 to 1 and scale 10 to 2 over the first 0.4 s, a rise of 50
	/// units over the full 1 s, then at 0.8 s alpha 1 to 0 and scale 2 to 10 over 0.2 s.
	/// </summary>
	public IEnumerator Init_Routine(float time)
	{
		// Set the start state right away so the label is not shown at full size or opacity before
		// the first tween update.
		this.OnUpdateAlpha(0);
		this.OnUpdateScale(0.01f);
		this.OnUpdatePosition(0);

		LeanTween.value(this.gameObject, this.OnUpdateAlpha, 0, 1, (time * 0.4f)).setEase (LeanTweenType.easeInQuad);
		LeanTween.value(this.gameObject, this.OnUpdateScale, 10, 2, (time * 0.4f)).setEase (LeanTweenType.easeOutBack);
		LeanTween.value(this.gameObject, this.OnUpdatePosition, 0, 50, time).setEase (LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds (time * 0.8f);

		LeanTween.value(this.gameObject, this.OnUpdateAlpha, 1, 0, (time * 0.2f)).setEase (LeanTweenType.easeOutQuad);
		LeanTween.value(this.gameObject, this.OnUpdateScale, 2, 10, (time * 0.2f)).setEase (LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds (time * 0.2f);

		// Final reset leaves the label invisible at its stored scale and position, ready for
		// another Init.
		this.OnUpdateAlpha(0);
		this.OnUpdateScale(1);
		this.OnUpdatePosition(0);

		this.running = false;
	}

	private void OnUpdateAlpha(float val)
	{
		if (this.textTarget != null)
		{
			this.textTarget.alpha = val;
		}

		if (this.sourceTarget != null)
		{
			this.sourceTarget.alpha = val;
		}

		if (this.spriteTarget != null)
		{
			DisplayUtils.SetAlpha (this.spriteTarget, val);
		}
	}

	private void OnUpdateScale(float val)
	{
		if (this.cachedTransform != null)
		{
			// Multiplies the stored y scale; for example an original scale of 0.5 and val 2 gives
			// 1 on x and y, while z keeps its current value.
			this.cachedTransform.localScale = new Vector3(this.originalScale * val, this.originalScale * val, this.cachedTransform.localScale.z);
		}
	}

	private void OnUpdatePosition(float val)
	{
		if (this.cachedTransform != null)
		{
			// Offsets from the stored y, so repeated tweens do not add up.
			this.cachedTransform.localPosition = new Vector3(this.cachedTransform.localPosition.x, this.originalPosition + val, this.cachedTransform.localPosition.z);
		}
	}
}
