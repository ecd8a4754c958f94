/// <summary>
/// Spring follower integrated with Runge-Kutta 4: the value is pulled toward the target with
/// stiffness k and slowed by damping b (acceleration = k * (target - value) - b * velocity).
/// </summary>
public class RK4
{
    public float k = 50.0f;
    public float b = 5.0f;

    private float m_fValue;
    private float m_fVelocity;
    private float m_fTarget;

    public float getValue()
    {
        return m_fValue;
    }

    public void setTarget(float fTarget)
    {
        m_fTarget = fTarget;
    }

    /// <summary>
    /// Advances the spring by fDeltaTime seconds with one RK4 step.
    /// </summary>
    public void Update(float fDeltaTime)
    {
        float x1 = m_fValue;
        float v1 = m_fVelocity;
        float a1 = Acceleration(x1, v1);

        float x2 = m_fValue + v1 * fDeltaTime * 0.5f;
        float v2 = m_fVelocity + a1 * fDeltaTime * 0.5f;
        float a2 = Acceleration(x2, v2);

        float x3 = m_fValue + v2 * fDeltaTime * 0.5f;
        float v3 = m_fVelocity + a2 * fDeltaTime * 0.5f;
        float a3 = Acceleration(x3, v3);

        float x4 = m_fValue + v3 * fDeltaTime;
        float v4 = m_fVelocity + a3 * fDeltaTime;
        float a4 = Acceleration(x4, v4);

        m_fValue += (v1 + 2.0f * v2 + 2.0f * v3 + v4) * fDeltaTime / 6.0f;
        m_fVelocity += (a1 + 2.0f * a2 + 2.0f * a3 + a4) * fDeltaTime / 6.0f;
    }

    private float Acceleration(float fValue, float fVelocity)
    {
        return k * (m_fTarget - fValue) - b * fVelocity;
    }
}
