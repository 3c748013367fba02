/*
 * Moves this object along a curved path from a start point to an end point over a set time.
 * Initialize builds a three-point control path and expands it through Interpolate.NewCatmullRom.
 * It then activates the object and starts the ArcUpdate coroutine, which moves the cached
 * transform between consecutive waypoints on each fixed update. GetVectorArray builds the same
 * path without moving anything, and Stop ends the coroutine.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ArcToPoint : MonoBehaviour
{
    protected Transform _CachedTransform;
    protected Vector3[] _Waypoints;

    protected float _StartTime;
    public float _Duration = 1;
    protected float _TimePerWaypoint = 1;
    protected float _Delay;

    private void Awake()
    {
        _CachedTransform = transform;
    }

	GameObject sender = null;

    public void Initialize(Vector3 startPosition, Vector3 endPosition, Vector3 Offset, float duration, float delay)
    {
        // Only this overload sets _Delay; the four-argument overload leaves whatever value it
        // already holds.
        _Delay = delay;
        Initialize(startPosition, endPosition, Offset, duration);
    }

    public void Initialize(Vector3 startPosition, Vector3 endPosition, Vector3 Offset, float duration)
    {
        _StartTime = Time.time;
        _Duration = duration;

        // The middle control point is the midpoint of start and end, shifted by Offset. Example:
        // start (0,0,0), end (4,0,0) and Offset (0,2,0) give mid (2,2,0).
        Vector3 mid = (endPosition - startPosition) * .5f;
        mid += Offset;
        mid += startPosition;
  
        _Waypoints = Interpolate.NewCatmullRom(new Vector3[] { startPosition, mid, endPosition }, 6, false).ToArray();

        gameObject.SetActive(true);

        // Started by name so Stop can end it with StopCoroutine(string), which only finds
        // coroutines that were started by name.
        StartCoroutine("ArcUpdate");
    }


    public static Vector3[] GetVectorArray(Vector3 startPosition, Vector3 endPosition, Vector3 Offset, float duration)
    {
        Vector3 mid = (endPosition - startPosition) * .5f;
        mid += Offset;
        mid += startPosition;

        return Interpolate.NewCatmullRom(new Vector3[] { startPosition, mid, endPosition }, 6, false).ToArray();
    }

    public void Stop()
    {
        StopCoroutine("ArcUpdate");
    }

    protected IEnumerator ArcUpdate()
    {
        while (_Waypoints == null || _Waypoints.Length == 0)
        {
            yield return new WaitForFixedUpdate();
        }
         
        if(_Delay > 0f)
            yield return new WaitForSeconds(_Delay);

		BattleSceneLoader.AddChild(transform, BattleSceneLoader.BattleObjectTypes.Effects);

        // Time is divided by the waypoint count, while the loop below walks Length − 1 segments.
        // For example, 7 waypoints over 1.4s give 0.2s per segment, and the motion ends after
        // 1.2s.
        _TimePerWaypoint = _Duration / _Waypoints.Length;

        float Delta = 0;
        // The first segment is timed from _StartTime, set in Initialize, so time spent waiting for
        // waypoints or in the delay counts toward it.
        float tempTime = _StartTime;

        for (int i = 0; i < _Waypoints.Length - 1;)
        {
            while (Delta < 1)
            {
                yield return new WaitForFixedUpdate();
                Delta = Time.time - tempTime;
                Delta /= _TimePerWaypoint;
                // Delta can pass 1 on the last frame of a segment; Slerp clamps it, so the object
                // lands on the next waypoint before i advances.
                _CachedTransform.position = Vector3.Slerp(_Waypoints[i], _Waypoints[i + 1], Delta);
            }
            Delta = 0;
            tempTime = Time.time;
            i++;
        }
    }

}
