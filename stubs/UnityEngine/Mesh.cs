// Stand-in for Unity's Mesh: vertex arrays, triangle indices and bounds; RecalculateNormals and RecalculateBounds compute them.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [System.NonSerialized] internal MeshFilter m_Owner;
        internal Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Mesh() { }

        // As in Unity the arrays are copied in and out: change a read array and assign it back.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
        /// <summary> Setting the triangles recalculates the bounds, as in Unity. </summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = Copy(value); RecalculateBounds(); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        /// <summary> Per-vertex normals: the sum of the (area-weighted) normals of the triangles using the vertex, normalized; clockwise triangles face the viewer as in Unity. </summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }
}
