/*
 * Declares a parameterless delegate type that returns a boolean, for condition callbacks.
 */
using UnityEngine;
using Norvelia.Core.Shared.Utilities;

public delegate bool AlertEventCondition();
