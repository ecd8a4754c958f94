/*
 * A Player variant for the intro's showcase flight. It snapshots the seven upgrade levels from
 * SaveGame before base.Awake runs. Its InitShipEquipment and InitWeaponsAndShield overrides then
 * write fixed levels into SaveGame before calling the base setup, so the base builds the showcase
 * ship from them. On game over it marks the intro as played, resets ship and stage selection, and
 * writes the snapshot back before the base handler runs.
 */
using UnityEngine;


public class PlayerIntro : Player
{
	// The save's upgrade levels before the intro's show ship wrote its own, given back at its end.
	private int[] m_nSavedUpgradeLevels;

	protected override void Awake()
	{
		// Taken before base.Awake, so it holds the save's levels before anything the base setup
		// runs can change them; indices 0 to 6 follow this order in EvGameOver.
		m_nSavedUpgradeLevels = new int[] { SaveGame.UpgradeLevelLaserEnergy, SaveGame.UpgradeLevelEnergyShield, SaveGame.UpgradeLevelMagnet,
			SaveGame.UpgradeLevelMegaBomb, SaveGame.UpgradeLevelSingleShotFrequency, SaveGame.UpgradeLevelDoubleShotFrequency, SaveGame.UpgradeLevelMissileShotFrequency };
		base.Awake();
		
		Intro.EventIntroFlyInto += EvIntroFlyInto;
		
		// Set after base.Awake, so this value replaces whatever the base setup left there.
		m_fFlyingIntoOffset = 0.0f;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Intro's event is static, so without this a destroyed player would still be called.
		Intro.EventIntroFlyInto -= EvIntroFlyInto;
	}
	
	protected override void InitShipEquipment()
	{
		SaveGame.UpgradeLevelLaserEnergy = 0;
		SaveGame.UpgradeLevelEnergyShield = 0;
		SaveGame.UpgradeLevelMagnet = 15;
		SaveGame.UpgradeLevelMegaBomb = 0;
		
		base.InitShipEquipment();
		// Runs after the base setup, so the fixed 3000 replaces whatever shield it computed.
		m_fCurrentShield = m_fCurrentMaxShield = 3000.0f;
	}
	
	protected override void InitWeaponsAndShield()
	{
		SaveGame.UpgradeLevelSingleShotFrequency = 27;
		SaveGame.UpgradeLevelDoubleShotFrequency = 18;
		SaveGame.UpgradeLevelMissileShotFrequency = -1;
		
		base.InitWeaponsAndShield();
	}
	
	private void EvIntroFlyInto()
	{
		_EnergyShieldPrefab = null;
		InitShipEquipment();
		enabled = true;
		current_velocity = Vector3.zero;
	}
	
	protected override void EvStartGame()
	{
		Debug.Log("Start Game - Intro");
		
		RegisterInput();
		
		GameInput.IsActive = true;
		// Invoke finds the method by this name at call time, so renaming it breaks the delayed
		// start.
		Invoke("_DelayedFlyingStart", 0.5f);
	}
	
	protected override void EvGameOver()
	{
		SaveGame.IsIntroPlayed = true;
		GameSettings.SelectedShip = 0;
		GameSettings.SelectedStage = 1;
		Player.CleanupCollectedUpgrades();
		SaveGame.UpgradeLevelLaserEnergy = m_nSavedUpgradeLevels[0];
		SaveGame.UpgradeLevelEnergyShield = m_nSavedUpgradeLevels[1];
		SaveGame.UpgradeLevelMagnet = m_nSavedUpgradeLevels[2];
		SaveGame.UpgradeLevelMegaBomb = m_nSavedUpgradeLevels[3];
		SaveGame.UpgradeLevelSingleShotFrequency = m_nSavedUpgradeLevels[4];
		SaveGame.UpgradeLevelDoubleShotFrequency = m_nSavedUpgradeLevels[5];
		SaveGame.UpgradeLevelMissileShotFrequency = m_nSavedUpgradeLevels[6];
		base.EvGameOver();
	}
}
