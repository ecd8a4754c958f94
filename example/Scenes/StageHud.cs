// The game panel of a stage in play: points, stars, lives, the combo (porno points) bar, the pause
// button, the joystick, and the power-up buttons (laser, mega bomb, energy shield) with their
// charge slots and the ship's shield, shown around the ship while no finger is down.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// This builds the HUD by hand, not through Dialog&lt;T&gt;, but repeats its steps: a 0.3 fade,
    /// Kit.Fill, and appending to dm._Dialogs. _Components is gathered from the children, not
    /// through Kit.Layout.
    /// </summary>
    static void StageHud(Transform gui, DialogManager dm)
    {
        GameObject go = Kit.Node("DialogGamePanel", gui, 0, 0, -1);
        DialogFadeInOut fade = go.AddComponent<DialogFadeInOut>();
        fade._FadeTime = 0.3f;
        DialogGamePanel hud = go.AddComponent<DialogGamePanel>();
        hud._DialogInOut = fade;
        // The button object is named BtnQuit, yet it is stored as the pause button.
        hud._BtnPause = Kit.Button<TButton>("BtnQuit", go.transform, 1.5f, 2.95f, 0.4f, 0.3f, "II");
        hud._BtnNext = Kit.Button<TButton>("BtnCollect", go.transform, 0, -2.5f, 1.2f, 0.4f, "COLLECT");
        hud._TextNumStarsCollected = Kit.Text("StarsThisStage", hud._BtnNext.transform, 0, 0.4f, "");
        hud._AnimBtnCollect = hud._BtnNext.gameObject.AddComponent<AnimControl>();
        // The collect button and the star count on it start hidden.
        hud._BtnNext.SetVisible(false);
        hud._RootCollectedStars = Kit.Node("CollectedStars", go.transform, -1.5f, 2.95f);
        hud._StarCollectedPivot = Kit.Node("StarPivot", hud._RootCollectedStars.transform).transform;
        Kit.Quad("Star", hud._StarCollectedPivot, 0, 0, 0.2f, 0.2f, Color.yellow);
        hud._CollectedStars = Kit.Text("Stars", hud._RootCollectedStars.transform, 0.3f, 0, "0");
        // HudScore rewrites this text every frame from the stage's points and lives.
        Kit.Text("Score", go.transform, 0, 2.95f, "").gameObject.AddComponent<HudScore>();

        hud._PornoBar = Kit.Node("ComboBar", go.transform, -1, 2.6f);
        hud._PornoLevel = Kit.Text("ComboLevel", hud._PornoBar.transform, 1, 0.15f, "");
        GameObject bar = Kit.Node("Progress", hud._PornoBar.transform);
        bar.AddComponent<MeshFilter>();
        bar.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { color = Color.magenta };
        // The combo progress is a magenta IDT_MeshQuad 2 wide and 0.08 high under the combo bar.
        hud._PornoPointsProgressBar = bar.AddComponent<IDT_MeshQuad>();
        hud._PornoPointsProgressBar._QuadSize = new Vector2(2, 0.08f);
        hud._PornoPointsCompleted = hud._PornoBar.AddComponent<Animation>();

        hud._FadePause = Kit.Add<DialogFadeInOut>("SlowMotion", go.transform, 0, 0, 1);
        hud._FadePause._FadeTime = 0.3f;
        Kit.Quad("Dim", hud._FadePause.transform, 0, 0, 4, 7, new Color(0, 0, 0, 0.3f));
        // The dim layer is a 30% black 4x7 quad under its own fade and starts hidden.
        hud._FadePause.SetVisible(false);

        hud._FadeFirerate = Kit.Add<DialogFadeInOutActiveTime>("FireRate", go.transform, -1.5f, -2.9f);
        hud._FireRateSlots = new DialogGamePanel.FirerateData[5];
        for (int i = 0; i < hud._FireRateSlots.Length; i++)
        {
            // The five slots sit 0.15 apart at x = 0, 0.15, 0.3, 0.45 and 0.6. Each blinks only
            // its own renderer, shows green when active and white at 30% alpha when not.
            Renderer r = Kit.Quad("Slot" + i, hud._FadeFirerate.transform, 0.15f * i, 0, 0.1f, 0.1f, Color.white);
            BlinkRenderer blink = r.gameObject.AddComponent<BlinkRenderer>();
            blink._Renderer = new[] { r };
            hud._FireRateSlots[i] = new DialogGamePanel.FirerateData { _Renderer = r, _BlinkRenderer = blink, _ColorActive = Color.green, _ColorNotActive = new Color(1, 1, 1, 0.3f) };
        }

        hud._PowerUpBtnsSet = new DialogGamePanel.PowerUpBtnsSet[2];
        for (int i = 0; i < 2; i++)
        {
            DialogGamePanel.PowerUpBtnsSet set = hud._PowerUpBtnsSet[i] = new DialogGamePanel.PowerUpBtnsSet();
            set._PowerUpBtnsRoot = Kit.Node("PowerUps" + i, go.transform).transform;
            // Set 0 uses up = 0.7: the laser is at (0, 0.7), the bomb and shield at (±0.75, 0.35),
            // and the ship info at (0, -0.35). Set 1 mirrors this with up = -0.7.
            float up = i == 0 ? 0.7f : -0.7f;
            PowerUp(set._PowerUpBtnsRoot, "BtnLaser", 0, up, "lbar_");
            PowerUp(set._PowerUpBtnsRoot, "BtnMagaBomb", 0.75f, up / 2, "bbar_");
            PowerUp(set._PowerUpBtnsRoot, "BtnEnergyShield", -0.75f, up / 2, "sbar_");
            DialogFadeInOut info = Kit.Add<DialogFadeInOut>("ShipInfo", set._PowerUpBtnsRoot, 0, -up / 2);
            Kit.Text("HealthPercent", info.transform, 0, 0, "");
            info.SetVisible(false);
        }
        // The loop below reads _BtnLaser, _BtnMegaBomb and _BtnEnergyShield, which this file never
        // assigns, so InitPowerUpBtnsSet must run first.
        hud.InitPowerUpBtnsSet();
        foreach (DialogGamePanel.PowerUpBtnsSet set in hud._PowerUpBtnsSet)
        {
            // Each "bar" child is the one PowerUp made with its own DialogFadeInOut.
            set._FadeLaser = set._BtnLaser.transform.Find("bar").GetComponent<DialogFadeInOut>();
            set._FadeMegaBomb = set._BtnMegaBomb.transform.Find("bar").GetComponent<DialogFadeInOut>();
            set._FadeEnergyShield = set._BtnEnergyShield.transform.Find("bar").GetComponent<DialogFadeInOut>();
        }
        hud._BtnPowerUpWidth = 1;
        hud._ColorLaserActive = hud._ColorEnergyShieldActive = hud._ColorCircleActive = hud._ColorLineActive = Color.white;
        hud._ColorLaserNotActive = hud._ColorMegabombNotActive = hud._ColorEnergyShieldNotActive = hud._ColorCircleNotActive = hud._ColorLineNotActive = Color.gray;

        // The joystick's zone: a circle in the lower left of the screen (pixels).
        hud._Joystick = Kit.Add<EasyJoystick>("Joystick", go.transform);
        hud._Joystick.zoneCenter = new Vector2(160, 200);
        hud._Joystick.zoneRadius = 150;
        hud.SfxCollectStars = Sfx("SfxCollectStars");
        Kit.Fill(hud);
        // Inactive children are included, so hidden parts are listed as components too.
        hud._Components = go.GetComponentsInChildren<TDialogComponent>(true);
        // Append copies the array into a new one that is one longer, with the HUD at the end.
        dm._Dialogs = Append(dm._Dialogs, hud);
    }

    /// <summary> A power-up button: its circle and icon, and its bar of charge slots (three). </summary>
    static void PowerUp(Transform root, string name, float x, float y, string slot)
    {
        // The label drops the first three characters and uppercases the rest: BtnLaser gives
        // LASER, and BtnMagaBomb gives MAGABOMB.
        PowerUpButton button = Kit.Button<PowerUpButton>(name, root, x, y, 0.5f, 0.5f, name.Substring(3).ToUpper());
        Kit.Quad("Circle", button.transform, 0, 0, 0.5f, 0.5f, Color.gray);
        Kit.Quad("Icon", button.transform, 0, 0, 0.3f, 0.3f, Color.gray);
        GameObject bar = Kit.Node("bar", button.transform, 0, -0.32f);
        // The three slots sit at x = -0.12, 0 and 0.12 and are named with the prefix, as in lbar_0
        // to lbar_2.
        for (int j = 0; j < 3; j++) Kit.Quad(slot + j, bar.transform, -0.12f + 0.12f * j, 0, 0.1f, 0.06f, Color.white);
        bar.AddComponent<DialogFadeInOut>();
        button.SetVisible(false);
    }
}

/// <summary> The HUD's line of points and lives, as the stage has them. </summary>
public class HudScore : MonoBehaviour
{
    /// <summary>
    /// This needs a TextMesh on the same object; it is looked up again every frame.
    /// </summary>
    void LateUpdate()
    {
        Stage stage = Stage.singleton;
        // The Unity object test skips frames with no stage. Otherwise it writes, for example,
        // "POINTS 1200  LIVES 3".
        if (stage) GetComponent<TextMesh>().text = "POINTS " + stage.Points + "  LIVES " + stage.Lifes;
    }
}
