/*
 * Rotates the object by RotationAmount degrees every frame, in local space.
 */
using UnityEngine;

public class SimpleRotation : MonoBehaviour
{
	public Vector3 RotationAmount;

	void Update()
	{
		transform.Rotate(RotationAmount);
	}
}
