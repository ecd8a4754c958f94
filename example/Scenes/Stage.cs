// The stage scenes (Stage_0 the intro, Stage_1 to Stage_8, Stage_Bonus1, Stage_Tournament1): the
// world the ship flies over with its waves, and the dialogs of stage selection, play and results.
using UnityEngine;

public static partial class Scenes
{
    static void RegisterStages()
    {
        for (int i = 0; i <= GlobalGameData.TOTAL_NUM_STAGES; i++)
        {
            int n = i;
            Engine.RegisterScene("Stage_" + n, () => Stage(n, GameSettings.EStageType.NORMAL));
        }
        Engine.RegisterScene("Stage_Bonus1", () => Stage(1, GameSettings.EStageType.BONUS));
        Engine.RegisterScene("Stage_Tournament1", () => Stage(1, GameSettings.EStageType.TOURNAMENT));
    }

    static void Stage(int number, GameSettings.EStageType type)
    {
        GameObject root = Kit.Node("Stage");
        Services(root.transform);
        Kit.Fill(Kit.Add<GlobalGameData>("GlobalGameData", root.transform));
        Kit.Fill(Kit.Add<WrecksManager>("WrecksManager", root.transform));
        Kit.Fill(Kit.Add<PoolManager>("PoolManager", root.transform));
        Kit.Fill(Kit.Add<FXManager>("FXManager", root.transform));
        Kit.Fill(Kit.Add<SfxManager>("SfxManager", root.transform));

        GameObject gui = Kit.Node("GUI", root.transform);
        gui.layer = Kit.GUI_LAYER;
        GUICamera guiCamera = Kit.Add<GUICamera>("GUICamera", gui.transform);
        guiCamera._GUICamera = Kit.GuiCamera(guiCamera.transform);
        guiCamera._Vignette = Kit.Node("Vignette", guiCamera.transform);
        DialogManager dialogs = Kit.Add<DialogManager>("DialogManager", gui.transform);
        Kit.Add<GameInput>("GameInput", gui.transform)._DialogManager = dialogs;

        StageWorld(root.transform, number, type);
        if (number > 0) StageSelection(gui.transform, dialogs);
        StageHud(gui.transform, dialogs);
        StageResults(gui.transform, dialogs);
        StageShop(gui.transform, dialogs);
        SocialDialogs(gui.transform, dialogs);
        StageServices(root.transform, gui.transform, dialogs);
        StageExtras(root.transform, gui.transform);
    }

    /// <summary> The managers that every scene holds (they are not kept across loads). </summary>
    static void Services(Transform root)
    {
        Missions(Kit.Add<MissionsManager>("MissionsManager", root));
        Kit.Fill(Upgrades(Kit.Add<UpgradeManager>("UpgradeManager", root)));
        Kit.Fill(Kit.Add<FriendsManager>("FriendsManager", root));
        Kit.Fill(Kit.Add<IDGameCenterWrapperAndroid>("IDGameCenterWrapper", root));
        Kit.Fill(Kit.Add<IDFacebookWrapperAndroid>("IDFacebookWrapper", root));
    }

    /// <summary> A dialog of the interface: its fade, its fields filled, its buttons in _Components. </summary>
    static T Dialog<T>(DialogManager dm, Transform parent, string name, bool active, params string[] buttons) where T : TDialog
    {
        T dialog = Dialog<T>(dm, parent, name, null, buttons);
        dialog.gameObject.SetActive(active);
        return dialog;
    }

    /// <summary> A dialog built active, the fields that build sets first, the rest filled, its buttons laid out. </summary>
    static T Dialog<T>(DialogManager dm, Transform parent, string name, System.Action<T> build, params string[] buttons) where T : TDialog
    {
        GameObject go = Kit.Node(name, parent, 0, 0, -1);
        DialogFadeInOut fade = go.AddComponent<DialogFadeInOut>();
        fade._FadeTime = 0.3f;
        T dialog = go.AddComponent<T>();
        dialog._DialogInOut = fade;
        build?.Invoke(dialog);
        Kit.Fill(dialog);
        Kit.Layout(dialog, buttons);
        dm._Dialogs = Append(dm._Dialogs, dialog);
        return dialog;
    }

    static T[] Append<T>(T[] array, T item)
    {
        T[] result = new T[array.Length + 1];
        array.CopyTo(result, 0);
        result[array.Length] = item;
        return result;
    }
}
