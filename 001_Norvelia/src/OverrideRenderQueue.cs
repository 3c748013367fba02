/*
 * Waits the configured delay and then shifts the render queue of one material on this object's
 * renderer by a fixed offset.
 */
using System.Collections;
using UnityEngine;

public class OverrideRenderQueue : MonoBehaviour 
{
	public float delay = 0;
	public int queueRenderOffset = 0;

	public int materialIndex = 0;

	// Use this for initialization
	IEnumerator Start () 
	{
		yield return new WaitForSeconds(this.delay);

		// Renderer.materials gives this renderer its own material instances, so the shift does not
		// reach other renderers that share the asset; the index must be within the material array.
		this.GetComponent<Renderer>().materials[this.materialIndex].renderQueue += this.queueRenderOffset;
	}
}
