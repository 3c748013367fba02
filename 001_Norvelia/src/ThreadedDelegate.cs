using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs delegates later on the main loop. The object is made on first use and kept with the
/// managers, so delegates survive the menu or battle object that scheduled them; callers check
/// their own objects when the delegate runs.
/// </summary>
public class ThreadedDelegate : MonoBehaviour
{
    private static ThreadedDelegate _singleton;

    private static ThreadedDelegate ins
    {
        get
        {
            if (_singleton == null)
            {
                GameObject rootObject = new GameObject("ThreadedDelegate");
                ManagerInit.AddChild(rootObject.transform);
                _singleton = rootObject.AddComponent<ThreadedDelegate>();
            }
            return _singleton;
        }
    }

    /// <summary>
    /// Runs action after delayInSeconds of game time.
    /// </summary>
    public static void ExecuteDelayed(float delayInSeconds, Action action)
    {
        if (action == null)
        {
            return;
        }

        ins.StartCoroutine(ins.ExecuteDelayed_Routine(delayInSeconds, action));
    }

    private IEnumerator ExecuteDelayed_Routine(float delayInSeconds, Action action)
    {
        yield return new WaitForSeconds(delayInSeconds);

        action();
    }
}
