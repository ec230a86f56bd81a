// Stand-in for the Unity engine (not Unity itself): colliders, bodies and ray casts, with no gravity and no collision response.
using System;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector3 Offset { get { return Vector3.zero; } }
        internal virtual Vector3 Half { get { return Vector3.zero; } }
        internal virtual float Round { get { return 0; } }
        internal Vector3 Center { get { return transform.position + transform.rotation * Offset; } }

        internal Rigidbody Body
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }

        // Both shapes are boxes with rounded edges: a sphere has no half size, a box no rounding.
        internal bool Overlaps(Collider other)
        {
            // Boxes stay aligned to the world axes and ignore the transform's rotation and scale,
            // unlike Unity's colliders.
            Vector3 d = other.Center - Center, h = Half + other.Half;
            Vector3 outside = new Vector3(Math.Max(Math.Abs(d.x) - h.x, 0), Math.Max(Math.Abs(d.y) - h.y, 0), Math.Max(Math.Abs(d.z) - h.z, 0));
            return outside.magnitude <= Round + other.Round;
        }

        // Distance along a ray of unit direction to where it enters the collider, or -1.
        internal float Cast(Vector3 origin, Vector3 direction)
        {
            Vector3 c = Center - origin;
            if (Round > 0)
            {
                float along = Vector3.Dot(c, direction), miss = Vector3.Dot(c, c) - along * along;
                if (miss > Round * Round) return -1;
                float enter = along - (float)Math.Sqrt(Round * Round - miss);
                // An origin inside the shape, here and for boxes below, counts as a hit at
                // distance 0, while Unity's ray casts skip colliders that contain the origin.
                return enter >= 0 ? enter : (along + Round >= 0 ? 0 : -1);
            }
            float near = float.MinValue, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-6f)
                {
                    if (Math.Abs(c[i]) > Half[i]) return -1;
                    continue;
                }
                float a = (c[i] - Half[i]) / direction[i], b = (c[i] + Half[i]) / direction[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near > far || far < 0 ? -1 : Math.Max(near, 0);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal override Vector3 Offset { get { return center; } }
        internal override float Round { get { return radius; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Vector3 center;
        internal override Vector3 Offset { get { return center; } }
        internal override Vector3 Half { get { return size / 2; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public float mass = 1;
        internal Vector3 force;

        public void AddForce(Vector3 added) { force += added; }
        /// <summary>
        /// This moves the body at once, unlike Unity, which applies the move during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        internal void Step(float dt)
        {
            velocity = (velocity + force * (dt / mass)) * Math.Max(0, 1 - drag * dt);
            force = Vector3.zero;
            transform.position += velocity * dt;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        internal float distance;
    }

    public struct LayerMask
    {
        internal int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            direction = direction.normalized;
            foreach (Collider c in Engine.Colliders)
            {
                float d = (layerMask & (1 << c.gameObject.layer)) == 0 ? -1 : c.Cast(origin, direction);
                if (d >= 0 && d <= maxDistance && d < hit.distance) hit = new RaycastHit { collider = c, distance = d };
            }
            return !(hit.collider is null);
        }
    }
}
