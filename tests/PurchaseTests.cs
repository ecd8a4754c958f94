using System.Linq;
using Xunit;

/// <summary> Purchases through the billing stand-in, and ads through the adapters. </summary>
public class PurchaseTests
{
    /// <summary> Into stage 1 from stage selection, paused (shown) and back out through the pause dialog's quit. </summary>
    static readonly string[] s_PlayAndQuit = { "tap BtnGO", "wait 6", "tap BtnNext", "wait 1", "tap BtnClose", "wait 3", "key back", "wait 1", "show", "tap BtnMainMenu", "wait 1", "tap BtnYes", "wait 3" };

    /// <summary> A saved game past the intro and the shop's tutorial, with a thousand stars spent in the shop (its in-app button shows), at stage selection. </summary>
    static Session Selection()
    {
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_StarsSpentInShop", null, 1000);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        return s.Restart().ToStageSelection();
    }

    [Fact]
    public void PurchasesEndUnpaidUnlessTheBillingServicePays()
    {
        Session s = Selection();
        string shown = s.Run("tap BtnSHOP", "wait 2", "tap BtnIAP", "wait 2", "show");
        Assert.Contains("[ad] AdMob banner shows", s.Output.ToString());
        Assert.Contains("dialog DialogIAP [BtnRemoveAds, BtnStarsMultiplier, BtnHangarUpgrade, BtnBack]", shown);
        shown = s.Run("tap BtnRemoveAds", "tap BtnStarsMultiplier", "tap BtnHangarUpgrade", "frames 2", "show");
        Assert.Contains("RemoveAds: $1.99", shown);
        Assert.Contains("HangarUpgrade: $0.99", shown);
        Assert.False(s.Get<bool>("BillingManager", "IAPRemoveAds"));
        Assert.False(s.Get<bool>("BillingManager", "IAPHangarUpgrade"));

        s.Call("GoogleIAB", "SetPurchaseAnswerForTest", null, true);
        Assert.Contains("RemoveAds: OWNED", s.Run("tap BtnRemoveAds", "frames 2", "show"));
        s = s.Restart().ToStageSelection();
        shown = s.Run("tap BtnSHOP", "wait 2", "tap BtnIAP", "wait 2", "show");
        Assert.Contains("RemoveAds: OWNED", shown);
        Assert.Contains("StarsMultiplier: $2.99", shown);
        Assert.DoesNotContain("[ad]", s.Output.ToString());
    }

    [Fact]
    public void TheAdButtonOfAnEmptyHangarGivesAPlaneThroughVungleUpToItsLimit()
    {
        // An empty hangar with four of the five ads already watched in the last hours.
        Session s = new Session();
        s.Call("SaveGame", "set_IsIntroPlayed", null, true);
        s.Call("SaveGame", "set_ShowTutorial", null, 0);
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "HangarNumPlanes", 0);
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "VG_AdsDisplayed", 4);
        s.Call("PlayerPrefsWrapper", "SetStringSecure", null, "VG_AdsDisplayTime", System.DateTime.Now.ToString("yyyy/MM/dd/HH/mm"));
        s = s.Restart().ToStageSelection();
        string shown = s.Run("wait 1", "show");
        Assert.Contains("BtnGO/State: NO PLANES", shown);
        Assert.Contains("FullScreenAds/Watch: WATCH AN AD FOR A PLANE?", s.Run("tap BtnAdsForShip", "wait 1", "show"));
        shown = s.Run("tap BtnAdsShow", "wait 3", "show");
        Assert.Contains("[ad] Vungle rewarded video ad plays", s.Output.ToString());
        Assert.Contains("Hangar/Planes: 01/5", shown);
        Assert.Contains("BtnGO/State: GO", shown);

        // The fifth ad was the last one for now: the button of an empty hangar is off.
        s.Call("PlayerPrefsWrapper", "SetIntSecure", null, "HangarNumPlanes", 0);
        s = s.Restart().ToStageSelection();
        shown = s.Run("wait 1", "show");
        Assert.Contains("Hangar/Planes: 00/5", shown);
        Assert.DoesNotContain("BtnAdsForShip,", shown);
        Assert.DoesNotContain("FullScreenAds/Watch", s.Run("tap BtnAdsForShip", "wait 1", "show"));
    }

    [Fact]
    public void AdsShowThroughTheAdaptersUntilAdsAreRemoved()
    {
        // Back from a stage to stage selection the first ready interstitial plays (Chartboost's,
        // cached when stage selection started the ads); the shop shows AdMob's banner.
        Session s = Selection();
        Assert.Contains("[ad] Chartboost interstitial plays at StageSelector", s.Run(s_PlayAndQuit));
        Assert.Contains("[ad] AdMob banner shows", s.Run("tap BtnSHOP", "wait 2"));

        // Remove ads bought in the shop and paid: back from a stage and in the shop, no more ads.
        s.Call("GoogleIAB", "SetPurchaseAnswerForTest", null, true);
        Assert.Contains("RemoveAds: OWNED", s.Run("tap BtnIAP", "wait 2", "tap BtnRemoveAds", "frames 2", "show"));
        string played = s.Run(new[] { "tap BtnBack", "wait 2", "tap BtnClose", "wait 3" }.Concat(s_PlayAndQuit).Concat(new[] { "tap BtnSHOP", "wait 2", "show" }).ToArray());
        Assert.Contains("BtnResume, BtnRestart, BtnMainMenu]", played);
        Assert.Contains("dialog DialogUpgradeShop", played);
        Assert.DoesNotContain("[ad]", played);
    }
}
