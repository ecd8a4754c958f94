// The end of a stage: pause, the summary with its missions, game over; and the missions of each
// stage, held by MissionsManager as prefabs.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the pause, summary and game over dialogs under gui, in that order, each through
    /// ResultsDialog, so all three start hidden.
    /// </summary>
    static void StageResults(Transform gui, DialogManager dm)
    {
        PauseDialog(gui, dm);
        SummaryDialog(gui, dm);
        // The game over dialog only adds a black 20 by 20 quad as its fade-out background, and
        // switches it off so it covers nothing at first.
        ResultsDialog<DialogGameOver>(dm, gui, "DialogGameOver", d =>
        {
            d._FadeOutBgr = Kit.Quad("FadeOutBgr", d.transform, 0, 0, 20, 20, Color.black).gameObject;
            d._FadeOutBgr.SetActive(false);
        });
    }

    /// <summary>
    /// A dialog that wakes with the scene (it listens to the stage from Awake) and starts hidden:
    /// its fields set by build, the rest filled, its touchable parts laid out.
    /// </summary>
    static T ResultsDialog<T>(DialogManager dm, Transform parent, string name, System.Action<T> build, params string[] buttons) where T : TDialog
    {
        // Dialog does the building; the type T, the build callback and any button names pass
        // straight through to it.
        T dialog = Dialog(dm, parent, name, build, buttons);
        // Hidden through its in/out component rather than with SetActive(false), so the GameObject
        // itself stays active.
        dialog._DialogInOut.Visible = false;
        return dialog;
    }

    /// <summary> The pause dialog: volumes, controls, the stage's missions, resume, restart, quit. </summary>
    static void PauseDialog(Transform gui, DialogManager dm)
    {
        // Built as DialogQuitStage even though its GameObject is named "DialogQuitGame"; the
        // callback sets the fields that dialog holds.
        ResultsDialog<DialogQuitStage>(dm, gui, "DialogQuitGame", d =>
        {
            Transform t = d.transform;
            Kit.Text("Title", t, 0, 2.9f, "PAUSE");
            // The three sliders share one shape from Slider; only the name and the label differ.
            d._SliderMusic = Slider("SliderMusic", t, "Music");
            d._SliderSfx = Slider("SliderSfx", t, "Sound");
            d._SliderControl = Slider("SliderControl", t, "Touch / Relative");
            // The array order is Touch at index 0 and Relative at index 1; like every button in
            // this dialog, both are placed at (0, 0).
            d._ControlTypeCheckBox = new TCheckBox[] { Kit.Button<TCheckBox>("A", t, 0, 0, 0.6f, 0.25f, "Touch"), Kit.Button<TCheckBox>("B", t, 0, 0, 0.6f, 0.25f, "Relative") };
            d._TextNumShips = Kit.Text("NumShips", t, 1.2f, 1.6f, "");
            // These are text IDs, not display text; "ID_STAGE" and "ID_BONUS_STAGE" are the same
            // IDs the summary and stage selection dialogs get.
            d._StageLocalizationID = "ID_STAGE";
            d._BonusStageLocalizationID = "ID_BONUS_STAGE";
            d._TournamentLocalizationID = "ID_TOURNAMENT";
            // Mission rows are tinted green when completed and white otherwise.
            d._ColorMissionCompleted = Color.green;
            d._ColorMissionNotCompleted = Color.white;
            d._DetailsStageName = Kit.Text("StageName", t, 0, 1.2f, "");
            // The three difficulty labels share the name "Difficulty" and one position, (-1, 0.9),
            // and differ only in their text.
            d._DifficultyData_Default = Kit.Text("Difficulty", t, -1, 0.9f, "Normal").gameObject;
            d._DifficultyData_Hard = Kit.Text("Difficulty", t, -1, 0.9f, "Hard").gameObject;
            d._DifficultyData_Insine = Kit.Text("Difficulty", t, -1, 0.9f, "Insane").gameObject;
            d._DetailsDifficultyMultiplier = Kit.Text("Multiplier", t, 1, 0.9f, "");
            // Three mission rows, the same count of missions that Missions gives every stage's
            // container.
            d._MissionsDetails = new DialogQuitStage.MissionData[3];
            for (int i = 0; i < d._MissionsDetails.Length; i++)
            {
                // Rows step down by 0.4, so the icons sit at y 0.5, 0.1 and -0.3, each with its
                // description 1.5 to the right as a child of the icon.
                Renderer icon = Kit.Quad("Mission" + (i + 1), t, -1.5f, 0.5f - 0.4f * i, 0.3f, 0.3f, Color.gray);
                d._MissionsDetails[i] = new DialogQuitStage.MissionData { _StatusIcon = icon, _Description = Kit.Text("Description", icon.transform, 1.5f, 0, "") };
            }
            // The "Are you sure?" prompt sits at y -1.5 with its question and Yes/No buttons as
            // children, so showing or hiding it carries them along.
            DialogAnimInOutNormalized prompt = Kit.Add<DialogAnimInOutNormalized>("AreYouSure", t, 0, -1.5f, -0.5f);
            // The Animation component is added here, and the clip it plays is only named,
            // "AnimAreYouSure".
            prompt._Animation = prompt.gameObject.AddComponent<Animation>();
            prompt._AnimationName = "AnimAreYouSure";
            prompt._FadeTime = 0.3f;
            Kit.Text("Question", prompt.transform, 0, 0.3f, "Are you sure?");
            Kit.Button<TButton>("BtnYes", prompt.transform, 0, 0, 0.6f, 0.25f, "Yes");
            Kit.Button<TButton>("BtnNo", prompt.transform, 0, 0, 0.6f, 0.25f, "No");
            // Deactivated after its children are made, so the prompt and its buttons start hidden
            // together.
            prompt.gameObject.SetActive(false);
            d._AnimAreYouSure = prompt;
            Kit.Button<TButton>("BtnResume", t, 0, 0, 0.6f, 0.25f, "Resume");
            Kit.Button<TButton>("BtnRestart", t, 0, 0, 0.6f, 0.25f, "Restart");
            Kit.Button<TButton>("BtnMainMenu", t, 0, 0, 0.6f, 0.25f, "Quit");
        });
    }

    /// <summary>
    /// Every slider is a 0.6-wide button; the knob's travel from _MinX -0.3 to _MaxX 0.3 spans the
    /// same 0.6.
    /// </summary>
    static SliderHorizontal Slider(string name, Transform parent, string label)
    {
        SliderHorizontal slider = Kit.Button<SliderHorizontal>(name, parent, 0, 0, 0.6f, 0.25f, label);
        slider._Knob = Kit.Quad("Knob", slider.transform, 0, 0, 0.1f, 0.2f, Color.white).transform;
        slider._MinX = -0.3f;
        slider._MaxX = 0.3f;
        return slider;
    }

    /// <summary> The summary of a stage: the points counted up with each bonus, the medals, the total. </summary>
    static void SummaryDialog(Transform gui, DialogManager dm)
    {
        // The bonus rows below share one x layout: label at -1.2, counter at 0, bonus slot at 1.2
        // (fixed in BonusSlot) and icon at -1.6, stepping down 0.4 a row from y 1.5 to 0.3.
        ResultsDialog<DialogStageSummary>(dm, gui, "DialogSummaryStage", d =>
        {
            Transform t = d.transform;
            d._TextCurrentStage = Kit.Text("Stage", t, 0, 2.5f, "");
            d._TextIDStage = "ID_STAGE";
            d._ColorPerfect = Color.yellow;
            d._TextBaseScore = Kit.Text("Points", t, -1.2f, 2.0f, "Points");
            d._TextBasePointsScaleAnim = Kit.Add<DialogBounceScaleInOut>("BasePoints", t, 0.8f, 2.0f);
            // Parented to the bounce-scale node, so the base points value scales with that
            // animation.
            d._BasePointsCounter = Counter("Value", d._TextBasePointsScaleAnim.transform, 0, 0);

            d._StarsSummary = Kit.Text("Stars", t, -1.2f, 1.5f, "Stars %");
            d._StarsPointsCounter = Counter("StarsValue", t, 0, 1.5f);
            d._StarsBonusSlot = BonusSlot("StarsBonus", t, 1.5f, out d._StarsPerfectPointsAnimControl, out d._StarsBonusPoints);
            d._RendererStarsIcon = Kit.Quad("StarsIcon", t, -1.6f, 1.5f, 0.2f, 0.2f, Color.gray);

            d._PeopleSavedSummary = Kit.Text("PeopleSaved", t, -1.2f, 1.1f, "People saved");
            d._PeopleSavedPointsCounter = Counter("PeopleSavedValue", t, 0, 1.1f);
            d._PeopleSavedBonusSlot = BonusSlot("PeopleSavedBonus", t, 1.1f, out d._PeopleSavedPerfectPointsAnimControl, out d._PeopleSavedBonusPoints);
            d._RendererPeopleSavedIcon = Kit.Quad("PeopleSavedIcon", t, -1.6f, 1.1f, 0.2f, 0.2f, Color.gray);

            d._DestroyedObjects = Kit.Text("Destroyed", t, -1.2f, 0.7f, "Destroyed %");
            d._DestroyedObjectsPointsCounter = Counter("DestroyedValue", t, 0, 0.7f);
            d._DestroyedObjectsBonusSlot = BonusSlot("DestroyedBonus", t, 0.7f, out d._DestroyedObjectsPerfectPointsAnimControl, out d._DestroyedObjectsBonusPoints);
            d._RendererDestroyedObjectsIcon = Kit.Quad("DestroyedIcon", t, -1.6f, 0.7f, 0.2f, 0.2f, Color.gray);

            // The untouched row hangs from its own node at y 0.3, so its children use y 0 and the
            // whole row can be hidden by deactivating _ShieldRoot.
            d._ShieldRoot = Kit.Node("Untouched", t, 0, 0.3f);
            Kit.Text("Label", d._ShieldRoot.transform, -1.2f, 0, "Untouched %");
            d._ShieldPointsCounter = Counter("UntouchedValue", d._ShieldRoot.transform, 0, 0);
            // The 0 here is y relative to _ShieldRoot, which puts this slot on the same line as
            // the row's other parts.
            d._ShieldBonusSlot = BonusSlot("UntouchedBonus", d._ShieldRoot.transform, 0, out d._ShieldPerfectPointsAnimControl, out d._ShieldBonusPoints);
            d._RendererShieldIcon = Kit.Quad("UntouchedIcon", d._ShieldRoot.transform, -1.6f, 0, 0.2f, 0.2f, Color.gray);

            d._AnimScaleMultiplier = Kit.Add<DialogBounceScaleInOut>("MultiplierScale", t, 0, -0.2f);
            // "{0}" is a composite-format placeholder: string.Format("x{0}", 2) gives "x2".
            d._Multiplier = Kit.Text("Multiplier", d._AnimScaleMultiplier.transform, 0, 0, "x{0}");
            d._RendererDifficultyIcon = Kit.Quad("DifficultyIcon", t, -1.2f, -0.2f, 0.3f, 0.3f, Color.white);
            // Three materials in the order Normal, Hard, Insane, the same order as the difficulty
            // labels of the pause dialog.
            d._DifficultyMaterials = new Material[] { Kit.Mat("Normal"), Kit.Mat("Hard"), Kit.Mat("Insane") };
            d._MedalsAllMissionsCompleted = Kit.Node("Medals", t, 0, -0.7f);
            d._MedalsDataAllMissionsCompleted = new DialogStageSummary.MedalData[3];
            for (int i = 0; i < d._MedalsDataAllMissionsCompleted.Length; i++)
            {
                // The medals sit at x -1, 0 and 1 under the medals node, each with its label as a
                // child.
                Renderer medal = Kit.Quad("Medal" + (i + 1), d._MedalsAllMissionsCompleted.transform, -1 + i, 0, 0.4f, 0.4f, Color.gray);
                Kit.Text("Label", medal.transform, 0, 0, "Medal " + (i + 1));
                d._MedalsDataAllMissionsCompleted[i] = new DialogStageSummary.MedalData { _Renderer = medal };
            }
            // The Animation and the ClipEvents both go on the dialog's own GameObject.
            d._AnimShowMedals = d.gameObject.AddComponent<Animation>();
            ClipEvents medals = d.gameObject.AddComponent<ClipEvents>();
            medals._Clip = "AnimShowMedals";
            // _Times and _Messages pair by index, so both must keep the same length: 0.5 s goes
            // with ShowDifficultyIcon and 2.0 s with ShowMedal3.
            medals._Times = new float[] { 0.5f, 1.0f, 1.5f, 2.0f };
            medals._Messages = new string[] { "ShowDifficultyIcon", "ShowMedal1", "ShowMedal2", "ShowMedal3" };

            d._TextTotalPointsTitleBar = Kit.Text("TotalTitle", t, -1.2f, -1.3f, "");
            d._TotalPointsCounter = Counter("Total", t, 0.8f, -1.3f);
            // A wide 3 by 0.5 quad on the total's row, switched off at the start.
            d._FxNewHiScore = Kit.Quad("FxNewHiScore", t, 0, -1.3f, 3, 0.5f, Color.yellow).gameObject;
            d._FxNewHiScore.SetActive(false);
            d._ButtonsRoot = Kit.Node("Buttons", t, 0, -2.2f);
            d._BtnNextStage = Kit.Button<TButton>("BtnNextStage", d._ButtonsRoot.transform, 0, 0, 0.6f, 0.25f, "Next");
            // The next-stage button is a child of _ButtonsRoot, so deactivating the root hides the
            // button with it from the start.
            d._ButtonsRoot.SetActive(false);
        });
    }

    static ScoreCounter Counter(string name, Transform parent, float x, float y)
    {
        // Each counter gets its own TextMesh child and counts over 0.5 s.
        ScoreCounter counter = Kit.Add<ScoreCounter>(name, parent, x, y);
        counter._TextMesh = Kit.Text("Text", counter.transform, 0, 0, "");
        counter._CountTime = 0.5f;
        return counter;
    }

    /// <summary> The "+points" of a bonus: its animation plays each time the slot is shown, its text has a sound. </summary>
    static GameObject BonusSlot(string name, Transform parent, float y, out AnimControl anim, out TextMesh points)
    {
        // x is fixed at 1.2 for every slot; only y comes from the caller, and it is relative to
        // parent.
        GameObject slot = Kit.Node(name, parent, 1.2f, y);
        // The out parameters let the caller store the slot's animation and points text straight
        // into the dialog's fields while the slot itself is returned.
        anim = slot.AddComponent<AnimControl>();
        anim._Length = 0.3f;
        points = Kit.Text("Points", slot.transform, 0, 0, "");
        // The AudioSource goes on the points text's GameObject, not on the slot node.
        points.gameObject.AddComponent<AudioSource>();
        // Starts inactive, so every bonus slot is hidden when the summary is built.
        slot.SetActive(false);
        return slot;
    }

    /// <summary>
    /// The missions of each stage, as prefabs: the containers of normal stages 1 to 9 (index 0 is
    /// stage 1, which Stage_0 the intro shares) and of the bonus stages, three missions each, the
    /// third taking turns among the other rules.
    /// </summary>
    static void Missions(MissionsManager manager)
    {
        // One container more than TOTAL_NUM_STAGES.
        manager._GameMissions = new MissionsManager.LevelMissionsContainer[GlobalGameData.TOTAL_NUM_STAGES + 1];
        for (int i = 0; i < manager._GameMissions.Length; i++)
        {
            // The third mission cycles with i: i = 0 gives (0+1)%3 = 1, save all humans; i = 1
            // gives 2, no damage; i = 2 gives 0, only the boss; i = 3 starts the cycle again.
            TMission third = ((i + 1) % 3) switch
            {
                1 => Mission<MissionSaveAllHumans>("ID_MISSION_SAVE_ALL"),
                2 => Mission<MissionTakeNoDamage>("ID_MISSION_NO_DAMAGE"),
                _ => Mission<MissionKillOnlyBoss>("ID_MISSION_ONLY_BOSS"),
            };
            // Every normal stage gets 80% stars and 90% destroyed as its first two missions;
            // StarsMission and DestroyMission are called anew for each stage.
            manager._GameMissions[i] = new MissionsManager.LevelMissionsContainer { _Missions = new TMission[] { StarsMission(80), DestroyMission(90), third } };
        }
        // Two bonus containers with stricter, identical rules: 90% stars, 100% destroyed and no
        // damage.
        manager._BonusMissions = new MissionsManager.LevelMissionsContainer[2];
        for (int i = 0; i < manager._BonusMissions.Length; i++)
            manager._BonusMissions[i] = new MissionsManager.LevelMissionsContainer { _Missions = new TMission[] { StarsMission(90), DestroyMission(100), Mission<MissionTakeNoDamage>("ID_MISSION_NO_DAMAGE") } };
        // As FindAllMissions leaves it in the editor: the count of missions a stage has.
        manager._Missions = manager._GameMissions[0]._Missions;
        // Called last, after every array above is in place.
        Kit.Fill(manager);
    }

    static TMission StarsMission(int percent)
    {
        // The percent goes to the stars threshold, so StarsMission(80) asks for 80%.
        MissionCollectStarsPercent m = Mission<MissionCollectStarsPercent>("ID_MISSION_STARS");
        m._PercentStarsToComplete = percent;
        return m;
    }

    static TMission DestroyMission(int percent)
    {
        // Same pattern as StarsMission, but the destroy mission's threshold field is named
        // _PercentToComplete.
        MissionDestroyObjectsPercent m = Mission<MissionDestroyObjectsPercent>("ID_MISSION_DESTROY");
        m._PercentToComplete = percent;
        return m;
    }

    static T Mission<T>(string textID) where T : TMission
    {
        // The prefab is named after the mission type, for example "MissionTakeNoDamage", and a
        // component of that type is added to it.
        T mission = Engine.CreatePrefab(typeof(T).Name).AddComponent<T>();
        mission._TextDescriptionID = textID;
        // Every mission, whatever its type, gets the "MedalOn" material as its completed icon.
        mission._MaterialIconMissionCompleted = Kit.Mat("MedalOn");
        return mission;
    }
}
