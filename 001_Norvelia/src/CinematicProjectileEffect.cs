using System;
using UnityEngine;

/// <summary>
/// One projectile a cinematic launches: EffectToPlay from SpawnBone plus Offset to the target's
/// bone named targetBoneString, taking Time seconds, in an arc YOffset high when Lobbed.
/// </summary>
[Serializable]
public class CinematicProjectileEffect
{
    public GameObject EffectToPlay;
    public GameObject SpawnBone;
    public Bone targetBoneString;
    public Vector3 Offset;
    public bool Parented;
    public float Time;
    public float YOffset;
    public bool Lobbed;
}
