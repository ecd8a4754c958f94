/*
 * Scrolls track textures in proportion to how far the object moves, so the treads appear to roll;
 * it runs only while the renderer is visible.
 */
using UnityEngine;

public class TankTracksTextureShift : MonoBehaviour
{
    public float _ShiftSpeed;
    public string[] _TextureChannels;

    Renderer m_CoRenderer;
    Transform m_CoTransform;
    Vector3 m_vLastPos;
    Vector2 m_vNewOffset;
    Material m_Material;

    void Start()
    {
        m_CoRenderer = renderer;
        m_CoTransform = transform;
        m_vLastPos = m_CoTransform.position;

        // Starts disabled when not visible; OnBecameVisible turns it back on.
        if (!m_CoRenderer.isVisible)
        {
            enabled = false;
            return;
        }
    }

    void Update()
    {
        if (m_CoTransform == null)
        {
            m_CoTransform = transform;
        }

        if ((m_CoTransform.position - m_vLastPos).magnitude > 0.001f)
        {
            // Renderer.material gives this renderer its own material instance, so other objects
            // sharing the material are unaffected.
            m_Material = m_CoRenderer.material;
            // The offset advances along v by the distance moved times _ShiftSpeed, using
            // _MainTex's offset as the base for every listed channel.
            m_vNewOffset = m_Material.GetTextureOffset("_MainTex") + Vector2.up * Vector3.Distance(m_CoTransform.position, m_vLastPos) * _ShiftSpeed;
            foreach (string strTexChannelName in _TextureChannels)
            {
                m_Material.SetTextureOffset(strTexChannelName, m_vNewOffset);
            }
        }
        m_vLastPos = m_CoTransform.position;

    }

    void OnBecameVisible()
    {
        enabled = true;
    }
}
