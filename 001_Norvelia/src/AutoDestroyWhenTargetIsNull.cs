/*
 * After Init, destroys its own GameObject once the target Transform is null or destroyed. It
 * raises Destroyed first, then forces a garbage collection and unloads unused assets.
 */
using UnityEngine;

using System;

public class AutoDestroyWhenTargetIsNull : MonoBehaviour
{
    public event Action Destroyed;

    Transform cachedTarget;

    bool inited = false;

    public void Init(Transform target)
    {
        cachedTarget = target;

        inited = true;
    }

    void LateUpdate()
    {
        // Before Init the null target would trigger destruction at once, so nothing happens until
        // Init.
        if (!inited)
            return;

        if (cachedTarget != null)
            return;

        if (Destroyed != null)
            Destroyed();

        Destroy(this.gameObject);

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
