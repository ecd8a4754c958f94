using UnityEngine;

/// <summary>
/// The in-app shop that the upgrade shop opens: one button for each purchase of BillingManager
/// (remove ads, star multiplier, hangar upgrade) asks IDInAppManager for it; each shows its price,
/// or that it is owned once bought. "BtnBack" or the back key return to the upgrade shop.
/// </summary>
public class DialogIAP : TDialog
{
    public TextMesh _TextRemoveAds;
    public TextMesh _TextStarsMultiplier;
    public TextMesh _TextHangarUpgrade;
    public string _OwnedText = "OWNED";

    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;
            if (value)
            {
                UpdateTexts();
            }
        }
    }

    void OnEnable()
    {
        IDInAppManager.EventPurchaseSuccesfull += EvPurchaseSuccesfull;
    }

    void OnDisable()
    {
        IDInAppManager.EventPurchaseSuccesfull -= EvPurchaseSuccesfull;
    }

    void EvPurchaseSuccesfull(string strProductID)
    {
        UpdateTexts();
    }

    void UpdateTexts()
    {
        BillingManager coBilling = TSingleton<BillingManager>.singleton;
        _TextRemoveAds.text = BillingManager.IAPRemoveAds ? _OwnedText : Price(coBilling._RemoveAdsID);
        _TextStarsMultiplier.text = BillingManager.IAPStarsMultiplier ? _OwnedText : Price(coBilling._StarsMultiplierID);
        _TextHangarUpgrade.text = BillingManager.IAPHangarUpgrade ? _OwnedText : Price(coBilling._HangarUpgradeID);
    }

    string Price(string strProductID)
    {
        return TSingleton<IDInAppManager>.singleton.GetInAppPrice(strProductID);
    }

    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        BillingManager coBilling = TSingleton<BillingManager>.singleton;
        switch (coDialogComponent.name)
        {
            case "BtnRemoveAds": TSingleton<IDInAppManager>.singleton.PurchaseProduct(coBilling._RemoveAdsID); break;
            case "BtnStarsMultiplier": TSingleton<IDInAppManager>.singleton.PurchaseProduct(coBilling._StarsMultiplierID); break;
            case "BtnHangarUpgrade": TSingleton<IDInAppManager>.singleton.PurchaseProduct(coBilling._HangarUpgradeID); break;
            case "BtnBack": EvKeyESCPressed(); break;
        }
    }

    public override void EvKeyESCPressed()
    {
        Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogUpgradeShop");
    }
}
