using UnityEngine;

public class DialogStatistics : TDialog
{
    public TextMesh output;

    public override void Awake()
    {
        base.Awake();
    }

    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
            if (value) OnActivate();
        }
    }

    void OnActivate()
    {
    }

    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, UnityEngine.Camera coCamera)
    {
        switch(coDialogComponent.name)
        {
            case "BtnNext":
                EvBtnNextPressed();
                break;
        }
    }
    #region METHODS
    public override void EvKeyESCPressed()
    {
        EvBtnNextPressed();
    }

    /// <summary>
    /// Subscribe before starting the fade so the end-of-showing event cannot be missed.
    /// </summary>
    void EvBtnNextPressed()
    {
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    /// <summary>
    /// Loads the selected stage by name while the screen is covered, then starts the fade out.
    /// </summary>
    public void EvFadeScreenEndShowing()
    {
        Visible = false;
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        Application.LoadLevel(GameSettings.SelectedStageName);
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
    #endregion
}
