/*
 * Spawns projectiles and tweens them to target points, either straight or along an arc. OnLoad
 * resolves the spawn bone once; OnActivate builds a list of destination points, creates one
 * inactive projectile per point, gives each its tween and only then activates them all.
 * GetDerivedValue reports when the flight ends, counted with the module's activation delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class CA_LaunchProjectile : CA_BaseAction
{
    public GameObject ProjectilePrefab;

    public string SourceBoneName;
    public Transform SourceBone;

    public string TargetBoneName;
    public Transform TargetBone;
    public Vector3 TargetPosition;
    public bool RandomPos;
    public Vector3 Min;
    public Vector3 Max;

    public float MoveTime;
    public bool FaceTarget;

    public bool UseTarget;

    public bool Arc;
    public Vector3 ArcVector;

    public bool RandomArc;
    public Vector3 MinArc;
    public Vector3 MaxArc;

    public Vector3 StartOffset;
    public Vector3 TargetOffset;

    public CA_LaunchProjectile()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.LaunchProjectile;

        // An already assigned SourceBone with a Source present is kept; otherwise the bone is
        // found by name, falling back to this module's own transform when nothing matches or there
        // is no Source or name.
        if (Source != null && SourceBone == null && SourceBoneName != string.Empty)
        {
            foreach (Transform t in Source.GetWorldObject().GetComponentsInChildren<Transform>())
            {
                if (t.name == SourceBoneName)
                {
                    SourceBone = t;
                    break;
                }
            }
            if (SourceBone == null)
            {
                SourceBone = transform;
            }
        }
        else if (Source == null || SourceBoneName == string.Empty)
        {
            SourceBone = transform;
        }
    }

    public override void OnActivate()
    {
        base.OnActivate();

        List<CharacterManager> targets = new List<CharacterManager>();
        List<GameObject> projectiles = new List<GameObject>();
        List<Vector3> targetPositions = new List<Vector3>();

        if (SubTargets != null)
        {
            // Duplicate sub-targets are collapsed so each character gets at most one projectile.
            foreach (CharacterManager cm in SubTargets)
            {
                if (!targets.Contains(cm))
                {
                    targets.Add(cm);
                }
            }
        }

        if (UseTarget)
        {
            foreach (CharacterManager target in targets)
            {
                // A target with no transform named TargetBoneName adds no point, so it gets no
                // projectile; TargetBone ends as the last match found.
                foreach (Transform t in target.GetWorldObject().GetComponentsInChildren<Transform>())
                {
                    if (t.name == TargetBoneName)
                    {
                        targetPositions.Add(t.position + TargetOffset);
                        TargetBone = t;
                        break;
                    }
                }
            }
        }
        else if (RandomPos)
        {
            // A single random point inside the box from Min to Max, whatever the number of
            // targets.
            targetPositions.Add(new Vector3(Random.Range(Min.x, Max.x), Random.Range(Min.y, Max.y), Random.Range(Min.z, Max.z)) + TargetOffset);
        }
        else
        {
            targetPositions.Add(TargetPosition + TargetOffset);
        }

        for (int i = 0; i < targetPositions.Count; i++)
        {
            // Spawned at SourceBone when there is a Source, else at TargetBone; kept inactive
            // until its tween is set.
            GameObject newProjectile = BattleManager.LoadFXNew(ProjectilePrefab, Source != null ? SourceBone : TargetBone, StartOffset, false);
            newProjectile.SetActive(false);

            projectiles.Add(newProjectile);
        }

        if (FaceTarget)
        {
            if (targetPositions != null && targetPositions.Count > 0)
            {
                if (projectiles != null && projectiles.Count > 0)
                {
                    // Only the first projectile is turned toward its point.
                    projectiles[0].transform.LookAt(targetPositions[0]);
                }
            }
        }

        if (Arc)
        {
            Vector3[] arcArray;
            Vector3 arMedian = Vector3.zero;
            

            // One arc shape is picked per activation and shared by every projectile.
            if (RandomArc)
            {
                arMedian = new Vector3(Random.Range(MinArc.x, MaxArc.x), Random.Range(MinArc.y, MaxArc.y), Random.Range(MinArc.z, MaxArc.z));
            }
            else
            {
                arMedian = ArcVector;
            }

            int i = 0;
            foreach (var targetPosition in targetPositions)
            {
                // Arc paths start from SourceBone's current position; projectiles[i] pairs with
                // the i-th point because both lists were filled in the same order.
                arcArray = ArcToPoint.GetVectorArray(SourceBone.position, targetPosition, arMedian, MoveTime);
                LeanTween.moveSpline(projectiles[i], arcArray, MoveTime).setEase(LeanTweenType.linear).setOrientToPath(true);
                i++;
            }
        }
        else
        {
            int i = 0;
            foreach (var targetPosition in targetPositions)
            {
                LeanTween.moveLocal(projectiles[i], targetPosition, MoveTime).setEase(LeanTweenType.linear);
                i++;
            }
        }

        foreach (var projectile in projectiles)
        {
            projectile.SetActive(true);
        }
    }

    /// <summary>
    /// Activation delay plus flight time, for example 0.5 + 1.2 = 1.7.
    /// </summary>
    public override float GetDerivedValue()
    {
        return ActivationDelay + MoveTime;
    }
}
