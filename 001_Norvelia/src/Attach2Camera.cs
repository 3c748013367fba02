/*
 * On start, moves this object to offset from Camera.current, or from Camera.main if no camera is
 * current. With parent set, it becomes a child at that local position; otherwise it is placed once
 * at that world position.
 */
using UnityEngine;

public class Attach2Camera : MonoBehaviour {

    public bool uiCamera;
    Camera c;
    public Vector3 offset = Vector3.zero;
    public bool parent = true;

	void Start () {
        c = Camera.current != null ? Camera.current : Camera.main;
        if (parent)
        {
            transform.SetParent(c.transform);
            transform.localPosition = offset;
        }
        else
        {
            transform.position = c.transform.position + offset;
        }
	}	
}
