// The upgrade shop of a stage scene, with its slots, the weapon details and the tutorial, and the
// upgrade manager's prices and production times.
using UnityEngine;

public static partial class Scenes
{
    /// <summary> A slot of the shop: upgrade name, label, buy button, info button, equipment or not, activation price, price keys. </summary>
    static readonly (string name, string label, string plus, string info, bool equip, int activation, int[] prices)[] s_ShopSlots =
    {
        ("Shield", "Shield", "plus_shield", null, false, 0, new[] { 10, 100 }),
        ("SingleShot", "Single shot", "plus_single_shot", null, false, 0, new[] { 10, 100 }),
        ("DoubleShot", "Double shot", "plus_double_shot", "BtnInfoDShot", false, 50, new[] { 20, 200 }),
        ("Laser", "Laser", "plus_laser", "BtnInfoLaser", true, 60, new[] { 30, 300 }),
        ("Missile", "Missiles", "plus_missile", "BtnInfoMissile", false, 80, new[] { 40, 400 }),
        ("EnergyShield", "Energy shield", "plus_energy_shield", "BtnInfoEnergyShield", true, 70, new[] { 30, 300 }),
        ("Magnet", "Magnet", "plus_magnet", "BtnInfoMagnet", false, 40, new[] { 20, 200 }),
        ("MegaBomb", "Mega bomb", "plus_mega_bomb", "BtnInfoMegaBomb", true, 60, new[] { 30, 300 }),
    };

    static void StageShop(Transform gui, DialogManager dm)
    {
        // The upgrade shop starts active and the weapon details dialog starts inactive; both are
        // built through ShopDialog.
        ShopDialog<DialogUpgradeShop>(dm, gui, "DialogUpgradeShop", true, shop =>
        {
            Transform t = shop.transform;
            shop._TextPointsLeft = Kit.Text("Stars", t, 0, 1.2f, "0");
            // Kit.Fill is applied to the scroller itself before it is assigned.
            shop._Scroll = Kit.Fill(Kit.Add<DialogCOScrollerOpt>("Scroll", t));
            shop._BtnNext = Kit.Button<TButton>("BtnClose", t, 0, 0, label: "Back");
            shop._BtnInApp = Kit.Button<TButton>("BtnIAP", t, 0, 0, label: "Get stars");
            shop._UpgradeTextID = "ID_SHOP_UPGRADE";
            shop._EquipTextID = "ID_SHOP_EQUIP";
            shop._FullTextID = "ID_SHOP_FULL";
            // Chained assignment gives all four equip colors yellow in one statement.
            shop._ColorNameEquip = shop._ColorBtnPlusTextEquip = shop._ColorBtnPlusTextUpgradeEquip = shop._ColorIconEquip = Color.yellow;
            shop._ColorNameCanUpgrade = shop._ColorBtnPlusTextCanUpgrade = shop._ColorBtnPlusTextUpgradeCanUpgrade = Color.white;
            shop._ColorNameCanNotUpgrade = shop._ColorBtnPlusTextCanNotUpgrade = Color.gray;
            shop._ColorNameFull = shop._ColorBtnPlusTextFull = Color.green;
            shop._ColorQuadActive = new[] { Color.green };
            shop._TutorialFxJustCompleted = Engine.CreatePrefab("FxJustCompleted");
            shop._ShopSlots = new ShopSlot[s_ShopSlots.Length];
            // Rows step down 0.45 from y 0.9: row 0 at 0.9 and row 7 (MegaBomb) at 0.9 - 3.15 =
            // -2.25; the row count follows s_ShopSlots.
            for (int i = 0; i < s_ShopSlots.Length; i++) shop._ShopSlots[i] = ShopSlot(t, i, 0.9f - 0.45f * i);

            // The tutorial points back at the shop and reuses the shop's in-app button instead of
            // making another.
            DialogUpgradeShopTutorial tutorial = Kit.Add<DialogUpgradeShopTutorial>("Tutorial", t);
            tutorial._DialogUpgradeShop = shop;
            tutorial._BtnInApp = shop._BtnInApp;
            // This calls the two-string Details overload of this class, which makes a GUI-layer
            // prefab holding the text.
            tutorial._TutorialWelcomeToHangar = Details("TutorialWelcome", "Welcome to the hangar! Spend stars on upgrades: buy a shield level now.");
            tutorial._TutorialExplainTimer = Details("TutorialTimer", "Upgrades take time to finish; the star button finishes one at once.");
            tutorial._TutorialFxPressBtn = Engine.CreatePrefab("FxPressBtn");
            shop._Tutorial = tutorial;
        });
        ShopDialog<DialogWeaponDetails>(dm, gui, "DialogWeaponDetails", false, details =>
        {
            Transform t = details.transform;
            // A gray 3 by 3.2 background, lowered by 0.5.
            Kit.Quad("Background", t, 0, -0.5f, 3.2f, 3, Color.gray);
            details._Root = Kit.Node("Root", t, 0, 0.5f).transform;
            details._BtnResume = Kit.Button<TButton>("BtnResume", t, 0, 0, label: "OK");
            details._BtnYes = Kit.Button<TButton>("BtnYes", t, 0, 0, label: "Yes");
            details._BtnNo = Kit.Button<TButton>("BtnNo", t, 0, 0, label: "No");
            details._TextConfirm = Kit.Text("Confirm", t, 0, -0.8f, "Buy it?").gameObject;
            details._TextCantBuy = Kit.Text("CantBuy", t, 0, -0.8f, "Not enough stars").gameObject;
            details._TextPrice = Kit.Text("Price", t, 0, -1.1f, "");
            // Both texts start hidden.
            details._TextConfirm.SetActive(false);
            details._TextCantBuy.SetActive(false);
        });
    }

    /// <summary> The upgrade manager's settings: the maximum level and each upgrade's production times (seconds). </summary>
    static UpgradeManager Upgrades(UpgradeManager upgrades)
    {
        // The maximum level is 10, which matches the ten level quads of each shop slot.
        upgrades._MaxUpgradeLvl = 10;
        // Shield and single shot take 0 s to activate and 100 s at the last level; the other six
        // take 5 s and 200 s.
        upgrades._ShieldProduction = Production(upgrades, "Shield", 0, 100);
        upgrades._SingleShotProduction = Production(upgrades, "SingleShot", 0, 100);
        upgrades._DoubleShotProduction = Production(upgrades, "DoubleShot", 5, 200);
        upgrades._MagnetProduction = Production(upgrades, "Magnet", 5, 200);
        upgrades._MissileProduction = Production(upgrades, "Missile", 5, 200);
        upgrades._LaserProduction = Production(upgrades, "Laser", 5, 200);
        upgrades._EnergyShieldProduction = Production(upgrades, "EnergyShield", 5, 200);
        upgrades._MegaBombProduction = Production(upgrades, "MegaBomb", 5, 200);
        return upgrades;
    }

    static ShipEqipmentTime Production(UpgradeManager upgrades, string name, int activation, int lastLevel)
    {
        // Each production component is a child of the manager, named after its upgrade.
        ShipEqipmentTime time = Kit.Add<ShipEqipmentTime>("ShipEqipmentTime_" + name, upgrades.transform);
        time._ActivationTime = activation;
        // Just two values, 0 for the first level and lastLevel for the last, for example {0, 200}.
        time._LvlUpgradeTime = new[] { 0, lastLevel };
        return time;
    }

    /// <summary> A row of the shop: name, level quads, buy button with the price, speed-up button, info button. </summary>
    static ShopSlot ShopSlot(Transform shop, int index, float y)
    {
        // d is the s_ShopSlots tuple at index.
        var d = s_ShopSlots[index];
        ShopSlot slot = Kit.Add<ShopSlot>(d.name, shop, 0, y);
        Transform t = slot.transform;
        slot._UpgradeName = d.name;
        slot._EquipmentPrice = Kit.Add<ShipEqipmentPrice>("ShipEqipmentPrice_" + d.name, t);
        // The activation price and level prices come from the tuple, for example 50 and {20, 200}
        // for DoubleShot.
        slot._EquipmentPrice._ActivationPrice = d.activation;
        slot._EquipmentPrice._LvlUpgradePrice = d.prices;
        // Slots with no info button (Shield and SingleShot) get no details; Laser's text, for
        // example, is "Laser: equipment for the power-up buttons."
        slot._WeaponDetails = d.info == null ? null : Details(d.name + "Details", d.label + ": " + (d.equip ? "equipment for the power-up buttons." : "a weapon of the ship, stronger with each level."));
        slot._TextName = Kit.Text("Name", t, -1.2f, 0, d.label);
        slot._Background = Kit.Quad("Background", t, 0, 0, 3.4f, 0.4f, Color.black);
        // The buy button is named after the plus key, and the speed-up button adds "_now", for
        // example "plus_laser_now".
        slot._BtnPlus = Kit.Button<TButton>(d.plus, t, 0, 0);
        slot._TextUpgrade = Kit.Text("Label", slot._BtnPlus.transform, 0, 0.1f, "");
        slot._TextPrice = Kit.Text("Price", slot._BtnPlus.transform, 0, -0.1f, "");
        slot._Star = Kit.Quad("Star", slot._BtnPlus.transform, 0.4f, 0, 0.1f, 0.1f, Color.yellow);
        slot._BtnPlusNow = Kit.Button<TButton>(d.plus + "_now", t, 0, 0);
        slot._TextTimeLeft = Kit.Text("TimeLeft", slot._BtnPlusNow.transform, 0, 0.1f, "");
        slot._TextPriceNow = Kit.Text("Price", slot._BtnPlusNow.transform, 0, -0.1f, "");
        // The speed-up button starts hidden.
        slot._BtnPlusNow.gameObject.SetActive(false);
        // _BtnInfo stays unset for slots whose info name is null.
        if (d.info != null) slot._BtnInfo = Kit.Button<TButton>(d.info, t, 0, 0, label: "?");
        Transform quads = Kit.Node("Quads", t, 0, 0.1f).transform;
        slot._Quads = new Renderer[10];
        // Ten quads 0.1 apart, from x -0.5 to 0.4.
        for (int i = 0; i < slot._Quads.Length; i++) slot._Quads[i] = Kit.Quad("Quad" + (i + 1), quads, -0.5f + 0.1f * i, 0, 0.08f, 0.08f, Color.white);
        // QuadsText writes to GetComponent<TextMesh>() every frame, so the TextMesh must be on
        // this same node.
        quads.gameObject.AddComponent<TextMesh>();
        quads.gameObject.AddComponent<QuadsText>()._Quads = slot._Quads;
        // True only for Laser, EnergyShield and MegaBomb.
        if (d.equip)
        {
            slot._AnimEquip = slot.gameObject.AddComponent<BlinkRenderer>();
            // The equip icon sits at x -1.6, left of the name.
            slot._AnimEquip._Root = Kit.Node("equip", t, -1.6f, 0);
            slot._AnimEquip._Renderer = new[] { Kit.Quad("Icon", slot._AnimEquip._Root.transform, 0, 0, 0.2f, 0.2f, Color.yellow) };
        }
        return slot;
    }

    /// <summary> A prefab that the weapon details dialog shows: a text about the weapon or the tutorial step. </summary>
    static GameObject Details(string name, string text)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        // The GUI layer is set on the prefab root; the text child is added afterwards.
        prefab.layer = Kit.GUI_LAYER;
        Kit.Text("Text", prefab.transform, 0, 0, text);
        return prefab;
    }

    /// <summary> Like Dialog: its fade, the parts that build sets, the rest filled, its buttons in _Components. </summary>
    static T ShopDialog<T>(DialogManager dm, Transform parent, string name, bool active, System.Action<T> build) where T : TDialog
    {
        // Same steps as Panel up to Kit.Fill, except that _Components is not gathered here and
        // Kit.Layout runs after Kit.Fill.
        GameObject go = Kit.Node(name, parent, 0, 0, -1);
        DialogFadeInOut fade = go.AddComponent<DialogFadeInOut>();
        fade._FadeTime = 0.3f;
        T dialog = go.AddComponent<T>();
        dialog._DialogInOut = fade;
        build(dialog);
        Kit.Fill(dialog);
        Kit.Layout(dialog);
        dm._Dialogs = Append(dm._Dialogs, dialog);
        go.SetActive(active);
        return dialog;
    }
}

/// <summary>
/// What the quads of a shop slot show, as text for `show`: one mark a level, '#' owned, '+' just
/// added, '~' in production, '.' not yet, '*' full, '-' not owned.
/// </summary>
public class QuadsText : MonoBehaviour
{
    /// <summary>
    /// One renderer per level mark; ShopSlot sets these to the slot's ten quads.
    /// </summary>
    public Renderer[] _Quads;

    /// <summary>
    /// The text is rebuilt from the materials every frame.
    /// </summary>
    void LateUpdate()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (Renderer r in _Quads)
        {
            // Reads the shared material's name; the first marker in the chain that the name
            // contains wins, and a name with none of them gives a space.
            string m = r.sharedMaterial.name;
            sb.Append(m.Contains("QuadNotActive") ? '.' : m.Contains("QuadActive") ? '#' : m.Contains("QuadAdded") ? '+' : m.Contains("QuadUpgrading") ? '~' : m.Contains("QuadMax") ? '*' : m.Contains("QuadEquip") ? '-' : ' ');
        }
        // Trim drops blanks only at the ends: materials Active, Active, Upgrading, NotActive give
        // "##~.", and a leading quad with an unmatched name would vanish, while one in the middle
        // stays as a space.
        GetComponent<TextMesh>().text = sb.ToString().Trim();
    }
}
