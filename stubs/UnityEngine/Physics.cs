/*
 * Stand-in for Unity's Camera (a perspective view along its transform's forward) and for
 * Physics.RaycastAll against box colliders: axis-aligned boxes centred on their transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Camera : Component
{
    public float fieldOfView = 60f;
    public float aspect = 16f / 9f;

    public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(); // the first camera made

    /// <summary>x and y run 0..1 across the view, z is the distance in front of the camera.</summary>
    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        Vector3 f = transform.forward.normalized;
        Vector3 r = Vector3.Cross(Vector3.up, f).normalized, u = Vector3.Cross(f, r);
        Vector3 d = position - transform.position;
        float z = Vector3.Dot(d, f), halfHeight = z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        return new Vector3(0.5f + Vector3.Dot(d, r) / (2f * halfHeight * aspect), 0.5f + Vector3.Dot(d, u) / (2f * halfHeight), z);
    }
}

public class Collider : Component { }

public class BoxCollider : Collider
{
    public Vector3 size = new Vector3(1f, 1f, 1f);
}

public struct RaycastHit
{
    public float distance;
    public Collider collider;
}

public enum QueryTriggerInteraction { Ignore }

public static class Physics
{
    /// <summary>Every live box the ray enters within maxDistance, in no order; a box holding the
    /// origin is not hit.</summary>
    public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
    {
        List<RaycastHit> hits = new List<RaycastHit>();
        foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
        {
            Vector3 min = box.transform.position - box.size / 2f, max = box.transform.position + box.size / 2f;
            float near = float.NegativeInfinity, far = maxDistance;
            // Slab test; along an axis the ray does not move, the infinite distances settle it.
            for (int axis = 0; axis < 3; axis++)
            {
                float t1 = (min[axis] - origin[axis]) / direction[axis], t2 = (max[axis] - origin[axis]) / direction[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near >= 0f && near <= far) hits.Add(new RaycastHit { distance = near, collider = box });
        }
        return hits.ToArray();
    }
}
