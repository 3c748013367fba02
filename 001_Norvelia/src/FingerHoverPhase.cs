/// <summary>
/// Hover phases for a finger: None, Enter and Exit, numbered zero to two.
/// </summary>
public enum FingerHoverPhase
{
    None,
    Enter,
    Exit
}
