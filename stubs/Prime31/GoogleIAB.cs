// Stand-in for Prime31's GoogleIAB (Google Play in-app billing): answers unpaid, at once, through GoogleIABManager:
// purchaseProduct fails, queryInventory lists no purchases (and no sku infos: there is no store catalogue here),
// consumeProduct fails. Only a test's own SetPurchaseAnswerForTest(true) makes purchases paid; a paid item is then
// owned (kept in billing.txt in PlayerPrefs.Folder, one sku a line), listed by queryInventory until consumed, and
// buying it again fails with "Item Already Owned".
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GoogleIAB
{
    static bool s_bPaid;

    static string OwnedFile { get { return Path.Combine(PlayerPrefs.Folder, "billing.txt"); } }

    /// <summary> For tests only (the program never calls it): whether purchases are paid from now on; unpaid at start. </summary>
    public static void SetPurchaseAnswerForTest(bool paid) { s_bPaid = paid; }

    public static void purchaseProduct(string sku)
    {
        List<string> owned = Owned();
        if (!s_bPaid) { GoogleIABManager.OnPurchaseFailed("Payment declined: " + sku + " was not paid"); return; }
        if (owned.Contains(sku)) { GoogleIABManager.OnPurchaseFailed("Item Already Owned: " + sku); return; }
        owned.Add(sku);
        Save(owned);
        GoogleIABManager.OnPurchaseSucceeded(new GooglePurchase { productId = sku });
    }

    public static void queryInventory(string[] skus)
    {
        List<GooglePurchase> purchases = Owned().Where(sku => skus == null || skus.Contains(sku)).Select(sku => new GooglePurchase { productId = sku }).ToList();
        GoogleIABManager.OnQueryInventorySucceeded(purchases, new List<GoogleSkuInfo>());
    }

    public static void consumeProduct(string sku)
    {
        List<string> owned = Owned();
        if (!owned.Remove(sku)) { GoogleIABManager.OnConsumePurchaseFailed("Item not owned: " + sku); return; }
        Save(owned);
        GoogleIABManager.OnConsumePurchaseSucceeded(new GooglePurchase { productId = sku });
    }

    static List<string> Owned()
    {
        return File.Exists(OwnedFile) ? File.ReadAllLines(OwnedFile).Where(l => l.Length > 0).ToList() : new List<string>();
    }

    static void Save(List<string> owned)
    {
        Directory.CreateDirectory(PlayerPrefs.Folder);
        File.WriteAllLines(OwnedFile, owned);
    }
}
