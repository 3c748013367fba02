// Replacement for the Interpolate path helper (stubs/Plugins): a Catmull-Rom curve through the given points.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
    /// <summary>
    /// Points on the Catmull-Rom curve through the nodes: each span between two nodes is cut into the given
    /// number of slices, the first and last node included. With loop the curve closes back to the first node.
    /// </summary>
    public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop)
    {
        if (nodes.Length == 0)
        {
            yield break;
        }

        yield return nodes[0];
        int spans = loop ? nodes.Length : nodes.Length - 1;
        for (int i = 0; i < spans; i++)
        {
            Vector3 p0 = Node(nodes, i - 1, loop);
            Vector3 p1 = Node(nodes, i, loop);
            Vector3 p2 = Node(nodes, i + 1, loop);
            Vector3 p3 = Node(nodes, i + 2, loop);
            for (int step = 1; step <= slices; step++)
            {
                float t = (float)step / slices;
                float t2 = t * t;
                float t3 = t2 * t;
                yield return 0.5f * ((2f * p1)
                    + (p2 - p0) * t
                    + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2
                    + (3f * p1 - p0 - 3f * p2 + p3) * t3);
            }
        }
    }

    /// <summary>
    /// The node at the index; past the ends an open curve repeats its end nodes and a loop wraps round.
    /// </summary>
    private static Vector3 Node(Vector3[] nodes, int index, bool loop)
    {
        if (loop)
        {
            return nodes[((index % nodes.Length) + nodes.Length) % nodes.Length];
        }
        return nodes[Mathf.Clamp(index, 0, nodes.Length - 1)];
    }
}
