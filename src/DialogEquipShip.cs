/*
 * Runs the equipment dialog shown before a stage, where the player spends collected stars on
 * laser, energy shield and mega bomb charges. Each time the dialog becomes visible, InitDialog
 * resets the collected counts (unless a per-item flag asks to keep them once), shows or hides the
 * slots, lights each slot's bar of quads, and then calls RefreshButtons. RefreshButtons recomputes
 * plus-button state, price labels and the star total from SaveGame and the GlobalGameData maxima.
 * Plus presses are routed by component name; each one deducts the price, increments the count,
 * lights one more quad and refreshes. Closing hides the dialog and raises EventStartStagePressed,
 * and Update keeps the start button under the player's on-screen position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogEquipShip : TDialog
{
	/// <summary>
	/// Inspector-configured references for one item's slot. It also tracks how many bar quads are
	/// lit, so AddActiveQuad continues from where SetNumQuadsActive stopped.
	/// </summary>
	[Serializable]
	public class EquipmentSlot
	{
		public GameObject	_SlotRoot = null;
		public ShipEqipmentPrice	_Price;
		
		public GameObject			_Bar = null;
		public Renderer[]			_Quads = null;
		public TButton				_BtnPlus = null;
		public GameObject			_IconLocked = null;
		public GameObject			_PriceActiveRoot = null;
		public GameObject			_PriceDisabledRoot = null;
		
		/// <summary>
		/// Number of leading quads that carry the active material. SetNumQuadsActive sets it and
		/// AddActiveQuad advances it, and it never exceeds _Quads.Length.
		/// </summary>
		private int					m_nNumActiveQuads = 0;
		
		public bool CanBuyUpgrade(int nCurrentUpgrade, int nCurrentNum, int nMaxNum, int nNumStars)
		{
			// The price is looked up by the current count, i.e. the price of the next item.
			// Example: count 2, _Price[2] = 30 and 25 stars gives false even though the button may
			// be shown.
			return CanShowButton(nCurrentUpgrade, nCurrentNum, nMaxNum) && !(GetBuyPrice(nCurrentNum) > nNumStars);
		}
		
		public bool CanShowButton(int nCurrentUpgrade, int nCurrentNum, int nMaxNum)
		{
			// A negative upgrade level means the item is locked. Otherwise the button shows until
			// the count reaches the maximum; for example, level 0 with count 3 and max 3 gives
			// false.
			return nCurrentUpgrade > -1 && nCurrentNum < nMaxNum;
		}
		
		public int GetBuyPrice(int nLvl)
		{
			// Callers in this class pass the collected count here, so the index is the number of
			// items already bought this round; a negative value falls back to the activation
			// price.
			if (nLvl >= 0)
				return _Price[nLvl];
			else
				return _Price.ActivationPrice;
		}
		
		public void SetNumQuadsActive(int nNumQuadsActive, Material coMaterialActive, DialogFadeInOut coFade)
		{
			// Clamping keeps the loop inside the array. A count of 7 on a 5-quad bar lights 5, and
			// a negative count lights none.
			m_nNumActiveQuads = Mathf.Clamp(nNumQuadsActive, 0, _Quads.Length);
			
			Color coColor = coMaterialActive.color;
			// Color is a struct, so only this local value changes; it forces the colour applied to
			// the quads to be fully opaque.
			coColor.a = 1.0f;
			
			// Only the first m_nNumActiveQuads quads are touched, and quads past that keep
			// whatever material they already had.
			for (int i = 0; i < m_nNumActiveQuads; ++i)
			{
				_Quads[i].material = coMaterialActive;
				// Registers full alpha with the dialog fader so these quads fade in to opaque
				// along with the dialog.
				coFade.SetMaxAlpha(_Quads[i], 1.0f);
				Util.SetMaterialColor(_Quads[i].material, coColor);
			}
		}
		
		/// <summary>
		/// Lights the next unlit quad, or does nothing when the bar is already full. Unlike
		/// SetNumQuadsActive, it does not register the quad with the fader.
		/// </summary>
		public void AddActiveQuad(Material coMaterialActive)
		{
			Color coColor = coMaterialActive.color;
			coColor.a = 1.0f;
			
			if (m_nNumActiveQuads < _Quads.Length)
			{
				_Quads[m_nNumActiveQuads].material = coMaterialActive;
				Util.SetMaterialColor(_Quads[m_nNumActiveQuads].material, coColor);
				++m_nNumActiveQuads;
			}
		}
	}
	
	public float		_FadeTimeToStage = 0.2f;
	public TextMesh		_CurrentNumStars = null;
	public Material		_MaterialQuadLaserActive = null;
	public Material		_MaterialQuadMegabombActive = null;
	public Material		_MaterialQuadEnergyShieldActive = null;
	public GameObject	_StarsLeft = null;
	public TextMesh		_CurrentNumStart = null;
	
	public EquipmentSlot	_MegabombSlot = null;
	public EquipmentSlot	_LaserSlot = null;
	public EquipmentSlot	_EnergyShieldSlot = null;

	public Transform		_StartButton = null;
	
	public Color		_ColorMaxShield = Color.white;
	public Color		_ColorMaxLaser = Color.white;
	public Color		_ColorMaxBomb = Color.white;
	
	/// <summary>
	/// Static, so subscribers hear these from any instance. EventStartStagePressed fires when the
	/// dialog closes, and EventDialogIsVisible fires after InitDialog has run on showing.
	/// </summary>
	public static event System.Action EventStartStagePressed;
	public static event System.Action EventDialogIsVisible;
	
	private static Dictionary<string, int> dm;

	public override bool Visible 
	{ 
		get 
		{ 
			return base.Visible;
		} 
	 
		set 
		{ 
			// Only showing the dialog reinitialises it; hiding just passes the value to the base
			// class.
			base.Visible = value; 
	 
			if( value ) 
			{  
				InitDialog();
				if (DialogEquipShip.EventDialogIsVisible != null)
					DialogEquipShip.EventDialogIsVisible();
			}
		} 
	}
	
	public bool CanBuyUpgrade(int nNumStars)
	{
		// Checks laser, shield and bomb in that order, returning true at the first slot where a
		// purchase is possible with the star total stored in SaveGame.
		if (_LaserSlot.CanBuyUpgrade(SaveGame.UpgradeLevelLaserEnergy, 
			SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser,	SaveGame.CurrentNumCollectedStars))
		{
			return true;
		}
		
		if (_EnergyShieldSlot.CanBuyUpgrade(SaveGame.UpgradeLevelEnergyShield, 
			SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield, SaveGame.CurrentNumCollectedStars))
		{
			return true;
		}
		
		if (_MegabombSlot.CanBuyUpgrade(SaveGame.UpgradeLevelMegaBomb, 
			SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb, SaveGame.CurrentNumCollectedStars))
		{
			return true;
		}
		
		return false;
	}
	
	public bool CanShow
	{
		get
		{
			// True when any slot is unlocked and below its maximum, regardless of how many stars
			// the player has.
			if (_LaserSlot.CanShowButton(SaveGame.UpgradeLevelLaserEnergy, 
				SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser))
			{
				return true;
			}
			
			if (_EnergyShieldSlot.CanShowButton(SaveGame.UpgradeLevelEnergyShield, 
				SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield))
			{
				return true;
			}
			
			if (_MegabombSlot.CanShowButton(SaveGame.UpgradeLevelMegaBomb, 
				SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb))
			{
				return true;
			}
			
			return false;
		}
	}

	private void RefreshButtons()
	{
		// When the selected stage is 5, all three slot blocks are skipped and only the star label
		// at the end may change.
		if( GameSettings.SelectedStage !=5  )
		{
			// update laser slot
			if (SaveGame.UpgradeLevelLaserEnergy >= 0)
			{
				// The plus button stays visible but is enabled only when the next item is
				// affordable and the count is below the maximum.
				_LaserSlot._BtnPlus.Enabled = 
					_LaserSlot.CanBuyUpgrade(SaveGame.UpgradeLevelLaserEnergy, 
					SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser, SaveGame.CurrentNumCollectedStars);
			}
			else
			{ 
				// A locked slot hides its plus button and shows the lock icon set just below.
				_LaserSlot._BtnPlus.Visible = false;
			}
			
			_LaserSlot._IconLocked.SetActive(SaveGame.UpgradeLevelLaserEnergy < 0);
	            
			// Below the maximum, the price appears under the active or disabled root depending on
			// affordability. At the maximum, the active root is reused for the max text.
			if (SaveGame.CollectedNumLaser < TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser)
			{
				bool bCanShow = _LaserSlot.CanShowButton(SaveGame.UpgradeLevelLaserEnergy, 
					SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser);
					
				// Within this branch the count is already below the maximum, so bCanShow is false
				// only for a locked slot, and then both price roots are hidden.
				_LaserSlot._PriceActiveRoot.SetActive(_LaserSlot._BtnPlus.Enabled && bCanShow);
				_LaserSlot._PriceDisabledRoot.SetActive(!_LaserSlot._BtnPlus.Enabled && bCanShow);
				
				// activeSelf is read after the roots have been toggled above, so only the label
				// that is now visible gets the price text.
				if (_LaserSlot._PriceActiveRoot.activeSelf)
				{
					TextMesh mesh = _LaserSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					mesh.text = _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser) + "±";
				}
				
				if (_LaserSlot._PriceDisabledRoot.activeSelf)
				{
					TextMesh mesh = _LaserSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					mesh.text = _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser) + "±";
				}
			}
			else
			{
				// At the maximum, the active root shows the localized text for key ID_M_060 in the
				// slot's configured max colour instead of a price.
				_LaserSlot._PriceActiveRoot.SetActive(true);
				_LaserSlot._PriceDisabledRoot.SetActive(false);
				TextMesh mesh = _LaserSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				mesh.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_060");
				mesh.color = _ColorMaxLaser;
			}
		}	
		
		// update shield slot
		if( GameSettings.SelectedStage !=5  )
		{
			if (SaveGame.UpgradeLevelEnergyShield >= 0)
			{
				_EnergyShieldSlot._BtnPlus.Enabled = 
					GameSettings.SelectedStage != 5  &&
					_EnergyShieldSlot.CanBuyUpgrade(SaveGame.UpgradeLevelEnergyShield, 
					SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield, SaveGame.CurrentNumCollectedStars);
			}
			else
			{ 
				_EnergyShieldSlot._BtnPlus.Visible = false;
			}
				
				
			_EnergyShieldSlot._IconLocked.SetActive(SaveGame.UpgradeLevelEnergyShield < 0);
		
			if (SaveGame.CollectedNumEnergyShield < TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield)
			{
				bool bCanShow = _EnergyShieldSlot.CanShowButton(SaveGame.UpgradeLevelEnergyShield, 
					SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield);
					
				_EnergyShieldSlot._PriceActiveRoot.SetActive(_EnergyShieldSlot._BtnPlus.Enabled && bCanShow);
				_EnergyShieldSlot._PriceDisabledRoot.SetActive(!_EnergyShieldSlot._BtnPlus.Enabled && bCanShow);
				
				if (_EnergyShieldSlot._PriceActiveRoot.activeSelf)
				{
					TextMesh mesh = _EnergyShieldSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					mesh.text = _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield) + "±";
				}
				
				if (_EnergyShieldSlot._PriceDisabledRoot.activeSelf)
				{
					TextMesh mesh = _EnergyShieldSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					mesh.text = _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield) + "±";
				}
			}
			else
			{
				_EnergyShieldSlot._PriceActiveRoot.SetActive(true);
				_EnergyShieldSlot._PriceDisabledRoot.SetActive(false);
				TextMesh mesh = _EnergyShieldSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				mesh.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_060");
				mesh.color = _ColorMaxShield;
			}
		}
		
		// update bomb slot
		if( GameSettings.SelectedStage !=5  )
		{
			if (SaveGame.UpgradeLevelMegaBomb >= 0)
			{
				_MegabombSlot._BtnPlus.Enabled = 
					GameSettings.SelectedStage != 5  &&
					_MegabombSlot.CanBuyUpgrade(SaveGame.UpgradeLevelMegaBomb, 
					SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb, SaveGame.CurrentNumCollectedStars);
			}
			else
			{ 
				_MegabombSlot._BtnPlus.Visible = false;
			}
		
			_MegabombSlot._IconLocked.SetActive(SaveGame.UpgradeLevelMegaBomb < 0);
		
			if (SaveGame.CollectedNumMegaBomb < TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb)
			{
				bool bCanShow = _MegabombSlot.CanShowButton(SaveGame.UpgradeLevelMegaBomb, 
					SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb);
				
				_MegabombSlot._PriceActiveRoot.SetActive(_MegabombSlot._BtnPlus.Enabled && bCanShow);
				_MegabombSlot._PriceDisabledRoot.SetActive(!_MegabombSlot._BtnPlus.Enabled && bCanShow);
				
				if (_MegabombSlot._PriceActiveRoot.activeSelf)
				{
					TextMesh mesh = _MegabombSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					mesh.text = _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb) + "±";
				}
				
				if (_MegabombSlot._PriceDisabledRoot.activeSelf)
				{
					TextMesh mesh = _MegabombSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					mesh.text = _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb) + "±";
				}
			}
			else
			{
				_MegabombSlot._PriceActiveRoot.SetActive(true);
				_MegabombSlot._PriceDisabledRoot.SetActive(false);
				TextMesh mesh = _MegabombSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				mesh.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_060");
				mesh.color = _ColorMaxBomb;
			}
		}
		
		// The stars-left label is written only while its object is active, which InitDialog ties
		// to at least one upgrade being unlocked.
		if (_StarsLeft.activeSelf)
			_CurrentNumStart.text = "±" + SaveGame.CurrentNumCollectedStars;
	}
	
	private void InitDialog()
	{
		// A flag value of 0 (or no stored value) resets the count to zero. A nonzero value keeps
		// the count for this one showing and clears the flag, so the next showing resets again.
		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipLaser", 0) == 0)
		{
	  		SaveGame.CollectedNumLaser = 0;

		}
		else
		{
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipLaser", 0);
		}
		
		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipShield", 0) == 0)
		{
		
	  		SaveGame.CollectedNumEnergyShield = 0;
		}
		else
		{
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipShield", 0);
		}
		
		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipBomb", 0) == 0)
		{
	  		SaveGame.CollectedNumMegaBomb = 0;
		}
		else 
		{
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipBomb", 0);
		}
		
		// If any single item is unlocked, all three slots are shown, and locked ones display their
		// lock icon.
		bool bEquipmentUpgraded = (SaveGame.UpgradeLevelLaserEnergy >=0 || 
			SaveGame.UpgradeLevelEnergyShield >= 0|| 
			SaveGame.UpgradeLevelMegaBomb >= 0);
		
		_LaserSlot._SlotRoot.SetActive(bEquipmentUpgraded && GameSettings.SelectedStage != 5);
		_EnergyShieldSlot._SlotRoot.SetActive(bEquipmentUpgraded && GameSettings.SelectedStage != 5);
		_MegabombSlot._SlotRoot.SetActive(bEquipmentUpgraded && GameSettings.SelectedStage != 5);
		
		if( GameSettings.SelectedStage !=5  )
		{
			// set number laser quads
			_StarsLeft.SetActive(bEquipmentUpgraded == true);
			// Only unlocked slots get their bars filled, and each bar uses the count as it stands
			// after the resets above.
			if (SaveGame.UpgradeLevelLaserEnergy >= 0)
				_LaserSlot.SetNumQuadsActive(SaveGame.CollectedNumLaser, _MaterialQuadLaserActive, _DialogInOut);
			
			// set number shield quads
			if (SaveGame.UpgradeLevelEnergyShield >= 0)
				_EnergyShieldSlot.SetNumQuadsActive(SaveGame.CollectedNumEnergyShield, _MaterialQuadEnergyShieldActive, _DialogInOut);
			
			// set number bomb quads
			if (SaveGame.UpgradeLevelMegaBomb >= 0)
				_MegabombSlot.SetNumQuadsActive(SaveGame.CollectedNumMegaBomb, _MaterialQuadMegabombActive, _DialogInOut);
		}
		else {
			_StarsLeft.SetActive(false);
		}
		
		// Runs last so that button and price state reflect the counts after any reset.
		RefreshButtons();
	}

	public override void Awake()
	{
		base.Awake();
		// Setting Visible to false goes through the setter without running InitDialog.
		Visible = false;
	}

	private void Update() 
	{
		if (Player.singleton != null)
		{
			// Projects the player into viewport space with the game camera and back into world
			// space with the GUI camera. The start button then sits 10 units below that point
			// while keeping its own z.
			Vector3 pos = GameCamera.singleton.MainCamera.WorldToViewportPoint(
			Player.singleton.transform.position);
	
			if (TSingleton<GUICamera>.singleton != null &&
						TSingleton<GUICamera>.singleton.camera)
			{
				Vector3 position = _StartButton.position;
	    		pos = TSingleton<GUICamera>.singleton.camera.ViewportToWorldPoint(pos);
				position.x = pos.x; 
				position.y = pos.y - 10.0f;
				_StartButton.position = position;
				
			}
		}
	}

	protected override void ButtonPressed ( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		// Dispatches on the touched component's GameObject name, and any other name is ignored.
		switch ( coDialogComponent.name )
		{
		case "plus_laser":
			EvBtnPlusLaserEnergyPressed();
			break;
		case "plus_energy_shield":
			EvBtnPlusEnergyShieldPressed();
			break;
		case "plus_mega_bomb":
			EvBtnPlusMegaBombPressed();
			break;
		case "BtnClose":
				EvBtnClosePressed();
			break;
		default:
			break;
		}
	}
	
	public override void EvKeyESCPressed()
	{
		EvBtnClosePressed();
	}
	
	protected void EvBtnClosePressed()
	{
		EvEndFadingToGame();
	}
	
	public void EvEndFadingToGame()
	{
		// Hiding the dialog and disabling the close button along with its touch-up object comes
		// before the event is raised.
		Visible = false;
		(GetDialogComponent ( "BtnClose" ) as TButton).Enabled = false;
		(GetDialogComponent ( "BtnClose" ) as TButton)._GameObjectOnTouchUp.SetActive(false);
		if (DialogEquipShip.EventStartStagePressed != null)
			DialogEquipShip.EventStartStagePressed();
	}
	
	protected void EvBtnPlusLaserEnergyPressed()
	{
		// The handler checks affordability itself rather than relying on the button state.
		// Example: with 50 stars and a price of 20, stars drop to 30, the count rises by one, one
		// more quad lights, and the refresh prices the next item at the new count.
		if (SaveGame.CurrentNumCollectedStars >= _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser))
		{
			SaveGame.CurrentNumCollectedStars -= _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser);
			SaveGame.CollectedNumLaser++;
			_LaserSlot.AddActiveQuad (_MaterialQuadLaserActive);
			// This updates _CurrentNumStars, while RefreshButtons writes the separate
			// _CurrentNumStart label.
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars + "";
		
			RefreshButtons();
		}
	}
	
	protected void EvBtnPlusEnergyShieldPressed()
	{
		// Same purchase sequence as the laser, using the shield count, price table and material.
		if (SaveGame.CurrentNumCollectedStars >= _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield))
		{
			SaveGame.CurrentNumCollectedStars -= _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield);
			SaveGame.CollectedNumEnergyShield++;
			_EnergyShieldSlot.AddActiveQuad(_MaterialQuadEnergyShieldActive);
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars + "";
			
			RefreshButtons();
		}
	}
	
	protected void EvBtnPlusMegaBombPressed()
	{
		// Same purchase sequence as the laser, using the mega bomb count, price table and
		// material.
		if (SaveGame.CurrentNumCollectedStars >= _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb))
		{
			SaveGame.CurrentNumCollectedStars -= _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb);
			SaveGame.CollectedNumMegaBomb++;
			_MegabombSlot.AddActiveQuad(_MaterialQuadMegabombActive);
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars + "";
			
			RefreshButtons();
		}
	}
	
	/// <summary>
	/// Editor context-menu helper that rebuilds each slot's _Quads array from the children of its
	/// bar.
	/// </summary>
	[ContextMenu("InitQuads")] 
	public void InitQuads()
	{
		// The prefix runs up to and including the first underscore of the first child's name, so
		// "quad_0" gives "quad_". With no underscore, IndexOf returns -1 and the prefix is empty.
		string sQuadBaseName = _LaserSlot._Bar.transform.GetChild(0).name.Substring(0, _LaserSlot._Bar.transform.GetChild(0).name.IndexOf("_") + 1);	
		_LaserSlot._Quads = new Renderer[_LaserSlot._Bar.transform.childCount];
		for (int i = 0; i < _LaserSlot._Bar.transform.childCount; ++i)
			_LaserSlot._Quads[i] = _LaserSlot._Bar.transform.Find(sQuadBaseName + i).renderer;
		
		sQuadBaseName = _EnergyShieldSlot._Bar.transform.GetChild(0).name.Substring(0, _EnergyShieldSlot._Bar.transform.GetChild(0).name.IndexOf("_") + 1);	
		_EnergyShieldSlot._Quads = new Renderer[_EnergyShieldSlot._Bar.transform.childCount];
		for (int i = 0; i < _EnergyShieldSlot._Bar.transform.childCount; ++i)
			_EnergyShieldSlot._Quads[i] = _EnergyShieldSlot._Bar.transform.Find(sQuadBaseName + i).renderer;
		
		sQuadBaseName = _MegabombSlot._Bar.transform.GetChild(0).name.Substring(0, _MegabombSlot._Bar.transform.GetChild(0).name.IndexOf("_") + 1);	
		_MegabombSlot._Quads = new Renderer[_MegabombSlot._Bar.transform.childCount];
		for (int i = 0; i < _MegabombSlot._Bar.transform.childCount; ++i)
			_MegabombSlot._Quads[i] = _MegabombSlot._Bar.transform.Find(sQuadBaseName + i).renderer;
	}
}
