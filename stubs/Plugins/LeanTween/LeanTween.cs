// Replacement for LeanTween (stubs/Plugins): tweens move, scale, rotate, fade, shake and punch objects and
// feed values over time on the engine stand-in's frame loop, then call their completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTweenRunner runner;

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Alpha, gameObject, time) { to = new Vector3(to, 0f, 0f) });
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Move, gameObject, time) { to = to });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.MoveLocal, gameObject, time) { to = to });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.MoveLocalY, gameObject, time) { to = new Vector3(0f, to, 0f) });
    }

    /// <summary>
    /// Moves the object's world position along the given points, from the first to the last.
    /// </summary>
    public static LTDescr moveSpline(GameObject gameObject, Vector3[] path, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.MoveSpline, gameObject, time) { path = path });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.Scale, gameObject, time) { to = to });
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.ScaleY, gameObject, time) { to = new Vector3(0f, to, 0f) });
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.RotateLocal, gameObject, time) { to = to });
    }

    /// <summary>
    /// Grows the local scale by the given fraction and brings it back to where it started.
    /// </summary>
    public static LTDescr punchScale(GameObject gameObject, float amount, float time)
    {
        return Add(new LTDescr(LTDescr.Kind.PunchScale, gameObject, time) { amount = amount });
    }

    /// <summary>
    /// Jitters the local position by up to the given distance, fading out, and puts it back at the end.
    /// </summary>
    public static LTDescr shakePosition(GameObject gameObject, float amount, float time, bool useEstimatedTime = false)
    {
        return Add(new LTDescr(LTDescr.Kind.ShakePosition, gameObject, time) { amount = amount }.setUseEstimatedTime(useEstimatedTime));
    }

    /// <summary>
    /// Jitters the local rotation by up to the given degrees, fading out, and puts it back at the end.
    /// </summary>
    public static LTDescr shakeRotation(GameObject gameObject, float degrees, float time, bool useEstimatedTime = false)
    {
        return Add(new LTDescr(LTDescr.Kind.ShakeRotation, gameObject, time) { amount = degrees }.setUseEstimatedTime(useEstimatedTime));
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        LTDescr descr = new LTDescr(LTDescr.Kind.Value, gameObject, time) { onUpdate = callOnUpdate, to = new Vector3(to, 0f, 0f) };
        descr.setFrom(new Vector3(from, 0f, 0f));
        return Add(descr);
    }

    /// <summary>
    /// Stops every tween on the object where it stands; their completion callbacks are not called.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        for (int i = tweens.Count - 1; i >= 0; i--)
        {
            if (ReferenceEquals(tweens[i].gameObject, gameObject))
            {
                tweens[i].cancelled = true;
                tweens.RemoveAt(i);
            }
        }
    }

    private static LTDescr Add(LTDescr descr)
    {
        if (runner == null)
        {
            GameObject host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            runner = host.AddComponent<LeanTweenRunner>();
        }

        tweens.Add(descr);
        return descr;
    }

    internal static void Step()
    {
        // Callbacks may start or cancel tweens, so the frame works on a copy.
        LTDescr[] current = tweens.ToArray();
        foreach (LTDescr descr in current)
        {
            if (descr.cancelled)
            {
                continue;
            }

            if (descr.Update())
            {
                tweens.Remove(descr);
                descr.Complete();
            }
            else if (descr.cancelled)
            {
                tweens.Remove(descr);
            }
        }
    }
}

/// <summary>
/// Hidden object that steps the tweens once a frame.
/// </summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Step();
    }
}
