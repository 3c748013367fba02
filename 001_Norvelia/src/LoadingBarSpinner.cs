/*
 * Spins three UI anchors clockwise each frame at frame-rate independent speeds: Anchor1 and
 * Anchor3 at 500 degrees per second, Anchor2 at 250.
 */
using UnityEngine;

public class LoadingBarSpinner : MonoBehaviour {

	public RectTransform Anchor1;
	public RectTransform Anchor2;
	public RectTransform Anchor3;

	void Update()
	{
		Anchor1.localEulerAngles -= new Vector3(0, 0, Time.deltaTime * 500);
		Anchor2.localEulerAngles -= new Vector3(0, 0, Time.deltaTime * 250);
		Anchor3.localEulerAngles -= new Vector3(0, 0, Time.deltaTime * 500);
	}
}
