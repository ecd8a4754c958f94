// The upgrade shop of a stage scene, with its slots, the weapon details and the tutorial.
using UnityEngine;

public static partial class Scenes
{
    static void StageShop(Transform gui, DialogManager dm)
    {
        Dialog<DialogUpgradeShop>(dm, gui, "DialogUpgradeShop", false);
        Dialog<DialogWeaponDetails>(dm, gui, "DialogWeaponDetails", false);
    }
}
