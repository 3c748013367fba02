using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class Recycler
{
    public delegate void ObjectRecyclerChangedEventHandler(int available, int total);

    private GameObject Source;
    public event ObjectRecyclerChangedEventHandler onObjectRecyclerChanged;
    public List<GameObject> Objects = new List<GameObject>();

	public Recycler(GameObject go, int totalObjectsAtStart)
	{
        Objects = new List<GameObject>(totalObjectsAtStart);
        Source = go;
        for (int i = 0; i < totalObjectsAtStart; i++) {
			GameObject clone = Object.Instantiate(go);
            Objects.Add(clone);
		}

	}


    /// <summary>
    /// Gets the free object from the pool. If none are available it creates a new one, adds it to the list and returns it.
    /// </summary>
    public GameObject NextFree
    {
		get
        {
			// Destroyed entries are skipped here but stay in the list.
			GameObject notFree = Objects.Where((item) => item != null && item.gameObject != null && item.gameObject.activeInHierarchy == false).FirstOrDefault();

            if (notFree == null)
            {
				// No free object means the pool grows by one; there is no upper limit.
				notFree = Object.Instantiate(Source);
				Objects.Add(notFree);
            }

			// The object is handed out inactive. The caller must activate it before the next
			// NextFree, or the same object is returned again.
			notFree.SetActive(false);

            fireRecycledEvent();

			return notFree.gameObject;
        }
    }

    /// <summary>
    /// Return the object back to the pool.
    /// </summary>
    /// <param name="objectToFree">Object to free.</param>
    public void FreeObject(GameObject objectToFree)
    {
        if (objectToFree == null)
		{
            Debug.LogWarning("Recycler.freeObject::Couldn't find objectToFree");
        }
		else
		{
			objectToFree.gameObject.SetActive(false);
			// Detached so the pooled object no longer moves or gets destroyed with its last
			// parent.
			objectToFree.transform.SetParent(null);
			fireRecycledEvent();
        }
    }

    /// <summary>
    /// Destroys all the objects in the instantiated objects list.
    /// </summary>
    public void ReleaseAllObjects()
    {
        foreach (var obj in Objects)
        {
            if (obj == null)
            {
                continue;
            }
            // The list keeps the destroyed entries afterwards.
            Object.Destroy(obj);
        }
    }

    /// <summary>
    /// Fires the recycled event.
    /// </summary>
    private void fireRecycledEvent()
    {
        if (onObjectRecyclerChanged != null)
        {
            IEnumerable<GameObject> availableObjects = Objects.Where(item => item != null && item.activeInHierarchy == false);
            // Reports (free count, total count), both taken from the whole list.
            onObjectRecyclerChanged(availableObjects.Count(), Objects.Count());
        }
    }
}
