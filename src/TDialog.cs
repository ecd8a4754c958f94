/*
 * Routes a dialog's touches to its components and turns them into presses. A touch that goes down
 * goes to the first component in _Components that will take it, and m_vPressed records it under
 * its touch ID. Later moves with that ID go to the same component. On release the entry is dropped
 * and the component gets TouchUp; if the touch still lies over it while it is active and enabled,
 * ButtonPressed is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A dialog: shown and hidden through its _DialogInOut, it takes the touches that DialogManager
/// routes to it and calls ButtonPressed when a touch goes down and up on the same component.
/// </summary>
public class TDialog : MonoBehaviour
{
    public TDialogComponent[] _Components = new TDialogComponent[0];
    public DialogFadeInOut _DialogInOut;

    public event Action<string> EvDialogEndShowing;
    public event Action<string> EvDialogEndHiding;

    /// <summary>
    /// Maps each touch ID to the component that took that touch down, so several touches can be
    /// held at once with one entry each.
    /// </summary>
    private Dictionary<int, TDialogComponent> m_vPressed = new Dictionary<int, TDialogComponent>();

    public virtual bool Visible
    {
        get { return _DialogInOut.Visible; }
        set { _DialogInOut.Visible = value; }
    }

    public virtual bool IsActive
    {
        get { return _DialogInOut.IsActive; }
    }

    public virtual void Awake()
    {
        _DialogInOut._EvEndShowing = EvEndShowing;
        _DialogInOut._EvEndHiding = EvEndHiding;
    }

    protected virtual void Start()
    {
    }

    public virtual void OnDestroy()
    {
    }

    public virtual void SetVisible(bool bVisible)
    {
        _DialogInOut.SetVisible(bVisible);
    }

    public virtual void EvEndShowing()
    {
        if (EvDialogEndShowing != null)
        {
            EvDialogEndShowing(name);
        }
    }

    public virtual void EvEndHiding()
    {
        // Touches still held when hiding ends are forgotten: their later release finds no entry,
        // so neither TouchUp nor ButtonPressed follows.
        m_vPressed.Clear();
        if (EvDialogEndHiding != null)
        {
            EvDialogEndHiding(name);
        }
    }

    public TDialogComponent GetDialogComponent(string strName)
    {
        // This is a linear search: the first component with that name wins, destroyed entries are
        // skipped, and null comes back when none matches.
        foreach (TDialogComponent coComponent in _Components)
        {
            if (coComponent && coComponent.name == strName)
            {
                return coComponent;
            }
        }
        return null;
    }

    /// <summary>
    /// Back key: the dialogs that answer it override this.
    /// </summary>
    public virtual void EvKeyESCPressed()
    {
    }

    protected virtual void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
    }

    public virtual bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
    {
        return CheckMouseBtnDown(nID, vPos, coCamera);
    }

    public virtual void EvMouseButton(int nID, Vector3 vPos, Camera coCamera)
    {
        TDialogComponent coComponent;
        if (m_vPressed.TryGetValue(nID, out coComponent) && coComponent)
        {
            coComponent.TouchMove(nID, vPos, coCamera);
        }
    }

    public virtual void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
    {
        CheckMouseBtnUp(nID, vPos, coCamera);
    }

    /// <summary>
    /// The first active, enabled component under the touch takes it.
    /// </summary>
    protected virtual bool CheckMouseBtnDown(int nID, Vector3 vPos, Camera coCamera)
    {
        Ray ray = coCamera.ScreenPointToRay(vPos);
        // Order in _Components is priority: where colliders overlap, the earlier component takes
        // the touch.
        foreach (TDialogComponent coComponent in _Components)
        {
            if (coComponent && coComponent.IsActive && coComponent.Enabled && coComponent.HitTest(ray))
            {
                // A touch ID that is reused replaces whatever entry it had.
                m_vPressed[nID] = coComponent;
                coComponent.TouchDown(nID, vPos, coCamera);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Releasing a touch over the component it went down on presses that component.
    /// </summary>
    protected virtual bool CheckMouseBtnUp(int nID, Vector3 vPos, Camera coCamera)
    {
        TDialogComponent coComponent;
        if (!m_vPressed.TryGetValue(nID, out coComponent))
        {
            return false;
        }
        // The entry is removed before any check, so a destroyed component still ends the touch.
        m_vPressed.Remove(nID);
        if (!coComponent)
        {
            return false;
        }
        // TouchUp runs first, so the component settles its look and value before ButtonPressed
        // reads them. The hit test is repeated because the touch may have slid off.
        coComponent.TouchUp(nID, vPos, coCamera);
        if (coComponent.IsActive && coComponent.Enabled && coComponent.HitTest(coCamera.ScreenPointToRay(vPos)))
        {
            ButtonPressed(coComponent, nID, coCamera);
        }
        return true;
    }
}
