/*
 * Stand-in for Unity's NavMesh: the host lays flat rectangles of walkable floor, and
 * SamplePosition finds the nearest point on them.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.AI;

public struct NavMeshHit
{
    public Vector3 position;
}

public static class NavMesh
{
    public const int AllAreas = -1;

    internal static readonly List<(Vector3 min, Vector3 max)> floors = new();

    // The host's part: a flat floor at min.y, from min to max in x and z.
    public static void AddFloor(Vector3 min, Vector3 max) => floors.Add((min, max));

    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
    {
        hit = default;
        bool found = false;
        foreach ((Vector3 min, Vector3 max) in floors)
        {
            Vector3 nearest = new Vector3(Math.Max(min.x, Math.Min(max.x, sourcePosition.x)), min.y,
                Math.Max(min.z, Math.Min(max.z, sourcePosition.z)));
            float distance = (nearest - sourcePosition).magnitude;
            if (distance > maxDistance) continue;
            maxDistance = distance;
            hit.position = nearest;
            found = true;
        }
        return found;
    }
}
