/*
 * Occasionally replaces the battle view with a short point-of-view camera between the acting
 * character and its first sub-target. OnActivate runs a chain of gates and, if all pass, starts a
 * coroutine that finds each character's head bone, creates the camera with a side-adjusted offset
 * and unloads it after Duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CA_CinematicCamera : CA_BaseAction
{
    public float Chance;
    public float Duration;
    public Vector3 Offset;
    public bool SpawnAtSource;
    public bool FollowSource;

    public CA_CinematicCamera()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.CinematicCamera;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Defaults the stored setting to 1 when absent; any other stored value disables this
        // camera.
        if (!PlayerPrefs.HasKey("s_cc"))
        {
            PlayerPrefs.SetFloat("s_cc", 1f);
        }
        if (PlayerPrefs.GetFloat("s_cc") != 1.0f)
        {
            return;
        }

        if (Source == null)
        {
            return;
        }

        // Only characters on the local account's team trigger it.
        if (Source.TeamId != Account.AccountID)
        {
            return;
        }

        if (SubTargets == null || SubTargets.Count == 0)
        {
            return;
        }

        // Skipped when the first sub-target's base character Size is above 1.
        if (SubTargets[0].CachedCharacter.GetBaseCharacter().Size > 1)
        {
            return;
        }

        float chance = MathUtils.GetRandomFloat(0, 1);

        // Proceeds only when the random roll is at most 0.54.
        if (chance > 0.54f)
        {
            return;
        }

        StartCoroutine(ActivateCinematicCamera());
    }

    System.Collections.IEnumerator ActivateCinematicCamera()
    {
        Transform sourceTransform = null;
        Transform targetTransform = null;

        float sX = 0;
        float tX = 0;

        GameObject sourceWO = Source.GetWorldObject();

        if (sourceWO != null)
        {
            // Searches the whole hierarchy, root included, for a transform named b_Head; the root
            // transform is the fallback.
            foreach (Transform t in sourceWO.GetComponentsInChildren<Transform>())
            {
                if (t.name != "b_Head")
                {
                    continue;
                }

                sourceTransform = t;
                break;
            }

            if (sourceTransform == null)
            {
                sourceTransform = sourceWO.transform;
            }

            if (sourceTransform != null)
            {
                sX = sourceTransform.position.x;
            }
        }

        GameObject targetWO = SubTargets[0].GetWorldObject();

        if (targetWO != null)
        {
            foreach (Transform t in targetWO.GetComponentsInChildren<Transform>())
            {
                if (t.name != "b_Head")
                {
                    continue;
                }

                targetTransform = t;
                break;
            }

            if (targetTransform == null)
            {
                targetTransform = targetWO.transform;
            }

            if (targetTransform != null)
            {
                tX = targetTransform.position.x;
            }
        }

        // The offset's x sign follows which character is further along x: source x 3 and target x
        // -2 keep Offset.x, say 1.5, while swapped positions give -1.5. Y and z are used
        // unchanged.
        BattleCamera cam = POVCamera.Create(sourceTransform, targetTransform, new Vector3(sX > tX ? Offset.x : -Offset.x, Offset.y, Offset.z), SpawnAtSource, FollowSource);
        yield return new WaitForSeconds(Duration);
        if (cam != null)
        {
            cam.Unload();
        }
    }
}
