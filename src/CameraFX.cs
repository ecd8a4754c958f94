using UnityEngine;

/// <summary>
/// Shakes the camera it sits on: a shake pushes the camera off its rest position by up to the
/// type's strength and dies out over the type's time; a stronger shake replaces a weaker one.
/// </summary>
public class CameraFX : TSingleton<CameraFX>
{
    public enum ShakeType
    {
        Small,
        Medium,
        Big,
    }

    /// <summary>
    /// Strength (world units) and time (seconds) of each ShakeType, indexed by it.
    /// </summary>
    public float[] _ShakeStrength = { 0.05f, 0.15f, 0.4f };
    public float[] _ShakeTime = { 0.2f, 0.4f, 0.8f };

    private Transform m_COTransform;
    private Vector3 m_vRestPosition;
    private Vector3 m_vDirection;
    private float m_fStrength;
    private float m_fTime;
    private float m_fTimer;

    protected override void Awake()
    {
        base.Awake();
        m_COTransform = transform;
        enabled = false;
    }

    /// <summary>
    /// Shakes the scene's camera; the first push points away from vPosition, where the blast is.
    /// </summary>
    public static void Shake(ShakeType eType, Vector3 vPosition)
    {
        if (singleton)
        {
            singleton.StartShake(eType, vPosition);
        }
    }

    public void CallMediumShake()
    {
        StartShake(ShakeType.Medium, m_COTransform.position);
    }

    private void StartShake(ShakeType eType, Vector3 vPosition)
    {
        float fStrength = _ShakeStrength[(int)eType];
        // A running shake stronger than the new one, at its present strength, carries on.
        if (enabled && m_fStrength * (m_fTimer / m_fTime) > fStrength)
        {
            return;
        }
        if (!enabled)
        {
            m_vRestPosition = m_COTransform.localPosition;
        }

        m_vDirection = m_COTransform.position - vPosition;
        m_vDirection.y = 0.0f;
        m_vDirection = m_vDirection.sqrMagnitude > 0.0001f ? m_vDirection.normalized : Random.onUnitSphere;
        m_fStrength = fStrength;
        m_fTime = _ShakeTime[(int)eType];
        m_fTimer = m_fTime;
        enabled = true;
    }

    void LateUpdate()
    {
        m_fTimer -= Time.deltaTime;
        if (m_fTimer <= 0.0f)
        {
            m_COTransform.localPosition = m_vRestPosition;
            enabled = false;
            return;
        }

        // Each frame the push flips side and turns a little, shrinking linearly to nothing.
        m_vDirection = -(m_vDirection + Random.insideUnitSphere * 0.5f).normalized;
        m_COTransform.localPosition = m_vRestPosition + m_vDirection * (m_fStrength * m_fTimer / m_fTime);
    }
}
