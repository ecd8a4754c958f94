// Leaderboards, friends and tournaments: the dialogs of the main menu and of the stage scenes.
using UnityEngine;

public static partial class Scenes
{
    static void SocialDialogs(Transform gui, DialogManager dm)
    {
        Dialog<DialogStageFriendsToBeat>(dm, gui, "DialogFriendsToBeat", false);
    }
}
