/*
 * Each enable turns emission on for the particle systems on this object and its children. After
 * Delay seconds, it calls BattleSceneLoader.AddChild with the Effects type and turns emission off.
 */
using System.Collections;
using UnityEngine;

public class DelayStopParticleEmission : MonoBehaviour {
	public float Delay;
	private ParticleSystem[] ps;

	void OnEnable () {
        // The systems are gathered on the first enable only and reused afterwards.
        if(ps == null)
		ps = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in ps) {
            if (p == null)
                continue;
            var emission = p.emission;
            emission.enabled = true;
		}
		StartCoroutine(TimedParticleStopper());
	}

	public IEnumerator TimedParticleStopper () {
        yield return new WaitForSeconds(Delay);

        BattleSceneLoader.AddChild(transform, BattleSceneLoader.BattleObjectTypes.Effects);

        foreach (ParticleSystem p in ps) {
            if (p == null)
                continue;
            var emission = p.emission;
            emission.enabled = false;
		}
	}
}
