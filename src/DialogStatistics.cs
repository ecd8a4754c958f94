/*
 * Shows play totals from GameStatistics each time the dialog becomes visible. The Next button or
 * Escape fades the screen in, loads the stage named in GameSettings once the fade ends, then fades
 * back out.
 */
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
            // The text is rebuilt on every show rather than once in Awake, so it includes
            // statistics gathered since the last time it was shown.
            if (value) OnActivate();
        }
    }

    /// <summary>
    /// Writes the counted statistics: stages started, time played and stars collected.
    /// </summary>
    void OnActivate()
    {
        // The cast drops fractional seconds. For example, 3725 seconds gives 3725/3600 = 1 hour,
        // 3725/60 % 60 = 2 minutes and 3725 % 60 = 5 seconds, shown as "1:02:05". Hours are
        // neither padded nor capped.
        int nSeconds = (int)GameStatistics.TotalGameTime;
        output.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_STATISTICS"), GameStatistics.GameSessions,
            string.Format("{0}:{1:D2}:{2:D2}", nSeconds / 3600, nSeconds / 60 % 60, nSeconds % 60), GameStatistics.StarsTotalCollected);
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

    void EvBtnNextPressed()
    {
        // The handler is subscribed before the fade starts, so the end of this fade is not missed.
        // The handler removes itself when it runs.
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    public void EvFadeScreenEndShowing()
    {
        Visible = false;
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        // The stage is loaded while the fade covers the screen; the fade is hidden right after the
        // load call.
        Application.LoadLevel(GameSettings.SelectedStageName);
        TSingleton<FadeScreen>.singleton.Visible = false;
    }
    #endregion
}
