// Stage selection in a stage scene: the stages with their medals and scores, the details popup,
// the hangar, the news and the equipping of the ship.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Medals needed to unlock each normal stage, indexed by stage: stage 1 needs 0, stage 2 needs
    /// 2 and stage 8 needs 35, with gaps growing by one (2, 3 … 8). There are eight entries, so
    /// TOTAL_NUM_STAGES must not exceed 8.
    /// </summary>
    static readonly int[] s_MedalsToUnlock = { 0, 2, 5, 9, 14, 20, 27, 35 };

    static void StageSelection(Transform gui, DialogManager dm)
    {
        // The hangar is made before any dialog.
        PersistentHangar();
        // Only the stage selection panel starts active; the news and equip-ship panels start
        // inactive.
        Panel<DialogSelectStage>(dm, gui, "DialogSelectStage", true, SelectStage);
        Panel<DialogNews>(dm, gui, "DialogNews", false, d =>
        {
            d._TextNews = Kit.Text("News", d.transform, 0, 0.5f, "");
            d._NoNewsTextID = "ID_NEWS_NONE";
            // There is a single news text ID; _NoNewsTextID covers the case of no news.
            d._NewsTextIDs = new[] { "ID_NEWS_BEATEN" };
            // Three difficulty text IDs in the order normal, hard, insane.
            d._DifficultyTextIDs = new[] { "ID_DIFFICULTY_NORMAL", "ID_DIFFICULTY_HARD", "ID_DIFFICULTY_INSANE" };
            // The NEXT button sits at the bottom (y -2.4), and its GameObject is stored rather
            // than the button.
            d._BtnNext = Kit.Button<TButton>("BtnNext", d.transform, 0, -2.4f, 1.2f, 0.4f, "NEXT").gameObject;
        });
        Panel<DialogEquipShip>(dm, gui, "DialogEquipShip", false, EquipShip);
    }

    /// <summary>
    /// The hangar, made with the first stage scene (beside its GlobalGameData) and kept across
    /// loads: 5 planes at most, a new one every 60 s and 12 s more for each upgrade level owned
    /// (84 s for a new pilot), a speed-up for 10 stars a minute left.
    /// </summary>
    static void PersistentHangar()
    {
        // Created without a parent, so unlike the dialogs it does not sit under gui.
        Hangar hangar = Kit.Add<Hangar>("Hangar");
        hangar._MaxNUmPlanesInhangar = 5;
        hangar._PlaneTimeProdution = 60;
        hangar._BaseUpgradeExtraTimeProduction = 12;
        // Five extra times, 12 s apart, from 12 to 60.
        hangar._UpgradeExtraTimeProduction = new[] { 12, 24, 36, 48, 60 };
        hangar._SpeedUpCost = 10;
        // An upgraded hangar holds 10 planes, twice the base 5, and its production time is clamped
        // at 60 s.
        hangar._UpgradedHangarMaxNumPlanesInHangar = 10;
        hangar._UpgradedHangarPlaneTimeProdutionClamp = 60;
    }

    /// <summary>
    /// A dialog built by build (its touchable parts placed by it, in the order they take touches),
    /// then its unset fields filled; only the parts built are touchable.
    /// </summary>
    static T Panel<T>(DialogManager dm, Transform parent, string name, bool active, System.Action<T> build) where T : TDialog
    {
        // Every panel gets the same root: a node under parent, a 0.3 s fade, and the dialog
        // component T with that fade as its in/out.
        GameObject go = Kit.Node(name, parent, 0, 0, -1);
        DialogFadeInOut fade = go.AddComponent<DialogFadeInOut>();
        fade._FadeTime = 0.3f;
        T dialog = go.AddComponent<T>();
        dialog._DialogInOut = fade;
        // build runs before _Components is gathered, so every part it adds gets collected.
        build(dialog);
        // Passing true also gathers components under inactive children, such as the hidden popups;
        // the array follows hierarchy order, which here is the order of creation.
        dialog._Components = go.GetComponentsInChildren<TDialogComponent>(true);
        // Kit.Fill comes after build, so build's own assignments are already in place when it
        // runs.
        Kit.Fill(dialog);
        // Appended only once the dialog is complete.
        dm._Dialogs = Append(dm._Dialogs, dialog);
        // Set active or inactive last, after everything is built.
        go.SetActive(active);
        return dialog;
    }

    static void SelectStage(DialogSelectStage d)
    {
        Transform t = d.transform;
        d._StageLocalizationID = "ID_STAGE";
        d._BonusStageLocalizationID = "ID_BONUS_STAGE";
        d._MaxNumPlanesID = "ID_HANGAR_FULL";
        d._ColorStageLocked = Color.gray;
        d._ColorStageUnlocked = Color.white;
        d._MaterialMedalsOn = new Material[4];
        d._MaterialMedalsOff = new Material[4];
        // Four "on" and four "off" medal materials, each a new Diffuse material; all "on" ones
        // share the name "MedalOn" and all "off" ones "MedalOff".
        for (int i = 0; i < 4; i++)
        {
            d._MaterialMedalsOn[i] = new Material(Shader.Find("Diffuse")) { name = "MedalOn" };
            d._MaterialMedalsOff[i] = new Material(Shader.Find("Diffuse")) { name = "MedalOff" };
        }

        // Dialogs over the screen first, so that they take touches before what is under them.
        DialogAnimInOutNormalized quit = Popup(t, "QuitGame", "QUIT THE GAME?");
        // YES and NO sit side by side at x -0.5 and 0.5.
        Kit.Button<TButton>("BtnQuitGameOk", quit.transform, -0.5f, -0.1f, 0.6f, 0.3f, "YES");
        Kit.Button<TButton>("BtnQuitGameCancel", quit.transform, 0.5f, -0.1f, 0.6f, 0.3f, "NO");
        d._DialogQuitGame = quit;
        // Empty popup text; the four status texts below all take the same place, (0, 0.2).
        DialogAnimInOutNormalized ads = Popup(t, "FullScreenAds", "");
        d._FullScreenAdsNoInternet = Kit.Text("NoInternet", ads.transform, 0, 0.2f, "NO INTERNET").gameObject;
        d._FullScreenAdsNA = Kit.Text("NotAvailable", ads.transform, 0, 0.2f, "NO AD AVAILABLE").gameObject;
        d._FullScreenAdsWatch = Kit.Text("Watch", ads.transform, 0, 0.2f, "WATCH AN AD FOR A PLANE?").gameObject;
        d._FullScreenAdsThanks = Kit.Text("Thanks", ads.transform, 0, 0.2f, "A NEW PLANE IS IN THE HANGAR").gameObject;
        Kit.Button<TButton>("BtnAdsShow", ads.transform, -0.5f, -0.1f, 0.6f, 0.3f, "WATCH");
        Kit.Button<TButton>("BtnAdsCancel", ads.transform, 0.5f, -0.1f, 0.6f, 0.3f, "CANCEL");
        Kit.Button<TButton>("BtnAdsThanks", ads.transform, 0, -0.5f, 0.6f, 0.3f, "OK");
        Kit.Button<TButton>("BtnAdsNA", ads.transform, 0, -0.9f, 0.6f, 0.3f, "BACK");
        d._DialogFullScreenAds = ads;

        // The opening animation gets a reference back to d, plus a large button over the strip's
        // area (y 2.2, 3.6 by 1.2) that starts inactive.
        DialogSelectStageAnimation opening = Kit.Add<DialogSelectStageAnimation>("Opening", t);
        opening._DialogSelectStage = d;
        opening._BtnCaptureInputFromStages = Kit.Button<TButton>("BtnCaptureInput", t, 0, 2.2f, 3.6f, 1.2f);
        opening._BtnCaptureInputFromStages.gameObject.SetActive(false);
        d._DialogSelectStageAnimation = opening;

        // The strip of stages: 1 to 8, the bonus stage, the tournament stage, side by side.
        d._StagesMover = Kit.Add<StagesMover>("Stages", t, 0, 2.2f);
        Transform strip = d._StagesMover.transform;
        // m_Vips runs parallel to _Stages: entry i is the VIP mark of stage i.
        d._Stages = new NormalStageData[GlobalGameData.TOTAL_NUM_STAGES];
        d.m_Vips = new GameObject[d._Stages.Length];
        for (int i = 0; i < d._Stages.Length; i++)
        {
            // Stage i gets the button name btnstage_(i+1) and index i, which StageButton turns
            // into x = 0.8 * i.
            NormalStageData s = StageButton<NormalStageData>(strip, "btnstage_" + (i + 1), "Stage" + (i + 1), i);
            s._MedalsToUnlock = s_MedalsToUnlock[i];
            // "D2" pads to two digits, so stage 1 reads "STAGE 01".
            s._StageName = Kit.Text("Name", s._Root, 0, 0.1f, "STAGE " + (i + 1).ToString("D2"));
            Medals(s._Root, out s._MedalsDefault, out s._MedalsHardRoot, out s._MedalsHard, out s._MedalsInsineRoot, out s._MedalsInsine);
            // The last two stages are opened by a poll of the players once the one before is done.
            if (i >= GlobalGameData.TOTAL_NUM_STAGES - 2)
            {
                // The poll parts are created only for these stages; the other tiles leave
                // _ProgressRoot and the rest unset here.
                s._NumVotesToUnlock = 10;
                s._ProgressRoot = Kit.Node("Poll", s._Root);
                s._ProgressRing = Kit.Quad("Ring", s._ProgressRoot.transform);
                s._ProgressPercent = Kit.Text("Percent", s._ProgressRoot.transform, 0, -0.1f, "");
                s._MarkerProgress = Kit.Node("MarkerProgress", s._ProgressRoot.transform);
            }
            // The VIP mark sits above the stage name, at y 0.35.
            d.m_Vips[i] = Kit.Text("Vip", s._Root, 0, 0.35f, "VIP").gameObject;
            d._Stages[i] = s;
        }
        // Index d._Stages.Length places the bonus tile right after the last normal one, and the
        // tournament takes the next index.
        BonusStageData bonus = StageButton<BonusStageData>(strip, "btnstage_b1", "BonusStage", d._Stages.Length);
        // The bonus stage unlocks at 6 medals, a value kept apart from s_MedalsToUnlock.
        bonus._MedalsToUnlock = 6;
        bonus._StageName = Kit.Text("Name", bonus._Root, 0, 0.1f, "BONUS");
        Medals(bonus._Root, out bonus._MedalsDefault, out bonus._MedalsHardRoot, out bonus._MedalsHard, out bonus._MedalsInsineRoot, out bonus._MedalsInsine);
        d._BonusStages = new[] { bonus };
        TournamentStageData tournament = StageButton<TournamentStageData>(strip, "btnstage_tournament", "Tournament", d._Stages.Length + 1);
        TournamentStage(tournament);
        Kit.Text("Name", tournament._Root, 0, 0.1f, "TOURNAMENT");
        // The tournament tile starts inactive.
        tournament._Root.gameObject.SetActive(false);
        d._TournamentStages = new[] { tournament };
        // The button's GameObject is stored apart, so the tournament button can be reached without
        // going through the tile data.
        d._TournamentButton = tournament._Button.gameObject;

        // Must come after the localization IDs are set above, because Details copies
        // _StageLocalizationID and _BonusStageLocalizationID from d.
        d._PopUpStageDetails = Details(d);

        // The hangar: planes in it, time to the next one, its ring, the speed-up for stars.
        d._HangarInfo = Kit.Node("Hangar", t, 0, -1.85f);
        d._Ships = Kit.Text("Planes", d._HangarInfo.transform, -0.9f, 0, "");
        d._TimeToNextPlane = Kit.Text("NextPlane", d._HangarInfo.transform, 0.2f, 0, "");
        d._ProductionRing = Kit.Add<ProgressRingOffset>("ProductionRing", d._HangarInfo.transform, -1.5f, 0);
        d._ProductionRing._Renderers = new[] { Kit.Quad("Ring", d._ProductionRing.transform, 0, 0, 0.3f, 0.3f, Color.white) };
        d._BtnSpeedUpHangar = Kit.Button<TButton>("BtnSpeedUpHangar", d._HangarInfo.transform, 1.35f, 0, 0.7f, 0.3f);
        // The cost text starts empty.
        Kit.Text("Cost", d._BtnSpeedUpHangar.transform, 0, 0, "");
        d._BtnStartStage = Kit.Button<ButtonStartGame>("BtnGO", t, 0, -2.35f, 1.2f, 0.4f);
        // Each state's text root lands at the same index as in this array, GO at 0 through LOCKED
        // at 3, so reordering states reorders _StateRoots.
        string[] states = { "GO", "NO PLANES", "NOT ACTIVE", "LOCKED" };
        d._BtnStartStage._StateRoots = new GameObject[states.Length];
        for (int i = 0; i < states.Length; i++) d._BtnStartStage._StateRoots[i] = Kit.Text("State", d._BtnStartStage.transform, 0, 0, states[i]).gameObject;
        // The ads button sits beside GO; both are at y -2.35.
        d._BtnShowAds = Kit.Button<TButton>("BtnAdsForShip", t, 1.35f, -2.35f, 0.7f, 0.4f, "AD: +1 PLANE");
        d._FxPressBtnAds = Kit.Node("FxPressBtnAds", d._BtnShowAds.transform);

        // The navigation buttons, shown once the opening is over.
        DialogInOut nav = Kit.Add<DialogFadeInOut>("Navigation", t, 0, -2.9f);
        d._NavigationButtons = nav;
        d._BtnOptions = Kit.Button<TButton>("BtnOptions", nav.transform, -1.3f, 0, 0.7f, 0.3f, "BACK");
        d._BtnUpgradeShop = Kit.Button<TButton>("BtnSHOP", nav.transform, -0.45f, 0, 0.7f, 0.3f, "SHOP");
        d._NewItemExclamationMark = Kit.Text("NewItem", d._BtnUpgradeShop.transform, 0.3f, 0.15f, "!").gameObject;
        d._BtnLeaderboards = Kit.Button<TButton>("BtnGameCenter", nav.transform, 0.45f, 0, 0.7f, 0.3f, "FRIENDS");
        // FRIENDS and RANKING share one spot, (0.45, 0).
        d._BtnTournamentLeaderboards = Kit.Button<TButton>("BtnGCTournaments", nav.transform, 0.45f, 0, 0.7f, 0.3f, "RANKING");

        GameObject popUp = Kit.Node("PopUpJustUnlocked", t, 0, 1.6f);
        d._TextAnimPopUpStageJustUnlocked = Kit.Text("Text", popUp.transform, 0, 0, "");
        d._AnimPopUpStageJustUnlocked = popUp.AddComponent<Animation>();

        d._FxStageUnlocked = Engine.CreatePrefab("FxExclamation");
        // Only the exclamation effect is moved to the GUI layer here.
        d._FxStageUnlocked.layer = Kit.GUI_LAYER;
        Kit.Text("Mark", d._FxStageUnlocked.transform, 0.3f, 0.2f, "!");
        d._FxStageJustUnlocked = Engine.CreatePrefab("FxJustUnlocked");
        // The just-unlocked effect also gets an FxNoEmitDestroy component.
        d._FxStageJustUnlocked.AddComponent<FxNoEmitDestroy>();
        d._FxTutorialPressBtn = Engine.CreatePrefab("FxTutorialPressBtn");
        d._SfxMissionBegins = Engine.CreatePrefab("SfxMissionBegins");
        d._SfxMissionBegins.AddComponent<AudioSource>();
        d._SfxDetailsFadeIn = Kit.Add<AudioSource>("SfxDetailsFadeIn", t);
    }

    /// <summary> A popup of the dialog over the others, hidden: a clip played forward to show it. </summary>
    static DialogAnimInOutNormalized Popup(Transform parent, string name, string text)
    {
        // Every popup gets a 0.3 s fade, a black 3.4 by 2.4 background and a text at y 0.4.
        DialogAnimInOutNormalized popup = Kit.Add<DialogAnimInOutNormalized>(name, parent, 0, 0, -0.5f);
        popup._FadeTime = 0.3f;
        popup._Animation = popup.gameObject.AddComponent<Animation>();
        // The clip name is the popup's own name, for example "QuitGame".
        popup._AnimationName = name;
        Kit.Quad("Background", popup.transform, 0, 0, 3.4f, 2.4f, Color.black);
        Kit.Text("Text", popup.transform, 0, 0.4f, text);
        // Deactivated after its parts are made, so callers add their buttons to a popup that is
        // already inactive.
        popup.gameObject.SetActive(false);
        return popup;
    }

    /// <summary> A stage's tile in the strip: its button, lock, marker of selection, line. </summary>
    static T StageButton<T>(Transform strip, string button, string name, int index) where T : StageData, new()
    {
        // Made with new; the object holds references to the parts created below.
        T s = new T();
        // Tiles are 0.8 apart: index 0 at x 0, index 1 at 0.8, and so on.
        s._Root = Kit.Node(name, strip, 0.8f * index, 0).transform;
        s._BkgLeft = Kit.Quad("Bkg", s._Root, 0, 0, 0.7f, 0.6f, Color.white);
        s._Button = Kit.Button<TButton>(button, s._Root, 0, 0, 0.7f, 0.6f);
        // A 0.1-wide line at x 0.4, halfway to the next tile 0.8 along.
        s._Line = Kit.Quad("Line", s._Root, 0.4f, 0, 0.1f, 0.02f, Color.white);
        s._Locked = Kit.Text("Locked", s._Root, 0, 0.1f, "locked").gameObject;
        s._LockedSelected = Kit.Text("LockedSelected", s._Root, 0, 0.1f, "[locked]").gameObject;
        // The selected-lock text and the marker start hidden, while the plain "locked" text starts
        // shown.
        s._LockedSelected.SetActive(false);
        s._Marker = Kit.Text("Marker", s._Root, 0, -0.45f, "^").gameObject;
        s._Marker.SetActive(false);
        s._FxSelected = Kit.Node("FxSelected", s._Root);
        // The selection effect is a bare ParticleSystem on its own node.
        s._FxSelected.AddComponent<ParticleSystem>();
        return s;
    }

    /// <summary> A stage's medal rows: normal, hard and insane, one medal a mission. </summary>
    static void Medals(Transform root, out Renderer[] normal, out GameObject hardRoot, out Renderer[] hard, out GameObject insaneRoot, out Renderer[] insane)
    {
        // The normal row sits at y -0.15 under root; the hard and insane rows hang 0.08 and 0.16
        // lower inside it.
        GameObject medals = Kit.Node("Medals", root, 0, -0.15f);
        hardRoot = Kit.Node("Hard", medals.transform, 0, -0.08f);
        insaneRoot = Kit.Node("Insane", medals.transform, 0, -0.16f);
        normal = new Renderer[4];
        hard = new Renderer[4];
        insane = new Renderer[4];
        for (int i = 0; i < 4; i++)
        {
            // Four medals per row at x -0.2, -0.07, 0.06 and 0.19, each 0.1 by 0.07.
            normal[i] = Kit.Quad("Medal" + i, medals.transform, -0.2f + 0.13f * i, 0, 0.1f, 0.07f, Color.white);
            hard[i] = Kit.Quad("Medal" + i, hardRoot.transform, -0.2f + 0.13f * i, 0, 0.1f, 0.07f, Color.white);
            insane[i] = Kit.Quad("Medal" + i, insaneRoot.transform, -0.2f + 0.13f * i, 0, 0.1f, 0.07f, Color.white);
        }
    }

    /// <summary>
    /// The details popup: the stage's name, best score, a page a difficulty with its multiplier
    /// and the arrows between them, the missions with their medals; and the popups of a locked
    /// stage, a stage coming soon and the poll.
    /// </summary>
    static PopUpStageDetails Details(DialogSelectStage d)
    {
        // The details popup is a child of the select dialog at y 0.2 and keeps a reference back to
        // it.
        PopUpStageDetails pop = Kit.Add<PopUpStageDetails>("PopUpStageDetails", d.transform, 0, 0.2f);
        pop._DialogSelectStage = d;
        pop._StageLocalizationID = d._StageLocalizationID;
        pop._BonusStageLocalizationID = d._BonusStageLocalizationID;
        pop._PopUpTournament = TournamentDetails(pop.transform);
        // This fade holds the name, score, difficulty pages and mission rows; the locked,
        // coming-soon and poll parts get their own fades below.
        DialogFadeInOut fade = Kit.Add<DialogFadeInOut>("Details", pop.transform);
        fade._FadeTime = 0.3f;
        pop._DetailsStageName = Kit.Text("StageName", fade.transform, 0, 1.1f, "");
        pop._DetailsStageScore = Kit.Text("BestScore", fade.transform, 0, 0.85f, "");

        DifficultyMover mover = Kit.Add<DifficultyMover>("Difficulty", fade.transform, 0, 0.5f);
        mover._Fade = fade;
        // Pages sit 4 apart: NORMAL at x 0, HARD at 4, INSANE at 8.
        mover._PageWidth = 4;
        string[] names = { "NORMAL", "HARD", "INSANE" };
        mover._Pages = new DifficultyMover.Page[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject page = Kit.Node(names[i], mover.transform, mover._PageWidth * i, 0);
            Kit.Text("Name", page.transform, -0.3f, 0, names[i]);
            mover._Pages[i] = new DifficultyMover.Page
            {
                _Multiplier = Kit.Text("Multiplier", page.transform, 0.5f, 0, ""),
                _Locked = Kit.Text("Locked", page.transform, 0, -0.2f, "locked").gameObject,
                _DotSelected = Kit.Node("Dot", page.transform, 0, 0.2f),
            };
        }
        // Four mission rows stepping down 0.25: y 0.15, -0.1, -0.35 and -0.6.
        mover._Missions = new DifficultyMover.MissionRow[4];
        for (int i = 0; i < mover._Missions.Length; i++)
        {
            GameObject row = Kit.Node("Mission" + (i + 1), fade.transform, 0, 0.15f - 0.25f * i);
            mover._Missions[i] = new DifficultyMover.MissionRow
            {
                _Description = Kit.Text("Text", row.transform, 0.15f, 0, ""),
                _Medal = Kit.Quad("Medal", row.transform, -1.4f, 0, 0.15f, 0.15f, Color.white),
                _FxJustCompleted = Kit.Text("New", row.transform, -1.6f, 0, "new!").gameObject,
            };
        }
        mover._AnimPressNext = Kit.Text("PressNext", fade.transform, 1.2f, 0.7f, "new!").gameObject;
        mover._SfxPressNext = Kit.Add<AudioSource>("SfxPressNext", fade.transform);
        // The left and right arrows sit at x -1.5 and 1.5, at the pages' height.
        Kit.Button<TButton>("BtnDificulty_L", fade.transform, -1.5f, 0.5f, 0.4f, 0.3f, "<");
        Kit.Button<TButton>("BtnDificulty_R", fade.transform, 1.5f, 0.5f, 0.4f, 0.3f, ">");
        pop._DifficultyMover = mover;

        pop._FadeFinishPrevStage = Kit.Add<DialogFadeInOut>("Locked", pop.transform);
        // These texts are stored on d, not on pop, even though they sit under the popup's locked
        // fade.
        d._BonusStageLockedName = Kit.Text("StageName", pop._FadeFinishPrevStage.transform, 0, 1.1f, "");
        d._BonusStageLockedText = Kit.Text("Reason", pop._FadeFinishPrevStage.transform, 0, 0.6f, "");
        pop._FadeCommingSoon = Kit.Add<DialogFadeInOut>("ComingSoon", pop.transform);
        d._DialogCommingSonneStageName = Kit.Text("StageName", pop._FadeCommingSoon.transform, 0, 1.1f, "");
        Kit.Text("Text", pop._FadeCommingSoon.transform, 0, 0.6f, "COMING SOON");
        pop._FadePoll = Kit.Add<DialogFadeInOut>("Poll", pop.transform);
        // The poll bar and the poll texts are also fields of d.
        d.m_PollBar = Kit.Quad("Bar", pop._FadePoll.transform, 0, 0.3f, 2, 0.2f, Color.white).gameObject;
        d.m_PollSectorText = PollText(pop._FadePoll.transform, "Sector", 1.1f, "ID_POLL_SECTOR");
        d.m_PollResultText = Kit.Text("Result", pop._FadePoll.transform, 0, 0.3f, "");
        d.m_PollPilotsText = PollText(pop._FadePoll.transform, "Pilots", 0.8f, "ID_POLL_PILOTS");
        d.m_PollToGoText = PollText(pop._FadePoll.transform, "ToGo", 0.55f, "ID_POLL_TO_GO");
        Kit.Button<TButton>("BtnPollVoteYES", pop._FadePoll.transform, 0, -0.1f, 0.6f, 0.3f, "VOTE");
        // The three fades get the same 0.3 s as the details fade.
        foreach (DialogFadeInOut f in new[] { pop._FadeFinishPrevStage, pop._FadeCommingSoon, pop._FadePoll }) f._FadeTime = 0.3f;
        // Kit.Fill on pop runs after everything else on it is set.
        Kit.Fill(pop);
        return pop;
    }

    static TextMesh PollText(Transform parent, string name, float y, string id)
    {
        TextMesh text = Kit.Text(name, parent, 0, y, "");
        // Each poll text gets a LocalizationTextMesh carrying its text ID.
        text.gameObject.AddComponent<LocalizationTextMesh>()._TextID = id;
        return text;
    }

    /// <summary>
    /// The ship's equipment before a stage: laser, energy shield and mega bomb, a bar of charges,
    /// a plus button and a price each; the stars left; the start button (which follows the ship).
    /// </summary>
    static void EquipShip(DialogEquipShip e)
    {
        e._StarsLeft = Kit.Node("StarsLeft", e.transform, 0, 1.6f);
        e._CurrentNumStart = Kit.Text("Stars", e._StarsLeft.transform, 0, 0, "");
        // Both fields point to the same TextMesh.
        e._CurrentNumStars = e._CurrentNumStart;
        // Laser and energy shield get 5 charges priced in steps of 10; the mega bomb gets 3
        // charges in steps of 20.
        e._LaserSlot = Slot(e.transform, "Laser", "plus_laser", 1.0f, 5, 10);
        e._EnergyShieldSlot = Slot(e.transform, "EnergyShield", "plus_energy_shield", 0.5f, 5, 10);
        e._MegabombSlot = Slot(e.transform, "MegaBomb", "plus_mega_bomb", 0, 3, 20);
        e._MaterialQuadLaserActive = new Material(Shader.Find("Diffuse")) { name = "LaserCharge", color = Color.red };
        e._MaterialQuadEnergyShieldActive = new Material(Shader.Find("Diffuse")) { name = "ShieldCharge", color = Color.blue };
        e._MaterialQuadMegabombActive = new Material(Shader.Find("Diffuse")) { name = "BombCharge", color = Color.yellow };
        // The start node sits at y -12 and its button at local y 10, so the button starts at y -2
        // relative to the dialog.
        e._StartButton = Kit.Node("StartButton", e.transform, 0, -12).transform;
        Kit.Button<TButton>("BtnClose", e._StartButton, 0, 10, 1.2f, 0.4f, "START");
    }

    static DialogEquipShip.EquipmentSlot Slot(Transform parent, string name, string plus, float y, int charges, int price)
    {
        DialogEquipShip.EquipmentSlot s = new DialogEquipShip.EquipmentSlot();
        s._SlotRoot = Kit.Node(name, parent, 0, y);
        Transform root = s._SlotRoot.transform;
        Kit.Text("Name", root, -1.1f, 0, name.ToUpper());
        s._Price = Kit.Add<ShipEqipmentPrice>("Price" + name, root);
        s._Price._InterpolateValues = false;
        // One price per charge.
        s._Price._LvlUpgradePrice = new int[charges];
        // Prices grow linearly: price 10 with 5 charges gives 10, 20, 30, 40, 50, and the mega
        // bomb gives 20, 40, 60.
        for (int i = 0; i < charges; i++) s._Price._LvlUpgradePrice[i] = price * (i + 1);
        s._Bar = Kit.Node("Bar", root, -0.3f, 0);
        s._Quads = new Renderer[charges];
        // Charge quads are spaced 0.12 apart along the bar.
        for (int i = 0; i < charges; i++) s._Quads[i] = Kit.Quad("Charge_" + i, s._Bar.transform, 0.12f * i, 0, 0.1f, 0.2f, Color.gray);
        // The plus button is named from plus, for example "plus_laser".
        s._BtnPlus = Kit.Button<TButton>(plus, root, 1.45f, 0, 0.4f, 0.3f, "+");
        s._IconLocked = Kit.Text("Locked", root, 0.5f, 0, "locked").gameObject;
        s._PriceActiveRoot = Kit.Node("Price", root, 0.8f, 0);
        Kit.Text("Value", s._PriceActiveRoot.transform, 0, 0, "");
        // The active and too-high price roots share the position (0.8, 0), each with an empty
        // value text.
        s._PriceDisabledRoot = Kit.Node("PriceTooHigh", root, 0.8f, 0);
        Kit.Text("Value", s._PriceDisabledRoot.transform, 0, 0, "");
        return s;
    }
}
