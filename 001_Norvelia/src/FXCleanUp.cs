/*
 * Cleans up an effect object, starting on enable along one of two paths. With
 * ParticleSystemIsAlive set, it waits half a second, then checks every frame and destroys the
 * object once no particle system is alive; the delay flags are ignored on this path. Otherwise
 * task1 waits a frame plus Delay1, optionally calls BattleSceneLoader.AddChild and stops emission,
 * then starts task2. task2 waits a frame plus Delay2 and optionally destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Use this component on your particle2/trail objects
public class FXCleanUp : MonoBehaviour {
    [Tooltip("Use this delay to unparent trails and stop particle emission")]
    public float Delay1;
    [Tooltip("Use this delay to destroy this gameobject")]
    public float Delay2;
    [Tooltip("Automatically sets delay2 to the trail renderer's lifetime")]
    public bool UseTrailLife;
    private ParticleSystem[] ps;
    [Tooltip("Automically destroeys this gameobject when all particle systems are done")]
    public bool ParticleSystemIsAlive = true;
    [Tooltip("Unparents this gameobject after delay1")]
    public bool Unparent = true;
    [Tooltip("Stops particle emission this gameobject after delay1")]
    public bool StopEmmisson = true;
    [Tooltip("Destroys this gameobject after delay2")]
    public bool Kill = true;

    void OnEnable() {
		ps = GetComponentsInChildren<ParticleSystem> ();
        if (GetComponent<TrailRenderer>() && UseTrailLife)
        {
			// UseTrailLife overwrites the inspector value of Delay2 with the trail's time, but
			// only when the TrailRenderer is on this same object.
			Delay2 = GetComponent<TrailRenderer> ().time;
		}
        if (ParticleSystemIsAlive) { StartCoroutine(CheckPS()); return; }
        StartCoroutine (task1());
	}

	IEnumerator CheckPS () {
		//if we have any prewarm loops they will not be alive when the object enables
		yield return new WaitForSeconds(.5f);
		while (true) {
            bool allDead = true;
            foreach (var p in ps)
            {
                // Null entries count as dead, so an empty list destroys the object on the first
                // check.
                if (p != null && p.IsAlive(true))
                {
                    allDead = false;
                    break;
                }
            }
            if (allDead)
            {
            Destroy(gameObject);
                break;
            }
			
			yield return null;
		}
	}

	IEnumerator task1 () {
		yield return null;
		if (Delay1 > 0){
			yield return new WaitForSeconds(Delay1);
        }
		if (Unparent){
			BattleSceneLoader.AddChild (transform, BattleSceneLoader.BattleObjectTypes.Effects);
        }
		
		if (StopEmmisson) {
			// The systems are fetched again here, so children added after enable are stopped too.
			ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
			foreach (var ps in pss) {
				var emission = ps.emission;
                emission.enabled = false;
            }
        }
		StartCoroutine (task2 ());
		
	}
	IEnumerator task2 () {
		yield return null;
		if (Delay2 > 0){
			yield return new WaitForSeconds(Delay2);
        }
		if (Kill){
			Destroy(gameObject);
        }
	}
}
