/**
 * Specifies the policy for recognizing gestures.
 */
public enum GestureResetMode
{
	/// <summary>
	/// Explicit values keep serialized settings stable if members are reordered.
	/// </summary>
	Default = 0,			// Gestures are reset as soon as they no longer fulfill their requirements.
	NextFrame = 1,			// Gestures are reset on the next frame.
	EndOfTouchSequence = 2,	// Gestures are reset on the last finger up, when no fingers are pressed on the screen.
}
