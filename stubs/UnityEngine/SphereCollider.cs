// Stand-in for Unity's SphereCollider: a sphere around center with radius, scaled by the transform.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        }
        internal override Bounds WorldBounds() { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2); }
        internal override bool Contains(Vector3 p) { return (p - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius; }
        internal override bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 oc = ray.origin - WorldCenter;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - WorldRadius * WorldRadius;
            float disc = b * b - c;
            if (disc < 0) return false;
            float s = Mathf.Sqrt(disc);
            distance = -b - s >= 0 ? -b - s : -b + s;
            return distance >= 0;
        }
    }
}
