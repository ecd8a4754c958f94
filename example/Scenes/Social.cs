// Leaderboards, friends and tournaments: the dialogs of the main menu and of the stage scenes, the
// rows of their friend lists, the tournament stage of stage selection and its details popup.
using UnityEngine;

public static partial class Scenes
{
    static void SocialDialogs(Transform gui, DialogManager dm)
    {
        GameCenterDialog(gui, dm);
        FriendsToBeatDialog<DialogStageFriendsToBeat>(gui, dm, "DialogFriendsToBeat");
        FriendsToBeatDialog<DialogTurnamentFriendsToBeat>(gui, dm, "DialogTurnamentFriendsToBeat");
        TournamentRankingsDialog(gui, dm);
    }

    /// <summary>
    /// A dialog built active (its Start hides it, as in Unity's scenes): its fade, the fields that
    /// build sets, the rest filled, its buttons laid out in _Components.
    /// </summary>
    static T SocialDialog<T>(DialogManager dm, Transform parent, string name, System.Action<T> build, params string[] buttons) where T : TDialog
    {
        return Dialog(dm, parent, name, build, buttons);
    }

    /// <summary> Leaderboards of the stage selection: the player and friends with their scores, the invite row. </summary>
    static void GameCenterDialog(Transform gui, DialogManager dm)
    {
        SocialDialog<DialogGameCenter>(dm, gui, "DialogGameCenter", d =>
        {
            d._FriendPrefab = FriendRow("Friend", false).gameObject;
            d._InviteFriendPrefab = FriendRow("InviteFriend", true).gameObject;
            d._Scroll = FriendsScroll(d.transform, out d._AllItems);
            d._PlayerNameColor = Color.yellow;
            d._DialogStatus = Kit.Text("Status", d.transform, 0, 0.5f, "");
            d._RootSignInToFB = SignInToFb(d.transform, out d._TxtSignInToFbScore);
            d._LoginToFb = Kit.Button<TButton>("LogInText", d.transform, 0, 0, 1, 0.3f, "Log in");
            d._LoginToFbFirstTime = Kit.Button<TButton>("LogInFristTimeText", d.transform, 0, 0, 1, 0.3f, "Log in");
            d._LoginOutFb = Kit.Button<TButton>("LogOutText", d.transform, 0, 0, 1, 0.3f, "Log out");
            d._LoggingToFb = Kit.Text("LoggingToFb", d.transform, 0, 0.2f, "...").gameObject;
            d._ActivatePushButton = Kit.Button<TButton>("BtnActivatePush", d.transform, 0, 0, 1, 0.3f, "Push").gameObject;
            d._PushInfoPopup = PushPopup(d.transform);
            d._BtnBack = Kit.Button<TButton>("BtnBack", d.transform, 0, 0);
        }, "BtnGameCenter", "BtnAchievements");
    }

    /// <summary> Friends to beat after a stage (or a tournament stage): the list, its info line, the sign-in prompt. </summary>
    static void FriendsToBeatDialog<T>(Transform gui, DialogManager dm, string name) where T : DialogStageFriendsToBeat
    {
        SocialDialog<T>(dm, gui, name, d =>
        {
            d._FriendPrefab = FriendRow("Friend", false).gameObject;
            d._Scroll = FriendsScroll(d.transform, out d._AllItems);
            d._PlayerNameColor = Color.yellow;
            d._PlayerChangedColor = Color.green;
            d._AnimTimeFocus = AnimationCurve.Linear(0, 0, 1, 1);
            d._Info = Kit.Text("Info", d.transform, 0, 0.5f, "");
            d._RootSignInToFB = SignInToFb(d.transform, out d._TxtSignInToFbScore);
            d._TutorialHarvestStar = Engine.CreatePrefab("TutorialHarvestStar");
        }, "BtnNext");
    }

    /// <summary> Tournament rankings: world, regional and friends pages side by side, a dot for each. </summary>
    static void TournamentRankingsDialog(Transform gui, DialogManager dm)
    {
        SocialDialog<DialogTournamentGC>(dm, gui, "DialogTournamentGC", d =>
        {
            d._RankingMover = Kit.Add<RankingMover>("Rankings", d.transform);
            d._RankingMover._PageWidth = 40;
            d._RankingMover._Pages = new RankingMover.Page[3];
            for (int i = 0; i < 3; i++)
            {
                Transform page = Kit.Node("Page" + (i + 1), d._RankingMover.transform, i * 40).transform;
                RankingMover.Page p = new RankingMover.Page { _FriendPrefab = FriendRow("Ranked", false).gameObject };
                p._Scroll = FriendsScroll(page, out p._AllItems);
                p._DotSelected = Kit.Quad("Selected", Kit.Button<TButton>("Dot_" + (i + 1), d.transform, 0, 0, 0.3f, 0.3f).transform).gameObject;
                d._RankingMover._Pages[i] = p;
            }
            d._DialogStatus = Kit.Text("Status", d.transform, 0, 0.5f, "");
            d._RootLogInFbAndroid = SignInToFb(d.transform, out d._TxtSignInToFbScore);
            d._ActivatePushButton = Kit.Button<TButton>("BtnActivatePush", d.transform, 0, 0, 1, 0.3f, "Push").gameObject;
            d._PushInfoPopup = PushPopup(d.transform);
        }, "BtnBack", "BtnGameCenter");
    }

    /// <summary>
    /// A list of friend rows, 0.4 apart in a window ten rows high under the dialog's buttons; the
    /// rows go under allItems.
    /// </summary>
    static DialogCOScrollerOpt FriendsScroll(Transform parent, out Transform allItems)
    {
        allItems = Kit.Node("AllItems", parent, 0, -0.9f).transform;
        DialogCOScrollerOpt scroll = Kit.Add<DialogCOScrollerOpt>("Scroll", parent);
        scroll._ItemExt = new Vector2(3.4f, 0.4f);
        scroll._ScrollHeight = 4;
        scroll._NumVisibleSlots = 10;
        scroll._Slider = Kit.Add<DialogFadeInOut>("Slider", allItems, 1.7f);
        Kit.Quad("Bar", scroll._Slider.transform, 0, 0, 0.05f, 0.3f, Color.white);
        return scroll;
    }

    /// <summary>
    /// A row of a friends list (a prefab): rank, name, zero-padded score, avatar, the stars to
    /// collect, and the invite button on the invite row.
    /// </summary>
    static GUIFriend FriendRow(string name, bool invite)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.layer = Kit.GUI_LAYER;
        go.transform.localPosition = new Vector3(0, 1.8f, 0);
        GUIFriend row = go.AddComponent<GUIFriend>();
        row._BgrColors = new[] { Color.gray, Color.white };
        row._BgrRenderer = Kit.Quad("Bgr", go.transform, 0, 0, 3.4f, 0.36f, Color.gray);
        row._AvatarRenderer = Kit.Quad("Avatar", go.transform, -1.15f, 0, 0.3f, 0.3f, Color.white);
        row._AvatarBgr = Kit.Quad("AvatarBgr", go.transform, -1.15f, 0, 0.34f, 0.34f, Color.yellow).gameObject;
        row._FriendIndex = Kit.Text("Rank", go.transform, -1.55f, 0, "");
        row._FriendName = Kit.Text("Name", go.transform, -0.9f, 0, "");
        row._FriendScore = Kit.Text("Score", go.transform, 0.7f, 0, "");
        row._HarvestStars = Kit.Text("Stars", go.transform, 1.5f, 0, "");
        row._HarvestButton = Kit.Button<TButton>("Harvest", go.transform, 1.5f, 0, 0.3f, 0.3f);
        if (invite) row._InviteButton = Kit.Button<TButton>("Invite", go.transform, 0, 0, 2, 0.3f, "INVITE FRIENDS");
        return row;
    }

    /// <summary> The prompt to sign in to Facebook with the stage's best score and its button. </summary>
    static GameObject SignInToFb(Transform parent, out TextMesh score)
    {
        GameObject root = Kit.Node("RootSignInToFB", parent, 0, 0.2f);
        Kit.Text("SignIn", root.transform, 0, 0.3f, "Sign in to compare your score");
        score = Kit.Text("Score", root.transform, 0, 0, "");
        Kit.Button<TButton>("BtnAndroidLogInFb", root.transform, 0, -0.4f, 1.2f, 0.3f, "Facebook");
        return root;
    }

    /// <summary> The popup that offers push notifications, hidden until asked for. </summary>
    static DialogAnimInOutNormalized PushPopup(Transform parent)
    {
        DialogAnimInOutNormalized popup = Kit.Add<DialogAnimInOutNormalized>("PushInfoPopup", parent, 0, 0, -0.5f);
        popup._FadeTime = 0.3f;
        Kit.Text("Text", popup.transform, 0, 0.3f, "Allow notifications?");
        Kit.Button<TButton>("BtnNotificationYes", popup.transform, 0, 0, 1, 0.3f, "Yes");
        Kit.Button<TButton>("BtnNotificationNo", popup.transform, 0, 0, 1, 0.3f, "No");
        Kit.Fill(popup);
        popup.gameObject.SetActive(false);
        return popup;
    }

    /// <summary>
    /// The tournament's own parts of its tile in stage selection (an entry of
    /// DialogSelectStage._TournamentStages, its button, lock and marker made as the other
    /// stages'): the two laurels and their colours, the countdown ring.
    /// </summary>
    static void TournamentStage(TournamentStageData stage)
    {
        stage._Laury = new[] { Kit.Quad("LaurLeft", stage._Root, -0.3f, 0, 0.08f, 0.5f, Color.white), Kit.Quad("LaurRight", stage._Root, 0.3f, 0, 0.08f, 0.5f, Color.white) };
        stage._ColorLaurLocked = Color.gray;
        stage._ColorLaurNotActive = Color.blue;
        stage._ColorLaurActive = Color.yellow;
        stage._PrefabFxUnlocked = Engine.CreatePrefab("FxTournamentUnlocked");
        stage._ProgressTimer = Kit.Add<TournamentTimer>("Timer", stage._Root);
        stage._ProgressTimer._ProgressRoot = Kit.Node("Countdown", stage._ProgressTimer.transform);
        stage._ProgressTimer._ProgressRing = Kit.Quad("Ring", stage._ProgressTimer._ProgressRoot.transform, 0, 0, 0.7f, 0.7f, Color.white);
    }

    /// <summary>
    /// The tournament's details popup (PopUpStageDetails._PopUpTournament), hidden: the time left
    /// with its ring, or the friends still needed, and the scores of the nearest friends.
    /// </summary>
    static PopUpTournamentsDetails TournamentDetails(Transform parent)
    {
        GameObject go = Kit.Node("PopUpTournamentsDetails", parent, 0, -1.5f, -0.5f);
        PopUpTournamentsDetails popup = go.AddComponent<PopUpTournamentsDetails>();
        popup._Fade = go.AddComponent<DialogFadeInOut>();
        popup._Fade._FadeTime = 0.3f;
        popup._RootUnlocked = Kit.Node("Unlocked", go.transform);
        popup._TextMeshTimeDescription = Kit.Text("TimeDescription", popup._RootUnlocked.transform, 0, 0.5f, "");
        popup._TextMeshTimer = Kit.Text("Timer", popup._RootUnlocked.transform, 0, 0.3f, "");
        popup._ProgressRing = Kit.Quad("Ring", popup._RootUnlocked.transform, 0, 0.3f, 0.6f, 0.6f, Color.white);
        popup._RootLocked = Kit.Node("Locked", go.transform);
        popup._TextNumFriendsDescription = Kit.Text("FriendsDescription", popup._RootLocked.transform, 0, 0.5f, "");
        popup._TextCurrentNumFriends = Kit.Text("Friends", popup._RootLocked.transform, 0, 0.3f, "");
        popup._UnlockProgressBar = Kit.Quad("UnlockProgress", popup._RootLocked.transform, -1, 0.3f, 0.1f, 0.4f, Color.green).transform;
        popup._TextIDTournamentActive = "ID_M_TOURNAMENT_ENDS";
        popup._TextIDTournamentNotActive = "ID_M_TOURNAMENT_STARTS";
        popup._DialogStatus = Kit.Text("Status", go.transform, 0, 0, "");
        popup._FriendsList = new PopUpTournamentsDetails.FriendSlot[3];
        for (int i = 0; i < 3; i++)
        {
            Transform slot = Kit.Node("Friend" + (i + 1), go.transform, 0, -0.3f * i).transform;
            popup._FriendsList[i] = new PopUpTournamentsDetails.FriendSlot
            {
                _Rank = Kit.Text("Rank", slot, -1.4f, 0, ""),
                _Alias = Kit.Text("Alias", slot, -0.6f, 0, ""),
                _Score = Kit.Text("Score", slot, 1, 0, ""),
            };
        }
        go.SetActive(false);
        return popup;
    }
}
