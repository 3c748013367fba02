/*
 * Turns this object each frame so its forward axis points at a Camera found on it or its parents,
 * with world up kept as up.
 */
using UnityEngine;
[AddComponentMenu("Custom/Camera Facing")]
public class CameraFacing: MonoBehaviour{
    private Transform cameraTransform;
    private Transform cachedTransform;

	void Awake() {
        cachedTransform = transform;
	}
	
	void Update () {
        // The camera is searched for every frame until one is found, then cached. Until then,
        // nothing rotates.
        if (cameraTransform == null)
        { 
            Camera cam = GetComponentInParent<Camera>();
            if(cam != null)
                cameraTransform = cam.transform;
        }
        if (cameraTransform == null)
            return;
        cachedTransform.rotation = Quaternion.LookRotation(cameraTransform.position - cachedTransform.position, Vector3.up);
	}
}
