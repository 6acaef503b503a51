// Stand-in for Unity's UnityEngine.Physics and RaycastHit (plain: gravity, spheres landing on boxes, triggers, queries).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed here and can't be changed, unlike Unity, where Physics.gravity can be
        /// set.
        /// </summary>
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // One fixed step, called by the frame loop after FixedUpdate.
        internal static void Simulate(float dt)
        {
            var all = Engine.ActiveComponents<Collider>().ToArray();
            var bodies = all.Select(c => c.Body).ToArray();
            foreach (var body in Engine.ActiveComponents<Rigidbody>().ToArray())
            {
                if (body.constraints == RigidbodyConstraints.FreezeAll)
                {
                    body.velocity = Vector3.zero;
                    continue;
                }
                if (body.useGravity)
                    body.velocity += gravity * dt;
                var start = body.transform.position;
                body.transform.position = start + body.velocity * dt;
                // Only a non-trigger sphere on a moving body is kept out of other bodies'
                // non-trigger boxes, and only by resting on their tops. Every other pair passes
                // through, and no OnCollisionEnter is sent. Unity resolves contacts between all
                // solid colliders and sends collision messages.
                for (int i = 0; i < all.Length; i++)
                {
                    if (bodies[i] != body || all[i].isTrigger || !(all[i] is SphereCollider sphere))
                        continue;
                    for (int j = 0; j < all.Length; j++)
                    {
                        if (bodies[j] != body && !all[j].isTrigger && all[j] is BoxCollider box)
                            Land(body, sphere, box, start.y);
                    }
                }
            }

            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !(a.isTrigger || b.isTrigger) || !a.Touches(b))
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                        entered.Add((a, b));
                }
            }
            touching = now;
            // Only OnTriggerEnter is sent. Unity also sends OnTriggerStay and OnTriggerExit, but
            // pairs that stop touching are simply dropped here without a message.
            foreach (var (a, b) in entered)
            {
                Engine.SendMessageTo(a.gameObject, "OnTriggerEnter", b);
                Engine.SendMessageTo(b.gameObject, "OnTriggerEnter", a);
            }
        }

        // A sphere whose centre is over the box's top face and that reaches into it rests on top.
        static void Land(Rigidbody body, SphereCollider sphere, BoxCollider box, float startY)
        {
            box.Bounds(out var min, out var max);
            Vector3 c = sphere.WorldCenter;
            float r = sphere.WorldRadius;
            float before = c.y - (body.transform.position.y - startY);
            if (c.x < min.x || c.x > max.x || c.z < min.z || c.z > max.z || Math.Max(c.y, before) < max.y || c.y - r >= max.y)
                return;
            body.transform.position += Vector3.up * (max.y + r - c.y);
            if (body.velocity.y < 0)
                body.velocity.y = 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            var hits = RaycastAll(origin, direction, maxDistance, ~(1 << 2));
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        // Colliders the ray starts inside are ignored.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Engine.ActiveComponents<Collider>())
            {
                if ((1 << c.gameObject.layer & layerMask) == 0 || c.Distance(origin) <= 0)
                    continue;
                float t = c.Cast(origin, dir);
                if (t >= 0 && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + dir * t, collider = c, distance = t });
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Engine.ActiveComponents<Collider>().Where(c => (1 << c.gameObject.layer & layerMask) != 0 && c.Distance(position) <= radius).ToArray();
        }
    }
}
