/*
 * Measures the frame rate after the scene starts and, while it stays below TargetFPS, switches off
 * the "High" and then the "Medium" child objects, leaving "Low" on. Update accumulates a rate
 * sample each frame, and the FPS coroutine averages them every 0.111 s into fps. CheckPerformance
 * reads that average after fixed delays, and setting PerformanceStable ends the sampling loop.
 */
using UnityEngine;
using System.Collections;

public class AssetOccluder : MonoBehaviour
{
    GameObject Low
    {
        get
        {
            // Finds the first transform named "Low" in this object or its descendants and caches
            // it; when none exists, the search runs again on every access. Medium and High work
            // the same way.
            if(_low == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                foreach(var t in transforms)
                {
                    if(t.name == "Low")
                    {
                        _low = t.gameObject;
                        break;
                    }
                }
            }
            return _low;
        }
    }
    GameObject Medium
    {
        get
        {
            if (_medium == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                foreach (var t in transforms)
                {
                    if (t.name == "Medium")
                    {
                        _medium = t.gameObject;
                        break;
                    }
                }
            }
            return _medium;
        }
    }
    GameObject High
    {
        get
        {
            if (_high == null)
            {
                var transforms = gameObject.GetComponentsInChildren<Transform>();
                foreach (var t in transforms)
                {
                    if (t.name == "High")
                    {
                        _high = t.gameObject;
                        break;
                    }
                }
            }
            return _high;
        }
    }

    GameObject _low;
    GameObject _medium;
    GameObject _high;

    /// <summary>
    /// CheckPerformance sets this true whatever the outcome, which also stops the FPS loop.
    /// </summary>
    [HideInInspector]
    public bool PerformanceStable;
    public int TargetFPS = 40;

    int fps = 0;
    float accum = 0;
    float frequency = 0.111f;
    int frames = 0;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(FPS());
        StartCoroutine(CheckPerformance());
	}
	
	// Update is called once per frame
	void Update () {
        // Each sample is timeScale divided by frame time, so a 0.02 s frame at normal speed adds
        // 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
    }

    IEnumerator FPS()
    {
        while(!PerformanceStable)
        {
            // Averages over the window: samples of 50, 40 and 50 give 140 / 3 = 46.67, rounded to
            // 47.
            fps = Mathf.RoundToInt(accum / frames);
            accum = 0;
            frames = 0;
            yield return new WaitForSeconds(frequency);
        }
    }

    IEnumerator CheckPerformance()
    {
        // Gives the frame rate one second to settle before the first comparison at full quality.
        yield return new WaitForSeconds(1);
        if (fps >= TargetFPS)
        {
            Debug.LogWarning("Performance Check Success! Performance is stable at High Quality settings.");
            PerformanceStable = true;
            yield break;
        }

        Debug.LogWarning("Performance Check: Unstable at High Quality settings. Target FPS [" +TargetFPS +"]  Actual FPS [" +fps+ "]");
        if(High != null) High.SetActive(false);
        // Waits about a third of a second so fps reflects the reduced scene before the next
        // comparison.
        yield return new WaitForSeconds(0.333f);

        if (fps >= TargetFPS)
        {
            Debug.LogWarning("Performance Check Success! Performance is stable at Medium Quality settings.");
            PerformanceStable = true;
            yield break;
        }

        Debug.LogWarning("Performance Check: Unstable at Medium Quality settings. Target FPS [" + TargetFPS + "]  Actual FPS [" + fps + "]");
        if (Medium != null) Medium.SetActive(false);
        yield return new WaitForSeconds(0.333f);

        if (fps >= TargetFPS)
        {
            Debug.LogWarning("Performance Check Success! Performance is stable at Low Quality settings.");
            PerformanceStable = true;
            yield break;
        }

        Debug.LogWarning("Performance Check: Unstable at Low Quality settings. Target FPS [" + TargetFPS + "]  Actual FPS [" + fps + "]");

        // Low stays active even when the target is still missed.
        Debug.LogWarning("Performance Check Failed! Device performance is below minimum requirements.");
        PerformanceStable = true;
        yield break;
    }
}
