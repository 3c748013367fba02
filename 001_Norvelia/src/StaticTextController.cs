/*
 * Plays a one-shot pop-in and fade-out on this object's text, source label and image. Init stores
 * the starting y scale and y position, then starts Init_Routine, which drives LeanTween value
 * tweens into OnUpdateAlpha and OnUpdateScale.
 */
using UnityEngine;
using System.Collections;

public class StaticTextController : MonoBehaviour {

	public LocalizedText textTarget;
	public LocalizedText sourceTarget;
	public UnityEngine.UI.Image spriteTarget;

	private Transform cachedTransform;
	private float originalScale;
	private float originalPosition;
	private bool running;

	public void Init (float duration) {
		// A call made while an animation is still running is ignored.
		if (running) return;
		Debug.Log("Running Popup Text Controller");
		running = true;
		cachedTransform = this.transform;
		originalScale = cachedTransform.localScale.y;
		originalPosition = cachedTransform.localPosition.y;
		StartCoroutine(Init_Routine(duration));
	}

	public IEnumerator Init_Routine (float time) {
		OnUpdateAlpha(0);
		OnUpdateScale(50);

		// With duration 3: fade in over 0.3s, scale 50 down to 3 over about 1s, hold until about
		// 2s, fade out over about 1s.
		LeanTween.value(this.gameObject, OnUpdateAlpha, 0, 1, time * 0.1f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.value(this.gameObject, OnUpdateScale, 50, 3, time * 0.333f).setEase (LeanTweenType.easeOutBack);

		yield return new WaitForSeconds(time * 0.666f);
		LeanTween.value(this.gameObject, OnUpdateAlpha, 1, 0, time * 0.333f).setEase (LeanTweenType.easeInOutQuad);

		yield return new WaitForSeconds(time * 0.333f);
		OnUpdateAlpha(0);
		// The last step sets the scale factor to 1, so the object returns to its stored size
		// rather than the factor of 3.
		OnUpdateScale(1);
		running = false;
	}

	private void OnUpdateAlpha (float val) {
		if (textTarget != null)
			textTarget.alpha = val;
		if (sourceTarget != null)
			sourceTarget.alpha = val;
		if (spriteTarget != null)
			DisplayUtils.SetAlpha(spriteTarget, val);
	}

	private void OnUpdateScale (float val) {
		if (cachedTransform != null) {
			cachedTransform.localScale = new Vector3(originalScale * val, originalScale * val, cachedTransform.localScale.z);
		}
	}

	private void OnUpdatePosition (float val) {
		if (cachedTransform != null) {
			cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, originalPosition + val, cachedTransform.localPosition.z);
		}
	}
}
