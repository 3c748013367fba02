/*
 * Plays an endless hop routine on a map node image and its shadow from a coroutine begun in Start.
 * Each cycle has two small 12-unit hops that tilt the node in opposite directions, with
 * half-second pauses after each, then one large 22-unit hop with the same squash, wobble and
 * landing as the chest animation. Apart from the Delay plus up-to-0.5 s wait at the top, one
 * cycle's fixed waits total 2.9 s.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class MapNodeController : MonoBehaviour
{
	public Image Node;
	public Image Shadow;
	public float Delay = 1f;
	
	private IEnumerator Start()
	{
		// The random 0 to 1 s start offset stops nodes from hopping in sync.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.5f) + Delay);

			LeanTween.scaleY(Node.gameObject, 0.88f, 0.2f).setEase(LeanTweenType.easeInQuad);
			// The hop starts after 0.1 s, halfway through the 0.2 s squash tween.
			yield return new WaitForSeconds(0.1f);

			// Range gives a value from -1 to 1, rounding yields -1, 0 or 1 (a tie at 0.5 or -0.5
			// rounds to 0), and halving gives -0.5, 0 or 0.5; the next line pushes each away from
			// zero to -1, 0.5 or 1.
			float rnd = Mathf.Round(UnityEngine.Random.Range(0f, 2f) - 1f) * 0.5f;
			rnd = rnd >= 0f ? rnd + 0.5f : rnd - 0.5f;

			LeanTween.moveLocalY(Node.gameObject, 12f, 0.2f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scaleY(Node.gameObject, 1.1f, 0.2f).setEase(LeanTweenType.easeOutElastic);
			LeanTween.scale(Shadow.gameObject, Vector3.one * 0.81f, 0.2f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.alpha(Shadow.gameObject,0.7f, 0.2f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(0.1f);
			// The tilt is 9 degrees times rnd, so -9, 4.5 or 9 degrees, and it eases back to zero
			// 0.1 s later.
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, 9f*rnd), 0.1f).setEase(LeanTweenType.easeOutBack);
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, 0f), 0.1f).setEase(LeanTweenType.easeOutBack).setDelay(0.1f);
			yield return new WaitForSeconds(0.1f);
			LeanTween.moveLocalY(Node.gameObject, 0f, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scaleY(Node.gameObject, 1f, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Shadow.gameObject, Vector3.one, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.alpha(Shadow.gameObject,1f, 0.1f).setEase(LeanTweenType.easeInQuad);
			
			yield return new WaitForSeconds(0.5f);
			
			// The second small hop skips the squash and starts straight from the rest pose.
			LeanTween.moveLocalY(Node.gameObject, 12f, 0.2f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scaleY(Node.gameObject, 1.1f, 0.2f).setEase(LeanTweenType.easeOutElastic);
			LeanTween.scale(Shadow.gameObject, Vector3.one * 0.81f, 0.2f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.alpha(Shadow.gameObject,0.7f, 0.2f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(0.1f);
			// Negating rnd tilts this hop the opposite way from the first one.
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, -9f*rnd), 0.1f).setEase(LeanTweenType.easeOutBack);
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, 0f), 0.1f).setEase(LeanTweenType.easeOutBack).setDelay(0.1f);
			yield return new WaitForSeconds(0.1f);
			LeanTween.scaleY(Node.gameObject, 1f, 0.1f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocalY(Node.gameObject, 0f, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Shadow.gameObject, Vector3.one, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.alpha(Shadow.gameObject,1f, 0.1f).setEase(LeanTweenType.easeInQuad);

			
			yield return new WaitForSeconds(0.5f);
			
			// From here on the large hop repeats the chest animation step for step.
			LeanTween.scaleY(Node.gameObject, 0.88f, 0.2f).setEase(LeanTweenType.easeInQuad);
			yield return new WaitForSeconds(0.2f);
			
			LeanTween.moveLocalY(Node.gameObject, 22f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scaleY(Node.gameObject, 1.07f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scale(Shadow.gameObject, Vector3.one * 0.7f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.alpha(Shadow.gameObject,0.7f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(0.2f);
			
			LeanTween.scaleY(Node.gameObject, 1.14f, 0.3f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, 10f), 0.15f).setEase(LeanTweenType.easeOutBack);
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, -7f), 0.15f).setEase(LeanTweenType.easeOutBack).setDelay(0.15f);
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, 10f), 0.1f).setEase(LeanTweenType.easeOutBack).setDelay(0.3f);
			LeanTween.rotateLocal(Node.gameObject, new Vector3(0f, 0f, 0f), 0.1f).setEase(LeanTweenType.easeOutBack).setDelay(0.4f);
			yield return new WaitForSeconds(0.5f);
			
			LeanTween.scaleY(Node.gameObject, 1.07f, 0.1f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.moveLocalY(Node.gameObject, 0f, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scale(Shadow.gameObject, Vector3.one, 0.1f).setEase(LeanTweenType.easeInQuad);
			LeanTween.alpha(Shadow.gameObject,1f, 0.1f).setEase(LeanTweenType.easeInQuad);
			
			yield return new WaitForSeconds(0.1f);
			LeanTween.scaleY(Node.gameObject, 0.93f, 0.1f).setEase(LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds(0.2f);
			LeanTween.scaleY(Node.gameObject, 1f, 0.2f).setEase(LeanTweenType.easeOutBack);
			yield return new WaitForSeconds(0.2f);
		}
		
	}
}
