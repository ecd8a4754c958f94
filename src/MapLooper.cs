using UnityEngine;

/// <summary>
/// Loops the map of the endless stage. Its children are the map's pieces, laid one after another
/// along z, each _PieceLength long from its position. A piece that the camera has left 20 units
/// behind (as WaveLooper counts waves passed) jumps forward by the whole stage length, and each
/// time the camera covers another stage length a lap ends (Stage.EndlessLoop).
/// </summary>
public class MapLooper : MonoBehaviour
{
    public float _PieceLength = 50.0f;

    private Transform m_COTransform;
    private float m_fLapEndZ;

    void Start()
    {
        m_COTransform = transform;
        m_fLapEndZ = GameCamera.singleton.Position.z + GetEndlessStageLength();
    }

    void Update()
    {
        float fCameraZ = GameCamera.singleton.Position.z;
        float fLength = GetEndlessStageLength();

        foreach (Transform piece in m_COTransform)
        {
            if (piece.position.z + _PieceLength < fCameraZ - 20.0f)
            {
                piece.position += Vector3.forward * fLength;
            }
        }

        if (fCameraZ >= m_fLapEndZ)
        {
            m_fLapEndZ += fLength;
            Stage.singleton.EndlessLoop();
        }
    }

    public float GetEndlessStageLength()
    {
        return transform.childCount * _PieceLength;
    }
}
