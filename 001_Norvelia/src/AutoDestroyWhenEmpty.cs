/*
 * Raises Destroyed and destroys its own GameObject once it has had no children for five
 * LateUpdates in a row.
 */
using UnityEngine;

public class AutoDestroyWhenEmpty : MonoBehaviour
{
    public event System.Action Destroyed;

    Transform cachedTransform;

    int counter = 0;

    void Start()
    {
        cachedTransform = this.transform;
    }
    void LateUpdate()
    {
        if(cachedTransform.childCount > 0)
        {
            // Any frame that has a child restarts the count, so brief gaps don't trigger
            // destruction.
            counter = 0;
            return;
        }

        ++counter;
        if (counter < 5)
            return;

        if (Destroyed != null)
            Destroyed();

        Destroy(gameObject);
    }
}
