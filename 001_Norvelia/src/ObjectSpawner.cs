/*
 * Start runs as a coroutine that, after an optional delay, instantiates up to MaxSpawned random
 * picks from SpawnedPrefab, one attempt every Rate seconds. Each copy goes at this object's pose
 * or at the fixed SpawnPosition and SpawnRotation, and can be made a sibling of this object. With
 * UseDistance set, an attempt spawns only once the object has moved more than one unit since the
 * last spawn.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Custom/Object Spawner")]
public class ObjectSpawner : MonoBehaviour {
    
    public GameObject[] SpawnedPrefab;
	public float Rate;
	public int MaxSpawned; 
	public float delay = 0;
	public bool InheritPosition = false;
	public bool InheritRotation = false;
	public Vector3 SpawnPosition = Vector3.zero;
    public Vector3 SpawnRotation = Vector3.zero;
	public bool parent = false;
	
	public bool UseDistance = false;
	private Vector3 lastPosition = Vector3.zero;
	
	private GameObject go;
	
	IEnumerator Start()
	{
		if( SpawnedPrefab == null || SpawnedPrefab.Length == 0 )
		{
            Debug.LogWarning("ObjectSpawner - Object is null fool - " + gameObject.name);
			yield break;
		}
		if(delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		
		if(UseDistance == true)
		{
			lastPosition = transform.position;
		}
		
		// i advances only on a real spawn, so in distance mode a still object keeps checking every
		// Rate seconds without using up MaxSpawned; MaxSpawned of 0 or less spawns nothing.
		for (int i = 0; i < MaxSpawned; )
		{
			// The int overload of Random.Range excludes the upper bound, so the index is 0 to
			// Length - 1.
			int randObject = UnityEngine.Random.Range(0, SpawnedPrefab.Length);
			
			if(UseDistance == true)
			{
				if(Vector3.Distance(transform.position,lastPosition) > 1f)
				{
					go = GameObject.Instantiate(
					SpawnedPrefab[randObject],
					InheritPosition ? transform.position : SpawnPosition,
					InheritRotation ? transform.rotation : Quaternion.Euler(SpawnRotation));
					
                    lastPosition = transform.position;
                    i++;
					
					if(parent == true)
					{
						// Parents the copy to this object's parent, not to this object.
						go.transform.SetParent(transform.parent);
					}
				}
			}
			else
			{
				go = GameObject.Instantiate(
					SpawnedPrefab[randObject],
					InheritPosition ? transform.position : SpawnPosition,
					InheritRotation ? transform.rotation : Quaternion.Euler(SpawnRotation));
					
				i++;
					
				if(parent == true)
				{
					go.transform.SetParent(transform.parent);
				}
			}
			
			yield return new WaitForSeconds(Rate);
		}
	}
}
