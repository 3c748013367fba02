/*
 * Turns off this object's Renderer Delay seconds after start.
 */
using UnityEngine;
using System.Collections;

public class DisableRenderer : MonoBehaviour {
	public float Delay;
	IEnumerator Start () {
		yield return new WaitForSeconds(Delay);
		GetComponent<Renderer>().enabled = false;
	}
}
