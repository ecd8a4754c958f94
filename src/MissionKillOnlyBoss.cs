/*
 * Mission passed only if no non-Boss enemy is killed before the stage ends. The first such kill
 * records failure and ends the mission at once; otherwise stage end or completion ends it with
 * success.
 */
using UnityEngine;

public class MissionKillOnlyBoss : TMission
{
	bool m_bMissionCompleted = true;

	void OnDestroy()
	{
		Enemy.onKilledEvent -= EvEnemyDestroyed;
		Stage.EventGameCompleted -= EvGameOver;
		Stage.EventGameOver -= EvGameOver;
	}
	
	void EvEnemyDestroyed( Enemy coEnemy )
	{
		if( ! (coEnemy is Boss) )
		{
			m_bMissionCompleted = false;
			
			EndMission();
		}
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
			Enemy.onKilledEvent += EvEnemyDestroyed;
			Stage.EventGameCompleted += EvGameOver;
			Stage.EventGameOver += EvGameOver;
		}
	}
	
	public override void EndMission()
	{
		// Copied before base.EndMission so that the base class saves and reports the tracked
		// outcome.
		m_bCompleted = m_bMissionCompleted;
		
		base.EndMission();
		
		Enemy.onKilledEvent -= EvEnemyDestroyed;
		Stage.EventGameCompleted -= EvGameOver;
		Stage.EventGameOver -= EvGameOver;
	}
} // End of class MissionKillOnlyBoss
