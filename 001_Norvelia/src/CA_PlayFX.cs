/*
 * Spawns an effect at a bone of the acting character with probability Chance, optionally aims it
 * at the first sub-target, and attaches cleanup components. OnLoad finds the bone once, so
 * OnActivate only needs the prefab.
 */
using UnityEngine;

public class CA_PlayFX : CA_BaseAction
{
    public GameObject TargetPrefab;

    public string TargetBoneName;
    public Transform TargetBone;

    public bool Parented;

    public Vector3 Offset;
    public bool PointAtTarget;
    public float Chance = 1f;

    public CA_PlayFX()
        : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.PlayFX;

        // Cache the TargetBone here for a performance increase
        if (TargetBone == null && TargetBoneName != string.Empty && Source != null)
        {
            // The loop does not stop at a match, so the last transform with the name wins; the
            // cached bone is kept across activations.
            foreach (Transform t in Source.GetWorldObject().GetComponentsInChildren<Transform>())
            {
                if (t.name == TargetBoneName)
                {
                    TargetBone = t;
                }
            }
        }
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Validate input
        if (TargetPrefab == null)
        {
            return;
        }

        PlayFX();
    }

    private void PlayFX()
    {
        float randomChance = MathUtils.GetRandomFloat(0f, 1f);

        // A roll of 0.12 against Chance 0.3 spawns; a roll of 0.3 or more does not.
        if (randomChance < Chance)
        {
            GameObject fx = BattleManager.LoadFXNew(TargetPrefab, TargetBone, Offset, Parented);

            if (PointAtTarget)
            {
                // Aiming needs a non-null first sub-target with a world object; otherwise the
                // effect keeps its spawn orientation.
                if (SubTargets != null)
                {
                    if (SubTargets.Count > 0)
                    {
                        if (SubTargets[0] != null)
                        {
                            GameObject targetWO = SubTargets[0].GetWorldObject();

                            if (targetWO != null)
                            {
                                fx.transform.LookAt(targetWO.transform.position);

                                // Restarts the particle systems on the target's object, not on the
                                // spawned effect.
                                foreach (ParticleSystem ps in targetWO.GetComponentsInChildren<ParticleSystem>())
                                {
                                    ps.Stop();
                                    ps.Play();
                                }
                            }
                        }
                    }
                }
            }

            // Reuses cleanup components already on the instance and adds them when absent;
            // DestroyOnUnload is initialised with Source each time.
            DestroyOnUnload dou = fx.GetComponent<DestroyOnUnload>();

            if (dou == null)
            {
                dou = fx.AddComponent<DestroyOnUnload>();
            }

            if (dou != null)
            {
                dou.Init(Source);
            }

            DestroyOnRevive dor = fx.GetComponent<DestroyOnRevive>();
            if (dor == null)
            {
                dor = fx.AddComponent<DestroyOnRevive>();
            }
        }
    }
}
