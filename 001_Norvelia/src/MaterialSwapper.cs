/*
 * Adds a material loaded from the Cinematic resources as a second material on the first skinned
 * mesh in this object's hierarchy, and restores the lone original on destroy.
 */
using UnityEngine;

public class MaterialSwapper : MonoBehaviour
{
    Material oldMat;
    Material newMat;

    public void Init(string matFileName)
    {
        newMat = Resources.Load("Cinematic/" + matFileName) as Material;
        // A missing material or renderer leaves oldMat null, so OnDestroy changes nothing.
        if (newMat == null) return;

        var skin = GetComponentInChildren<SkinnedMeshRenderer>();
        if (skin == null) return;

        oldMat = skin.material;
        skin.materials = new Material[] { oldMat, newMat };
    }

    public void OnDestroy()
    {
        var skin = GetComponentInChildren<SkinnedMeshRenderer>();
        if (skin == null || oldMat == null) return;

        skin.material = oldMat;
        skin.materials = new Material[] { oldMat };
    }
}
