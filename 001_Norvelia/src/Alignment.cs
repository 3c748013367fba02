/*
 * Defines a two-value enum for left and right horizontal alignment.
 */
using UnityEngine;
using UnityEngine.Events;

using Norvelia.Core.Shared.Utilities;

using TorlaNex.AppUtilities;

public enum Alignment
{
    LEFT,
    RIGHT
}
