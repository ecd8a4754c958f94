/*
 * Base in-app purchase manager. It holds the products configured in _InApps, indexes them by ID in
 * Start, and answers queries by consumable flag or by price. Platform subclasses raise the static
 * purchase events through the protected Fire methods. By default PurchaseProduct reports success
 * at once with no store, and IsShopReady is false.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;
using UnityEngine;

public class IDInAppManager : TSingleton<IDInAppManager>
{
	[Serializable]
	public class InAppData
	{
		public string _InAppID;
		public bool  _Consumable;
		public string _Price;
	}

	/// <summary>
	/// Persisted in PlayerPrefs as the integer 1 or 0; any other stored value reads as false.
	/// </summary>
	public static bool HasRestoredTransactions
	{
		get
		{
			return PlayerPrefs.GetInt("RestoredTransactions", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("RestoredTransactions", value ? 1 : 0);
		}
	}
	public InAppData[]			_InApps;

	/// <summary>
	/// Holds the same InAppData objects as _InApps, so a price written through one is visible
	/// through the other.
	/// </summary>
	protected Dictionary<string, InAppData> m_vInAppsDictionary = new Dictionary<string, InAppData>();
	protected bool				m_bRestoringTransactions = false;
	
	protected override void Awake()
	{
		base.Awake();
		if (singleton == this)
		{}
	}

	private void Start()
	{
		// Filled in Start, so price lookups made before Start find nothing; a repeated product ID
		// makes Dictionary.Add throw.
		for (int i = 0; i < _InApps.Length; ++i)
		{
			m_vInAppsDictionary.Add(_InApps[i]._InAppID, _InApps[i]);
		}
	}

	protected override void OnDestroy()
	{
		if (singleton == this)
		{}
		
		base.OnDestroy();
	}

	public virtual void PurchaseProduct(string strProductID)
	{
		FireEventPurchaseSuccesfull(strProductID);
	}
	
	public virtual bool IsShopReady()
	{
		return false;
	}
	
	public virtual void RestoreCompletedTransactions()
	{}

	public InAppData[] GetInAppsData(bool bConsumable)
	{
		List<InAppData> vData = new List<InAppData>();
		for (int i = 0; i < _InApps.Length; ++i)
		{
			if (_InApps[i]._Consumable == bConsumable)
			{
				vData.Add(_InApps[i]);
			}
		}

		return vData.ToArray();
	}

	public string[] GetInAppsID(bool bConsumable)
	{
		List<string> vData = new List<string>();
		for (int i = 0; i < _InApps.Length; ++i)
		{
			if (_InApps[i]._Consumable == bConsumable)
			{
				vData.Add(_InApps[i]._InAppID);
			}
		}
		
		return vData.ToArray();
	}

	public string[] GetAllInAppsID()
	{
		string[] vData = new string[_InApps.Length];
		for (int i = 0; i < _InApps.Length; ++i)
		{
			vData[i] = _InApps[i]._InAppID;
		}

		return vData;
	}

	public string GetInAppPrice(string strProductID)
	{
		string strPrice = string.Empty;
		// An unknown product ID gives an empty string, as does any lookup made before Start.
		if (m_vInAppsDictionary.ContainsKey (strProductID)) {
			strPrice = m_vInAppsDictionary[strProductID]._Price;
		}
		return strPrice;
	}

	public static event System.Action<string> EventPurchaseSuccesfull;
	public static event System.Action<string> EventPurchaseRevoked;

	protected virtual void FireEventPurchaseSuccesfull(string strProductID)
	{
		if (EventPurchaseSuccesfull != null) 
		{
			EventPurchaseSuccesfull(strProductID);
		}
	}
	
	protected virtual void FireEventPurchaseRevoked(string strProductID)
	{
		if (EventPurchaseRevoked != null) 
		{
			EventPurchaseRevoked(strProductID);
		}
	}
	
	/// <summary>
	/// Calls to this method are removed at compile time unless ENABLE_LOGS is defined.
	/// </summary>
	[Conditional("ENABLE_LOGS")]
	protected void Log(string msg) {
		// Fully qualified because System.Diagnostics, imported for Conditional, also defines
		// Debug.
		UnityEngine.Debug.Log("ID IAB<"+GetType ()+">: "+msg);
	}
}
