/**
 * Specifies the state of a particular gesture.
 */
public enum GestureRecognitionState
{
	/// <summary>
	/// Ended and Recognized share value 4, so a switch cannot list both as separate cases.
	/// </summary>
	Ready = 0,		// The Gesture is ready to start.
	Started = 1,	// Finger went down. Good starting point to raycast objects.
	InProgress = 2,	// The Gesture is in progress, no additional action is required.
	Failed = 3,		// The Gesture cannot be recognized as it violates one of its requirements.
	Ended = 4,		// The Gesture is recognized.
	Recognized = 4
}
