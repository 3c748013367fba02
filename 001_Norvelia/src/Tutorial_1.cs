/*
 * Logs the intro start and plays the intro movie after two frames. It then logs completion,
 * advances to the next tutorial module and destroys itself.
 */
using UnityEngine;
using System.Collections;
using TorlaNex.MightAndMayhem;

public class Tutorial_1 : MonoBehaviour
{
	IEnumerator Start ()
	{
		Analytics.LogEvent("Tutorial", "Completed", "1. Intro Cinematic Started");
		yield return null;
		yield return null;
		Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
		// Completion is handled after two end-of-frame waits that follow the movie call.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		OnVideoCompleted();
	}
	
	void OnVideoCompleted() {
		Analytics.LogEvent("Tutorial", "Completed", "2. Intro Cinematic Completed");
		Tutorial.Next();
		Destroy(gameObject);
	}
}
