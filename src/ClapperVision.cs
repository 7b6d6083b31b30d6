/*
 * Decides from the local player's camera whether a point in the world can be seen. LocalCamera
 * picks the camera, and both checks measure distance, test the viewport (optional in
 * CanSeePosition), then cast a ray and walk its hits from nearest to farthest. IsMonsterVisible
 * passes if either of two heights on the body passes CanSeePoint, while CanSeePosition tests one
 * head-height point above a player's feet. Player avatars on the ray never block the view, but any
 * other collider met first does.
 */
using System;
using UnityEngine;

namespace Clapper;

internal static class ClapperVision
{
    /// <summary>
    /// Prefers the camera from SemiFunc.MainCamera and falls back to Camera.main; every caller
    /// treats a null result as "cannot see".
    /// </summary>
    internal static Camera LocalCamera()
    {
        Camera c = SemiFunc.MainCamera();
        if (c == null) c = Camera.main;
        return c;
    }

    /// <summary>True if the local camera can see the Clapper standing at this point:
    /// in range, on screen and not hidden behind walls.</summary>
    internal static bool IsMonsterVisible(Transform monster, float range)
    {
        if (monster == null) return false;
        Camera cam = LocalCamera();
        if (cam == null) return false;
        Vector3 origin = cam.transform.position;

        // Checked at two heights along the body.
        if (CanSeePoint(cam, origin, monster.position + Vector3.up * 1.6f, range, monster)) return true;
        if (CanSeePoint(cam, origin, monster.position + Vector3.up * 2.8f, range, monster)) return true;
        return false;
    }
        /// <summary>Can someone watching from the camera actually see a player standing here?</summary>
    internal static bool CanSeePosition(Vector3 feetPosition, float range, bool requireOnScreen)
    {
        Camera cam = LocalCamera();
        if (cam == null) return false;
        Vector3 origin = cam.transform.position;
        Vector3 point = feetPosition + Vector3.up * 1.6f;
        Vector3 toPoint = point - origin;
        float dist = toPoint.magnitude;
        // Points nearer than 0.3 m count as unseen, just like those past range, so a point at the
        // camera itself is never reported visible.
        if (dist > range || dist < 0.3f) return false;

        if (requireOnScreen)
        {
            Vector3 vp = cam.WorldToViewportPoint(point);
            // The 0.05 margin lets a point up to 5% outside a screen edge still count; a z at or
            // below zero means the point is behind the camera.
            if (vp.z <= 0f || vp.x < -0.05f || vp.x > 1.05f || vp.y < -0.05f || vp.y > 1.05f)
                return false;
        }

        // The hits are sorted because RaycastAll gives no distance order. If nothing is hit at
        // all, the loop is skipped and the point counts as visible.
        RaycastHit[] hits = Physics.RaycastAll(origin, toPoint / dist, dist, ~0, QueryTriggerInteraction.Ignore);
        Array.Sort(hits, static (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == null) continue;
            if (hit.collider.GetComponentInParent<PlayerAvatar>() != null) continue;
            return false; // a wall came first
        }
        return true;
    }


    private static bool CanSeePoint(Camera camera, Vector3 origin, Vector3 point, float range, Transform monster)
    {
        Vector3 toPoint = point - origin;
        float dist = toPoint.magnitude;
        if (dist > range || dist < 0.3f) return false;

        Vector3 vp = camera.WorldToViewportPoint(point);
        if (vp.z <= 0f || vp.x < -0.05f || vp.x > 1.05f || vp.y < -0.05f || vp.y > 1.05f)
            return false;

        // Walk the hits nearest first: players in the way are skipped, reaching the monster
        // means it is visible, anything else blocks the view.
        RaycastHit[] hits = Physics.RaycastAll(origin, toPoint / dist, dist + 0.2f, ~0, QueryTriggerInteraction.Ignore);
        Array.Sort(hits, static (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider == null) continue;
            Transform t = hit.collider.transform;            

            if (t == monster || t.IsChildOf(monster)) return true; // straight through to the body, so it is visible.

            if (hit.collider.GetComponentInParent<PlayerAvatar>() != null) continue; // another player in the way and that is fine.

            return false; // a wall / object blocks the view and hides it.
        }
        return true;
    }
}
