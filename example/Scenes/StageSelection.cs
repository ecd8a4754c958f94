// Stage selection in a stage scene: the stages with their medals and scores, the details popup,
// the hangar, the news and the equipping of the ship.
using UnityEngine;

public static partial class Scenes
{
    static void StageSelection(Transform gui, DialogManager dm)
    {
        Dialog<DialogSelectStage>(dm, gui, "DialogSelectStage", true, "BtnOptions", "BtnSHOP", "BtnGO", "BtnDificulty_L", "BtnDificulty_R",
            "BtnSpeedUpHangar", "BtnGameCenter", "BtnGCTournaments", "BtnQuitGameCancel", "BtnQuitGameOk",
            "btnstage_1", "btnstage_2", "btnstage_3", "btnstage_4", "btnstage_5", "btnstage_6", "btnstage_7", "btnstage_8", "btnstage_b1", "btnstage_tournament");
        Dialog<DialogNews>(dm, gui, "DialogNews", false, "BtnNext");
        Dialog<DialogEquipShip>(dm, gui, "DialogEquipShip", false, "BtnClose");
    }
}
