/*
 * Mission passed if the player ship takes no damage. Any damage event clears a success flag that
 * starts true, and on stage end or completion EndMission copies that flag into the completion
 * state before the base class saves it.
 */
using UnityEngine;

public class MissionTakeNoDamage : TMission
{
	bool m_bMissionCompleted = true;

	void OnDestroy()
	{
		Player.EventShipTookDamage -= EventShipTookDamage;
		Stage.EventGameCompleted -= EvGameOver;
		Stage.EventGameOver -= EvGameOver;
	}
	
	void EventShipTookDamage()
	{
		m_bMissionCompleted = false;
	}
	
	void EvGameOver()
	{
		EndMission();
	}
	
	public override void StartMission( string strMissionID )
	{
		base.StartMission( strMissionID );
		
		if( !m_bCompleted )
		{
			Player.EventShipTookDamage += EventShipTookDamage;
			Stage.EventGameCompleted += EvGameOver;
			Stage.EventGameOver += EvGameOver;
		}
	}
	
	public override void EndMission()
	{
		m_bCompleted = m_bMissionCompleted;
		
		base.EndMission();
		
		Player.EventShipTookDamage -= EventShipTookDamage;
		Stage.EventGameCompleted -= EvGameOver;
		Stage.EventGameOver -= EvGameOver;
	}
} // End of class MissionTakeNoDamage
