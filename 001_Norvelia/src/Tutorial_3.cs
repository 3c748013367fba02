/*
 * Waits two frames and plays the outro movie full screen with hidden controls. It then waits for
 * two more end-of-frame points, logs completion, advances the tutorial and destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Tutorial_3 : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start()
	{
		yield return null;
		yield return null;

		Handheld.PlayFullScreenMovie("outro.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		OnVideoCompleted();
	}

	void OnVideoCompleted()
	{
		//SEND LOG
		Analytics.LogEvent("Tutorial", "Completed", "9. Outro Cinematic");

		Tutorial.Next();
		//Destroy this script
		Destroy(gameObject);
	}
}
