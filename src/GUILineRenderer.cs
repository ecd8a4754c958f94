/*
 * Builds a flat ribbon mesh from a list of points, with one quad of four vertices and two
 * triangles for each segment, widened sideways in the horizontal plane. The object stays inactive
 * until SetPoints gets at least two points. When the point count changes, the mesh is rebuilt with
 * new arrays, UVs and triangles. Otherwise only the vertex positions are rewritten in the kept
 * arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUILineRenderer : MonoBehaviour
{
    /// <summary>
    /// This is a reference type, so a caller can keep its list and change pos in place between
    /// SetPoints calls.
    /// </summary>
    public class GUILinePoint
    {
        public Vector3 pos;
        /// <summary>
        /// This multiplies _LineWidth at this point, so 1 gives the full width on each side.
        /// </summary>
        public float width;

        public GUILinePoint(Vector3 p, float w)
        {
            pos = p;
            width = w;
        }
    }

    private Mesh m_Mesh;
    private MeshFilter m_COMeshFilter;
    private Vector3[] m_Vertices;
    private int[] m_Triangles;
    private int m_nPoints;

    public float _LineWidth = 1f;

    void Awake()
    {
        // The object is hidden from the start; SetPoints turns it on only once it has a line to
        // show.
        gameObject.SetActive(false);
        m_COMeshFilter = GetComponent<MeshFilter>();        
    }

    public void SetPoints(List<GUILinePoint> vPoints)
    {
        if (vPoints.Count > 1)
        {
            gameObject.SetActive(true);

            if (vPoints.Count != m_nPoints)
            {
                RebuildMesh(vPoints);
            }
            else
            {
                Vector3 vTrans; Vector3 vRTrans;
                int index = 0;
                for (int i = 0; i < vPoints.Count - 1; i++)
                {
                    vTrans = vPoints[i + 1].pos - vPoints[i].pos;
                    // Turning the segment 90 degrees about y gives the sideways direction: (2,0,0)
                    // becomes (0,0,-2), normalized to (0,0,-1). A zero-length segment gives a zero
                    // offset and a collapsed quad.
                    vTrans = Quaternion.Euler(0, 90, 0) * vTrans;
                    vTrans = vTrans.normalized * _LineWidth;
                    vRTrans = vTrans * -1;

                    index = i * 4;

                    m_Vertices[index] = vPoints[i].pos + vTrans * vPoints[i].width;
                    m_Vertices[index + 1] = vPoints[i + 1].pos + vTrans * vPoints[i + 1].width;
                    m_Vertices[index + 2] = vPoints[i].pos + vRTrans * vPoints[i].width;
                    m_Vertices[index + 3] = vPoints[i + 1].pos + vRTrans * vPoints[i + 1].width;
                }

                m_Mesh.vertices = m_Vertices;
                m_Mesh.triangles = m_Triangles;
                m_Mesh.RecalculateBounds();
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void RebuildMesh(List<GUILinePoint> vPoints)
    {
        m_nPoints = vPoints.Count;

        Vector3[] vertices = new Vector3[(vPoints.Count - 1) * 4];
        Vector2[] uvs = new Vector2[(vPoints.Count - 1) * 4];
        int[] triangles = new int[(vPoints.Count - 1) * 6];

        Vector3 vTrans; Vector3 vRTrans;
        int index = 0;
        int indexTriangles = 0;
        for (int i = 0; i < vPoints.Count - 1; i++)
        {
            vTrans = vPoints[i + 1].pos - vPoints[i].pos;
            vTrans = Quaternion.Euler(0, 90, 0) * vTrans;
            vTrans = vTrans.normalized * _LineWidth;
            vRTrans = vTrans * -1;

            index = i * 4;
            indexTriangles = i * 6;

            // Example: a segment from (0,0,0) to (2,0,0), with both widths and _LineWidth at 1,
            // gives (0,0,-1), (2,0,-1), (0,0,1) and (2,0,1). Segments share no vertices, so joints
            // are not merged.
            vertices[index] = vPoints[i].pos + vTrans * vPoints[i].width;
            vertices[index + 1] = vPoints[i + 1].pos + vTrans * vPoints[i + 1].width;
            vertices[index + 2] = vPoints[i].pos + vRTrans * vPoints[i].width;
            vertices[index + 3] = vPoints[i + 1].pos + vRTrans * vPoints[i + 1].width;

            // Each segment maps the whole texture: u runs from 0 to 1 along it, and v is 1 on one
            // side and 0 on the other.
            uvs[index] = new Vector2(0, 1);
            uvs[index + 1] = new Vector2(1, 1);
            uvs[index + 2] = new Vector2(0, 0);
            uvs[index + 3] = new Vector2(1, 0);

            // Relative to the segment's first vertex, the two triangles are (2,3,1) and (1,2,0),
            // and their winding decides which side faces the camera. The in-place update keeps the
            // same vertex order, so these indices stay valid.
            triangles[indexTriangles + 5] = index;
            triangles[indexTriangles + 4] = index + 1;
            triangles[indexTriangles + 3] = index + 2;
            triangles[indexTriangles + 2] = index + 1;
            triangles[indexTriangles + 1] = index + 3;
            triangles[indexTriangles] = index + 2;
        }

        if (!m_Mesh)
        {
            m_Mesh = new Mesh();
        }
        // A reused mesh drops its old triangles first, which may index past a smaller vertex array.
        m_Mesh.Clear();
        m_Mesh.vertices = vertices;
        m_Mesh.uv = uvs;
        m_Mesh.triangles = triangles;
        // Normals are computed only here; the in-place update keeps the old ones.
        m_Mesh.RecalculateNormals();
        m_Mesh.RecalculateBounds();
        m_Mesh.name = "GUI_LINE";

        m_COMeshFilter.mesh = m_Mesh;

        m_Vertices = vertices;
        m_Triangles = triangles;
    }

    void OnDestroy()
    {
        // The mesh was created with new Mesh(), so it is destroyed here together with the
        // component.
        Destroy(m_Mesh);
    }
}
