// The world of a stage: the game camera over the map, the player's ship from Resources, the
// enemy waves, the people to rescue, the stars and bonuses, the boss.
using UnityEngine;

public static partial class Scenes
{
    static void StageWorld(Transform root, int number, GameSettings.EStageType type)
    {
        GameObject camRoot = Kit.Node("GameCamera", root, 0, 20, 0);
        Camera cam = camRoot.AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.fieldOfView = 40;
        cam.cullingMask = ~(1 << Kit.GUI_LAYER);
        camRoot.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameCamera gameCamera = camRoot.AddComponent<GameCamera>();
        gameCamera._Pivot = Kit.Node("Pivot", camRoot.transform, 0, 0, 20).transform;
        Kit.Fill(gameCamera);

        global::Stage stage = Kit.Add<global::Stage>("Stage", root);
        stage._GameCamera = camRoot.transform;
        stage._BonusStage = type == GameSettings.EStageType.BONUS;
        Kit.Fill(stage);
    }
}
