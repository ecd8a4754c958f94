// Stand-in for Unity's Physics: trigger events between overlapping colliders (one a trigger, one
// with a Rigidbody, as Unity asks), raycasts and overlap queries; no dynamics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();

        /// <summary> The layer collision matrix of the project settings: layers that never meet. </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_IgnoredLayers.Add((layer1, layer2)); s_IgnoredLayers.Add((layer2, layer1)); }
            else { s_IgnoredLayers.Remove((layer1, layer2)); s_IgnoredLayers.Remove((layer2, layer1)); }
        }

        public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore) { s_Ignored.Add((a, b)); s_Ignored.Add((b, a)); }
            else { s_Ignored.Remove((a, b)); s_Ignored.Remove((b, a)); }
        }

        static List<Collider> Active()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components) if (c is Collider col && col.enabled && col) list.Add(col);
            return list;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (a is SphereCollider s1) return (b.WorldBounds().ClosestPoint(s1.WorldCenter) - s1.WorldCenter).sqrMagnitude <= s1.WorldRadius * s1.WorldRadius;
            if (b is SphereCollider s2) return Overlap(b, a);
            // Non-sphere pairs are tested by their world bounding boxes, not by their shapes as in
            // Unity. A rotated BoxCollider can therefore report an overlap where Unity reports
            // none.
            return a.WorldBounds().Intersects(b.WorldBounds());
        }

        /// <summary> A collider's state for this frame's overlap tests, taken once. </summary>
        struct Body
        {
            public Collider m_Collider;
            public Bounds m_Bounds;
            public Rigidbody m_Rigidbody;
        }

        /// <summary>
        /// Sends OnTriggerEnter, OnTriggerStay and OnTriggerExit for this frame's overlaps (the Engine
        /// calls it). Bodies are sorted along x, so only those whose boxes meet on x are paired.
        /// </summary>
        internal static void Simulate()
        {
            List<Body> bodies = new List<Body>();
            foreach (Collider c in Active())
            {
                Rigidbody rb = c.attachedRigidbody;
                if (rb != null && !rb.detectCollisions) continue;
                bodies.Add(new Body { m_Collider = c, m_Bounds = c.WorldBounds(), m_Rigidbody = rb });
            }
            bodies.Sort((x, y) => x.m_Bounds.min.x.CompareTo(y.m_Bounds.min.x));
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count && bodies[j].m_Bounds.min.x <= bodies[i].m_Bounds.max.x; j++)
                {
                    Collider a = bodies[i].m_Collider, b = bodies[j].m_Collider;
                    // Pairs with no trigger are dropped here. Unity sends OnCollisionEnter,
                    // OnCollisionStay and OnCollisionExit for such pairs, but this method sends no
                    // collision messages at all.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = bodies[i].m_Rigidbody, rb = bodies[j].m_Rigidbody;
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    if (!bodies[i].m_Bounds.Intersects(bodies[j].m_Bounds)) continue;
                    if (s_Ignored.Contains((a, b)) || s_IgnoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                }
            foreach ((Collider a, Collider b) in now.ToArray())
            {
                string msg = s_Touching.Contains((a, b)) || s_Touching.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(a, b, msg);
                Send(b, a, msg);
            }
            foreach ((Collider a, Collider b) in s_Touching)
                if (!now.Contains((a, b)) && !now.Contains((b, a)) && a && b) { Send(a, b, "OnTriggerExit"); Send(b, a, "OnTriggerExit"); }
            s_Touching = now;
        }

        static void Send(Collider self, Collider other, string msg)
        {
            if (!self || !other || !self.gameObject.activeInHierarchy) return;
            self.gameObject.SendMessage(msg, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(msg, other);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance); }
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Active())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Each collider is tested by its world bounding box, not its true shape as in Unity. A
            // sphere near a corner of a SphereCollider's box can count as overlapping although it
            // misses the sphere itself.
            return Active().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0
                && (c.WorldBounds().ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }
        internal static void Reset() { s_Touching.Clear(); s_Ignored.Clear(); s_IgnoredLayers.Clear(); }
    }
}
