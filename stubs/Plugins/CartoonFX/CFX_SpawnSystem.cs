// Replacement for Cartoon FX's CFX_SpawnSystem (stubs/Plugins): a pool of effect objects, one list per prefab;
// an inactive pooled copy is handed out again before a new copy is made.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
    private static CFX_SpawnSystem instance;

    private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    /// <summary>
    /// The pool, made on first use when no scene provides one.
    /// </summary>
    public static CFX_SpawnSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("CFX_SpawnSystem").AddComponent<CFX_SpawnSystem>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(sourceObj, out pool))
        {
            pool = new List<GameObject>();
            pools[sourceObj] = pool;
        }

        pool.RemoveAll(pooled => pooled == null);
        GameObject next = pool.Find(pooled => !pooled.activeSelf);
        if (next == null)
        {
            next = Instantiate(sourceObj);
            next.SetActive(false);
            pool.Add(next);
        }

        if (activateObject)
        {
            next.SetActive(true);
        }
        return next;
    }

    /// <summary>
    /// Destroys every pooled copy.
    /// </summary>
    public void UnloadObjects()
    {
        foreach (List<GameObject> pool in pools.Values)
        {
            foreach (GameObject pooled in pool)
            {
                if (pooled != null)
                {
                    Destroy(pooled);
                }
            }
        }
        pools.Clear();
    }
}
