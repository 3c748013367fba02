using UnityEngine;

/// <summary>
/// Marks a character prefab whose blob shadow is destroyed when the character dies.
/// </summary>
public class ShadowKiller : MonoBehaviour
{
}
