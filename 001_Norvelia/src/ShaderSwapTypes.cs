using UnityEngine;

/**
 * Specifies the set of supported HMR shader effects.
 */
public enum ShaderSwapTypes
{
    /// <summary>
    /// Default restores the normal look; the other members each select one status-effect shader.
    /// </summary>
    Default,
    Immunized,
    Provoke,
    Shroud,
    Frozen,
    Stone,
    VoidRage,
    Ionize,
    Hologram,
    Polarize_Neg,
    Polarize_Pos
}
