/*
 * Tweens the local position to its start plus Amount and back forever with LeanTween, each leg
 * taking Duration.
 */
using UnityEngine;

public class PingPong : MonoBehaviour {
	
	public Vector3 Amount = Vector3.zero;
	public float Duration = 1f;
	
	void Start ()
	{
		LeanTween.moveLocal(gameObject, transform.localPosition + Amount, Duration).setUseEstimatedTime(true).setLoopPingPong();
	}
}
