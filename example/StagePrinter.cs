// What `show` prints in a stage: one line with points, lives, stars and shield as the HUD has
// them, then the enemies, people, stars and bonuses in view with their screen positions.
using System.Linq;
using System.Text;
using UnityEngine;

public static class StagePrinter
{
    public static void Print(StringBuilder sb)
    {
        Stage stage = Stage.singleton;
        Player player = Player.singleton;
        if (!stage || !player) return;
        sb.AppendLine("stage: points " + stage.Points + ", lives " + stage.Lifes + ", stars " + stage._Stats_StarsCollected
            + ", shield " + Mathf.CeilToInt(player.Shield01() * 100.0f) + "%, people rescued " + stage._Stats_HumanRescued
            + ", laser " + SaveGame.CollectedNumLaser + ", mega bomb " + SaveGame.CollectedNumMegaBomb + ", energy shield " + SaveGame.CollectedNumEnergyShield
            + (stage.isGameCompleted() ? ", completed" : stage.isGameOver() ? ", over" : ""));
        if (!Camera.main) return;   // the stage's cameras are off once its summary is shown
        if (player.gameObject.activeInHierarchy) sb.AppendLine("  ship" + At(player.gameObject) + Equipment(player));
        foreach (Enemy e in Object.FindObjectsOfType<Enemy>().Where(e => !e.IsDestroyed && ScreenPrinter.InView(e.gameObject)))
            sb.AppendLine("  " + (e is Boss ? "boss" : "enemy") + " " + e.name.Replace("(Clone)", "") + " " + Mathf.CeilToInt(e.Health) + At(e.gameObject));
        foreach (Human h in Object.FindObjectsOfType<Human>().Where(h => ScreenPrinter.InView(h.gameObject)))
            sb.AppendLine("  person" + At(h.gameObject));
        foreach (Bonus b in Object.FindObjectsOfType<Bonus>().Where(b => ScreenPrinter.InView(b.gameObject)))
            sb.AppendLine("  " + (b is BonusStar ? "star" : "bonus " + b.GetType().Name.Substring(5)) + At(b.gameObject));
    }

    /// <summary> What the ship carries and uses now: its guns' levels, laser, mega bomb wave, shields, magnet. </summary>
    static string Equipment(Player player)
    {
        var on = player.GetComponentsInChildren<WeaponPlayer>().Where(w => w.gameObject.activeSelf && w.type <= eWeaponType.Missile)
            .Select(w => w.type + " rate " + (w.FireRateUpgradeLevel + 1)).ToList();
        if (player.GetComponentsInChildren<BulletLaser>().Any()) on.Add("laser firing");
        if (Object.FindObjectsOfType<MegaBombWave>().Any()) on.Add("mega bomb wave");
        ShipEquipment_EnergyShield energy = player.GetComponentInChildren<ShipEquipment_EnergyShield>();
        if (energy && energy.IsActive) on.Add("energy shield on");
        if (player.GetComponentInChildren<ShipEquipment_Magnet>()) on.Add("magnet");
        return " (" + string.Join(", ", on) + ")";
    }

    static string At(GameObject go)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
        return " at " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
    }
}
