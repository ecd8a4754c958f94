// Stand-in for Unity's GeometryUtility: the frustum planes of a camera and the bounds test against them.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.FrustumPlanes(); }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 e = bounds.extents, n = p.normal;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (p.GetDistanceToPoint(bounds.center) < -r) return false;
            }
            return true;
        }
    }
}
