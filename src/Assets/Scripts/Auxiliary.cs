/*
 * A point-in-sphere test from the collider's offset center, ignoring rotation and scale.
 */
using UnityEngine;

public static class Auxiliary
{
    public static bool IsWithin(SphereCollider sphere, Vector3 point)
    {
        return Vector3.Distance(sphere.transform.position + sphere.center, point) <= sphere.radius;
    }
}
