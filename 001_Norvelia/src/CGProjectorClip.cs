/*
 * Every frame, writes the projector's clip planes into its material as world heights, but only for
 * the properties the shader declares.
 */
using UnityEngine;
[AddComponentMenu("Custom/CG Projector Clip")]
[RequireComponent(typeof(Projector))]
public class CGProjectorClip : MonoBehaviour {
    private Projector _Projector;
    private Transform _Transform;
	
	void Awake() {
        _Projector = gameObject.GetComponent<Projector>();
        _Transform = transform;
	}
	
	void Update () {
        if (_Projector == null || _Projector.material == null)
            return;

        if (_Projector.material.HasProperty("_NearClipPlane")) {
            // The value is the object's world y minus the clip distance. For example, at y 10 a
            // near plane of 0.1 gives 9.9, and a far plane of 50 gives -40.
            _Projector.material.SetFloat("_NearClipPlane", _Transform.position.y - _Projector.nearClipPlane);
		}
        if (_Projector.material.HasProperty("_FarClipPlane")) {
            _Projector.material.SetFloat("_FarClipPlane", _Transform.position.y - _Projector.farClipPlane);
		}
	}
}
