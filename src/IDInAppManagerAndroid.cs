/*
 * Connects the base in-app manager to Google Play billing. Awake subscribes to GoogleIABManager
 * events, and the billing-supported flag gates both purchases and restores. Consumable purchases
 * are consumed first and reported only when consumption succeeds, while non-consumables are
 * reported straight away. Restoring queries the inventory for every configured ID, reports each
 * owned purchase and copies store prices into the shared product entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class IDInAppManagerAndroid : IDInAppManager
{	
	/// <summary>
	/// Changed only by the billing supported and not supported events; until one arrives, purchases
	/// and restores do nothing.
	/// </summary>
	bool m_bBillingSupported = false;
	
	protected override void Awake() 
	{
		base.Awake();
		if (singleton == this)
		{
			GoogleIABManager.purchaseSucceededEvent += EvPurchaseSuccesfull;
			GoogleIABManager.billingSupportedEvent += EvBillingSupported;
			GoogleIABManager.billingNotSupportedEvent += EvBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent += EvQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent += EvQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += EvPurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseFailedEvent += EvPurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += EvConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent += EvConsumePurchaseFailed;
		}
	}

	protected override void OnDestroy()
	{
		if (singleton == this)
		{
			GoogleIABManager.purchaseSucceededEvent -= EvPurchaseSuccesfull;
			GoogleIABManager.billingSupportedEvent -= EvBillingSupported;
			GoogleIABManager.billingNotSupportedEvent -= EvBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent -= EvQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent -= EvQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= EvPurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseFailedEvent -= EvPurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent -= EvConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent -= EvConsumePurchaseFailed;
		}
		
		base.OnDestroy();
	}

	public override void PurchaseProduct(string strProductID)
	{
		// When billing is not ready the request is dropped without any event.
		if (IsShopReady())
		{
			GoogleIAB.purchaseProduct(strProductID);
		}	
	}
	
	public override bool IsShopReady()
	{
		return m_bBillingSupported;
	}

	public override void RestoreCompletedTransactions()
	{
		if (IsShopReady())
		{
			// Covers consumable and non-consumable IDs alike; an empty product list sends no
			// query.
			string[] vData = GetAllInAppsID();
			if (vData != null && vData.Length > 0)
			{
				GoogleIAB.queryInventory(vData);
			}
		}
	}

	private void EvPurchaseSuccesfull(GooglePurchase purchase)
	{
		bool bConsumable = false;
		foreach (InAppData data in _InApps) {
			// Matches when the configured ID contains the purchased ID, and the first match wins:
			// a purchase of coins would match a configured coins_100.
			if (data._InAppID.Contains (purchase.productId)) {
				bConsumable = data._Consumable;
				break;
			}
		}
		// A purchase with no matching product is treated as non-consumable and reported at once.
		if (bConsumable) {
			GoogleIAB.consumeProduct(purchase.productId);
		} else {
			FireEventPurchaseSuccesfull(purchase.productId);
		}
	}

	private void EvBillingSupported()
	{
		m_bBillingSupported = true;
	}

	private void EvBillingNotSupported(string error)
	{
		m_bBillingSupported = false;
	}

	private void EvQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		foreach (GooglePurchase purchase in purchases)
		{
			// Every owned purchase in the reply is reported as a success, whether or not it was
			// granted before.
			FireEventPurchaseSuccesfull(purchase.productId);	
		}

		foreach (GoogleSkuInfo sku in skus) {
			if (m_vInAppsDictionary.ContainsKey(sku.productId)) {
				// Writes into the shared InAppData object, so GetInAppPrice returns the store's
				// price from now on.
				m_vInAppsDictionary[sku.productId]._Price = sku.price;
			}
		}

		EtceteraAndroid.showToast("Restore Purchases succeeded.", true);
	}

	private void EvQueryInventoryFailed(string error)
	{
		EtceteraAndroid.showToast("Restore Purchases failed.\nPlease try again later.", true);
	}

	private void EvPurchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{}
	
	private void EvPurchaseFailed(string error)
	{
		// Only the Item Already Owned error shows a toast; other failures are silent.
		if (error.Contains("Item Already Owned")) {
			EtceteraAndroid.showToast("Item already owned. Try to restore transactions.", true);
		}
	}
	
	private void EvConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		FireEventPurchaseSuccesfull(purchase.productId);
	}

	private void EvConsumePurchaseFailed(string error)
	{}
}
