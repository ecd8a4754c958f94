// Stand-in for Unity's BoxCollider: a box of size around center, its world volume taken as the box's axis-aligned bounds.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Quaternion q = transform.rotation;
            Vector3 s = transform.lossyScale, e = size * 0.5f;
            Vector3 x = q * new Vector3(s.x * e.x, 0, 0), y = q * new Vector3(0, s.y * e.y, 0), z = q * new Vector3(0, 0, s.z * e.z);
            Vector3 extents = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(transform.TransformPoint(center), extents * 2);
        }
    }
}
