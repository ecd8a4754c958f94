using UnityEngine;

/// <summary>
/// A check box: a button that keeps its pressed look (_GameObjectOnTouchDown) while Selected. The
/// dialog selects it from ButtonPressed; a touch only shows the pressed look while it is held.
/// </summary>
public class TCheckBox : TButton
{
    private bool m_bSelected;

    public bool Selected
    {
        get { return m_bSelected; }
        set
        {
            m_bSelected = value;
            ShowPressed(value);
        }
    }

    public override void TouchUp(int nID, Vector3 vPos, Camera coCamera)
    {
        ShowPressed(m_bSelected);
    }
}
