/*
 * Runs a first-visit walkthrough of the upgrade shop when the saved tutorial flag is 1, by
 * listening to static events from DialogUpgradeShop, UpgradeManager and DialogWeaponDetails. Awake
 * caches the shield's first upgrade price and subscribes. Init then lowers that price to what the
 * player holds, and setting Visible shows a welcome popup with every slot's buttons hidden. Each
 * Resume press or shield event moves m_eState forward and places or clears the highlight effects.
 * Pressing close ends the tutorial, unsubscribes and restores the cached price.
 */
using UnityEngine;

public class DialogUpgradeShopTutorial : MonoBehaviour
{
	public DialogUpgradeShop _DialogUpgradeShop;
	public GameObject _TutorialExplainTimer;
	public GameObject _TutorialWelcomeToHangar;
	public GameObject _TutorialFxPressBtn;
	public TButton _BtnInApp;
	/// <summary>
	/// Set once in Awake and cleared only by the close button; Init and Visible do nothing while it
	/// is false.
	/// </summary>
	bool m_bTutorialEnabled = false;
	public bool IsEnabled { get { return m_bTutorialEnabled; } }
	/// <summary>
	/// Kept so Init can lower the live price and the close handler can put the real one back.
	/// </summary>
	int m_nShielLvl0UpgradePrice;
	/// <summary>
	/// SHOWING_WELCOME is the first member, so m_eState starts in it without being assigned.
	/// </summary>
	enum EState{SHOWING_WELCOME, WAITING_TO_BUY_SHIELD, UPGRADING_SHIELD, WAITING_TO_PRESS_CLOSE}
	EState m_eState;
	GameObject m_goTutorialFxPressUpgrade = null;
	GameObject m_goTutorialFxPressCloseDialog = null;
	GameObject m_goTutorialFxPressBtnBack = null;

	void Awake()
	{
		m_bTutorialEnabled = SaveGame.ShowTutorial == 1;
		if(m_bTutorialEnabled)
		{
			// Read here, before Init can overwrite the same array entry, so the cached value is
			// the true price.
			m_nShielLvl0UpgradePrice = _DialogUpgradeShop._ShopSlots[(int)DialogUpgradeShop.ESlotsType.SHIELD]._EquipmentPrice[0];
			RegisterEvents();
		}
	}

	void OnDestroy()
	{
		UnregisterEvents();
	}

	void RegisterEvents()
	{
		// Unsubscribing first keeps a repeated call from adding each handler twice; removing a
		// handler that is not attached does nothing.
		UnregisterEvents();
		DialogUpgradeShop.EventBtnClosePressed += EvBtnCloseDialogPressed;
		DialogUpgradeShop.EventBtnPlusShieldPressed += EvBtnPlusShieldPressed;
		DialogUpgradeShop.EventBoughtUpgrade += EvBoughtUpgrade;
		DialogUpgradeShop.EventShowWeaponDetails += EvShowWeaponDetails;
		UpgradeManager.EventShieldCompleted += EvShieldCompleted;
		global::DialogWeaponDetails.EventBtnResumePressed += EvDialogWeaponDetailsBtnResumePressed;
	}

	void UnregisterEvents()
	{
		DialogUpgradeShop.EventBtnClosePressed -= EvBtnCloseDialogPressed;
		DialogUpgradeShop.EventBtnPlusShieldPressed -= EvBtnPlusShieldPressed;
		DialogUpgradeShop.EventBoughtUpgrade -= EvBoughtUpgrade;
		DialogUpgradeShop.EventShowWeaponDetails -= EvShowWeaponDetails;
		UpgradeManager.EventShieldCompleted -= EvShieldCompleted;
		global::DialogWeaponDetails.EventBtnResumePressed -= EvDialogWeaponDetailsBtnResumePressed;
	}

	void EvBtnCloseDialogPressed()
	{
		m_bTutorialEnabled = false;
		UnregisterEvents();
		// The shop's price array was changed by Init, so leaving without this would keep the
		// discounted price.
		_DialogUpgradeShop._ShopSlots[(int)DialogUpgradeShop.ESlotsType.SHIELD]._EquipmentPrice[0] = m_nShielLvl0UpgradePrice;
		DisableFx(m_goTutorialFxPressBtnBack);
	}

	void EvShieldCompleted()
	{
		// Unsubscribed on first call, so later shield upgrades do not move the tutorial again.
		UpgradeManager.EventShieldCompleted -= EvShieldCompleted;

		if(_TutorialFxPressBtn)
		{
			m_goTutorialFxPressCloseDialog = GameObject.Instantiate(_TutorialFxPressBtn, DialogWeaponDetails.BtnResumeTransform.position, _TutorialFxPressBtn.transform.rotation) as GameObject;
			m_goTutorialFxPressCloseDialog.transform.parent = DialogWeaponDetails.BtnResumeTransform;
		}
		DialogWeaponDetails.BtnResumeVisible = true;
		m_eState = EState.WAITING_TO_PRESS_CLOSE;
	}

	void EvBtnPlusShieldPressed()
	{
		// The saved flag is cleared as soon as the shield is chosen, so the tutorial will not
		// start on the next load even if it is left unfinished.
		SaveGame.ShowTutorial = 0;
		if(SaveGame.UpgradeLevelShield == 0)
		{
			for(int i = 0; i < _DialogUpgradeShop._ShopSlots.Length; ++i)
			{
				_DialogUpgradeShop._ShopSlots[i]._BtnPlus.gameObject.SetActive(true);
				if(_DialogUpgradeShop._ShopSlots[i]._BtnInfo)
					_DialogUpgradeShop._ShopSlots[i]._BtnInfo.gameObject.SetActive(true);
			}
			DialogWeaponDetails.ShowDialog(_TutorialExplainTimer);
			// Resume stays hidden until EvShieldCompleted shows it, so the timer explanation
			// cannot be dismissed before the upgrade ends.
			DialogWeaponDetails.BtnResumeVisible = false;
			DisableFx(m_goTutorialFxPressUpgrade);
			m_eState = EState.UPGRADING_SHIELD;
		}
	}

	void EvBoughtUpgrade()
	{
		// Points at Next only when it is shown and the current stars cannot pay for any further
		// upgrade.
		if(_DialogUpgradeShop._BtnNext.Visible && !_DialogUpgradeShop.CanBuyUpgrade(SaveGame.CurrentNumCollectedStars))
			m_goTutorialFxPressBtnBack = GameObject.Instantiate(_TutorialFxPressBtn, _DialogUpgradeShop._BtnNext.transform.position, _TutorialFxPressBtn.transform.rotation) as GameObject;
	}

	void EvShowWeaponDetails(bool bVisible)
	{
		// The Next-button effect is hidden while a details popup is open and shown again when it
		// closes.
		if(bVisible)
		{
			if(m_goTutorialFxPressBtnBack)
				m_goTutorialFxPressBtnBack.SetActive(false);
		}
		else
		{
			if(m_goTutorialFxPressBtnBack)
				m_goTutorialFxPressBtnBack.SetActive(true);
		}
	}

	DialogWeaponDetails DialogWeaponDetails
	{
		get
		{
			// The dialog is fetched by name on first use, and fetched again if the cached object
			// has been destroyed.
			if(!m_COWeaponDetails)
				m_COWeaponDetails =	TSingleton<DialogManager>.singleton.GetDialog("DialogWeaponDetails") as DialogWeaponDetails;
			return m_COWeaponDetails;
		}
	}
	DialogWeaponDetails m_COWeaponDetails;

	void EvDialogWeaponDetailsBtnResumePressed()
	{
		// Dismissing the welcome popup re-enables only the shield slot's buttons and highlights
		// its plus button.
		if(m_eState == EState.SHOWING_WELCOME)
		{
			m_eState = EState.WAITING_TO_BUY_SHIELD;
			_DialogUpgradeShop._ShopSlots[(int)DialogUpgradeShop.ESlotsType.SHIELD]._BtnPlus.gameObject.SetActive(true);
			if(_DialogUpgradeShop._ShopSlots[(int)DialogUpgradeShop.ESlotsType.SHIELD]._BtnInfo)
				_DialogUpgradeShop._ShopSlots[(int)DialogUpgradeShop.ESlotsType.SHIELD]._BtnInfo.gameObject.SetActive(true);
			if(_TutorialFxPressBtn)
				m_goTutorialFxPressUpgrade = GameObject.Instantiate(_TutorialFxPressBtn, _DialogUpgradeShop.GetDialogComponent("plus_shield").transform.position, _TutorialFxPressBtn.transform.rotation) as GameObject; 				
		}
		else
		{
			// Any other state, such as dismissing the popup after the shield finished, restores
			// the normal shop buttons; the in-app button returns only after 1000 stars spent.
			_BtnInApp.Visible = SaveGame.StarsSpentInShop >= 1000;
			_DialogUpgradeShop._BtnNext.Visible = true;
			if(m_goTutorialFxPressBtnBack)
				m_goTutorialFxPressBtnBack.SetActive(true);
			DisableFx(m_goTutorialFxPressCloseDialog);
			if(!_DialogUpgradeShop.CanBuyUpgrade(SaveGame.CurrentNumCollectedStars))
			{
				// Skipped if an effect already exists, so at most one is placed on Next.
				if(_TutorialFxPressBtn && !m_goTutorialFxPressBtnBack)
					m_goTutorialFxPressBtnBack = GameObject.Instantiate(_TutorialFxPressBtn, _DialogUpgradeShop._BtnNext.transform.position, _TutorialFxPressBtn.transform.rotation) as GameObject; 				
			}
		}
	}

	public void Init()
	{
		if(IsEnabled)
		{
			// For example, with a cached price of 50, holding 30 stars makes it 30 and holding 80
			// leaves it at 50.
			_DialogUpgradeShop._ShopSlots[(int)DialogUpgradeShop.ESlotsType.SHIELD]._EquipmentPrice[0] = Mathf.Clamp(SaveGame.CurrentNumCollectedStars, 0, m_nShielLvl0UpgradePrice);			
			_BtnInApp.Visible = false;
		}
	}

	public bool Visible
	{
		set
		{
			// Setting false does nothing; true starts the welcome step only while the tutorial is
			// enabled.
			if(value && IsEnabled)
			{
				DialogWeaponDetails.ShowDialog(_TutorialWelcomeToHangar);
				DialogWeaponDetails._DialogInOut.SetVisible(true);
				_DialogUpgradeShop._BtnNext.Visible = false;
				for(int i = 0; i < _DialogUpgradeShop._ShopSlots.Length; ++i)
				{
					_DialogUpgradeShop._ShopSlots[i]._BtnPlus.gameObject.SetActive(false);
					if(_DialogUpgradeShop._ShopSlots[i]._BtnInfo)
						_DialogUpgradeShop._ShopSlots[i]._BtnInfo.gameObject.SetActive(false);
				}
			}
		}
	}

	public void DisableFx(GameObject goFx)
	{
		// A null argument is ignored; an effect with particle systems is stopped, children
		// included, and left in place, while one without any is destroyed.
		if(goFx)
		{
			ParticleSystem[] PSs = goFx.GetComponentsInChildren<ParticleSystem>();
			if(PSs.Length > 0)
			{
				for(int i = 0; i < PSs.Length; ++i) 
					PSs[i].Stop(true);
			}
			else
				GameObject.Destroy(goFx);
		}	
	}
}
