using UnityEngine;

/// <summary>
/// A part of a dialog that takes touches: the dialog finds it by name, tests a touch against its
/// collider and tells it when a touch goes down on it, moves and goes up.
/// </summary>
public class TDialogComponent : MonoBehaviour
{
    public Collider _Collider;

    private bool m_bEnabled = true;

    public virtual bool Enabled
    {
        get { return m_bEnabled; }
        set { m_bEnabled = value; }
    }

    public virtual bool Visible
    {
        get { return gameObject.activeSelf; }
        set { SetVisible(value); }
    }

    /// <summary>
    /// Whether it takes part in the dialog now; the base asks for the object active in the scene.
    /// </summary>
    public virtual bool IsActive
    {
        get { return gameObject.activeInHierarchy; }
    }

    public virtual void SetVisible(bool bVisible)
    {
        gameObject.SetActive(bVisible);
    }

    /// <summary>
    /// Whether the ray of a touch hits this component's collider.
    /// </summary>
    public virtual bool HitTest(Ray ray)
    {
        Collider coCollider = _Collider ? _Collider : GetComponent<Collider>();
        RaycastHit hit;
        return coCollider && coCollider.enabled && coCollider.gameObject.activeInHierarchy && coCollider.Raycast(ray, out hit, Mathf.Infinity);
    }

    public virtual void TouchDown(int nID, Vector3 vPos, Camera coCamera)
    {
    }

    public virtual void TouchMove(int nID, Vector3 vPos, Camera coCamera)
    {
    }

    public virtual void TouchUp(int nID, Vector3 vPos, Camera coCamera)
    {
    }
}
