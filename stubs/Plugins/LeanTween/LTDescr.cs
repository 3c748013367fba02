// Replacement for LeanTween (stubs/Plugins): one running tween, its settings and its per-frame step.
using System;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal enum Kind
    {
        Alpha,
        Move,
        MoveLocal,
        MoveLocalY,
        MoveSpline,
        Scale,
        ScaleY,
        RotateLocal,
        PunchScale,
        ShakePosition,
        ShakeRotation,
        Value
    }

    // Shakes use their own generator so they do not draw from the game's UnityEngine.Random sequence.
    private static readonly System.Random shakeRandom = new System.Random();

    internal readonly Kind kind;
    internal readonly GameObject gameObject;
    internal Vector3 from;
    internal Vector3 to;
    internal float amount;
    internal Vector3[] path;
    internal Action<float> onUpdate;
    internal bool cancelled;

    private readonly float time;
    private float delay;
    private float passed;
    private bool started;
    private bool hasFrom;
    private LeanTweenType ease = LeanTweenType.linear;
    private Action onComplete;
    private bool useEstimatedTime;
    private bool orientToPath;
    private bool pingPong;
    private int loopCount;
    private float[] pathLengths;

    internal LTDescr(Kind kind, GameObject gameObject, float time)
    {
        this.kind = kind;
        this.gameObject = gameObject;
        this.time = time;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setFrom(Vector3 from)
    {
        this.from = from;
        hasFrom = true;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// Steps the tween on real time, so it runs whatever Time.timeScale is.
    /// </summary>
    public LTDescr setUseEstimatedTime(bool useEstimatedTime)
    {
        this.useEstimatedTime = useEstimatedTime;
        return this;
    }

    /// <summary>
    /// Turns a moving object to face the way it moves.
    /// </summary>
    public LTDescr setOrientToPath(bool orientToPath)
    {
        this.orientToPath = orientToPath;
        return this;
    }

    /// <summary>
    /// Runs the tween there and back again, without end unless setLoopCount limits it.
    /// </summary>
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        // This always overwrites the count, so a count set earlier with setLoopCount is lost;
        // LeanTween keeps an earlier non-zero count when ping-pong is turned on.
        loopCount = -1;
        return this;
    }

    /// <summary>
    /// Number of legs a looping tween runs; a negative count loops for ever.
    /// </summary>
    public LTDescr setLoopCount(int loopCount)
    {
        // A count on its own makes nothing loop here, since only a ping-pong tween loops;
        // LeanTween also repeats a tween that has only a loop count, starting it again from the
        // beginning.
        this.loopCount = loopCount;
        return this;
    }

    /// <summary>
    /// Advances the tween by one frame; true once it has reached its end.
    /// </summary>
    internal bool Update()
    {
        if (gameObject == null)
        {
            // The object was destroyed under the tween.
            cancelled = true;
            return false;
        }

        float dt = useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return false;
            }
            dt = -delay;
            delay = 0f;
        }

        if (!started)
        {
            started = true;
            Begin();
        }

        passed += dt;
        float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        Apply(ratio);
        if (ratio < 1f)
        {
            return false;
        }

        if (pingPong && loopCount != 0 && loopCount != 1)
        {
            if (loopCount > 0)
            {
                loopCount--;
            }
            Vector3 swap = from;
            from = to;
            to = swap;
            passed = 0f;
            return false;
        }

        return true;
    }

    internal void Complete()
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void Begin()
    {
        Transform t = gameObject.transform;
        switch (kind)
        {
            case Kind.Alpha:
                if (!hasFrom)
                {
                    from = new Vector3(GetAlpha(), 0f, 0f);
                }
                break;
            case Kind.Move:
                if (!hasFrom)
                {
                    from = t.position;
                }
                break;
            case Kind.MoveLocal:
                if (!hasFrom)
                {
                    from = t.localPosition;
                }
                break;
            case Kind.MoveLocalY:
                if (!hasFrom)
                {
                    from = new Vector3(0f, t.localPosition.y, 0f);
                }
                break;
            case Kind.MoveSpline:
                pathLengths = new float[path == null ? 0 : path.Length];
                for (int i = 1; i < pathLengths.Length; i++)
                {
                    pathLengths[i] = pathLengths[i - 1] + Vector3.Distance(path[i - 1], path[i]);
                }
                break;
            case Kind.Scale:
            case Kind.PunchScale:
                if (!hasFrom)
                {
                    from = t.localScale;
                }
                break;
            case Kind.ScaleY:
                if (!hasFrom)
                {
                    from = new Vector3(0f, t.localScale.y, 0f);
                }
                break;
            case Kind.RotateLocal:
            case Kind.ShakeRotation:
                if (!hasFrom)
                {
                    from = t.localEulerAngles;
                }
                break;
            case Kind.ShakePosition:
                if (!hasFrom)
                {
                    from = t.localPosition;
                }
                break;
        }
    }

    private void Apply(float ratio)
    {
        Transform t = gameObject.transform;
        float e = Ease(ease, ratio);
        Vector3 before = t.position;
        switch (kind)
        {
            case Kind.Alpha:
                SetAlpha(from.x + (to.x - from.x) * e);
                break;
            case Kind.Move:
                t.position = from + (to - from) * e;
                break;
            case Kind.MoveLocal:
                t.localPosition = from + (to - from) * e;
                break;
            case Kind.MoveLocalY:
            {
                Vector3 p = t.localPosition;
                p.y = from.y + (to.y - from.y) * e;
                t.localPosition = p;
                break;
            }
            case Kind.MoveSpline:
                if (pathLengths.Length > 0)
                {
                    t.position = PointOnPath(e);
                }
                break;
            case Kind.Scale:
                t.localScale = from + (to - from) * e;
                break;
            case Kind.ScaleY:
            {
                Vector3 s = t.localScale;
                s.y = from.y + (to.y - from.y) * e;
                t.localScale = s;
                break;
            }
            case Kind.RotateLocal:
                // Each angle turns the short way round, e.g. from 350 to 10 passes through 0.
                t.localEulerAngles = new Vector3(
                    from.x + ShortTurn(from.x, to.x) * e,
                    from.y + ShortTurn(from.y, to.y) * e,
                    from.z + ShortTurn(from.z, to.z) * e);
                break;
            case Kind.PunchScale:
                t.localScale = ratio < 1f ? from * (1f + amount * Mathf.Sin(ratio * Mathf.PI)) : from;
                break;
            case Kind.ShakePosition:
                if (ratio < 1f)
                {
                    float reach = amount * (1f - ratio);
                    t.localPosition = from + new Vector3(Jitter() * reach, Jitter() * reach, 0f);
                }
                else
                {
                    t.localPosition = from;
                }
                break;
            case Kind.ShakeRotation:
                if (ratio < 1f)
                {
                    float reach = amount * (1f - ratio);
                    t.localEulerAngles = from + new Vector3(Jitter() * reach, Jitter() * reach, Jitter() * reach);
                }
                else
                {
                    t.localEulerAngles = from;
                }
                break;
            case Kind.Value:
                if (onUpdate != null)
                {
                    onUpdate(from.x + (to.x - from.x) * e);
                }
                break;
        }

        if (orientToPath && (kind == Kind.Move || kind == Kind.MoveLocal || kind == Kind.MoveSpline))
        {
            Vector3 step = t.position - before;
            if (step.sqrMagnitude > 0f)
            {
                t.LookAt(t.position + step);
            }
        }
    }

    /// <summary>
    /// The object travels along straight lines from point to point and passes through every point,
    /// first and last included; LeanTween's moveSpline follows a smooth curve and uses the first
    /// and last points only as control points that it does not reach.
    /// </summary>
    private Vector3 PointOnPath(float e)
    {
        int last = pathLengths.Length - 1;
        float total = pathLengths[last];
        if (last == 0 || total <= 0f)
        {
            return path[last];
        }

        float distance = Mathf.Clamp(e, 0f, 1f) * total;
        for (int i = 1; i <= last; i++)
        {
            if (distance <= pathLengths[i])
            {
                float segment = pathLengths[i] - pathLengths[i - 1];
                float s = segment <= 0f ? 1f : (distance - pathLengths[i - 1]) / segment;
                return path[i - 1] + (path[i] - path[i - 1]) * s;
            }
        }
        return path[last];
    }

    /// <summary>
    /// Signed turn in degrees from one angle to another the short way round, within -180..180.
    /// </summary>
    private static float ShortTurn(float from, float to)
    {
        float turn = (to - from) % 360f;
        if (turn > 180f)
        {
            turn -= 360f;
        }
        else if (turn < -180f)
        {
            turn += 360f;
        }
        return turn;
    }

    private static float Jitter()
    {
        return (float)(shakeRandom.NextDouble() * 2.0 - 1.0);
    }

    private float GetAlpha()
    {
        CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
        if (group != null)
        {
            return group.alpha;
        }

        Graphic graphic = gameObject.GetComponent<Graphic>();
        return graphic != null ? graphic.color.a : 1f;
    }

    /// <summary>
    /// A canvas group on the object takes the alpha; otherwise every UI graphic on it does.
    /// </summary>
    private void SetAlpha(float alpha)
    {
        CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = alpha;
            return;
        }

        foreach (Graphic graphic in gameObject.GetComponents<Graphic>())
        {
            Color c = graphic.color;
            c.a = alpha;
            graphic.color = c;
        }
    }

    /// <summary>
    /// Maps a linear 0..1 ratio through the ease curve; every curve runs from 0 to 1.
    /// </summary>
    internal static float Ease(LeanTweenType type, float t)
    {
        const float c1 = 1.70158f;
        const float c3 = c1 + 1f;
        switch (type)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
            case LeanTweenType.easeOutCubic:
                return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case LeanTweenType.easeInQuart:
                return t * t * t * t;
            case LeanTweenType.easeOutQuart:
                return 1f - Mathf.Pow(1f - t, 4f);
            case LeanTweenType.easeInQuint:
                return t * t * t * t * t;
            case LeanTweenType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine:
                return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo:
                return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInBack:
                return c3 * t * t * t - c1 * t * t;
            case LeanTweenType.easeOutBack:
                return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
            case LeanTweenType.easeOutBounce:
                return BounceOut(t);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            // This curve ends on the target, at 1; LeanTween's punch curve ends where it began, so
            // a punched value returns to its start.
            case LeanTweenType.punch:
                // Shoots past the target and wobbles back onto it.
                return 1f - (1f - t) * (1f - t) * Mathf.Cos(3f * Mathf.PI * t);
            // Any other ease, such as easeInCubic or easeInCirc, runs linear here, while LeanTween
            // gives each of them its own curve.
            default:
                return t;
        }
    }

    private static float BounceOut(float t)
    {
        const float n1 = 7.5625f;
        const float d1 = 2.75f;
        if (t < 1f / d1)
        {
            return n1 * t * t;
        }
        if (t < 2f / d1)
        {
            t -= 1.5f / d1;
            return n1 * t * t + 0.75f;
        }
        if (t < 2.5f / d1)
        {
            t -= 2.25f / d1;
            return n1 * t * t + 0.9375f;
        }
        t -= 2.625f / d1;
        return n1 * t * t + 0.984375f;
    }
}
