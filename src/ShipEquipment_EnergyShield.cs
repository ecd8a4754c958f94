/*
 * Runs a hold-to-use energy shield that spends collected shield charges one timed slot at a time.
 * SetUpgradeLvl sets the slot length and radius from the level and builds the shield mesh. It must
 * run before any activation, because Activate, Update and EvDeactivated all use that mesh, its
 * effect and its bar material. Button events call Activate while the button is held and Deactivate
 * on release. Update counts the slot down, redraws the remaining-energy bar, and, while the button
 * is still held and charges remain, moves on to the next charge.
 */
using System;
using UnityEngine;

public class ShipEquipment_EnergyShield : MonoBehaviour
{
	[Serializable] public class EnergyShieldLevel
	{
		public EnergyMesh _ShieldPrefab;
		public float _ActiveTime = 1.0f;
		public float _SphereRadius = 0.5f;
	}
	
	public EnergyShieldLevel[] _ShieldLevels;
	public AudioClip _SfxActivated;
	public AudioClip _SfxDectivated;
	public AudioSource _AudioSource;

    public static event System.Action EventActivated;
    public static event System.Action EventDeactivated;
	public static event System.Action EventShieldReused;
	 
	private EnergyShieldLevel m_CurrentShieldLevel;

	private bool m_bIsActive;

	private float m_fCurrentActiveTime;

	private EnergyMesh m_ShieldEnabled;
	private int m_nNumActiveSlots;

	private ParticleSystem m_FxActive;
	private Renderer m_EnergyLeftRenderer;
	private Material m_COMaterialEnergyLeft;

	public bool IsActive	{		get { return enabled; }	}
	/// <summary>
	/// Reads the saved count rather than m_nNumActiveSlots, so a charge collected elsewhere counts
	/// at once.
	/// </summary>
	public bool HasActiveSlots	{		get { return SaveGame.CollectedNumEnergyShield > 0; }	}
	public float SphereRadius { get { return m_CurrentShieldLevel._SphereRadius; } }
	public float MaxActiveTimeSlot { get { return m_CurrentShieldLevel._ActiveTime; } }
	/// <summary>
	/// Every decrement through this setter is also written to SaveGame.
	/// </summary>
	private int NumActiveSlots { get {return m_nNumActiveSlots;} set { m_nNumActiveSlots = value;  SaveGame.CollectedNumEnergyShield = m_nNumActiveSlots;}}

	void Awake()
	{
		// Holds the default slot of 1 second and radius 0.5 until SetUpgradeLvl overwrites them.
		m_CurrentShieldLevel = new EnergyShieldLevel();
 
		enabled = false;
		DialogGamePanel.EventBtnEnergyShieldPressed += EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnEnergyShieldUp += EvBtnEnergyShieldUp;
		BonusEnergyShield.EventEnergyShieldCollected += EvCollectedEnergyShield;
	}
	
	void OnDestroy()
	{
		DialogGamePanel.EventBtnEnergyShieldPressed -= EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnEnergyShieldUp -= EvBtnEnergyShieldUp;
		BonusEnergyShield.EventEnergyShieldCollected -= EvCollectedEnergyShield;
 	}
	
	void Update()
	{
		// Keeps running after release until the current slot's time is used up.
		if ( m_bIsActive == true || m_fCurrentActiveTime > 0.0f )
		{
			m_fCurrentActiveTime -= Time.deltaTime;

			// The bar offset runs from 0.5 for a full slot down to -0.5 when the slot is empty.
			m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(  -0.5f+ Mathf.Clamp01(m_fCurrentActiveTime / MaxActiveTimeSlot), 0f);



			if ( m_fCurrentActiveTime <= 0.0f )
			{
				if ( HasActiveSlots == true && m_bIsActive == true  )
				{
					// Adds rather than assigns, so the overshoot below zero is carried into the
					// next slot.
					m_fCurrentActiveTime += MaxActiveTimeSlot;
					NumActiveSlots--;
					_AudioSource.PlayOneShot(_SfxActivated);
					if ( EventShieldReused != null )
					{
						EventShieldReused();
					}
				}
				else
				{
					EvDeactivated();
				}
			}
		}
		else
		{
			enabled = false;
		}
	}
	
	public void SetUpgradeLvl( int nUpgradeLvl, int nCollectedNum )
	{
		int maxUpgrade = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int lastIndex = _ShieldLevels.Length - 1;
		
		nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl);
		
		int index0 = nUpgradeLvl / maxUpgrade;
		int index1 = Mathf.Clamp(index0 + 1, 0, lastIndex);
		// With _MaxUpgradeVal 5 and level 7, tiers 1 and 2 are blended at t 0.4.
		float t = (float)(nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)maxUpgrade;

		m_CurrentShieldLevel._ActiveTime = Mathf.Lerp(_ShieldLevels[index0]._ActiveTime, _ShieldLevels[index1]._ActiveTime, t);
		m_CurrentShieldLevel._SphereRadius = Mathf.Lerp(_ShieldLevels[index0]._SphereRadius, _ShieldLevels[index1]._SphereRadius, t);
		// Sets the field directly, so nothing is written back to SaveGame here.
		m_nNumActiveSlots = nCollectedNum;

		if ( m_ShieldEnabled )
		{
			Destroy(m_ShieldEnabled.gameObject);
		}
		
		int mesh = index0;
		// At exact multiples such as 5 or 10 the previous tier's mesh is kept, so level 5 uses
		// mesh 0 and level 6 uses mesh 1.
		if ( nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal == 0 && nUpgradeLvl >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal )
		{
			mesh--;
		}

		GameObject goShieldPrefab = _ShieldLevels[mesh]._ShieldPrefab.gameObject;
		m_ShieldEnabled = (EnergyMesh)Instantiate(_ShieldLevels[mesh]._ShieldPrefab);
		m_ShieldEnabled.transform.parent = transform;
		m_ShieldEnabled.transform.localPosition = goShieldPrefab.transform.localPosition;
		m_ShieldEnabled.transform.localRotation = goShieldPrefab.transform.localRotation;
 
		m_FxActive = m_ShieldEnabled._FxActive;
		m_EnergyLeftRenderer = m_ShieldEnabled._EnergyLeftRenderer;
		m_ShieldEnabled.EventEndHiding += EvShieldEndHiding;

		m_COMaterialEnergyLeft = m_EnergyLeftRenderer.material;
		// The bar starts full.
		m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(0.5f, 0f);
	}
	
	public void Activate()
	{
		if ( m_bIsActive == false && HasActiveSlots == true && m_fCurrentActiveTime <= 0.0f )
		{
			m_bIsActive = true;
			enabled = true;
			m_fCurrentActiveTime = MaxActiveTimeSlot;
			NumActiveSlots--;
			m_ShieldEnabled.Visible = true;
			m_FxActive.Play();
			_AudioSource.PlayOneShot(_SfxActivated);
			if ( EventActivated != null )
			{
				EventActivated();
			}
		}
		else if ( m_fCurrentActiveTime > 0.0f )
		{
			// Pressing again while a released slot is still counting down resumes holding without
			// spending a charge.
			m_bIsActive = true;
		}
	}

	/// <summary>
	/// Works like Activate but leaves m_bIsActive false, so the shield runs for one slot and then
	/// switches off.
	/// </summary>
	public void ActivateOnce()
	{
		if ( m_bIsActive == false && HasActiveSlots == true && m_fCurrentActiveTime <= 0.0f )
		{
			enabled = true;
			m_fCurrentActiveTime = MaxActiveTimeSlot;
			NumActiveSlots--;
			m_ShieldEnabled.Visible = true;
			m_FxActive.Play();
			_AudioSource.PlayOneShot(_SfxActivated);
			if ( EventActivated != null )
			{
				EventActivated();
			}
		}
	}
	
	/// <summary>
	/// Only stops the move to the next charge; Update lets the current slot run out.
	/// </summary>
	public void Deactivate()
	{
		m_bIsActive = false;
	}

	public void DeactivateNow()
	{
		m_bIsActive = false;
		EvDeactivated();
	}

	private void EvDeactivated()
	{
		m_fCurrentActiveTime = 0f;
		// EventDeactivated is not raised here; it is raised once the mesh reports that it has
		// finished hiding.
		m_ShieldEnabled.Visible = false;
		m_FxActive.Stop();
		_AudioSource.PlayOneShot(_SfxDectivated);
		enabled = false;
	}
	
	private void EvBtnEnergyShieldPressed( int nTouchID )
	{		
		Activate();
	}
	
	void EvBtnEnergyShieldUp()
	{
		Deactivate();
	}
	
	private void EvShieldEndHiding()
	{
		if ( EventDeactivated != null )
		{
			EventDeactivated();
		}
	}
	
	void EvCollectedEnergyShield( BonusEnergyShield coEnergyShield )
	{		
		m_nNumActiveSlots = SaveGame.CollectedNumEnergyShield;
	}
}
