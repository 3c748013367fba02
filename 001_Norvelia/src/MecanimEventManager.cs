using System;

using UnityEngine;

using Object = UnityEngine.Object;

/**
 * Specifies a boolean condition over a mecanim trigger.
 */
public enum EventConditionModes
{
    /// <summary>
    /// Members rely on implicit ordinal values; reordering changes any stored condition mode.
    /// </summary>
    Equal,
    NotEqual,
    GreaterThan,
    LessThan,
    GreaterEqualThan,
    LessEqualThan
}

/**
 * Specifies whether the condition should evaluate over boolean, integer, float
 * for parameter operations.
 */
public enum EventConditionParamTypes
{
    /// <summary>
    /// Boolean conditions only make sense with Equal or NotEqual modes.
    /// </summary>
    Int,
    Float,
    Boolean
}
