// Replacement for FingerGestures (stubs/Plugins, compiled with the game because GestureRecognitionState lives
// in 001_Norvelia/src): recognises nothing on its own; the player or a test feeds a gesture to a recognizer,
// which sends it to the scripts on its object (OnDrag, OnPinch, OnSwipe).
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public enum SwipeDirection
    {
        Right,
        Left,
        Up,
        Down
    }
}

public class DragGesture
{
    public GestureRecognitionState State { get; internal set; }

    /// <summary>
    /// Screen movement of the finger since the last drag update.
    /// </summary>
    public Vector2 DeltaMove { get; internal set; }
}

public class PinchGesture
{
    /// <summary>
    /// Change of the gap between the two fingers since the last update; positive when they spread apart.
    /// </summary>
    public float Delta { get; internal set; }
}

public class SwipeGesture
{
    public FingerGestures.SwipeDirection Direction { get; internal set; }

    public Vector2 StartPosition { get; internal set; }
}

public class DragRecognizer : MonoBehaviour
{
    /// <summary>
    /// Sends OnDrag to this object's scripts, unless the recognizer is disabled.
    /// </summary>
    public void Feed(GestureRecognitionState state, Vector2 deltaMove)
    {
        if (!enabled)
        {
            return;
        }
        gameObject.SendMessage("OnDrag", new DragGesture { State = state, DeltaMove = deltaMove }, SendMessageOptions.DontRequireReceiver);
    }
}

public class PinchRecognizer : MonoBehaviour
{
    /// <summary>
    /// Sends OnPinch to this object's scripts, unless the recognizer is disabled.
    /// </summary>
    public void Feed(float delta)
    {
        if (!enabled)
        {
            return;
        }
        gameObject.SendMessage("OnPinch", new PinchGesture { Delta = delta }, SendMessageOptions.DontRequireReceiver);
    }
}

public class SwipeRecognizer : MonoBehaviour
{
    /// <summary>
    /// Sends OnSwipe to this object's scripts, unless the recognizer is disabled.
    /// </summary>
    public void Feed(Vector2 startPosition, FingerGestures.SwipeDirection direction)
    {
        if (!enabled)
        {
            return;
        }
        gameObject.SendMessage("OnSwipe", new SwipeGesture { StartPosition = startPosition, Direction = direction }, SendMessageOptions.DontRequireReceiver);
    }
}
