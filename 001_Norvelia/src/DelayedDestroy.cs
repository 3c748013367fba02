/*
 * Destroys this GameObject Delay seconds after each enable.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Custom/Delayed Destroy")]
public class DelayedDestroy : MonoBehaviour {
	public bool unparentTrail;
	public float Delay;
	private TrailRenderer t;

    void OnEnable() {
		if(unparentTrail){
			t = GetComponent<TrailRenderer>();
        }
		StartCoroutine(TimedDisable());
	}
	
	IEnumerator TimedDisable () {
		yield return new WaitForSeconds(Delay);
		// With unparentTrail set and a TrailRenderer present, it first calls
		// BattleSceneLoader.AddChild for Effects, then waits the trail's time before destroying.
		if(unparentTrail && t){ 
			BattleSceneLoader.AddChild(transform, BattleSceneLoader.BattleObjectTypes.Effects);
			StartCoroutine(DropTrail());
		}else{
			kill();
        }
	}

	IEnumerator DropTrail () {
		yield return new WaitForSeconds(t.time);
		kill();
	}
	
	void kill(){
		if(gameObject != null)
			Destroy(gameObject);
	}
}
