// The game's services: the server's features (switches, promotions, push, counters), purchases and ads,
// kept across loads; in the stage scenes the VIP spots and the in-app shop dialog.
using UnityEngine;

public static partial class Scenes
{
    /// <summary> The service objects of Persistent(): kept across loads by their own scripts. </summary>
    static void ServiceObjects()
    {
        // The in-app manager does not keep itself: it goes along with BillingManager, its parent.
        BillingManager billing = Kit.Add<BillingManager>("BillingManager");
        IDInAppManagerAndroid inApps = Kit.Add<IDInAppManagerAndroid>("IDInAppManager", billing.transform);
        inApps._InApps = new[]
        {
            new IDInAppManager.InAppData { _InAppID = "remove_ads", _Price = "$1.99" },
            new IDInAppManager.InAppData { _InAppID = "stars_multiplier", _Price = "$2.99" },
            new IDInAppManager.InAppData { _InAppID = "hangar_upgrade", _Price = "$0.99" },
        };

        IDAdsManager ads = Kit.Add<IDAdsManager>("IDAdsManager");
        IDAdsAdapter admob = Kit.Add<IDAdsAdapter_AdMob>("AdMob", ads.transform);
        IDAdsAdapter chartboost = Kit.Add<IDAdsAdapter_Chartboost>("Chartboost", ads.transform);
        IDAdsAdapter supersonic = Kit.Add<IDAdsAdapter_Supersonic>("Supersonic", ads.transform);
        IDAdsAdapter vungle = Kit.Add<IDAdsAdapter_Vungle>("Vungle", ads.transform);
        IDAdsAdapter offline = Kit.Add<IDAdsAdapter_Offline>("Offline", ads.transform);
        ads._Locations = new[]
        {
            // Between stages: the first interstitial that is ready.
            new IDAdsManager.AdLocation { _Name = "StageSelector", _Adapter = chartboost, _AdID = "StageSelector" },
            new IDAdsManager.AdLocation { _Name = "StageSelector", _Adapter = admob, _AdID = "admob-interstitial" },
            new IDAdsManager.AdLocation { _Name = "StageSelector", _Adapter = supersonic, _AdID = "supersonic-app-key" },
            new IDAdsManager.AdLocation { _Name = "StageSelector", _Adapter = vungle, _AdID = "vungle-app-id" },
            // The banner of the upgrade shop.
            new IDAdsManager.AdLocation { _Name = "UpgradeShop", _Adapter = admob, _AdID = "admob-banner", _Banner = true },
            // The video watched for a plane: VungleCombo plays and counts it.
            new IDAdsManager.AdLocation { _Name = "AdsForShip", _Adapter = offline, _AdID = "", _Rewarded = true },
        };

        Kit.Add<NetConfig>("NetConfig");
        Kit.Add<HerokuStatistics>("HerokuStatistics");
        Kit.Add<Promocje>("Promocje");
        Kit.Add<PushNotifications>("PushNotifications");
        Kit.Add<VungleCombo>("VungleCombo");
    }

    /// <summary> The services' part of a stage scene: the VIP spots and the in-app shop. </summary>
    static void StageServices(Transform root, Transform gui, DialogManager dm)
    {
        VipServer vips = Kit.Add<VipServer>("VipServer", root);
        Kit.Node("Spot1", vips.transform, -2, 0, 4);
        Kit.Node("Spot2", vips.transform, 2, 0, 6);
        vips.VipPrefab = Engine.CreatePrefab("Vip");
        Kit.Quad("Body", vips.VipPrefab.transform);
        Kit.Text("Label", vips.VipPrefab.transform, 0, 0, "VIP");

        DialogIAP iap = Dialog<DialogIAP>(dm, gui, "DialogIAP", false, "BtnRemoveAds", "BtnStarsMultiplier", "BtnHangarUpgrade", "BtnBack");
        iap._TextRemoveAds = Kit.Text("RemoveAds", iap.GetDialogComponent("BtnRemoveAds").transform, 0, 0, "");
        iap._TextStarsMultiplier = Kit.Text("StarsMultiplier", iap.GetDialogComponent("BtnStarsMultiplier").transform, 0, 0, "");
        iap._TextHangarUpgrade = Kit.Text("HangarUpgrade", iap.GetDialogComponent("BtnHangarUpgrade").transform, 0, 0, "");
    }
}
