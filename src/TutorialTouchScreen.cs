/*
 * Plays a two-frame animation by switching the renderer's x texture offset between 0 and 0.5 every
 * _TimeBtwFrames seconds while enabled. StartAnim restarts from the first frame. StopAnim either
 * hides or keeps the object, and StopAnimAndDestroy removes it.
 */
using UnityEngine;

public class TutorialTouchScreen : MonoBehaviour
{
    public bool _PlayOnAwake = true;
    public float _TimeBtwFrames = 0.5f;

    private float m_fTimer;
    private Renderer m_CORenderer;
    /// <summary>
    /// True shows the offset-0 half.
    /// </summary>
    private bool m_bOver = true;

    //--------------------------------------
    void Awake()
    {
        m_CORenderer = renderer;
        // Stays disabled unless _PlayOnAwake is set, until StartAnim is called.
        enabled = _PlayOnAwake;
    }

    void Update()
    {
        m_fTimer += Time.deltaTime;
        if (m_fTimer >= _TimeBtwFrames)
        {
            m_bOver = !m_bOver;
            // Resetting to zero rather than subtracting drops leftover time, so frames can run
            // slightly longer than _TimeBtwFrames.
            m_fTimer = 0;

            if (m_bOver)
            {
                m_CORenderer.material.SetTextureOffset("_MainTex", Vector2.zero);
            }
            else
            {
                m_CORenderer.material.SetTextureOffset("_MainTex", new Vector2(0.5F, 0.0F));
            }
        }
    }

    public void StartAnim()
    {
        // Restarting shows the first frame immediately and times a full interval before the
        // switch.
        m_CORenderer.material.SetTextureOffset("_MainTex", Vector2.zero);
        m_bOver = true;
        m_fTimer = 0;
        enabled = true;
    }

    public void StopAnim(bool bHide)
    {
        enabled = false;
        // Object stays active only when bHide is false.
        gameObject.SetActive(!bHide);
    }

    public void StopAnimAndDestroy()
    {
        enabled = false;
        Destroy(gameObject);
    }
}
