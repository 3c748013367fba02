using UnityEngine;

/// <summary>
/// Base of the home scene's camera controllers.
/// </summary>
public class HomeSceneCamera : MonoBehaviour
{
    /// <summary>
    /// When set, the camera keeps the pose it is given instead of restoring the player's saved
    /// one; the tutorial sets it to frame the castle.
    /// </summary>
    public static bool IgnorePresets = false;
}
