// The scenes that the game loads by name, built in code as Unity's editor would hold them.
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Title", Title);
        Engine.RegisterScene("MainMenu", MainMenu);
        RegisterStages();
        // The project's script execution order: the fades' end events (the fade screen's set the
        // game time that the next stage runs on) come after the dialogs' own updates.
        Engine.ExecutionOrder["DialogFadeInOut"] = 100;
        // The texts of each language, as Unity's Resources/Localization folder holds them.
        foreach (LocalizationManager.ELanguageID language in System.Enum.GetValues(typeof(LocalizationManager.ELanguageID)))
            Resources.Register("Localization/" + language, new TextAsset(System.IO.File.ReadAllText(
                System.IO.Path.Combine(System.AppContext.BaseDirectory, "Localization", language + ".txt"))));
    }

    /// <summary> The objects every scene keeps across loads: fade, loading screen, settings holders. </summary>
    static void Persistent()
    {
        FadeScreen fade = Kit.Add<FadeScreen>("FadeScreen");
        fade.gameObject.layer = Kit.GUI_LAYER;
        DialogFadeInOut fadeInOut = Kit.Add<DialogFadeInOut>("Fade", fade.transform, 0, 0, -1);
        fadeInOut._FadeTime = 0.5f;
        Kit.Quad("Black", fadeInOut.transform, 0, 0, 20, 20, Color.black);
        fade._DialogInOut = fadeInOut;

        LevelLoadingScreen loading = Kit.Add<LevelLoadingScreen>("LevelLoadingScreen");
        loading.gameObject.layer = Kit.GUI_LAYER;
        loading._Screen = Kit.Node("Screen", loading.transform, 0, 0, -2);
        Kit.Quad("Background", loading._Screen.transform, 0, 0, 20, 20, Color.black);
        Kit.Text("Loading", loading._Screen.transform, 0, 0, "Loading...");

        Kit.Add<LocalizationManager>("LocalizationManager");
        // Counts the play time of the whole run, so it is kept across loads like the managers here.
        Object.DontDestroyOnLoad(Kit.Fill(Kit.Add<GameStatistics>("GameStatistics")).gameObject);
        Kit.Add<Tournament>("Tournament");
        QualityManager quality = Kit.Add<QualityManager>("QualityManager");
        quality._QualityOptions = new[]
        {
            new QualityOption { _QualityLevel = CustomQualityLevel.High, _TargetFrameRate = 30, _ShaderMaximumLOD = 600 },
            new QualityOption { _QualityLevel = CustomQualityLevel.Medium, _TargetFrameRate = 30, _ShaderMaximumLOD = 400 },
            new QualityOption { _QualityLevel = CustomQualityLevel.Low, _TargetFrameRate = 30, _ShaderMaximumLOD = 200, _LowQualityBullets = true },
        };
        quality._AndroidCustomShaders = new[] { new PlatformCustomMaterials { _GraphicsDeviceName = "", _WaterMaterial = new Material(Shader.Find("Water")) } };
        Kit.Fill(quality);
        MainMenuMusicManager music = Kit.Add<MainMenuMusicManager>("MainMenuMusicManager");
        Kit.Add<AudioSource>("Slot1", music.transform);
        Kit.Add<AudioSource>("Slot2", music.transform);
        music._Songs = new[] { new AudioClip { name = "MenuSong1", length = 40 }, new AudioClip { name = "MenuSong2", length = 40 } };
        Kit.Fill(music);
        Kit.Fill(Kit.Add<IDSocial>("IDSocial"));
        ServiceObjects();
    }

    /// <summary> The first scene: the title with its logo fading in. </summary>
    static void Title()
    {
        Persistent();
        GameObject root = Kit.Node("Title");
        root.layer = Kit.GUI_LAYER;
        GUICamera gui = Kit.Add<GUICamera>("GUI", root.transform);
        gui._GUICamera = Kit.GuiCamera(gui.transform);
        gui._GUICamera.tag = "MainCamera";
        gui._Vignette = Kit.Node("Vignette", gui.transform);
        MenuExtras(gui._GUICamera);

        Kit.Add<GameTime>("GameTime", root.transform);
        DialogManager dialogs = Kit.Add<DialogManager>("DialogManager", root.transform);
        GameInput input = Kit.Add<GameInput>("GameInput", root.transform);
        input._DialogManager = dialogs;

        TitleScreen title = Kit.Add<TitleScreen>("TitleScreen", root.transform);
        title.bkgFadeTime = 2.0f;
        title.bkgFadeAnim = AnimationCurve.Linear(0, 0, 1, 1);
        title.bkgRenderer = Kit.Quad("Background", title.transform, 0, 0, 4, 7, Color.white);
        title.logoRenderer = Kit.Quad("Logo", title.transform, 0, 1, 3, 1.5f, Color.white);
        title.copyrightRenderer = Kit.Text("Copyright", title.transform, 0, -2.8f, "(c) the game's makers").GetComponent<Renderer>();
        title.logoIdRenderer = Kit.Add<GUITexture>("LogoId", title.transform, 0, -1.5f);
        title.titleAnim = title.gameObject.AddComponent<Animation>();
    }
}
