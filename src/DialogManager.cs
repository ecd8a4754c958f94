using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Knows the scene's dialogs by name, shows and hides them, and routes the touches and the back
/// key from GameInput to the visible dialogs, the last shown first.
/// </summary>
public class DialogManager : TSingleton<DialogManager>
{
    public TDialog[] _Dialogs = new TDialog[0];
    public Camera _Camera;

    private List<TDialog> m_vShown = new List<TDialog>();

    /// <summary> The scene's dialogs still open: visible, or closing until their fade-out ends. </summary>
    public int NumOpenedDialogs
    {
        get { return System.Array.FindAll(_Dialogs, d => d && d.gameObject.activeInHierarchy).Length; }
    }

    public TDialog GetDialog(string strName)
    {
        foreach (TDialog coDialog in _Dialogs)
        {
            if (coDialog && coDialog.name == strName)
            {
                return coDialog;
            }
        }
        return null;
    }

    public void ShowDialog(string strName)
    {
        TDialog coDialog = GetDialog(strName);
        if (coDialog == null)
        {
            Debug.LogError("DialogManager: no dialog " + strName);
            return;
        }
        m_vShown.Remove(coDialog);
        m_vShown.Add(coDialog);
        coDialog.Visible = true;
    }

    public void HideDialog(string strName)
    {
        TDialog coDialog = GetDialog(strName);
        if (coDialog)
        {
            coDialog.Visible = false;
        }
    }

    /// <summary>
    /// The dialogs shown now, the last shown (or the last in _Dialogs) first.
    /// </summary>
    List<TDialog> VisibleDialogs()
    {
        List<TDialog> vVisible = new List<TDialog>();
        for (int i = m_vShown.Count - 1; i >= 0; --i)
        {
            if (m_vShown[i] && m_vShown[i].gameObject.activeInHierarchy && m_vShown[i].Visible)
            {
                vVisible.Add(m_vShown[i]);
            }
        }
        for (int i = _Dialogs.Length - 1; i >= 0; --i)
        {
            if (_Dialogs[i] && !vVisible.Contains(_Dialogs[i]) && _Dialogs[i].gameObject.activeInHierarchy && _Dialogs[i].Visible)
            {
                vVisible.Add(_Dialogs[i]);
            }
        }
        return vVisible;
    }

    Camera InputCamera
    {
        get { return _Camera ? _Camera : TSingleton<GUICamera>.singleton._GUICamera; }
    }

    public bool EvMouseButtonDown(int nID, Vector3 vPos)
    {
        foreach (TDialog coDialog in VisibleDialogs())
        {
            if (coDialog.EvMouseButtonDown(nID, vPos, InputCamera))
            {
                return true;
            }
        }
        return false;
    }

    public void EvMouseButton(int nID, Vector3 vPos)
    {
        foreach (TDialog coDialog in VisibleDialogs())
        {
            coDialog.EvMouseButton(nID, vPos, InputCamera);
        }
    }

    public void EvMouseButtonUp(int nID, Vector3 vPos, bool bClicked)
    {
        foreach (TDialog coDialog in VisibleDialogs())
        {
            coDialog.EvMouseButtonUp(nID, vPos, InputCamera);
        }
    }

    /// <summary>
    /// The back key goes to the dialog on top.
    /// </summary>
    public void EvKeyBackPressed()
    {
        List<TDialog> vVisible = VisibleDialogs();
        if (vVisible.Count > 0)
        {
            vVisible[0].EvKeyESCPressed();
        }
    }
}
