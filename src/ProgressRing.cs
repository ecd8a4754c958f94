using UnityEngine;

/// <summary>
/// Fills a unit square like a clock sweep. Four triangles share the centre vertex 0, and each one
/// covers the edge between two corners.
/// </summary>
public class ProgressRing : MonoBehaviour
{
    #region Member Variables

    private MeshFilter m_MeshFilter;
    private Mesh m_Mesh;

    #endregion

    #region Unity Overrides

    void Awake()
    {
        // Starting at -1 makes the first SetProgress, clamped to 0 or more, always count as a
        // change.
        _fProgress = -1.0f;
        m_MeshFilter = GetComponent<MeshFilter>();

        // create the mesh and store how things should look when progress is 1
        m_Mesh = new Mesh();

        // The corners run from bottom-left through top-left, top-right and bottom-right, then back
        // to bottom-left. Vertex 5 repeats vertex 1 so the last triangle closes the square.
        m_tFinalVertices[0] = new Vector3(0, 0, 0);
        m_tFinalVertices[1] = new Vector3(-0.5f, -0.5f, 0);
        m_tFinalVertices[2] = new Vector3(-0.5f, 0.5f, 0);
        m_tFinalVertices[3] = new Vector3(0.5f, 0.5f, 0);
        m_tFinalVertices[4] = new Vector3(0.5f, -0.5f, 0);
        m_tFinalVertices[5] = new Vector3(-0.5f, -0.5f, 0);

        m_tFinalUVs[0] = new Vector2(0.5f, 0.5f);
        m_tFinalUVs[1] = new Vector2(0, 0);
        m_tFinalUVs[2] = new Vector2(0, 1);
        m_tFinalUVs[3] = new Vector2(1, 1);
        m_tFinalUVs[4] = new Vector2(1, 0);
        m_tFinalUVs[5] = new Vector2(0, 0);

        m_Mesh.vertices = m_tFinalVertices;
        m_Mesh.uv = m_tFinalUVs;
        m_Mesh.triangles = m_tIndices;

        m_Mesh.RecalculateBounds();
        m_MeshFilter.mesh = m_Mesh; 

        // create our temp vertex and uv array values
        for (int i = 0; i < 6; ++i)
        {
            m_tTempUVs[i] = m_tFinalUVs[i];
            m_tTempVertices[i] = m_tFinalVertices[i];
        }
    }
    #endregion

    #region Public Methods

    public void SetProgress(float progress)
    {
        if (m_Mesh == null)
        {
            return;
        }
        // The cap of 0.99 keeps whole at 3 or less and end_index at 5 or less. At exactly 1,
        // end_index would be 6 and fall outside the six-element arrays.
        progress = Mathf.Clamp(progress, 0, 0.99f);

        if (Mathf.Abs(progress - _fProgress) <= float.Epsilon)
        {
            return;
        }

        _fProgress = progress;

        // set all the vertex/uvs to what rotation 0 should be
        for (int i = 1; i < 6; ++i)
        {
            m_tTempUVs[i] = m_vecUVCenter;
            m_tTempVertices[i] = Vector3.zero;
        }

        // only build triangles when progress is large enough to show
        if (_fProgress >= float.Epsilon)
        {
            // if we get here we know that at least one of our triangles should
            // have some vertex data to show up
            m_tTempUVs[1] = m_tFinalUVs[1];
            m_tTempVertices[1] = m_tFinalVertices[1];

            // For example, progress 0.6 gives achievement 2.4 and whole 2. Triangles 0-1-2 and
            // 0-2-3 are full, and vertex 4 sits 40% of the way from corner 3 to corner 4.
            float achievement = _fProgress * 4;        
            int whole = Mathf.FloorToInt(achievement);

            if (whole > 0)
            {
                // our start point isn't the same as vertices[1]. add it back into the mix.
                m_tTempUVs[0] = m_tFinalUVs[0];
                m_tTempUVs[1] = m_tFinalUVs[1];
                m_tTempUVs[2] = m_tFinalUVs[2];
                m_tTempVertices[0] = m_tFinalVertices[0];
                m_tTempVertices[1] = m_tFinalVertices[1];
                m_tTempVertices[2] = m_tFinalVertices[2];

                for (int i = 2; i <= whole; ++i)
                {
                    // add one to account for our first cut being out of place
                    int index = i + 1;

                    m_tTempUVs[index] = m_tFinalUVs[index];
                    m_tTempVertices[index] = m_tFinalVertices[index];
                }
            }

            achievement = achievement % 1;

            // With whole 0, as at progress 0.1, vertex 2 moves 40% from corner 1 toward corner 2.
            int mid_index = whole + 1;
            int end_index = whole + 2;

            m_tTempUVs[end_index] = Vector2.Lerp(m_tFinalUVs[mid_index], m_tFinalUVs[end_index], achievement);
            // Vector2.Lerp drops z. This is harmless only while every final vertex has z equal to
            // 0.
            m_tTempVertices[end_index] = Vector2.Lerp(m_tFinalVertices[mid_index], m_tFinalVertices[end_index], achievement);
        }
        
        // Vertices and UVs are reassigned every time because the mesh is rebuilt from the temp
        // arrays.
        m_Mesh.vertices = m_tTempVertices;
        m_Mesh.uv = m_tTempUVs;
        m_Mesh.triangles = m_tIndices;
    }

    #endregion

    #region Member Variables

    private Vector3[] m_tFinalVertices = new Vector3[6];
    private Vector2[] m_tFinalUVs = new Vector2[6];
    private int[] m_tIndices = new int[] { 0, 1, 2,       0, 2, 3,        0, 3, 4,        0, 4, 5};    
    
    Vector3[] m_tTempVertices = new Vector3[6];
    Vector2[] m_tTempUVs = new Vector2[6];

    // final UVs of our start vertex
    Vector2 m_vecUVCenter = new Vector2(0.5f, 0.5f);

    private float _fProgress;

    #endregion
}
