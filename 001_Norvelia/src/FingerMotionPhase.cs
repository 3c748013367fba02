/// <summary>
/// Motion phases for a finger, from None through Started and Updated to Ended.
/// </summary>
public enum FingerMotionPhase
{
    None,
    Started,
    Updated,
    Ended
}
