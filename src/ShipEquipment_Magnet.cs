/*
 * Pulls bonus pickups toward the ship for a limited time. Bonus creation, destruction and
 * collection events keep a list of the pickups on stage. While the lifetime is above zero, Update
 * gathers the pickups within range each frame, moves them toward the ship, and counts the lifetime
 * down. SetUpgradeLvl sets range, force and lifetime from the level, and Activate starts or
 * restarts the timer when a magnet bonus is collected or weapons are activated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public class ShipEquipment_Magnet : MonoBehaviour
{
	[Serializable] public class MagnetData
	{ 
		public float _Range;
		public float _Force;
		public float _LifeTime;
	}
	
	public GameObject _PrefabFxMagnetEnabled;
	
	public MagnetData[] _Upgrades;


	private MagnetData m_CurrentUpgrade;

	private float m_fLifeTime;

	private Transform m_COTransform;
	private ParticleSystem m_COFxMagnetEnabled;

	public float _MagnetForce=5; 
	/// <summary>
	/// Kept squared so range checks compare against sqrMagnitude without taking a square root.
	/// </summary>
	private float m_fRangeSqr = 1f;
	private float m_fForce = 1f;

	private List<Bonus> m_vBonusOnStage = new List<Bonus>();
	private List<Bonus> m_vBonusInRange = new List<Bonus>();

	public static event System.Action EventMagnetActivated;
	public static event System.Action EventMagnetDeactivated;

	public bool IsActive	{		get { return m_fLifeTime > 0.0f; }	}
	
	
	void Awake()
	{
		m_CurrentUpgrade = new MagnetData();
				
		Bonus.EventCollected += EvBonusCollected;
		Bonus.EventCreated += EvBonusCreated;
		Bonus.EventDestroyed += EvBonusDestroyed;
		Player.EventWeaponsActivated += EvWeaponsActivated;
		BonusMagnet.EventMagnetCollected += EvCollectedMagnet;

		// The component stays off until Activate.
		enabled = false;
		
		m_COTransform = transform;
		if ( _PrefabFxMagnetEnabled )
		{
			m_COFxMagnetEnabled = (Instantiate(_PrefabFxMagnetEnabled) as GameObject).GetComponent<ParticleSystem>();
			m_COFxMagnetEnabled.transform.parent = m_COTransform;
			m_COFxMagnetEnabled.transform.localPosition = Vector3.zero;
		}
	}
	
	
	void OnDestroy()
	{
		Bonus.EventCollected -= EvBonusCollected;
		Bonus.EventCreated -= EvBonusCreated;
		BonusMagnet.EventMagnetCollected -= EvCollectedMagnet;
		Bonus.EventDestroyed -= EvBonusDestroyed;
		Player.EventWeaponsActivated -= EvWeaponsActivated;
	}
	
	
	void Update()
	{
		if ( m_fLifeTime > 0.0f )
		{
			CheckBonusInRange();
			UpdateBonusInRange();
			
			// The magnet runs for its upgrade's lifetime, then switches off.
			m_fLifeTime -= Time.deltaTime;
			if ( m_fLifeTime <= 0.0f )
			{
				EvDeactivated();
			}
		}
	}
	
	
	private void EvBonusCollected( Bonus coBonus )
	{
		m_vBonusOnStage.Remove( coBonus );
	}
	
	
	private void EvBonusCreated( Bonus coBonus )
	{
		m_vBonusOnStage.Add( coBonus );
	}
	

	private void EvBonusDestroyed( Bonus coBonus )
	{
		m_vBonusOnStage.Remove( coBonus );
	}
	

	public void SetUpgradeLvl( int nLvl )
	{
		if(nLvl>TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl)
		nLvl = Mathf.Clamp(nLvl, 0, TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl);
		int maxUpgrade = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int lastIndex = _Upgrades.Length - 1;
		
		nLvl = Mathf.Clamp(nLvl, 0, TSingleton<UpgradeManager>.singleton._MaxUpgradeLvl);
		
		int index0 = nLvl / maxUpgrade;
		int index1 = Mathf.Clamp(index0 + 1, 0, lastIndex);
		// Uses the same tier blend as the shields: level 7 with _MaxUpgradeVal 5 gives tiers 1 and
		// 2 at t 0.4.
		float t = (float)(nLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)maxUpgrade;
		

		m_CurrentUpgrade._Range = Mathf.Lerp(_Upgrades[index0]._Range, _Upgrades[index1]._Range, t);
		m_CurrentUpgrade._Force = Mathf.Lerp(_Upgrades[index0]._Force, _Upgrades[index1]._Force, t);
		
		m_CurrentUpgrade._LifeTime = Mathf.Lerp(_Upgrades[index0]._LifeTime, _Upgrades[index1]._LifeTime, t);
		
		m_fRangeSqr = m_CurrentUpgrade._Range * m_CurrentUpgrade._Range;
		// The stored pull strength is the square of _Force, so a _Force of 3 pulls with 9.
		m_fForce = m_CurrentUpgrade._Force * m_CurrentUpgrade._Force;
	}
	
	public void SetDebugUpgrade()
	{
		// Sets a fixed range of 10 and a force of 12; the next SetUpgradeLvl replaces both.
		m_fRangeSqr = 100;
		m_fForce = 12;
	}
	
	public void Activate()
	{
		// Restarts the full lifetime even when the magnet is already running, so a second magnet
		// refreshes the timer rather than extending it.
		m_fLifeTime = m_CurrentUpgrade._LifeTime;
		enabled = true;
		
		if ( m_COFxMagnetEnabled )
		{
			m_COFxMagnetEnabled.Play();
		}

		if ( EventMagnetActivated != null )
		{
			EventMagnetActivated();
		}
	}


	public void Deactivate()
	{
		if ( m_fLifeTime > 0.0f )
		{
			EvDeactivated();
		}
	}
	

	void CheckBonusInRange()
	{
		// Walks backwards so RemoveAt does not skip entries; destroyed bonuses test false and are
		// dropped.
		for ( int i=m_vBonusOnStage.Count -1; i>=0; --i )
		{
			if ( m_vBonusOnStage[i] )
			{
				if ( (m_vBonusOnStage[i].Position - m_COTransform.position).sqrMagnitude <= m_fRangeSqr )
				{
					m_vBonusInRange.Add(m_vBonusOnStage[i]);
				}
			}
			else
			{
				m_vBonusOnStage.RemoveAt(i);
			}
			
		}
	}
	
	
	void UpdateBonusInRange()
	{
		if ( m_vBonusInRange.Count > 0 )
		{
			for ( int i=m_vBonusInRange.Count -1; i>=0; --i )
			{
				if ( m_vBonusInRange[i] && m_vBonusInRange[i].collider.enabled )
				{
					Vector3 vecDiff = m_COTransform.position - m_vBonusInRange[i].Position;
					// The pull fades with distance. With range 4 and a bonus 2 away, the factor is
					// 1 - 4/16 = 0.75; times force 9, a 0.02 s frame and mass 1, the bonus moves
					// 0.135 toward the ship, and heavier bonuses move less.
					m_vBonusInRange[i].Position += vecDiff.normalized * (Mathf.Clamp01(1.0f - (vecDiff.sqrMagnitude / m_fRangeSqr)) * m_fForce * Time.deltaTime / m_vBonusInRange[i]._Mass);
				}
				else
				{
					m_vBonusInRange.RemoveAt(i);
				}
			}
			
			// CheckBonusInRange rebuilds the in-range list every frame.
			m_vBonusInRange.Clear();
		}
		else if ( m_fLifeTime <= 0.0f )
		{
			enabled = false;
		}
	}
	

	private void EvDeactivated()
	{
		m_fLifeTime = 0.0f;
		m_vBonusInRange.Clear();
		if ( m_COFxMagnetEnabled )
		{
			m_COFxMagnetEnabled.Stop();
		}
		
		if ( EventMagnetDeactivated != null )
		{
			EventMagnetDeactivated();
		}
	}
	

	private void EvCollectedMagnet( BonusMagnet coBonus )
	{
		Activate();
	}
	

	/// <summary>
	/// Activating weapons turns the magnet on; deactivating them turns it off unless the emp flag
	/// is set.
	/// </summary>
	private void EvWeaponsActivated( bool activated, bool emp )
	{
		if(activated)
		Activate();
	else if(!emp)
		Deactivate();
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		// Shows the current pull range in the editor.
		Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_fRangeSqr));
	}
}
