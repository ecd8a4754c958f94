/*
 * Mission passed when every human in the stage is rescued; the check runs once on stage end or
 * completion, then EndMission saves the result and drops the event subscriptions.
 */
using UnityEngine;

public class MissionSaveAllHumans : TMission
{
	void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameOver;
	}
	


	public override void StartMission( string strMissionID )
	{
		base.StartMission( strMissionID );
		
		if( !m_bCompleted )
		{
			Stage.EventGameOver += EvGameOver;
			Stage.EventGameCompleted += EvGameOver;
		}
	}
	
	public override void EndMission()
	{
		base.EndMission();
		
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameOver;
	}
	
	void EvGameOver() {
		m_bCompleted = Stage.singleton._Stats_HumanRescued == Stage.singleton._Stats_HumansTotal;

		EndMission();
	}
} // End of class MissionSaveAllHumans
