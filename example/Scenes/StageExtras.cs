// The helpers of the scenes that the first pass left out: the effects on the stage's cameras, a
// mini boss with its destruction steps and falling wreck, enemies that fire the other hostile
// weapons, the stars and clouds of the map, the shop tutorial's timer, and the menus' camera helpers.
using UnityEngine;

public static partial class Scenes
{
    /// <summary> Adds the stage's extra objects once StageWorld and the dialogs are built. </summary>
    static void StageExtras(Transform root, Transform gui)
    {
        // Stage calls this method last, so root must already hold a child named GameCamera with a
        // MainCamera child. Find returns null otherwise, and the next line then throws.
        Transform rig = root.Find("GameCamera");
        Camera cam = rig.Find("MainCamera").GetComponent<Camera>();
        cam.gameObject.AddComponent<CameraSorting>().SortMode = TransparencySortMode.Orthographic;
        LetterboxFX letterbox = rig.gameObject.AddComponent<LetterboxFX>();
        // The letterbox crops only the main camera. Its margin fade curve rises linearly from 0 at
        // time 0 to 1 at time 1.
        letterbox._CropCameras = new[] { cam };
        letterbox._MarginFadeAnim = AnimationCurve.Linear(0, 0, 1, 1);
        // Kit.Fill returns the component it filled, so the scene texture list (one new 4x4
        // texture) is assigned after Fill has run.
        Kit.Fill(Kit.Add<MipMapBiasControl>("MipMapBiasControl", root))._SceneTextures = new Texture[] { new Texture2D(4, 4) };
        // This is the first GUICamera under gui, and Stage already gave it its _GUICamera. The
        // overlay below is parented to that camera's transform so that it follows the camera.
        Transform guiCam = gui.GetComponentInChildren<GUICamera>()._GUICamera.transform;
        Kit.Quad("Overlay", guiCam, 0, 0, 6, 9, new Color(0, 0, 0, 0.2f)).gameObject.AddComponent<OverlayFX>();
        // The sky is a 20x20 quad under the rig. The 90 degree turn about X lays it flat, and its
        // RenderQueue component is marked Background.
        Renderer sky = Kit.Quad("Sky", rig, 0, -5, 20, 20, Color.blue);
        sky.transform.rotation = Quaternion.Euler(90, 0, 0);
        sky.gameObject.AddComponent<RenderQueue>()._Type = RenderQueue.RenderQueueType.Background;
        // The pause icon is a 0.3 square on gui. IconAlign gets a 4x6 virtual bounds centred on
        // the origin, a parent delta of (1, 1) and a local delta of (-0.05, -0.05). The icon is
        // then put on the GUI layer.
        IconAlign icon = Kit.Quad("IconPause", gui, 0, 0, 0.3f, 0.3f, Color.white).gameObject.AddComponent<IconAlign>();
        icon._VirtualBounds = new Bounds(Vector3.zero, new Vector3(4, 6, 0));
        icon._ParentDelta = new Vector2(1, 1);
        icon._LocalDelta = new Vector2(-0.05f, -0.05f);
        icon.gameObject.layer = Kit.GUI_LAYER;

        // The clouds the ship flies through at the start, blown away when the game starts.
        GameObject clouds = Kit.Node("StartLevelChmury", rig, 0, 10, 0);
        clouds.AddComponent<AudioSource>().clip = new AudioClip { name = "Wind", length = 5 };
        clouds.AddComponent<SfxFade>();
        // StartLevelChmury gets speed 3, start 10, end -10 and a fade-out time of 1. It shares its
        // object with the wind AudioSource and the SfxFade.
        StartLevelChmury chmury = clouds.AddComponent<StartLevelChmury>();
        chmury.speed = 3;
        chmury.start = 10;
        chmury.end = -10;
        chmury._FadeOutTime = 1;
        chmury.Warstwy = new StartLevelChmury.ChmuraLayer[2];
        // There are two layers, Chmura0 and Chmura1, each an 8x3 white quad. Their
        // speed_multiplier is 1 + i, which gives 1 and 2.
        for (int i = 0; i < 2; i++) chmury.Warstwy[i] = new StartLevelChmury.ChmuraLayer { Chmura = Kit.Quad("Chmura" + i, clouds.transform, 0, 0, 8, 3, Color.white).gameObject, speed_multiplier = 1 + i };
        // This node is created without a parent, not under root. SfxDontDestroyOnLoad is pointed
        // at the AudioSource added just before it on the same object.
        GameObject sfx = Kit.Node("SfxMissionStart");
        sfx.AddComponent<AudioSource>().clip = new AudioClip { name = "MissionStart", length = 20 };
        sfx.AddComponent<SfxDontDestroyOnLoad>()._AuiodSource = sfx.GetComponent<AudioSource>();

        // The stars generator hangs under the Terrain child, which must already exist under root,
        // and spawns 5 stars.
        Transform terrain = root.Find("Terrain");
        StarsGenerator stars = Kit.Add<StarsGenerator>("StarsGenerator", terrain, 1, 0, 30);
        stars.StarsToSpawn = 5;
        // The Wave child of root is the parent for every wave added below.
        Transform waves = root.Find("Wave");
        // The bonus stage keeps to its own unarmed waves.
        if (!root.GetComponentInChildren<global::Stage>()._BonusStage)
        {
            // The test above names the type global::Stage because, inside Scenes, the plain name
            // Stage resolves to the Stage scene method.
            HostileWaves(waves);
            // Each call builds a fresh mini boss prefab for this wave.
            Wave(waves, "MiniBossWave", 0, 45, MiniBossPrefab(), 1, "0 0 0\n0 0 -2\n2 0 -2\n-2 0 -2\n0 0 8\n");
        }

        // The player's ships cast shadows.
        for (int n = 1; n <= 4; n++)
        {
            // The ships are PlayerShip1 to PlayerShip4, and each must load as a GameObject;
            // otherwise the cast or GetComponent fails.
            GameObject ship = (GameObject)Resources.Load("PlayerShips/PlayerShip" + n);
            // Resources.Load hands back the same loaded asset for the same path. This check keeps
            // a later stage build from adding a second ShadowCaster to a ship that already has
            // one.
            if (ship.GetComponent<ShadowCaster>()) continue;
            ship.AddComponent<ShadowCaster>();
        }
        // This must run after the dialogs Stage built earlier. It does nothing when none of them
        // is a DialogUpgradeShopTutorial.
        ShopTutorialTimer(gui);
    }

    /// <summary> Enemies that fire the other hostile weapons, each weak so that the ship gets through. </summary>
    static void HostileWaves(Transform waves)
    {
        // All seven hostile waves below share this one path string.
        string path = "0 0 0\n0 0 -2\n2 0 -2\n2 0 12\n";
        // The laser enemy passes a null bullet, so HostileEnemy makes its default bullet. The
        // laser's own damage of 0.1 sits on the ParticleLaser child.
        Wave(waves, "WaveLaser", -1, 8, HostileEnemy<Weapon_HostileLaser>("EnemyLaser", null, w =>
        {
            w._ParticleLaser = Kit.Add<ParticleLaser>("ParticleLaser", w.transform);
            w._ParticleLaser._Damage = 0.1f;
        }), 1, path);
        // The missile enemies get Missile<T> bullets instead of the default. Each setup lambda
        // changes at most two weapon fields before HostileEnemy fills the gun.
        Wave(waves, "WaveMissile", 1, 10, HostileEnemy<Weapon_HostileMissile>("EnemyMissile", Missile<BulletMissile>("EnemyMissileBullet"), w => { }), 1, path);
        Wave(waves, "WaveMissile2", -1, 22, HostileEnemy<Weapon_HostileMissile2>("EnemyMissile2", Missile<BulletMissile>("EnemyMissile2Bullet"), w => w._Offset = 0.3f), 1, path);
        Wave(waves, "WaveMissileEMP", 1, 24, HostileEnemy<Weapon_HostileMissileEMP>("EnemyMissileEMP", Missile<BulletMissileEMP>("EnemyMissileEMPBullet"), w => w._Ammo = 2), 1, path);
        Wave(waves, "WavePrysznic", -1, 28, HostileEnemy<Weapon_HostilePrysznic>("EnemyPrysznic", null, w => { w._Rounds = 6; w._Offset = 0.3f; }), 1, path);
        Wave(waves, "WaveSikacz", 1, 30, HostileEnemy<Weapon_HostileSikacz>("EnemySikacz", null, w => { w._Rounds = 3; w._Spread = 20; }), 1, path);
        // The tank leaves a blast wave where it is destroyed; its weapon is fired through a WeaponProxy.
        GameObject tank = HostileEnemy<Weapon_HostileWave>("EnemyTank", BulletPrefab("BlastWave", ENEMY_BULLET_LAYER, 0.5f), w => { });
        // WeaponProxy is added to the tank root after HostileEnemy has returned, so after its gun
        // was filled and slotted.
        tank.AddComponent<WeaponProxy>();
        Renderer tracks = Kit.Quad("Tracks", tank.transform, 0, 0, 0.6f, 0.2f, Color.gray);
        tracks.gameObject.AddComponent<TankTracksTextureShift>()._TextureChannels = new[] { "_MainTex" };
        // This fetches the TankTracksTextureShift added on the line above and sets its shift speed
        // to 1.
        tracks.GetComponent<TankTracksTextureShift>()._ShiftSpeed = 1;
        Wave(waves, "WaveTank", 0, 33, tank, 1, path);
    }

    /// <summary>
    /// This builds one enemy prefab per weapon type T. A null bullet is replaced by a default
    /// bullet named name + "Bullet".
    /// </summary>
    static GameObject HostileEnemy<T>(string name, Bullet bullet, System.Action<T> setup) where T : WeaponHostile
    {
        GameObject go = Prefab(name, GameSettings.EnemyLayer);
        Sphere(go, 0.5f, false, true);
        // The prefab is expected to hold a child named Model, as Prefab gives here; the
        // GlobalPositionPrzechyl component goes on that child.
        go.transform.Find("Model").gameObject.AddComponent<GlobalPositionPrzechyl>();
        go.AddComponent<ShadowCaster>();
        Enemy e = go.AddComponent<Enemy>();
        e.health = 5;
        e.points = 100;
        e._Speed = 2.5f;
        T gun = Kit.Add<T>("Gun", go.transform);
        // The same bullet prefab serves both the normal and the low quality setting.
        gun._BulletPrefab = gun._BulletPrefabLowQuality = bullet ?? BulletPrefab(name + "Bullet", ENEMY_BULLET_LAYER, 4);
        gun._BulletSpeed = 4;
        gun._BulletDamage = 0.1f;
        gun._SfxFire = Sfx("SfxFire");
        // setup runs after the defaults above, so a lambda such as the one for Prysznic overrides
        // them. It also runs before Kit.Fill.
        setup(gun);
        Kit.Fill(gun);
        // The enemy has a single weapon slot with fireRate 2 and delay 0.5.
        e.weaponSlots = new[] { new Enemy.WeaponSlot { weapon = gun, fireRate = 2, delay = 0.5f } };
        return go;
    }

    /// <summary>
    /// These are enemy missile bullets with a 0.15 sphere, built generically over the bullet type.
    /// </summary>
    static Bullet Missile<T>(string name) where T : Bullet
    {
        GameObject go = Prefab(name, ENEMY_BULLET_LAYER);
        Sphere(go, 0.15f, true, false);
        T missile = go.AddComponent<T>();
        Kit.Fill(missile);
        // ttl is set after Kit.Fill, so the value 4 is what the prefab keeps.
        missile.ttl = 4;
        // The scale curve grows linearly from 0.5 at time 0 to 1 at time 1.
        go.AddComponent<BulletScaleAnimation>()._Animation = AnimationCurve.Linear(0, 0.5f, 1, 1);
        return missile;
    }

    /// <summary>
    /// A mini boss that turns over in its moves: taken over from its flight path by BossActivation,
    /// broken step by step as its health falls, its wreck falling away and smashing what it meets.
    /// </summary>
    static GameObject MiniBossPrefab()
    {
        GameObject go = Prefab("MiniBoss", GameSettings.EnemyLayer);
        // Only the model is stretched to twice its width; the 0.8 sphere below keeps its own size.
        go.transform.Find("Model").localScale = new Vector3(2, 1, 1);
        Sphere(go, 0.8f, false, true);
        Enemy e = go.AddComponent<Enemy>();
        e.health = 30;
        e.points = 1000;
        e._BonusStars = 3;
        e._Speed = 2;
        BossRoll roll = go.AddComponent<BossRoll>();
        roll._RotationFactor = 10;
        roll._SmoothSpeed = 0.2f;
        BossActivation activation = go.AddComponent<BossActivation>();
        // The Animator is created here only so that BossActivation has one to disable. No extra
        // enemies are enabled, and only the boss's own collider is.
        activation._DisableAnimator = go.AddComponent<Animator>();
        activation._EnemiesToEnable = new Enemy[0];
        activation._CollidersToEnable = new[] { go.GetComponent<Collider>() };

        StepByStepDestruction steps = go.AddComponent<StepByStepDestruction>();
        steps._Enemy = e;
        steps._Steps = new StepByStepDestruction.DestructionStep[2];
        // Step i has a threshold of 0.6 - 0.3i, so step 0 is at 0.6 and step 1 at 0.3. Step 0
        // shows Damaged0 and hides Model. Step 1 shows Damaged1 and hides Damaged0, which Find
        // only locates because the first pass of the loop already created it.
        for (int i = 0; i < 2; i++)
        {
            GameObject damaged = Kit.Quad("Damaged" + i, go.transform, 0, 0, 2, 1, Color.red).gameObject;
            damaged.AddComponent<CameraShakeOnEnable>();
            // Each damaged quad starts inactive, so its CameraShakeOnEnable runs when its step
            // activates it.
            damaged.SetActive(false);
            steps._Steps[i] = new StepByStepDestruction.DestructionStep { _Activate = damaged, _Deactivate = i == 0 ? go.transform.Find("Model").gameObject : go.transform.Find("Damaged0").gameObject,
                _HealthThreshold = 0.6f - 0.3f * i, _ParticleSpawnPlace = go.transform };
        }

        // The wreck is put on the player bullet layer.
        GameObject wreck = Prefab("MiniBossWreck", PLAYER_BULLET_LAYER);
        Sphere(wreck, 0.8f, true, false);
        wreck.AddComponent<BulletFallingWreck>();
        // The wreck starts at velocity 1 and speeds up at 2 per second downward. It blends
        // linearly into a 60 degree turn about Z over 2 seconds, and MrSelfdestruct ends it after
        // 3.
        MiniBossWreckAutoPath fall = wreck.AddComponent<MiniBossWreckAutoPath>();
        fall._StartVelocity = 1;
        fall._Acceleration = new Vector3(0, -2, 0);
        fall._TargetRotation = Quaternion.Euler(0, 0, 60);
        fall._RotationTime = 2;
        fall._RotationBlendCurve = AnimationCurve.Linear(0, 0, 1, 1);
        wreck.AddComponent<MrSelfdestruct>().KillDelay = 3;
        e.wreckObject = wreck;
        // WreckSmoke is a separate new prefab holding a particle system, a ParticleEmissionStop
        // and a camera shake.
        e.onWreckedFx = Engine.CreatePrefab("WreckSmoke");
        e.onWreckedFx.AddComponent<ParticleSystem>();
        e.onWreckedFx.AddComponent<ParticleEmissionStop>()._FixUpOrientation = true;
        e.onWreckedFx.AddComponent<CameraShakeOnEnable>();
        return go;
    }

    /// <summary> The shop tutorial's timer page: the countdown, its ring and the speed-up button. </summary>
    static void ShopTutorialTimer(Transform gui)
    {
        // The true flag also finds inactive dialogs, such as those built with active false. Only
        // the first tutorial found is set up.
        DialogUpgradeShopTutorial[] tutorials = gui.GetComponentsInChildren<DialogUpgradeShopTutorial>(true);
        if (tutorials.Length == 0) return;
        DialogUpgradeShopTutorial tutorial = tutorials[0];
        Transform page = tutorial._TutorialExplainTimer.transform;
        TutorialDialogTimer timer = page.gameObject.AddComponent<TutorialDialogTimer>();
        // The countdown starts as the text "00:15". The three info texts share one position below
        // it.
        timer._TextMesh = Kit.Text("Time", page, 0, 0.6f, "00:15");
        timer._Info1 = Kit.Text("Info1", page, 0, -0.4f, "Wait for the upgrade...").gameObject;
        timer._Info2 = Kit.Text("Info2", page, 0, -0.4f, "...or finish it now").gameObject;
        timer._Info3 = Kit.Text("Info3", page, 0, -0.4f, "Done! Press back").gameObject;
        Renderer ring = Kit.Quad("ProgressRing", page, 0, 0.6f, 0.6f, 0.6f, Color.yellow);
        ring.gameObject.AddComponent<ProgressRing>();
        timer._ProgressRing = ring;
        timer._SpeedUpBtn = Kit.Button<TButton>("BtnSpeedUp", page, 0, -0.9f, label: "Finish now");
        timer._BlinkBtnSpeedUp = Kit.Node("Blink", timer._SpeedUpBtn.transform);
        timer._BlinkBtnSpeedUp.SetActive(false);
        // The new objects are all moved to the GUI layer, and so is every other transform under
        // the page, inactive ones included.
        foreach (Transform t in page.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = Kit.GUI_LAYER;
        // The press-button hand gets a mesh filter and an unlit transparent material, then
        // TutorialTouchScreen.
        GameObject hand = tutorial._TutorialFxPressBtn;
        hand.layer = Kit.GUI_LAYER;
        hand.AddComponent<MeshFilter>();
        hand.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        hand.AddComponent<TutorialTouchScreen>();
    }

    /// <summary> The camera helpers of the menu scenes: the viewport, the sorting and the letterbox bars. </summary>
    static void MenuExtras(Camera guiCamera)
    {
        guiCamera.gameObject.AddComponent<ResizeViewport>();
        guiCamera.gameObject.AddComponent<CameraSorting>().SortMode = TransparencySortMode.Orthographic;
        // The letterbox bars live under the GUI camera on the GUI layer. They are drawn with a
        // black unlit transparent material, fade in linearly and start after a 0.5 delay.
        LetterboxGuiFX letterbox = Kit.Add<LetterboxGuiFX>("LetterboxGuiFX", guiCamera.transform, 0, 0, 5);
        letterbox.gameObject.layer = Kit.GUI_LAYER;
        letterbox._GuiCamera = guiCamera;
        letterbox._MarginMaterial = new Material(Shader.Find("Unlit/Transparent")) { color = Color.black };
        letterbox._MarginFadeAnim = AnimationCurve.Linear(0, 0, 1, 1);
        letterbox._FadeInDelay = 0.5f;
    }
}
