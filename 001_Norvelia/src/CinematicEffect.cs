using System;
using UnityEngine;

/// <summary>
/// One effect a cinematic spawns on a character: EffectToPlay at SpawnBone (found by the bone
/// named targetBoneString) plus Offset, parented to the bone or not, played when a 0..1 roll falls
/// below Chance.
/// </summary>
[Serializable]
public class CinematicEffect
{
    public GameObject EffectToPlay;
    public GameObject SpawnBone;
    public Bone targetBoneString;
    public Vector3 Offset;
    public bool Parented;
    public float Chance = 1f;
}
