/*
 * Mission passed when the share of the stage's stars that were collected reaches a set percentage.
 * If the mission is not already completed, it subscribes to the stage end events on start, judges
 * the stats once, then unsubscribes through EndMission.
 */
using UnityEngine;

public class MissionCollectStarsPercent : TMission
{
	public int _PercentStarsToComplete = 90;

	public override string Description
	{
		get
		{
			return string.Format( TSingleton<LocalizationManager>.singleton.GetText( _TextDescriptionID ), _PercentStarsToComplete );
		}
	}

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
		
		// With no stars in the stage, the completion flag loaded at start is kept.
		if( Stage.singleton._Stats_StarsTotal > 0 )
		{
			m_bCompleted = Stage.singleton._Stats_StarsCollected >= Stage.singleton._Stats_StarsTotal;
			
			// Floored percentage: for example, 17 of 20 stars gives 85, which fails the default
			// threshold of 90.
			int percent = Mathf.FloorToInt(((float) Stage.singleton._Stats_StarsCollected / (float) Stage.singleton._Stats_StarsTotal) * 100);
			m_bCompleted = percent >= _PercentStarsToComplete;
		}
		
		EndMission();
	}
} // End of class MissionCollectStarsPercent
