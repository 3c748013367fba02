using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour {
    public Vector3 rotation;
    public Space space = Space.Self;
    private Transform cachedTransform;

	// Use this for initialization
	void Start () {
        cachedTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
        if (cachedTransform == null)
            return;
        // rotation is degrees per second; space chooses local or world axes.
        cachedTransform.Rotate(rotation * Time.deltaTime, space);
	}
}
