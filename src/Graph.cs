/*
 * Collects the navigation nodes under this object into a static graph, finds the node nearest a
 * point, and shortens waypoint paths by skipping points that have a clear line of sight. Awake
 * must run before either static method is called, because both rely on the graph and layer mask it
 * sets.
 */
using UnityEngine;
using System.Collections.Generic;


public class Graph : MonoBehaviour {

    public AIGraphNode[] nodes = new AIGraphNode[0];

    private static Graph graph;
    private static int layerMaskValue;

    void Awake () {
        nodes = GetComponentsInChildren<AIGraphNode>();
        graph = this;

        // Raycasts in OptimizePath test only this layer, so only colliders on PathPreprocessor
        // block a shortcut.
        layerMaskValue = 1 << LayerMask.NameToLayer("PathPreprocessor");
    }

    public static AIGraphNode NodeClosestToPosition (Vector3 position)
    {
        return NodeClosestToPosition(position, false);
    }

    /// <summary>
    /// Squared distances sort the same way as real distances, so no square root is needed. On a tie
    /// the first node found is kept. The result is null when there are no nodes, or when
    /// shouldBeEnabled is set and none is enabled.
    /// </summary>
    public static AIGraphNode NodeClosestToPosition(Vector3 position, bool shouldBeEnabled)
    {
        float closestDistance = float.PositiveInfinity;
        AIGraphNode closestNode = null;

        foreach (AIGraphNode node in graph.nodes)
        {
            if (shouldBeEnabled && !node.enabled)
                continue;

            float distance = (node.position - position).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestNode = node;
            }
        }

        return closestNode;
    }

    /// <summary>
    /// The caller's list gets finalPosition appended. Each kept point then reaches ahead until a
    /// raycast is blocked: for A,B,C,D,F with A to D blocked, C is kept next, and from C the line
    /// to F is clear.
    /// </summary>
    public static List<Vector3> OptimizePath(List<Vector3> path, Vector3 finalPosition)
    {
        path.Add(finalPosition);

        if (path.Count < 3)
            return path;

        List<Vector3> fixedPath = new List<Vector3>(path.Count);

        fixedPath.Add(path[0]);
        Vector3 originPosition;

        for (int i = 0; i < path.Count - 1; )
        {
            originPosition = path[i];
            int j = i + 2;
            while (j < path.Count)
            {
                Vector3 vectorBetween = path[j] - originPosition;
                RaycastHit hit;
                if (Physics.Raycast(originPosition, vectorBetween, out hit, vectorBetween.magnitude, layerMaskValue))
                {
                    break;
                }
                j++;
            };
            i = j - 1;
            fixedPath.Add(path[i]);
        }

        return fixedPath;
    }
}
