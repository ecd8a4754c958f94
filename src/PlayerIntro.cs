using UnityEngine;


public class PlayerIntro : Player
{
	protected override void Awake()
	{
		base.Awake();
		
		Intro.EventIntroFlyInto += EvIntroFlyInto;
		
		m_fFlyingIntoOffset = 0.0f;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Intro.EventIntroFlyInto -= EvIntroFlyInto;
	}
	
	protected override void InitShipEquipment()
	{
		SaveGame.UpgradeLevelLaserEnergy = 0;
		SaveGame.UpgradeLevelEnergyShield = 0;
		SaveGame.UpgradeLevelMagnet = 15;
		SaveGame.UpgradeLevelMegaBomb = 0;
		
		base.InitShipEquipment();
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
		Invoke("_DelayedFlyingStart", 0.5f);
	}
	
	protected override void EvGameOver()
	{
		SaveGame.IsIntroPlayed = true;
		GameSettings.SelectedShip = 0;
		GameSettings.SelectedStage = 1;
		Player.CleanupCollectedUpgrades();
		base.EvGameOver();
	}
}
