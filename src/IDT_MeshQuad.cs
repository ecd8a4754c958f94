using UnityEngine;

/// <summary>
/// Builds a flat quad _QuadSize big into its MeshFilter, mapped to the _UVs part of the texture.
/// The quad starts at the object's origin and grows to the right (x), centred in height, so a
/// progress bar shortens from its right end.
/// </summary>
public class IDT_MeshQuad : MonoBehaviour
{
    public Vector2 _QuadSize = new Vector2(1, 1);
    public Rect _UVs = new Rect(0, 0, 1, 1);

    private void Awake()
    {
        GenerateQuad();
    }

    public void GenerateQuad()
    {
        MeshFilter coFilter = GetComponent<MeshFilter>();
        Mesh coMesh = coFilter.mesh;
        if (!coMesh)
        {
            coMesh = new Mesh();
            coFilter.mesh = coMesh;
        }

        float fHalfHeight = _QuadSize.y * 0.5f;
        coMesh.vertices = new Vector3[]
        {
            new Vector3(0, -fHalfHeight, 0),
            new Vector3(_QuadSize.x, -fHalfHeight, 0),
            new Vector3(0, fHalfHeight, 0),
            new Vector3(_QuadSize.x, fHalfHeight, 0),
        };
        coMesh.uv = new Vector2[]
        {
            new Vector2(_UVs.x, _UVs.y),
            new Vector2(_UVs.x + _UVs.width, _UVs.y),
            new Vector2(_UVs.x, _UVs.y + _UVs.height),
            new Vector2(_UVs.x + _UVs.width, _UVs.y + _UVs.height),
        };
        // Clockwise as seen from the camera in front (looking along +z).
        coMesh.triangles = new int[] { 0, 2, 3, 0, 3, 1 };
        coMesh.RecalculateNormals();
    }
}
