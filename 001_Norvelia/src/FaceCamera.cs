/*
 * Billboards the object by copying the battle camera's rotation each frame, falling back to
 * Camera.main when no battle camera is set.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
	private Transform cachedTransform;

	private void Update()
	{
		Camera cam = BattleSceneLoader.ActiveCamera;
		if (cam == null)
		{
			cam = Camera.main;
		}

		if (cachedTransform == null)
		{
			cachedTransform = transform;
		}

		if (cachedTransform != null && cam != null)
		{
			cachedTransform.rotation = cam.transform.rotation;
		}
	}
}
