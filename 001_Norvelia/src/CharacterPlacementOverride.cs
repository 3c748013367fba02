using UnityEngine;

/// <summary>
/// Puts a character at a fixed battle position instead of a seat in its team's row. Characters
/// that carry it are never given a seat.
/// </summary>
public class CharacterPlacementOverride : MonoBehaviour
{
    public Vector3 Position = Vector3.zero;

    public void Set()
    {
        transform.position = Position;
    }
}
