/*
 * Spawns the prefab at a named bone of every sub-target, using each target's root transform when
 * the bone is missing.
 */
using UnityEngine;

public class CA_PlayTargetFX : CA_BaseAction
{
    public GameObject TargetPrefab;
    public string TargetBoneName;
    public Transform TargetBone;
    public Vector3 Offset;
    public bool Parented;

    public CA_PlayTargetFX()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.PlayTargetFX;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        if (SubTargets == null)
        {
            return;
        }

        // Null entries are skipped inside PlayTargetFX; a missing prefab logs one warning per
        // target.
        foreach (CharacterManager target in SubTargets)
        {
            PlayTargetFX(target);
        }
    }

    private void PlayTargetFX(CharacterManager target)
    {
        // Validate input
        if (target == null)
        {
            return;
        }

        // Validate input
        if (TargetPrefab == null)
        {
            Debug.LogWarning("Unassigned Target FX Prefab");
            return;
        }

        Transform targetBone = null;
        // No break, so the last transform with a matching name is used; the search includes the
        // root.
        foreach (Transform t in target.GetWorldObject().GetComponentsInChildren<Transform>())
        {
            if (t.name == TargetBoneName)
            {
                targetBone = t;
            }
        }

        if (targetBone == null)
        {
            targetBone = target.GetWorldObject().transform;
        }

        // Parented is passed through to LoadFXNew for each target.
        BattleManager.LoadFXNew(TargetPrefab, targetBone, Offset, Parented);
    }
}
