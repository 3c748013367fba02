using System.Collections;
using UnityEngine;

[RequireComponent(typeof (ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
	public bool OnlyDeactivate;

	void OnEnable() {
		StartCoroutine(CheckIfAlive());
	}

	/// <summary>
	/// Polls every half second, including children, and destroys the object (or only deactivates it
	/// when OnlyDeactivate is set) once no particles remain.
	/// </summary>
	IEnumerator CheckIfAlive () {
		while(true) {
			yield return new WaitForSeconds(0.5f);
			if(!GetComponent<ParticleSystem>().IsAlive(true)) {
				if(OnlyDeactivate)
					gameObject.SetActive(false);
				else
					Destroy(gameObject);
				break;
			}
		}
	}
}
