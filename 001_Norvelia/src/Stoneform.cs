/*
 * OnEnable plays Rubble and freezes it after four seconds; end cancels a pending freeze, resumes a
 * frozen system and destroys the object three seconds later.
 */
using UnityEngine;
using System.Collections;

public class Stoneform : MonoBehaviour {
	
	private bool paused;
	public ParticleSystem Rubble;
	
	void OnEnable()
	{
		if(Rubble)
		{
			Rubble.Play();
			StartCoroutine("pausePS");
		}
	}
	
	IEnumerator pausePS()
	{
		yield return new WaitForSeconds(4.0f);
		Rubble.Pause(true);
		paused = true;
	}
	
	public void end()
	{			
		StopCoroutine("pausePS");
		if(paused)
		{
			Rubble.Play();
		}
		Destroy(gameObject, 3f);
	}
}
