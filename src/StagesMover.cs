using UnityEngine;

/// <summary>
/// Moves the strip of stage buttons (this object, the parent of each stage's _Root) so that a
/// stage comes to the strip's starting place: at once with SetFocus, or smoothly over _MoveTime
/// seconds with MoveTo. Positions given are the stages' local positions in the strip.
/// </summary>
public class StagesMover : MonoBehaviour
{
    public float _MoveTime = 0.4f;

    private bool m_bInit;
    private Vector3 m_vFocusPosition;
    private Vector3 m_vFrom;
    private Vector3 m_vTo;
    private float m_fTimer;
    private bool m_bMoving;

    public void SetFocus(Vector3 vStagePosition)
    {
        m_bMoving = false;
        transform.localPosition = GetStripPosition(vStagePosition);
    }

    public void MoveTo(Vector3 vStagePosition)
    {
        m_vFrom = transform.localPosition;
        m_vTo = GetStripPosition(vStagePosition);
        m_fTimer = 0.0f;
        m_bMoving = true;
    }

    void Update()
    {
        if (m_bMoving)
        {
            m_fTimer += Time.deltaTime;
            float fTime01 = _MoveTime > 0 ? Mathf.Clamp01(m_fTimer / _MoveTime) : 1.0f;
            transform.localPosition = Vector3.Lerp(m_vFrom, m_vTo, Mathf.SmoothStep(0.0f, 1.0f, fTime01));
            m_bMoving = fTime01 < 1.0f;
        }
    }

    /// <summary>
    /// Where the strip must stand for the stage at vStagePosition to be where the strip's origin
    /// first stood; the strip keeps its depth.
    /// </summary>
    private Vector3 GetStripPosition(Vector3 vStagePosition)
    {
        if (!m_bInit)
        {
            m_bInit = true;
            m_vFocusPosition = transform.localPosition;
        }

        Vector3 vScale = transform.localScale;
        return new Vector3(m_vFocusPosition.x - vStagePosition.x * vScale.x,
                           m_vFocusPosition.y - vStagePosition.y * vScale.y,
                           transform.localPosition.z);
    }
}
