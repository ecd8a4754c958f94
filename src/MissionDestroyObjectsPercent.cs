/*
 * Mission passed when the floored percentage of units destroyed reaches _PercentToComplete, judged
 * once when the stage ends or is completed. A first-time pass on a normal stage can also set the
 * review prompt flag.
 */
using UnityEngine;

public class MissionDestroyObjectsPercent : TMission
{	
	public int _PercentToComplete = 90;
	
	public override string Description
	{
		get
		{
			return string.Format( TSingleton<LocalizationManager>.singleton.GetText( _TextDescriptionID ), _PercentToComplete );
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
		// Kept so the review flag is set only on the change from not completed to completed.
		bool bWasCompleted = m_bCompleted;
		
		// For example, 45 of 50 units gives 90, which meets the default of 90.
		int percent = Mathf.FloorToInt(((float) Stage.singleton._Stats_UnitsDestroyed / (float) Stage.singleton._Stats_UnitsTotal) * 100);
		m_bCompleted = percent >= _PercentToComplete;
		
		if( !bWasCompleted && m_bCompleted && GameSettings.IsSelectedNormalStage )
		{
			// uzyskano misje na poziomie normalnym
			// odblokuj dialog z prosba o zostawienie recenzji
			if( GameSettings.SelectedStage == 3 || DialogSelectStage.AskForReviewActivated > 0 )
			{
				DialogSelectStage.AskForReviewActivated = 2;
			}
		}
		
		EndMission();
		
	} // End of EvGameOver()
	
	public override void ForceCompleted()
	{
		base.ForceCompleted();
		
		// With the threshold at zero, any later evaluation in EvGameOver marks the mission
		// completed.
		_PercentToComplete = 0; // misja zostanie teraz zawsze zaliczona
	} // End of ForceComplete()
	
} // End of class MissionDestroyObjectsPercent
