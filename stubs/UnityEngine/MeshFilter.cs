// Stand-in for Unity's MeshFilter: the mesh a MeshRenderer shows (`mesh` gives the filter its own copy on first access).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh && m_Mesh.m_Owner != this)
                {
                    Mesh copy = Instantiate(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    copy.m_Owner = this;
                    m_Mesh = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }
}
