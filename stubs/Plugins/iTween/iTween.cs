// Replacement for iTween (stubs/Plugins): turn-to-look, audio fade and value tweens, each run by a component
// added to the target object that steps on the engine stand-in's frame loop and removes itself when done.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutElastic
    }

    private enum Kind
    {
        LookTo,
        AudioTo,
        ValueTo
    }

    private Kind kind;
    private float time;
    private float passed;
    private EaseType easeType = EaseType.linear;
    private Quaternion fromRotation;
    private Quaternion toRotation;
    private AudioSource audioSource;
    private float fromVolume;
    private float toVolume;
    private float fromPitch;
    private float toPitch;
    private float fromValue;
    private float toValue;
    private GameObject updateTarget;
    private string updateMethod;

    /// <summary>
    /// Builds the argument table from name/value pairs.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Turns the object to face "looktarget" (a position or a Transform) over "time" seconds.
    /// </summary>
    public static void LookTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        object lookTarget = args["looktarget"];
        Vector3 point = lookTarget is Transform ? ((Transform)lookTarget).position : (Vector3)lookTarget;
        Vector3 direction = point - t.position;

        iTween tween = Begin(target, Kind.LookTo, args);
        tween.fromRotation = t.rotation;
        tween.toRotation = direction.sqrMagnitude > 0f ? Quaternion.LookRotation(direction) : t.rotation;
    }

    /// <summary>
    /// Fades the AudioSource on the object to the given volume and pitch over the given seconds.
    /// </summary>
    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        AudioSource source = target.GetComponent<AudioSource>();
        if (source == null)
        {
            return;
        }

        iTween tween = Begin(target, Kind.AudioTo, Hash("time", time));
        tween.audioSource = source;
        tween.fromVolume = source.volume;
        tween.toVolume = volume;
        tween.fromPitch = source.pitch;
        tween.toPitch = pitch;
    }

    /// <summary>
    /// Runs a number from "from" to "to" over "time" seconds and hands it each frame to the method
    /// named "onupdate" on the "onupdatetarget" object.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Begin(target, Kind.ValueTo, args);
        tween.fromValue = System.Convert.ToSingle(args["from"]);
        tween.toValue = System.Convert.ToSingle(args["to"]);
        tween.updateTarget = args.ContainsKey("onupdatetarget") ? (GameObject)args["onupdatetarget"] : target;
        tween.updateMethod = (string)args["onupdate"];
    }

    private static iTween Begin(GameObject target, Kind kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        if (args.ContainsKey("easetype"))
        {
            tween.easeType = (EaseType)args["easetype"];
        }
        return tween;
    }

    private void Update()
    {
        passed += Time.deltaTime;
        float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        float e = easeType == EaseType.easeOutElastic ? LTDescr.Ease(LeanTweenType.easeOutElastic, ratio) : ratio;

        switch (kind)
        {
            case Kind.LookTo:
                transform.rotation = Quaternion.Slerp(fromRotation, toRotation, e);
                break;
            case Kind.AudioTo:
                if (audioSource != null)
                {
                    audioSource.volume = fromVolume + (toVolume - fromVolume) * e;
                    audioSource.pitch = fromPitch + (toPitch - fromPitch) * e;
                }
                break;
            case Kind.ValueTo:
                if (updateTarget != null && updateMethod != null)
                {
                    updateTarget.SendMessage(updateMethod, fromValue + (toValue - fromValue) * e, SendMessageOptions.DontRequireReceiver);
                }
                break;
        }

        if (ratio >= 1f)
        {
            Destroy(this);
        }
    }
}
