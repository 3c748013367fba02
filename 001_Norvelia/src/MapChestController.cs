/*
 * Plays an endless hop on a chest image and its shadow from a coroutine begun in Start. Each cycle
 * waits Delay plus up to 0.5 s, squashes the chest, lifts it 22 units while the shadow shrinks to
 * 0.7 and fades, wobbles it, drops it back and settles its height scale. The fixed waits in one
 * cycle add up to 1.4 s.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapChestController : MonoBehaviour
{
	public Image Chest;
	public Image Shadow;
	public float Delay = 1f;

	private IEnumerator Start()
	{
		// A random 0 to 1 s offset keeps several chests on the map from hopping in step.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.5f) + Delay);
			
			LeanTween.scaleY(Chest.gameObject, 0.88f, 0.2f).setEase(LeanTweenType.easeInQuad);
			yield return new WaitForSeconds(0.2f);
			LeanTween.moveLocalY(Chest.gameObject, 22f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scaleY(Chest.gameObject, 1.07f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scale(Shadow.gameObject, Vector3.one * 0.7f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.alpha(Shadow.gameObject, 0.7f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(0.2f);
			LeanTween.scaleY(Chest.gameObject, 1.14f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.rotateLocal(Chest.gameObject, new Vector3(0f, 0f, 10f), 0.15f).setEase(LeanTweenType.easeOutBack);
			// The setDelay values start the four rotations at 0, 0.15, 0.3 and 0.4 s, so the
			// wobble ends at 0.5 s, matching the wait that follows.
			LeanTween.rotateLocal(Chest.gameObject, new Vector3(0f, 0f, -7f), 0.15f).setEase(LeanTweenType.easeOutBack).setDelay(0.15f);
			LeanTween.rotateLocal(Chest.gameObject, new Vector3(0f, 0f, 10f), 0.1f).setEase(LeanTweenType.easeOutBack).setDelay(0.3f);
			LeanTween.rotateLocal(Chest.gameObject, new Vector3(0f, 0f, 0f), 0.1f).setEase(LeanTweenType.easeOutBack).setDelay(0.4f);
			yield return new WaitForSeconds(0.5f);
			LeanTween.scaleY(Chest.gameObject, 1.07f, 0.1f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocalY(Chest.gameObject, 0f, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Shadow.gameObject, Vector3.one, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.alpha(Shadow.gameObject, 1f, 0.1f).setEase(LeanTweenType.easeInQuad);
			
			yield return new WaitForSeconds(0.1f);
			LeanTween.scaleY(Chest.gameObject, 0.93f, 0.1f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(0.2f);
			LeanTween.scaleY(Chest.gameObject, 1f, 0.2f).setEase(LeanTweenType.easeOutBack);
			yield return new WaitForSeconds(0.2f);
		}
		
	}
}
