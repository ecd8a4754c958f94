// Stand-in for Unity's Camera: orthographic and perspective projection between the world, the
// viewport and the screen (no picture is drawn); Camera.main is the enabled camera tagged MainCamera.
using System.Linq;

namespace UnityEngine
{
    public enum TransparencySortMode { Default, Perspective, Orthographic }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public TransparencySortMode transparencySortMode;
        public RenderTexture targetTexture;
        float m_fAspect = -1;

        public static Camera main
        {
            get { return AllEnabled().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        /// <summary>
        /// Gives main here; in Unity, current is the camera that is rendering at that moment.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return AllEnabled(); } }
        static Camera[] AllEnabled() { return FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); }

        public int pixelWidth { get { return Mathf.RoundToInt(rect.width * Screen.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(rect.height * Screen.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public float aspect
        {
            get { return m_fAspect > 0 ? m_fAspect : pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; }
            set { m_fAspect = value; }
        }
        public void ResetAspect() { m_fAspect = -1; }

        float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary> The camera-space point (x right, y up, z forward) for a viewport point at distance z. </summary>
        Vector3 ViewportToLocal(Vector3 v)
        {
            float nx = v.x * 2 - 1, ny = v.y * 2 - 1;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, v.z);
            return new Vector3(nx * TanHalf * aspect * v.z, ny * TanHalf * v.z, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic) return new Vector3((l.x / (orthographicSize * aspect) + 1) * 0.5f, (l.y / orthographicSize + 1) * 0.5f, l.z);
            float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * TanHalf * aspect) + 1) * 0.5f, (l.y / (z * TanHalf) + 1) * 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) { return transform.position + transform.rotation * ViewportToLocal(position); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }

        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary> The six frustum planes (left, right, bottom, top, near, far), normals inward, as GeometryUtility gives them. </summary>
        internal Plane[] FrustumPlanes()
        {
            Vector3 c = transform.position;
            Vector3 Corner(float x, float y, float z) { return ViewportToWorldPoint(new Vector3(x, y, z)); }
            float n = nearClipPlane, f = farClipPlane;
            return new Plane[]
            {
                new Plane(Corner(0, 0, n), Corner(0, 1, n), Corner(0, 1, f)),
                new Plane(Corner(1, 1, n), Corner(1, 0, n), Corner(1, 0, f)),
                new Plane(Corner(1, 0, n), Corner(0, 0, n), Corner(0, 0, f)),
                new Plane(Corner(0, 1, n), Corner(1, 1, n), Corner(1, 1, f)),
                new Plane(transform.forward, Corner(0.5f, 0.5f, n)),
                new Plane(-transform.forward, Corner(0.5f, 0.5f, f)),
            };
        }

        /// <summary> Whether an enabled camera that draws the renderer's layer has its centre in view. </summary>
        internal static bool IsSeen(Renderer r)
        {
            // Only the transform's position is tested against each camera, while Unity's
            // visibility test uses the renderer's bounds. So here an object whose pivot lies
            // off-screen counts as unseen even if part of it shows.
            foreach (Camera cam in AllEnabled())
            {
                if ((cam.cullingMask & (1 << r.gameObject.layer)) == 0) continue;
                Vector3 v = cam.WorldToViewportPoint(r.transform.position);
                if (v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1 && v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane) return true;
            }
            return false;
        }
    }
}
