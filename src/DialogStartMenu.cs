/*
 * Drives the start menu. Each button press is remembered and routed by the pressed component's
 * name. The buttons that lead elsewhere start a fade and subscribe a one-shot handler for the
 * fade's end. When the fade ends, that handler hides this dialog, opens the dialog or loading
 * screen that matches the remembered button, and fades back out. The more-games and exit buttons
 * act at once, with no fade.
 */
using UnityEngine;
using System;
using Prime31;

public class DialogStartMenu : TDialog
{
    public string _MoreGamesUrl = "www.gamestudio.example";

    public static event Action EventBtnHiscorePressed;

    public static event Action EventStartIntro;

    /// <summary>
    /// Set on every press and read later by EvFadeScreenEndShowing, so it must still hold the
    /// pressed button when the fade finishes.
    /// </summary>
    protected TDialogComponent m_COLastPressedButton;

    protected override void Start()
    {
        base.Start();
        // The fade screen's first state depends on whether TitleScreen.launched was set. The flag
        // is cleared two lines down, so it only affects the first Start after something sets it.
        TSingleton<FadeScreen>.singleton.SetVisble(!TitleScreen.launched);
        TSingleton<FadeScreen>.singleton.Visible = false;
        TitleScreen.launched = false;
        this.Visible = true;
        GameInput.IsActive = true;
    }

    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        m_COLastPressedButton = coDialogComponent;
        switch (coDialogComponent.name)
        {
            case "BtnStartGame":
                EvBtnStartGamePressed();
                break;
            case "BtnGameCenter":
                EvBtnHiscorePressed();
                break;
            // Both buttons share one handler. The choice between the options and statistics
            // dialogs is made only after the fade, from m_COLastPressedButton.
            case "BtnOptions":
            case "BtnStatistics":
                EvBtnOptionsPressed();
                break;
            case "BtnMoreGames":
                EvBtnMoreGamesPressed();
                break;
            case "BtnExit":
                EvBtnExitPressed();
                break;
        }
    }

    void EvBtnStartGamePressed()
    {
        // Stored before the fade, so the flag is already saved when the loading screen is shown
        // after the fade.
        PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);

        TSingleton<FadeScreen>.singleton.Visible = true;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
    }

    void EvBtnHiscorePressed()
    {
        TSingleton<FadeScreen>.singleton.Visible = true;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
        // Listeners are notified only when at least one is subscribed, which avoids invoking a
        // null delegate.
        if (DialogStartMenu.EventBtnHiscorePressed != null)
        {
            DialogStartMenu.EventBtnHiscorePressed();
        }
    }

    void EvBtnOptionsPressed()
    {
        TSingleton<FadeScreen>.singleton.Visible = true;
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
    }

    void EvBtnMoreGamesPressed()
    {
        Application.OpenURL(_MoreGamesUrl);
    }

    void EvBtnExitPressed()
    {
        Application.Quit();
    }

    public void EvFadeScreenEndShowing()
    {
        Visible = false;
        // Unsubscribing here keeps the handler one-shot, so a later fade started by another dialog
        // does not re-run this menu's navigation.
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        // No case for the more-games or exit buttons, because those never start a fade.
        switch (m_COLastPressedButton.name)
        {
            case "BtnGameCenter":
                TSingleton<DialogManager>.singleton.ShowDialog("DialogFriendsToBeat");
                break;
            case "BtnOptions":
                TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
                break;
            case "BtnStatistics":
                TSingleton<DialogManager>.singleton.ShowDialog("DialogStatistics");
                break;
            case "BtnStartGame":
                TSingleton<LevelLoadingScreen>.singleton.Visible = true;
                break;
        }
        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    void EvSignInToGameCenter()
    {
        FadeScreen.EventEndHiding -= EvSignInToGameCenter;
    }

    void EvSinedToGameCenter()
    {
        // The panel opens only if the menu is still visible when sign-in finishes.
        if (Visible)
        {
            TSingleton<IDGameCenterWrapper>.singleton.ShowGCPanel();
        }
    }
    #region METHODS

    public override void EvKeyESCPressed() 
    {
        Application.Quit();
    }
    #endregion
}
