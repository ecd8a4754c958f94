using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A scrolling list of rows inside a dialog. The rows (_Items, top to bottom, _ItemExt.y apart)
/// share a parent whose origin is the centre of a window _ScrollHeight high, _NumVisibleSlots rows
/// tall. A drag on the component's collider scrolls them while ScrollEnabled, kept so that the
/// first row stays at or above the top slot and the last row at or below the bottom slot. Rows
/// outside the window have their renderers and colliders switched off. _Slider, shown while the
/// list is longer than the window, runs from the top slot to the bottom slot of the same frame to
/// mark how far the list is scrolled.
/// </summary>
public class DialogCOScrollerOpt : TDialogComponent
{
    public Vector2 _ItemExt = new Vector2(1, 1);
    public float _ScrollHeight = 10;
    public int _NumVisibleSlots = 10;
    public DialogFadeInOut _Slider;
    public Transform[] _Items = new Transform[0];

    private bool m_bScrollEnabled = true;
    private bool[] m_tItemShown = new bool[0];
    private int m_nTouchID = -1;
    private float m_fTouchY;

    /// <summary>
    /// Whether a drag scrolls the list; the calls from code scroll it either way.
    /// </summary>
    public bool ScrollEnabled
    {
        get { return m_bScrollEnabled; }
        set
        {
            m_bScrollEnabled = value;
            m_nTouchID = -1;
        }
    }

    private void Start()
    {
        SetItems(_Items);
    }

    public void SetItems(Transform[] tItems)
    {
        _Items = tItems;
        m_tItemShown = new bool[tItems.Length];
        m_nTouchID = -1;
        UpdateItems(true);
    }

    /// <summary>
    /// Scrolls the whole list by fDelta (up when positive), as far as its bounds allow.
    /// </summary>
    public void MoveItems(float fDelta)
    {
        float fMin, fMax;
        GetScrollRange(out fMin, out fMax);
        MoveItems(Mathf.Clamp(fDelta, fMin, fMax), 0, _Items.Length - 1);
    }

    /// <summary>
    /// Moves rows nFirst to nLast by fDelta (up when positive), with no bounds.
    /// </summary>
    public void MoveItems(float fDelta, int nFirst, int nLast)
    {
        for (int i = nFirst; i <= nLast; ++i)
        {
            _Items[i].localPosition += new Vector3(0, fDelta, 0);
        }
        UpdateItems(false);
    }

    /// <summary>
    /// Whether the whole list can scroll up by fDelta before its last row rises above the bottom slot.
    /// </summary>
    public bool CanMoveUp(float fDelta)
    {
        float fMin, fMax;
        GetScrollRange(out fMin, out fMax);
        return fDelta <= fMax + 0.001f;
    }

    /// <summary>
    /// Moves a row from place nFrom to place nTo in the order of _Items; the rows keep their
    /// positions until they are moved.
    /// </summary>
    public void MoveItem(int nFrom, int nTo)
    {
        List<Transform> vItems = new List<Transform>(_Items);
        List<bool> vShown = new List<bool>(m_tItemShown);
        Transform coItem = vItems[nFrom];
        bool bShown = vShown[nFrom];
        vItems.RemoveAt(nFrom);
        vShown.RemoveAt(nFrom);
        vItems.Insert(nTo, coItem);
        vShown.Insert(nTo, bShown);
        _Items = vItems.ToArray();
        m_tItemShown = vShown.ToArray();
    }

    /// <summary>
    /// Whether any of the rows from nStart to nEnd (either order) is in the window now. The player's
    /// row and the number of friends still to pass it do not change that: the window is known from
    /// the rows' positions.
    /// </summary>
    public bool ItemsVisible(int nStart, int nEnd, int nPlayerIndex, int nNumPlayersBeatedMe)
    {
        for (int i = Mathf.Min(nStart, nEnd); i <= Mathf.Max(nStart, nEnd); ++i)
        {
            if (IsItemInWindow(i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Scrolls row nIndex to the middle slot (slot _NumVisibleSlots / 2 from the top), or as near
    /// as the list's bounds allow.
    /// </summary>
    public void SetFocusOnItem(int nIndex)
    {
        FocusItem(nIndex, _NumVisibleSlots / 2);
    }

    /// <summary>
    /// Scrolls row nIndex to the top slot, or as near as the list's bounds allow.
    /// </summary>
    public void SetFocusOnItemNoOffset(int nIndex)
    {
        FocusItem(nIndex, 0);
    }

    private void FocusItem(int nIndex, int nSlot)
    {
        if (_Items.Length == 0)
        {
            return;
        }
        nIndex = Mathf.Clamp(nIndex, 0, _Items.Length - 1);
        MoveItems(SlotY(nSlot) - _Items[nIndex].localPosition.y);
    }

    /// <summary>
    /// Height of the centre of slot nSlot, counted from the top slot (0).
    /// </summary>
    private float SlotY(int nSlot)
    {
        return _ScrollHeight * 0.5f - _ItemExt.y * (nSlot + 0.5f);
    }

    /// <summary>
    /// How far the whole list may move: down to fMin (negative) and up to fMax.
    /// </summary>
    private void GetScrollRange(out float fMin, out float fMax)
    {
        fMin = 0;
        fMax = 0;
        if (_Items.Length == 0)
        {
            return;
        }
        float fTop = float.MinValue;
        float fBottom = float.MaxValue;
        for (int i = 0; i < _Items.Length; ++i)
        {
            fTop = Mathf.Max(fTop, _Items[i].localPosition.y);
            fBottom = Mathf.Min(fBottom, _Items[i].localPosition.y);
        }
        fMin = SlotY(0) - fTop;
        fMax = Mathf.Max(fMin, -SlotY(0) - fBottom);
    }

    private bool IsItemInWindow(int nIndex)
    {
        return Mathf.Abs(_Items[nIndex].localPosition.y) < (_ScrollHeight + _ItemExt.y) * 0.5f - 0.01f * _ItemExt.y;
    }

    /// <summary>
    /// Shows the rows in the window and hides the others (all of them when bForce, otherwise
    /// those that came in or went out), then places the slider.
    /// </summary>
    private void UpdateItems(bool bForce)
    {
        for (int i = 0; i < _Items.Length; ++i)
        {
            bool bShow = IsItemInWindow(i);
            if (bForce || bShow != m_tItemShown[i])
            {
                m_tItemShown[i] = bShow;
                foreach (Renderer coRenderer in _Items[i].GetComponentsInChildren<Renderer>(true))
                {
                    coRenderer.enabled = bShow;
                }
                foreach (Collider coCollider in _Items[i].GetComponentsInChildren<Collider>(true))
                {
                    coCollider.enabled = bShow;
                }
            }
        }

        float fMin, fMax;
        GetScrollRange(out fMin, out fMax);
        bool bScrollable = fMax - fMin > 0.001f;
        _Slider.Visible = bScrollable;
        if (bScrollable)
        {
            Vector3 vPos = _Slider.transform.localPosition;
            vPos.y = Mathf.Lerp(SlotY(0), -SlotY(0), -fMin / (fMax - fMin));
            _Slider.transform.localPosition = vPos;
        }
    }

    public override void TouchDown(int nID, Vector3 vPos, Camera coCamera)
    {
        if (m_bScrollEnabled && _Items.Length > 0)
        {
            m_nTouchID = nID;
            m_fTouchY = TouchY(vPos, coCamera);
        }
    }

    public override void TouchMove(int nID, Vector3 vPos, Camera coCamera)
    {
        if (nID != m_nTouchID)
        {
            return;
        }
        float fY = TouchY(vPos, coCamera);
        MoveItems(fY - m_fTouchY);
        m_fTouchY = fY;
    }

    public override void TouchUp(int nID, Vector3 vPos, Camera coCamera)
    {
        if (nID == m_nTouchID)
        {
            m_nTouchID = -1;
        }
    }

    /// <summary>
    /// Height of a touch in the rows' frame.
    /// </summary>
    private float TouchY(Vector3 vPos, Camera coCamera)
    {
        return _Items[0].parent.InverseTransformPoint(coCamera.ScreenToWorldPoint(vPos)).y;
    }
}
