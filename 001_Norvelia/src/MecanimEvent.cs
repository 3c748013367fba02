using System;

using UnityEngine;

/**
 * Specifies whether the extra parameters are specified as boolean, strings or
 * numbers (float or integers) or left completely unspecified.
 */
public enum MecanimEventParamTypes
{
    /// <summary>
    /// None means the event carries no extra parameter; the numeric values are implicit, so
    /// inserting members shifts serialized data.
    /// </summary>
    None,
    Int32,
    Float,
    String,
    Boolean
}

/**
 * Specifies whether a particular animation event should be emitted to the
 * host (AnimationClip sometimes) containing the Animator object, its
 * parent nodes or broadcasted to all of its children and subchildren.
 */
public enum MecanimEventEmitTypes
{
    /// <summary>
    /// Default emits to the host only; Upwards also reaches parent nodes, Broadcast reaches all
    /// children.
    /// </summary>
    Default,
    Upwards,
    Broadcast
}

/**
 * Specifies a set of animation event hints and timefactors selectors to execute
 * custom commands.
 */
[Serializable]
public struct EventContext
{
    /// <summary>
    /// Identifies which controller, layer and state hash an event fired from, so handlers can
    /// filter on it.
    /// </summary>
    public int controllerId;
    public int layer;
    public int stateHash;
    public int tagHash;
    public MecanimEvent current;
}
