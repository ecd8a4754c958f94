// Stand-in for Unity's BoxCollider: a box of size around center, its world volume taken as the box's axis-aligned bounds.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }
}
