// The main menu scene ("MainMenu", DialogStartMenu): start game, leaderboards (the friends to
// beat, then stage selection), options, statistics, more games, exit; the options dialog with its
// volume sliders, control scheme, language and cloud switches, help and credits.
using UnityEngine;

public static partial class Scenes
{
    static void MainMenu()
    {
        GameObject root = Kit.Node("MainMenu");
        Services(root.transform);
        Kit.Add<GameTime>("GameTime", root.transform);
        Kit.Add<IDCloudManager>("IDCloudManager", root.transform);

        GameObject gui = Kit.Node("GUI", root.transform);
        gui.layer = Kit.GUI_LAYER;
        GUICamera guiCamera = Kit.Add<GUICamera>("GUICamera", gui.transform);
        guiCamera._GUICamera = Kit.GuiCamera(guiCamera.transform);
        guiCamera._Vignette = Kit.Node("Vignette", guiCamera.transform);
        DialogManager dialogs = Kit.Add<DialogManager>("DialogManager", gui.transform);
        Kit.Add<GameInput>("GameInput", gui.transform)._DialogManager = dialogs;

        DialogStartMenu menu = Dialog<DialogStartMenu>(dialogs, gui.transform, "DialogStartMenu", true,
            "BtnStartGame", "BtnGameCenter", "BtnOptions", "BtnStatistics", "BtnMoreGames", "BtnExit");
        foreach (TDialogComponent c in menu._Components) Kit.Label(c.transform, "ID_MENU_" + c.name.Substring(3).ToUpper());

        Options(dialogs, gui.transform);
        foreach (string page in new[] { "Help", "Credits" })
        {
            DialogOptionsPage dialog = Dialog<DialogOptionsPage>(dialogs, gui.transform, "Dialog" + page, false, "BtnBack");
            Kit.Label(dialog.transform, "ID_" + page.ToUpper() + "_TEXT", "Text");
            Kit.Label(dialog.GetDialogComponent("BtnBack").transform, "ID_BACK");
        }

        DialogStatistics statistics = Dialog<DialogStatistics>(dialogs, gui.transform, "DialogStatistics", false, "BtnNext");
        Kit.Label(statistics.transform, "ID_STATISTICS_TITLE", "Title", 0, 1.5f);
        Kit.Label(statistics.GetDialogComponent("BtnNext").transform, "ID_NEXT");

        SocialDialogs(gui.transform, dialogs);
        // Stage selection is held by the stage scene, where START GAME reaches it; the friends to beat go there the same way.
        Dialog<MenuStageSelection>(dialogs, gui.transform, "DialogSelectStage", false);
        MenuExtras(guiCamera._GUICamera);
        // Awake in the scene, as Unity's scene holds it: its Start hides it until it is shown.
        dialogs.GetDialog("DialogFriendsToBeat").gameObject.SetActive(true);
    }

    /// <summary> The options: sliders for music and sound, the control scheme, language, cloud saving. </summary>
    static void Options(DialogManager dm, Transform gui)
    {
        GameObject go = Kit.Node("DialogOptions", gui, 0, 0, -1);
        DialogFadeInOut fade = go.AddComponent<DialogFadeInOut>();
        fade._FadeTime = 0.3f;
        DialogOptions options = go.AddComponent<DialogOptions>();
        options._DialogInOut = fade;
        Transform t = go.transform;
        options._SliderMusic = Kit.Slider("SliderMusic", t, "ID_OPT_MUSIC");
        options._SliderSfx = Kit.Slider("SliderSfx", t, "ID_OPT_SOUND");
        options._SliderControl = Kit.Slider("SliderControl", t, "ID_OPT_CONTROLS");
        options._ControlTypeCheckBox = new TCheckBox[]
        {
            Kit.Switch<TCheckBox>("A", t, "ID_OPT_TOUCH"),
            Kit.Switch<TCheckBox>("B", t, "ID_OPT_RELATIVE_TOUCH"),
            Kit.Switch<TCheckBox>("C", t, "ID_OPT_JOYSTICK"),
        };
        options._SliderCloud = Kit.Slider("SliderCloud", t, "ID_OPT_CLOUD");
        Kit.Switch<TButton>("BtniCloudON", t, "ID_OPT_ON");
        Kit.Switch<TButton>("BtniCloudOFF", t, "ID_OPT_OFF");
        foreach (string name in new[] { "BtnPrevLang", "BtnNextLang", "BtnHelp", "BtnCredits", "BtnRestorePurchases", "BtnResume" })
            Kit.Label(Kit.Button<TButton>(name, t, 0, 0, 0.6f, 0.25f).transform, "ID_OPT_" + name.Substring(3).ToUpper());
        options._BtnRestorePurchases = t.Find("BtnRestorePurchases").GetComponent<TButton>();
        Kit.Label(t, "ID_LANGUAGE_NAME", "Language", 0, 1.2f);
        Kit.Fill(options);
        Kit.Layout(options);
        dm._Dialogs = Append(dm._Dialogs, options);
        go.SetActive(false);
    }
}

/// <summary> The main menu's DialogSelectStage: shown, it loads the selected stage's scene with stage selection first, as START GAME does. </summary>
public class MenuStageSelection : TDialog
{
    public override bool Visible
    {
        get { return false; }
        set
        {
            if (!value) return;
            PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
            TSingleton<LevelLoadingScreen>.singleton.Visible = true;
        }
    }
}
