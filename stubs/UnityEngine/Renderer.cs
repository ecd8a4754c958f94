// Stand-in for Unity's Renderer: whether it is enabled, its materials (each renderer gets its own copy on first `material` access) and its bounds.
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_bEnabled = true;
        Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_bEnabled; } set { m_bEnabled = value; } }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy && Camera.IsSeen(this); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; } }

        /// <summary> The renderer's own material: the shared one is copied once, on first access, as Unity does. </summary>
        public Material material { get { return Instanced(0); } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Instanced(i); return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        Material Instanced(int i)
        {
            if (i >= m_Materials.Length || !m_Materials[i]) return null;
            if (m_Materials[i].m_Owner != this)
            {
                Material copy = new Material(m_Materials[i]);
                copy.name = m_Materials[i].name + " (Instance)";
                copy.m_Owner = this;
                m_Materials[i] = copy;
            }
            return m_Materials[i];
        }

        /// <summary> World box of the mesh in the MeshFilter; with no vertices, a unit box at the position scaled by lossyScale. </summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                if (!mesh || mesh.m_Vertices.Length == 0) return new Bounds(transform.position, transform.lossyScale);
                Bounds local = mesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }
}
