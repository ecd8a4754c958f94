// The game panel of a stage in play: points, stars, shield, lives, the power-up buttons.
using UnityEngine;

public static partial class Scenes
{
    static void StageHud(Transform gui, DialogManager dm)
    {
        Dialog<DialogGamePanel>(dm, gui, "DialogGamePanel", false);
    }
}
