/*
 * Shows an averaged FPS counter on this object's LocalizedText, but only when the selected server
 * option is Alpha; otherwise the label is disabled. Update adds an instant frame-rate sample each
 * frame, and the coroutine shows and resets the average every frequency seconds.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
	LocalizedText _fpsLabel;

	/// <summary>
	/// Fetched once from the same GameObject and then cached.
	/// </summary>
	public LocalizedText FPSLabel
	{
        get
        {
			if (_fpsLabel == null)
			{
				_fpsLabel = this.GetComponent<LocalizedText>();
			}

            return _fpsLabel;
        }
	}

	public float frequency = 0.5f;
	int frames;
	float accum;

	void Start()
	{
		if (ManagerInit.SelectedServerOption != ServerTypes.Alpha)
		{
			if (FPSLabel != null)
			{
				FPSLabel.enabled = false;
			}

			return;
		}

		this.StartCoroutine(FPS());
	}

	void Update()
	{
		if (ManagerInit.SelectedServerOption != ServerTypes.Alpha)
		{
			return;
		}

		// Each frame adds timeScale / deltaTime, for example 1 / 0.016 = 62.5 at normal speed.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}

	IEnumerator FPS()
	{
		while (true)
		{
			// Average of the samples since the last reset, for example 30 frames adding up to 1800
			// gives 60.
			float fps = Mathf.Round(accum / frames);

			if (FPSLabel != null)
			{
				FPSLabel.SetText("FPS: " + fps.ToString());
			}
			
			accum = 0f;
			frames = 0;

			yield return new WaitForSeconds(frequency);
		}
	}
}
