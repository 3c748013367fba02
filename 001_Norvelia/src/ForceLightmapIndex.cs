/*
 * On start, sets lightmapIndex to index on every Renderer attached to this object.
 */
using UnityEngine;

public class ForceLightmapIndex : MonoBehaviour {

    public int index;

    void Start () {
        foreach (Renderer r in gameObject.GetComponents<Renderer>())
        {
            r.lightmapIndex = index;
        }
    }
}
