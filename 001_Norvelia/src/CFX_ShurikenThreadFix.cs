/*
 * On awake, gathers the particle systems on this object and its children and turns their emission
 * off. One frame later it turns emission back on and replays each system together with its
 * children.
 */
using System.Collections;
using UnityEngine;

public class CFX_ShurikenThreadFix : MonoBehaviour {
	private ParticleSystem[] systems;

	void Awake () {
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in systems) {
			ParticleSystem.EmissionModule emission = particleSystem.emission;
            emission.enabled = false;
		}
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame () {
		yield return null;
		foreach (ParticleSystem particleSystem in systems) {
			ParticleSystem.EmissionModule emission = particleSystem.emission;
			emission.enabled = true;
			particleSystem.Play(true);
		}
	}
}
