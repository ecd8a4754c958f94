// The world of a stage: the game camera over the map, the player's ship from Resources, the
// enemy waves, the people to rescue, the stars and bonuses, the boss, and the managers a stage
// needs. Layers stand in for Unity's collision matrix (see Layers()).
using UnityEngine;

public static partial class Scenes
{
    public const int PLAYER_LAYER = 11, PLAYER_BULLET_LAYER = 12, ENEMY_BULLET_LAYER = 13, BONUS_LAYER = 14;
    /// <summary>
    /// Each name becomes its own popup prefab, with the name as its text, in StageWorld;
    /// PornoPopups keeps the same order as this array, so changing the array changes which popup
    /// each index shows.
    /// </summary>
    static readonly string[] s_PornoNames = { "NICE", "GOOD", "GREAT", "EXCELLENT", "WONDERFUL", "SUPERB", "GODLIKE", "FUNKY", "FANTASTIC", "DOMINATING" };

    /// <summary>
    /// Builds in order the layer rules, the camera rig, the player ships, the stage, the managers
    /// and then the layout. Layout() and Placed() look up the BonusManager and GameCamera under
    /// root, so both must already exist when Layout runs.
    /// </summary>
    static void StageWorld(Transform root, int number, GameSettings.EStageType type)
    {
        // The collision rules are set before any collider is built; they are global to Physics,
        // not per object.
        Layers();
        // The rig scrolls along z; the main camera looks straight down on the ground plane (y = 0).
        GameObject rig = Kit.Node("GameCamera", root);
        Camera cam = Kit.Add<Camera>("MainCamera", rig.transform, 0, 20, 0);
        cam.tag = "MainCamera";
        cam.fieldOfView = 40;
        // Renders every layer except Kit.GUI_LAYER; for example, with GUI_LAYER 5 the mask is all
        // bits but bit 5.
        cam.cullingMask = ~(1 << Kit.GUI_LAYER);
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameCamera gameCamera = rig.AddComponent<GameCamera>();
        gameCamera.Speed = 5.5f;
        gameCamera.LevelWidth = 1;
        // The pivot sits 3 units behind the rig on z; the endless stage's wave looper takes this
        // transform as its camera pivot.
        gameCamera._Pivot = Kit.Node("Pivot", rig.transform, 0, 0, -3).transform;
        gameCamera._BulletsCamera = Kit.Add<Camera>("BulletsCamera", cam.transform);
        gameCamera._CubeFontsCamera = Kit.Add<Camera>("CubeFontsCamera", cam.transform);
        // Both child cameras get a culling mask of 0, so they draw no layer at all.
        gameCamera._BulletsCamera.cullingMask = gameCamera._CubeFontsCamera.cullingMask = 0;
        Kit.Fill(gameCamera);
        Kit.Fill(Kit.Add<CameraFX>("CameraFX", rig.transform));
        // The ships are registered in Resources here, before the stage objects that follow are
        // built.
        RegisterShips();

        GameObject goStage = Kit.Node("Stage", root);
        // Stage number 0 is the intro and gets StageIntro; every other number gets the plain Stage
        // component.
        global::Stage stage = number == 0 ? goStage.AddComponent<StageIntro>() : goStage.AddComponent<global::Stage>();
        stage._GameCamera = rig.transform;
        stage._BonusStage = type == GameSettings.EStageType.BONUS;
        stage.PornoPopups = new GameObject[s_PornoNames.Length];
        // Each popup is a Label prefab that destroys itself 1.5 seconds after it appears.
        for (int i = 0; i < s_PornoNames.Length; i++) stage.PornoPopups[i] = Label("Popup" + s_PornoNames[i], s_PornoNames[i], 1.5f);
        // Lives for LevelEnderDelay, the same 5 seconds that Layout gives stage.LevelEnderDelay,
        // so the banner goes away when the delay runs out.
        stage.PixelStageCompleted = Label("PixelStageCompleted", "STAGE COMPLETED", LevelEnderDelay);
        stage.PixelGameOver = Label("PixelGameOver", "GAME OVER", 3);

        Transform managers = Kit.Node("Managers", root).transform;
        MusicManager music = Kit.Add<MusicManager>("MusicManager", managers);
        music.gameObject.AddComponent<AudioSource>();
        Kit.Fill(music);
        BonusManager bonuses = Kit.Add<BonusManager>("BonusManager", managers);
        bonuses.WeaponSingleShootPrefab = BonusPrefab<BonusSingleShot>("BonusSingleShot", eBonusType.WeaponSingleShoot);
        // The double-shot drop reuses the single-shot prefab.
        bonuses.WeaponDoubleShotPrefab = bonuses.WeaponSingleShootPrefab;
        bonuses.WeaponMissilePrefab = BonusPrefab<BonusMissile>("BonusMissile", eBonusType.WeaponMissile);
        bonuses.WeaponLaserPrefab = BonusPrefab<BonusLaser>("BonusLaser", eBonusType.WeaponLaser);
        bonuses.WeaponMegaBombPrefab = BonusPrefab<BonusMegaBomb>("BonusMegaBomb", eBonusType.MegaBomb);
        bonuses.ShieldPrefab = BonusPrefab<BonusShield>("BonusShield", eBonusType.Shield);
        // One shield bonus gives 5 shields.
        bonuses.ShieldPrefab.GetComponent<BonusShield>().Shields = 5;
        bonuses.LifePrefab = BonusPrefab<BonusLife>("BonusLife", eBonusType.Points);
        bonuses.LifePrefab.GetComponent<BonusLife>().Lifes = 1;
        bonuses.MagnetPrefab = BonusPrefab<BonusMagnet>("BonusMagnet", eBonusType.Magnet);
        bonuses.EnergyShieldPrefab = BonusPrefab<BonusEnergyShield>("BonusEnergyShield", eBonusType.EnergyShield);
        bonuses.StarPrefab = BonusPrefab<BonusStar>("BonusStar", eBonusType.Star);
        bonuses.StarPrefab.GetComponent<BonusStar>().Points = 10;
        bonuses.Star2Prefab = BonusPrefab<BonusStar>("BonusStar2x", eBonusType.Star2x);
        bonuses.Star2Prefab.GetComponent<BonusStar>().Points = 50;
        // The text is empty here; the Popup component added next gets the label's TextMesh so it
        // can set the points text at run time.
        bonuses.PointsPopupPrefab = Label("PointsPopup", "", 1);
        Popup popup = bonuses.PointsPopupPrefab.AddComponent<Popup>();
        popup.SimpleText = bonuses.PointsPopupPrefab.GetComponentInChildren<TextMesh>();
        Kit.Fill(popup);
        bonuses._SfxBonusAppears = Sfx("SfxBonusAppears");
        Kit.Fill(bonuses);

        RadioAvatarManager radio = Kit.Add<RadioAvatarManager>("RadioAvatarManager", cam.transform, -1, 4, 15);
        // Makes 17 empty avatar nodes, Avatar0 to Avatar16, under the radio manager, which hangs
        // off the main camera.
        radio._Avatars = new GameObject[17];
        for (int i = 0; i < radio._Avatars.Length; i++) radio._Avatars[i] = Kit.Node("Avatar" + i, radio.transform);
        // The talk text is parented to the avatar at index _BossAvatar, so that value must lie
        // between 0 and 16.
        radio._Text = Kit.Text("Talk", radio._Avatars[radio._BossAvatar].transform, 0, 0, "");
        BossTalk talk = Kit.Add<BossTalk>("BossTalk", managers);
        // Sized TOTAL_NUM_STAGES + 1 so that indices 0 (the intro) through TOTAL_NUM_STAGES can
        // all be used.
        talk.Stages = new BossTalk.cTalkStage[GlobalGameData.TOTAL_NUM_STAGES + 1];
        for (int i = 0; i < talk.Stages.Length; i++)
        {
            // Every stage gets the same lines.
            BossTalk.cTalkScenario scenario = new BossTalk.cTalkScenario { PierwszyRaz = "So you made it this far, pilot.", DrugiRaz = "Back again? Not for long.",
                KolejneRazyPoWygranej = new[] { "Lucky last time." }, KolejneRazyPoPrzegranej = new[] { "Come to lose again?" } };
            // Normal, Hard and Insane all use the same scenario.
            talk.Stages[i] = new BossTalk.cTalkStage { Normal = scenario, Hard = scenario, Insane = scenario };
        }

        // Until the results' missions are set, each stage holds an empty list of them.
        MissionsManager missions = root.GetComponentInChildren<MissionsManager>();
        // Runs only when no missions are set yet; missions that already exist are left alone.
        if (missions._GameMissions.Length == 0)
        {
            // One empty container per stage index 0..TOTAL_NUM_STAGES and two for bonus stages, so
            // lookups by stage find an empty _Missions array instead of a missing entry.
            missions._GameMissions = new MissionsManager.LevelMissionsContainer[GlobalGameData.TOTAL_NUM_STAGES + 1];
            missions._BonusMissions = new MissionsManager.LevelMissionsContainer[2];
            for (int i = 0; i < missions._GameMissions.Length; i++) missions._GameMissions[i] = new MissionsManager.LevelMissionsContainer { _Missions = new TMission[0] };
            for (int i = 0; i < missions._BonusMissions.Length; i++) missions._BonusMissions[i] = new MissionsManager.LevelMissionsContainer { _Missions = new TMission[0] };
        }
        // Layout runs last because it needs the BonusManager prefabs and the GameCamera pivot
        // created above.
        Layout(root, stage, number, type);
    }

    const float LevelEnderDelay = 5;

    /// <summary>
    /// A small placeholder stage: waves of enemies that fire back, people to rescue, stars and the
    /// bonuses lying on the way, the boss and the end of the level; the intro stage gets its intro.
    /// </summary>
    static void Layout(Transform root, global::Stage stage, int number, GameSettings.EStageType type)
    {
        // Enemies come down on one side, fire inward at an angle and leave upward: a ship that
        // stays in the middle is hit, one that moves under them shoots them down.
        Transform waves = Kit.Node("Wave", root).transform;
        // Enemies of both waves can drop a single-shot or a shield bonus.
        eBonusType[] drops = { eBonusType.WeaponSingleShoot, eBonusType.Shield };
        // One point per line as "x y z"; the points move along z only, so enemies keep the x of
        // their wave.
        string path = "0 0 0\n0 0 -4\n0 0 -4.5\n0 0 -4\n0 0 14\n";
        // The bonus stage flies down a tunnel that turns when the ship leaves its middle: its
        // unarmed waves come down the middle, and it ends when all of them are destroyed.
        bool bonus = type == GameSettings.EStageType.BONUS;
        // Outside the bonus stage the left wave sits at x = -2.5 with a gun angle of -19, which
        // gives a rotation of 161° about y and a heading of about (+0.33, 0, -0.95): down the
        // screen and inward. In the bonus stage x is 0, the angle is null, so the enemies get no
        // weapon slot, and the wave has 4 enemies instead of 3.
        Wave(waves, "Wave1", bonus ? 0 : -2.5f, 15, EnemyPrefab("EnemyLeft", 30, 100, 2, drops, bonus ? null : -19), bonus ? 4 : 3, path);
        // The mirror of Wave1: x = 2.5 and angle 19 give 199°, a heading of about (-0.33, 0,
        // -0.95). It starts 20 units further on z and has 4 enemies, or 6 in the bonus stage.
        Wave(waves, "Wave2", bonus ? 0 : 2.5f, 35, EnemyPrefab("EnemyRight", 30, 100, 2, drops, bonus ? null : 19), bonus ? 6 : 4, path);
        // The endless stage (the tournament's) loops its map and waves, with the people to
        // rescue among the waves, and has no boss and no end.
        bool endless = type == GameSettings.EStageType.TOURNAMENT;
        Transform things = Kit.Node("Terrain", root).transform;
        // People go at x = -2, 0, 2 and z = 12, 20, 28. In the endless stage they are parented
        // under the wave node so the wave looper moves them along with the waves.
        for (int i = 0; i < 3; i++) Human(endless ? waves : things, -2 + 2 * i, 12 + 8 * i);
        // Five stars in a row at z = 20, x = -1 to 1 in steps of 0.5.
        for (int i = 0; i < 5; i++) Placed(root, things, "BonusStar", -1 + 0.5f * i, 20);
        string[] pickups = { "BonusSingleShot", "BonusShield", "BonusEnergyShield", "BonusMagnet", "BonusMegaBomb", "BonusLaser", "BonusLife", "BonusMissile" };
        // One of each pickup down the middle, every 3 units from z = 26 to z = 47.
        for (int i = 0; i < pickups.Length; i++) Placed(root, things, pickups[i], 0, 26 + 3 * i);

        stage._SfxPornoPointsLost = Sfx("SfxPornoPointsLost");
        // The endless stage returns before the boss and level ender are made.
        if (endless)
        {
            stage._Endless = true;
            MapLooper map = Kit.Add<MapLooper>("Map", root);
            // Two map pieces placed one _PieceLength apart, starting at z = 0.
            for (int i = 0; i < 2; i++) Kit.Node("Piece" + i, map.transform, 0, 0, map._PieceLength * i);
            WaveLooper looper = waves.gameObject.AddComponent<WaveLooper>();
            looper._Map = map;
            looper._CameraPivot = root.GetComponentInChildren<GameCamera>()._Pivot;
            Kit.Fill(looper);
            return;
        }
        // The bonus stage also stops here: no boss, no LevelEnder, no intro.
        if (bonus) return;
        // One boss that starts at z = 60 and moves 2 units back along z; FinalBossLevelEnder then
        // ties the stage's end to this wave.
        Wave boss = Wave(waves, "BossWave", 0, 60, BossPrefab(), 1, "0 0 0\n0 0 -2\n");
        stage.FinalBossLevelEnder = new[] { boss };
        // The level ender sits at z = 80, past the boss.
        stage.LevelEnder = Kit.Node("LevelEnder", root, 0, 0, 80);
        stage.LevelEnderDelay = LevelEnderDelay;
        // Only the intro stage that is neither endless nor bonus reaches this line and gets its
        // Intro.
        if (number == 0) Kit.Add<Intro>("Intro", root);
    }

    /// <summary> Unity's collision matrix: which layers never meet. </summary>
    static void Layers()
    {
        // The enemy layer comes from GameSettings, not from the constants above, so it is read at
        // run time.
        int enemy = GameSettings.EnemyLayer;
        // Each row is a pair of layers that will never collide. Player bullets skip the player,
        // each other, enemy bullets and bonuses; enemy bullets skip enemies, each other and
        // bonuses; bonuses skip enemies and each other; enemies skip each other; layer 0 skips
        // both kinds of bullet.
        int[,] pairs = { { PLAYER_BULLET_LAYER, PLAYER_LAYER }, { PLAYER_BULLET_LAYER, PLAYER_BULLET_LAYER }, { PLAYER_BULLET_LAYER, ENEMY_BULLET_LAYER },
            { PLAYER_BULLET_LAYER, BONUS_LAYER }, { ENEMY_BULLET_LAYER, enemy }, { ENEMY_BULLET_LAYER, ENEMY_BULLET_LAYER }, { ENEMY_BULLET_LAYER, BONUS_LAYER },
            { BONUS_LAYER, enemy }, { BONUS_LAYER, BONUS_LAYER }, { enemy, enemy }, { 0, PLAYER_BULLET_LAYER }, { 0, ENEMY_BULLET_LAYER } };
        // GetLength(0) is the number of rows, 12 here, so adding a row to the table is enough to
        // add a rule.
        for (int i = 0; i < pairs.GetLength(0); i++) Physics.IgnoreLayerCollision(pairs[i, 0], pairs[i, 1]);
    }

    /// <summary> A prefab that shows a text on the game camera's view for a while, then goes. </summary>
    static GameObject Label(string name, string text, float life)
    {
        GameObject go = Engine.CreatePrefab(name);
        // The text is lifted 1 unit above the prefab, and on the next line turned 90° about x, the
        // same rotation as the main camera, so it faces the camera looking down.
        Kit.Text("Text", go.transform, 0, 0, text).transform.localPosition = new Vector3(0, 1, 0);
        go.transform.Find("Text").rotation = Quaternion.Euler(90, 0, 0);
        MrSelfdestruct kill = go.AddComponent<MrSelfdestruct>();
        // MrSelfdestruct is given life as its KillDelay, so a life of 1 means one second.
        kill.KillDelay = life;
        return go;
    }

    /// <summary> A sound: a prefab with its audio source, as SfxManager plays them. </summary>
    static GameObject Sfx(string name)
    {
        GameObject go = Engine.CreatePrefab(name);
        // Every sound prefab starts at full volume.
        go.AddComponent<AudioSource>().volume = 1;
        return go;
    }

    static GameObject Prefab(string name, int layer)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.layer = layer;
        // The model quad gets the same layer as its root, so it follows the same collision rules.
        Kit.Quad("Model", go.transform, 0, 0, 0.5f, 0.5f, Color.white).gameObject.layer = layer;
        return go;
    }

    static SphereCollider Sphere(GameObject go, float radius, bool trigger, bool body)
    {
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.radius = radius;
        c.isTrigger = trigger;
        // Unity sends trigger and collision events only when at least one of the two objects has a
        // Rigidbody. Ships and enemies get one; bonuses, people and bullets do not.
        if (body) go.AddComponent<Rigidbody>();
        return c;
    }

    static GameObject BonusPrefab<T>(string name, eBonusType type) where T : Bonus
    {
        GameObject go = Prefab(name, BONUS_LAYER);
        // A trigger without a body, so only an object with a Rigidbody, such as the player's ship,
        // collects it.
        Sphere(go, 0.4f, true, false);
        T bonus = go.AddComponent<T>();
        bonus.Type = type;
        // Each bonus prefab gets its own collected-sound prefab.
        bonus._PrefabSfxOnCollected = Sfx("SfxCollected");
        Kit.Fill(bonus);
        return go;
    }

    /// <summary> A pickup lying on the way (a clone of its prefab, without the burst of a drop). </summary>
    static void Placed(Transform root, Transform parent, string name, float x, float z)
    {
        BonusManager bm = root.GetComponentInChildren<BonusManager>();
        // "BonusStar" and any name not listed fall through to the plain star prefab.
        GameObject prefab = name switch
        {
            "BonusSingleShot" => bm.WeaponSingleShootPrefab, "BonusShield" => bm.ShieldPrefab, "BonusEnergyShield" => bm.EnergyShieldPrefab,
            "BonusMagnet" => bm.MagnetPrefab, "BonusMegaBomb" => bm.WeaponMegaBombPrefab, "BonusLaser" => bm.WeaponLaserPrefab,
            "BonusLife" => bm.LifePrefab, "BonusMissile" => bm.WeaponMissilePrefab, _ => bm.StarPrefab
        };
        // A clone placed at ground level (y = 0) and then put under the given parent; the prefab
        // itself stays unchanged.
        GameObject go = (GameObject)Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity);
        go.name = name;
        go.transform.parent = parent;
        // Spread is 0, so the pickup stays where it was put.
        go.GetComponent<Bonus>().Spread = 0;
    }

    static void Human(Transform parent, float x, float z)
    {
        GameObject go = Kit.Node("Human", parent, x, 0, z);
        // People use the bonus layer, so they follow the same collision rules as pickups.
        go.layer = BONUS_LAYER;
        Kit.Quad("Model", go.transform, 0, 0, 0.3f, 0.3f, Color.green);
        Sphere(go, 0.4f, true, false);
        go.AddComponent<Human>();
    }

    static Bullet BulletPrefab(string name, int layer, float ttl)
    {
        GameObject go = Prefab(name, layer);
        Sphere(go, 0.15f, true, false);
        BulletSimple b = go.AddComponent<BulletSimple>();
        b.ttl = ttl;
        return b;
    }

    /// <summary> A gun that fires at the given angle from straight down the screen (toward the player's side). </summary>
    static WeaponHostile HostileGun(Transform parent, float angle = 0)
    {
        Weapon_HostileSingleShot gun = Kit.Add<Weapon_HostileSingleShot>("Gun", parent);
        // The extra 180° about y points the gun's forward axis along -z, down the screen; an angle
        // of 15 gives 195°, tilting the shots toward -x.
        gun.transform.localRotation = Quaternion.Euler(0, 180 + angle, 0);
        // The same bullet prefab serves both quality settings; shots live 4 seconds.
        gun._BulletPrefab = gun._BulletPrefabLowQuality = BulletPrefab("EnemyBullet", ENEMY_BULLET_LAYER, 4);
        gun._BulletSpeed = 4;
        gun._BulletDamage = 4;
        gun._SfxFire = Sfx("SfxFire");
        Kit.Fill(gun);
        return gun;
    }

    static GameObject EnemyPrefab(string name, float health, int points, int stars, eBonusType[] drops, float? angle)
    {
        GameObject go = Prefab(name, GameSettings.EnemyLayer);
        // A solid collider with a Rigidbody, so the enemy itself registers trigger hits from the
        // player's bullets, which have no body.
        Sphere(go, 0.5f, false, true);
        Enemy e = go.AddComponent<Enemy>();
        e.health = health;
        e.points = points;
        e._BonusStars = stars;
        e._BonusDrops = drops;
        e._Speed = 2.5f;
        // A null angle gives an empty slot array, so the enemy never shoots; otherwise it has one
        // gun aimed at that angle.
        e.weaponSlots = angle == null ? new Enemy.WeaponSlot[0] : new[] { new Enemy.WeaponSlot { weapon = HostileGun(go.transform, angle.Value), fireRate = 0.8f, delay = 0.3f, inheritScrollSpeed = true } };
        return go;
    }

    /// <summary> The boss with two towers, each taken down in its own step before the boss's hull opens. </summary>
    static GameObject BossPrefab()
    {
        GameObject go = Prefab("Boss", GameSettings.EnemyLayer);
        // Only the model is scaled to 3 by 1.5; the root stays at unit scale, so the towers'
        // positions at ±1.2 are not stretched.
        go.transform.Find("Model").localScale = new Vector3(3, 1.5f, 1);
        Sphere(go, 1.2f, false, true);
        Boss boss = go.AddComponent<Boss>();
        boss.health = 150;
        boss.points = 5000;
        boss._BonusStars = 5;
        boss._Speed = 1;
        // The boss path goes back and forth on x at z = -2: centre, -1.5, +1.5, centre.
        boss.TrajektorieRuchu = new[] { new TextAsset("0 0 -2\n-1.5 0 -2\n1.5 0 -2\n0 0 -2\n") };
        boss.towerSlots = new Boss.TowerSlot[2];
        for (int i = 0; i < 2; i++)
        {
            // Tower1 sits at x = -1.2 and Tower2 at x = +1.2, inside the hull's 1.2 radius.
            GameObject tower = Kit.Node("Tower" + (i + 1), go.transform, i == 0 ? -1.2f : 1.2f, 0, 0);
            tower.layer = GameSettings.EnemyLayer;
            Kit.Quad("Model", tower.transform, 0, 0, 0.4f, 0.4f, Color.red).gameObject.layer = tower.layer;
            Sphere(tower, 0.4f, false, true);
            Enemy e = tower.AddComponent<Enemy>();
            e.health = 40;
            e.points = 500;
            e._BonusStars = 2;
            // Tower1's angle 15 gives 195° and Tower2's -15 gives 165°, so each fires outward from
            // its own side. Both have a fire rate of 1, with delays of 0 and 0.5, so their shots
            // alternate.
            e.weaponSlots = new[] { new Enemy.WeaponSlot { weapon = HostileGun(tower.transform, i == 0 ? 15 : -15), fireRate = 1, delay = 0.5f * i, inheritScrollSpeed = true } };
            // stageIdx is the tower's index, 0 or 1, so each tower belongs to its own step of the
            // fight.
            boss.towerSlots[i] = new Boss.TowerSlot { pivot = tower.transform, stageIdx = i };
        }
        EnemyPanel panel = Kit.Add<EnemyPanel>("EnemyPanel", go.transform);
        panel._Enemy = boss;
        panel._EnemyTransform = go.transform;
        // The health panel follows the boss 1.5 units ahead of it on z.
        panel._LocalOffset = new Vector3(0, 0, 1.5f);
        panel._FadeInOut = panel.gameObject.AddComponent<DialogFadeInOut>();
        panel._TextHealthPercent = Kit.Text("Health", panel.transform, 0, 0, "");
        // Turned 90° about x, like the labels, so the text faces the camera looking down.
        panel._TextHealthPercent.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameObject line = Kit.Node("Line", panel.transform);
        line.AddComponent<MeshFilter>();
        line.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        panel._LineToShip = line.AddComponent<GUILineRenderer>();
        Kit.Fill(panel);
        return go;
    }

    static Wave Wave(Transform parent, string name, float x, float z, GameObject enemy, int count, string path)
    {
        Wave wave = Kit.Add<Wave>(name, parent, x, 0, z);
        wave.EnemyPrefab = enemy;
        wave.EnemiesNo = count;
        wave._SpawnInterval = 0.8f;
        wave._TrajectoryData = new TextAsset(path);
        return wave;
    }

    /// <summary>
    /// The player ships of Resources ("PlayerShips/PlayerShip1".."4"); the fourth is the intro's.
    /// Each has its guns (single shot, double shot, missiles), laser and mega bomb, and its
    /// equipment (shield, energy shield, magnet).
    /// </summary>
    static void RegisterShips()
    {
        // Registers four ships, PlayerShip1 to PlayerShip4; only the fourth gets PlayerIntro.
        for (int n = 1; n <= 4; n++)
        {
            GameObject go = Prefab("PlayerShip" + n, PLAYER_LAYER);
            Player player = n == 4 ? go.AddComponent<PlayerIntro>() : go.AddComponent<Player>();
            go.AddComponent<FlashHit>();
            // The ship's collider is a trigger with a Rigidbody, so it gets trigger events from
            // bonuses, people and enemy bullets, none of which have a body.
            player._ShipCollider = Sphere(go, 0.32f, true, true);
            player.ShipModel = go.transform.Find("Model");
            player.AnimHelper = Kit.Node("AnimHelper", go.transform).transform;
            player.EngineFx = Kit.Add<ParticleSystem>("EngineFx", go.transform);
            player.KillPrefab = Label("Explosion", "", 1);
            // The base speed is 35, 40, 45 and 50 for ships 1 to 4.
            player._BaseSpeed = 30 + 5 * n;
            player._DamageRenderer = player.ShipModel.GetComponent<Renderer>();
            // The three damage materials are red, yellow and plain Diffuse.
            player._DamageMaterials = new[] { new Material(Shader.Find("Diffuse")) { color = Color.red }, new Material(Shader.Find("Diffuse")) { color = Color.yellow }, new Material(Shader.Find("Diffuse")) };
            player.WeaponSlots = new[]
            {
                Slot(go, eWeaponType.SingleShot, Gun<Weapon_DoubleShot>(eWeaponType.SingleShot, 0, 0.25f, 10)),
                Slot(go, eWeaponType.DoubleShot, Gun<Weapon_DoubleShot>(eWeaponType.DoubleShot, 0.3f, 0.35f, 6)),
                Slot(go, eWeaponType.Missile, Gun<Weapon_DoubleShot>(eWeaponType.Missile, 0.5f, 1.0f, 5, Missile())),
                Slot(go, eWeaponType.Laser, Laser()),
                Slot(go, eWeaponType.MegaBomb, MegaBomb()),
            };
            player._ShieldPrefab = Engine.CreatePrefab("Shield");
            ShipEquipment_Shield shield = player._ShieldPrefab.AddComponent<ShipEquipment_Shield>();
            shield._ShieldLevels = new ShipEquipment_Shield.ShieldLevel[11];
            // Eleven shield levels, from 20 energy at level 0 to 40 at level 10 in steps of 2.
            for (int i = 0; i < shield._ShieldLevels.Length; i++) shield._ShieldLevels[i] = new ShipEquipment_Shield.ShieldLevel { _Energy = 20 + 2 * i };
            player._EnergyShieldPrefab = Engine.CreatePrefab("EnergyShield");
            ShipEquipment_EnergyShield energy = player._EnergyShieldPrefab.AddComponent<ShipEquipment_EnergyShield>();
            Kit.Fill(energy);
            energy._ShieldLevels = new ShipEquipment_EnergyShield.EnergyShieldLevel[11];
            for (int i = 0; i < energy._ShieldLevels.Length; i++)
                energy._ShieldLevels[i] = new ShipEquipment_EnergyShield.EnergyShieldLevel { _ShieldPrefab = Kit.Fill(Engine.CreatePrefab("EnergyMesh" + i).AddComponent<EnergyMesh>()), _ActiveTime = 5 + i, _SphereRadius = 1 };
            player._MagnetPrefab = Engine.CreatePrefab("Magnet");
            ShipEquipment_Magnet magnet = player._MagnetPrefab.AddComponent<ShipEquipment_Magnet>();
            magnet._PrefabFxMagnetEnabled = Engine.CreatePrefab("FxMagnet");
            magnet._PrefabFxMagnetEnabled.AddComponent<ParticleSystem>();
            Kit.Fill(magnet);
            magnet._Upgrades = new ShipEquipment_Magnet.MagnetData[11];
            // The magnet's range goes from 3 at level 0 to 6 at level 10, and its lifetime from 10
            // to 20, with the same force at every level.
            for (int i = 0; i < magnet._Upgrades.Length; i++) magnet._Upgrades[i] = new ShipEquipment_Magnet.MagnetData { _Range = 3 + 0.3f * i, _Force = 5, _LifeTime = 10 + i };
            player.DefaultWeapon = player.WeaponSlots[0]._WeaponPrefab;
            Kit.Fill(player);
            // The ship is registered under the path the game loads it from,
            // "PlayerShips/PlayerShip" plus its number.
            Resources.Register("PlayerShips/PlayerShip" + n, go);
        }
    }

    static Player.PlayerWeaponSlot Slot(GameObject ship, eWeaponType type, WeaponPlayer weapon)
    {
        // Every slot's pivot sits 0.3 units ahead of the ship and is named after its weapon type.
        return new Player.PlayerWeaponSlot { _WeaponPrefab = weapon, _Pivot = Kit.Node("Pivot" + type, ship.transform, 0, 0, 0.3f).transform };
    }

    /// <summary> A gun of the ship: each upgrade tier fires its bullets (plain shots, or the given missiles) in a pair at the offset. </summary>
    static T Gun<T>(eWeaponType type, float offset, float fireRate, float damage, Bullet bullet = null) where T : Weapon_DoubleShot
    {
        T gun = Engine.CreatePrefab("Weapon" + type).AddComponent<T>();
        gun.type = type;
        // With no bullet given, a plain shot that lives 1.5 seconds is made; all three tiers share
        // this one prefab.
        bullet = bullet ?? BulletPrefab("Bullet" + type, PLAYER_BULLET_LAYER, 1.5f);
        gun._WeaponLevels = new Weapon_DoubleShot.WeaponLevel_DobleShot[3];
        for (int i = 0; i < 3; i++)
            gun._WeaponLevels[i] = new Weapon_DoubleShot.WeaponLevel_DobleShot { _Prefab = bullet, _Damage = damage * (1 + i), _FireRate = fireRate / (1 + 0.5f * i), _MinMaxScale = Vector2.one, _Speed = 25, _Offset = offset };
        return gun;
    }

    /// <summary> A homing missile: it speeds up and turns toward the sturdiest enemy in view. </summary>
    static Bullet Missile()
    {
        GameObject go = Prefab("BulletMissile", PLAYER_BULLET_LAYER);
        Sphere(go, 0.15f, true, false);
        BulletMissile missile = go.AddComponent<BulletMissile>();
        missile.ttl = 2;
        missile.endSpeed = 14;
        // The missile's speed is multiplied by 1.05 toward endSpeed 14, and it lives for 2
        // seconds.
        missile.accel = 1.05f;
        missile.startDRot = 2;
        missile.deltaDRot = 120;
        missile.maxDRot = 8;
        missile.returnDRot = 2;
        return missile;
    }

    static WeaponPlayer Laser()
    {
        Weapon_Laser laser = Engine.CreatePrefab("WeaponLaser").AddComponent<Weapon_Laser>();
        laser.type = eWeaponType.Laser;
        GameObject beam = Prefab("BulletLaser", PLAYER_BULLET_LAYER);
        BoxCollider box = beam.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // A 14-unit-long box centred 7 units ahead, so the beam reaches from the ship to 14 units
        // in front.
        box.size = new Vector3(0.3f, 1, 14);
        box.center = new Vector3(0, 0, 7);
        beam.AddComponent<AudioSource>();
        beam.AddComponent<SfxStage>();
        beam.AddComponent<Animation>();
        BulletLaser bullet = beam.AddComponent<BulletLaser>();
        bullet.ttl = 0;
        Kit.Fill(bullet);
        // The beam has no animation events of its own, so ClipEvent sends "Deactivate" once the
        // "LaserGoHome" clip has played for 0.3 seconds.
        ClipEvent.Add(beam, "LaserGoHome", 0.3f, "Deactivate");
        laser._WeaponLevels = new[] { new Weapon_Laser.WeaponLevel_Laser { _Prefab = bullet, _Damage = 60, _ChargeTime = 3 } };
        return laser;
    }

    static WeaponPlayer MegaBomb()
    {
        Weapon_MegaBomb bomb = Engine.CreatePrefab("WeaponMegaBomb").AddComponent<Weapon_MegaBomb>();
        bomb.type = eWeaponType.MegaBomb;
        GameObject go = Engine.CreatePrefab("MegaBombWave");
        go.layer = PLAYER_BULLET_LAYER;
        MegaBombWave wave = go.AddComponent<MegaBombWave>();
        // The wave's trigger sphere starts with radius 1 and has no Rigidbody.
        wave._BulletKillCollider = Sphere(go, 1, true, false);
        wave.GrowthSpeed = 8;
        wave._DamageOnEnter = 100;
        // The wave component starts disabled.
        wave.enabled = false;
        bomb._WeaponLevels = new[] { new Weapon_MegaBomb.WeaponLevel_MegaBomb { _Prefab = wave, _Damage = 200, _Range = 10 } };
        return bomb;
    }
}

/// <summary>
/// Unity's animation events, which the clips here lack: once the named clip has played for its
/// length, the object gets the message, and the clip ends.
/// </summary>
public class ClipEvent : MonoBehaviour
{
    /// <summary>
    /// Names the clip to watch and the message to send, set by Add.
    /// </summary>
    public string _Clip, _Message;
    public float _Length;
    /// <summary>
    /// How long the clip has been playing so far; it goes back to 0 whenever the clip is not
    /// playing.
    /// </summary>
    float m_fTime;

    public static void Add(GameObject go, string clip, float length, string message)
    {
        // Needs an Animation component on the same object, which Update reads every frame.
        ClipEvent e = go.AddComponent<ClipEvent>();
        e._Clip = clip;
        e._Length = length;
        e._Message = message;
    }

    void Update()
    {
        Animation anim = GetComponent<Animation>();
        // While the clip is not playing the timer stays at 0, so every new play of the clip is
        // timed from the start.
        if (!anim.IsPlaying(_Clip)) { m_fTime = 0; return; }
        if ((m_fTime += Time.deltaTime) < _Length) return;
        // The clip is stopped before the message is sent, so the next frame resets the timer and
        // the message goes out only once per play.
        anim.Stop(_Clip);
        SendMessage(_Message);
    }
}
