using UnityEngine;

/// <summary>
/// A button: shows _GameObjectOnTouchDown while a touch holds it and _GameObjectOnTouchUp
/// otherwise; a disabled button takes no touches.
/// </summary>
public class TButton : TDialogComponent
{
    public GameObject _GameObjectOnTouchDown;
    public GameObject _GameObjectOnTouchUp;

    public override void TouchDown(int nID, Vector3 vPos, Camera coCamera)
    {
        ShowPressed(true);
    }

    public override void TouchUp(int nID, Vector3 vPos, Camera coCamera)
    {
        ShowPressed(false);
    }

    protected void ShowPressed(bool bPressed)
    {
        if (_GameObjectOnTouchDown)
        {
            _GameObjectOnTouchDown.SetActive(bPressed);
        }
        if (_GameObjectOnTouchUp)
        {
            _GameObjectOnTouchUp.SetActive(!bPressed);
        }
    }
}
