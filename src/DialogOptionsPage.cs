using UnityEngine;

/// <summary>
/// A page that the options open (help, credits): its Back button or the back key hides it and
/// shows the options again.
/// </summary>
public class DialogOptionsPage : TDialog
{
    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        switch (coDialogComponent.name)
        {
            case "BtnBack":
                EvKeyESCPressed();
                break;
        }
    }

    public override void EvKeyESCPressed()
    {
        Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
    }
}
