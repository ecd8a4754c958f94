// Stand-in for Unity's Collider: a trigger or solid volume that Physics tests for overlaps and rays.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
        }
        /// <summary>
        /// Unity gives an empty box for a disabled collider or an inactive object; this returns the
        /// world box either way.
        /// </summary>
        public Bounds bounds { get { Bounds b = WorldBounds(); return b; } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
        internal virtual bool Contains(Vector3 p) { return WorldBounds().Contains(p); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!Intersect(ray, out float d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }
        public Vector3 ClosestPointOnBounds(Vector3 p) { return WorldBounds().ClosestPoint(p); }

        internal virtual bool Intersect(Ray ray, out float distance) { return WorldBounds().IntersectRay(ray, out distance); }
    }
}
