/*
 * Statically batches either every mesh under this object or, when Roots has entries, only those
 * roots, with this object as batch root.
 */
using UnityEngine;

public class EnvironmentBatchingUtility : MonoBehaviour
{
    public GameObject[] Roots;
    
    public void Init()
    {
        Debug.Log("Running EnvironmentBatchingUtility");    
        if (this.Roots == null || this.Roots.Length == 0)
        {
            StaticBatchingUtility.Combine(base.gameObject);
        }        
        else
        {
            StaticBatchingUtility.Combine(this.Roots, base.gameObject);
        }
    }
}
