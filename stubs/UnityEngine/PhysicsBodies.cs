// Stand-in for Unity's UnityEngine.Rigidbody, Collider, BoxCollider and SphereCollider (plain, axis-aligned).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (constraints != RigidbodyConstraints.FreezeAll)
                velocity += force / mass;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>
        /// A collider's centre is always its transform's position. Unity's BoxCollider and
        /// SphereCollider also add their own center offset.
        /// </summary>
        internal Vector3 WorldCenter => transform.position;

        internal Rigidbody Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        // Distance from p to the nearest point of the collider (0 inside).
        internal abstract float Distance(Vector3 p);

        // Distance along a normalized ray to the first surface point, or -1.
        internal abstract float Cast(Vector3 origin, Vector3 dir);

        internal bool Touches(Collider other)
        {
            if (this is SphereCollider s)
                return other.Distance(s.WorldCenter) <= s.WorldRadius + 1e-4f;
            if (other is SphereCollider)
                return other.Touches(this);
            var a = (BoxCollider)this;
            var b = (BoxCollider)other;
            a.Bounds(out var amin, out var amax);
            b.Bounds(out var bmin, out var bmax);
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            // The box ignores rotation and stays axis-aligned in world space, which Distance, Cast
            // and Touches all inherit. Unity turns box colliders with their transform.
            Vector3 s = transform.lossyScale, c = WorldCenter;
            var half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
            min = c - half;
            max = c + half;
        }

        internal override float Distance(Vector3 p)
        {
            Bounds(out var min, out var max);
            var d = new Vector3(Math.Max(Math.Max(min.x - p.x, p.x - max.x), 0), Math.Max(Math.Max(min.y - p.y, p.y - max.y), 0), Math.Max(Math.Max(min.z - p.z, p.z - max.z), 0));
            return d.magnitude;
        }

        internal override float Cast(Vector3 o, Vector3 d)
        {
            Bounds(out var min, out var max);
            float near = 0, far = float.PositiveInfinity;
            if (!Slab(o.x, d.x, min.x, max.x, ref near, ref far) || !Slab(o.y, d.y, min.y, max.y, ref near, ref far) || !Slab(o.z, d.z, min.z, max.z, ref near, ref far))
                return -1;
            return near;
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-8f)
                return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override float Distance(Vector3 p) => Math.Max((p - WorldCenter).magnitude - WorldRadius, 0);

        internal override float Cast(Vector3 o, Vector3 d)
        {
            Vector3 m = o - WorldCenter;
            float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - WorldRadius * WorldRadius;
            float disc = b * b - c;
            if (disc < 0)
                return -1;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : -1;
        }
    }
}
