/*
 * Singleton that instantiates and tracks the mission objects for the selected stage.
 * StartAllMissions picks a per-stage prefab list by stage type, clones each prefab under this
 * object and starts it with an ID built by GetNameForMission, which is also the saved-progress
 * key. The resulting _Missions array feeds the completion queries and the multiplier, while
 * GetMissionsCompletedNum counts progress stored under those keys across stages.
 */
using UnityEngine;

public class MissionsManager : TSingleton<MissionsManager> {
	
	[System.Serializable]
	public class LevelMissionsContainer
	{
		public TMission[] _Missions;
	} // End of class LevelMissionsContainer
	

	
	public TMission[] _Missions;
	

	public LevelMissionsContainer[] _GameMissions;
	public LevelMissionsContainer[] _BonusMissions;


	/// <summary>
	/// The key is a prefix followed by the stage, the mission index and the numeric difficulty. For
	/// example, stage 2, mission 1 on a normal stage gives "MIS_2_1_" plus (int)difficulty; bonus
	/// stages use MIS_B and tournaments MIS_T, and unknown types log an error and fall back to the
	/// normal prefix.
	/// </summary>
	public static string GetNameForMission(int stage, int mission, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType)
	{
		switch( eStageType )
		{
			case GameSettings.EStageType.BONUS:
				return "MIS_B" + stage + "_" + mission + "_" + (int) eDifficulty;
			
			case GameSettings.EStageType.NORMAL:
				return "MIS_" + stage + "_" + mission + "_" + (int) eDifficulty;
			
			case GameSettings.EStageType.TOURNAMENT:
				return "MIS_T" + stage + "_" + mission + "_" + (int) eDifficulty;
				
			default:
				Debug.LogError( "MissionsManager -> GetNameForMission -> Nieznany Typ! Uzupelnic!" );
				return "MIS_" + stage + "_" + mission + "_" + (int) eDifficulty;
		}
	} // End of GetNameForMission
	

	
	
	public void StartAllMissions()
	{
		// SelectedStage is 1-based; the index is clamped so that normal stages use entries 0–8 and
		// bonus stages entries 0–1 of their arrays.
		int idx = GameSettings.SelectedStage - 1;
		
		switch( GameSettings.SelectedStageType )
		{
			case GameSettings.EStageType.NORMAL:
				idx = Mathf.Clamp( idx, 0, 8 );
				
				StartAllMissions( _GameMissions[ idx ] );
			break;
			
			case GameSettings.EStageType.BONUS:
				idx = Mathf.Clamp( idx, 0, 1 );
				
				StartAllMissions( _BonusMissions[ idx ] );
			break;
			
			case GameSettings.EStageType.TOURNAMENT:
				// Tournament stages run no missions, so the array is emptied and loops over it run
				// zero times.
				_Missions = new TMission[ 0 ];
			break;
		}
	} // End of StartAllMissions()
	
	private void StartAllMissions( LevelMissionsContainer missions_container )
	{	
		// A slot stays null when its cloned prefab has no TMission component.
		_Missions = new TMission[ missions_container._Missions.Length ];
		
		for( int i = 0; i < missions_container._Missions.Length; i++ ) 
		{
			GameObject go = (GameObject)GameObject.Instantiate(missions_container._Missions[i].gameObject);
			go.transform.parent = transform;
			
			
			TMission coMission = go.GetComponent<TMission>();
			if( coMission != null )
			{
				// The mission index is the loop position, so prefab order in the container fixes
				// each mission's saved key.
				coMission.StartMission( MissionsManager.GetNameForMission( GameSettings.SelectedStage, i, GameSettings.SelectedDifficulty, GameSettings.SelectedStageType )  );
				
				_Missions[i] = coMission;
			}
			else 
			{
				Debug.LogError( "To nie jest misja!!!" );
			}
			
		} // End of foreach LevelMissionsContainer
		
	} // End of StartAllMissions
	
	/// <summary>
	/// Counts completed missions among the current ones, so the result ranges from 0 to
	/// _Missions.Length.
	/// </summary>
	public int GetMultiplier()
	{
		int nMultiplier = 0;
		for( int i = 0; i < _Missions.Length; i++ )
		{
			if( _Missions[i].Completed )
				nMultiplier++;
		}
		
		return nMultiplier;
	}
	
	/// <summary>
	/// Unlike StartAllMissions, this method does not clamp the index, and it returns null for
	/// tournaments.
	/// </summary>
	public LevelMissionsContainer GetMissionsContainer( int idx, GameSettings.EStageType eStageType )
	{
		// idx zaczyna sie od 0!!!!
		switch( eStageType )
		{
			case GameSettings.EStageType.BONUS: return _BonusMissions[ idx ];
			case GameSettings.EStageType.NORMAL: return _GameMissions[ idx ];
			case GameSettings.EStageType.TOURNAMENT: return null;
		}
		
		Debug.LogError( "LevelMissionsContainer -> GetMissionsContainer -> Nieznany Typ! Uzupelnic!" );
		return _GameMissions[ idx ];
	}

	[ContextMenu("Find All Missions")]
	public void FindAllMissions()
	{
		_Missions = gameObject.GetComponentsInChildren<TMission>();
	} // End of FindAllMissions()
	
	public void CompleteAllMissions()
	{
		for( int i = 0; i < _Missions.Length; i++ )
		{
			// Only missions not yet completed are forced, so completed ones do not raise the
			// completion event again.
			if( !_Missions[i].Completed )
			{
				_Missions[i].ForceCompleted();
			}
		}
	} // End of CompleteAllMissions
	
	public int GetMissionsCompletedNum()
	{
		int nMissionsCompleted = 0;
		// Covers stages 1 to TOTAL_NUM_STAGES, with mission indices taken from the current
		// _Missions length and three difficulties each. Mathf.Min caps each stored value, so both
		// 1 (earned) and 2 (just earned) count once.
		for( int i = 1; i<=GlobalGameData.TOTAL_NUM_STAGES; i++ )
		{
			for (int j = 0; j < _Missions.Length; j++ )
			{
				// ten typ gry 
				nMissionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetIntCloud( GetNameForMission(i, j, 0, GameSettings.EStageType.NORMAL ), 0 ));
				nMissionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetIntCloud( GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL ), 0 ));
				nMissionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetIntCloud( GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL ), 0 ));
					
					
			}
		} // End for (int i = 1; i<=GlobalGameData.TOTAL_NUM_STAGES; i++ )
		
		for( int i = 1; i<1; i++ )
		{
			for (int j = 0; j < _Missions.Length; j++ )
			{
				// ten typ gry 
				nMissionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetIntCloud( GetNameForMission(i, j, 0, GameSettings.EStageType.BONUS ), 0 ));
				nMissionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetIntCloud( GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.BONUS ), 0 ));
				nMissionsCompleted += Mathf.Min(1, PlayerPrefsWrapper.GetIntCloud( GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.BONUS ), 0 ));
			}
		}
		

		return nMissionsCompleted;
	} // End of GetMissionsCompletedNum()
	
	public bool AllMissionCompleted
	{
		get
		{
			// Returns true for an empty array, for example on tournament stages.
			for( int i = 0; i < _Missions.Length; i++ )
			{
				if( !_Missions[i].Completed )
					return false;
			}
			
			return true;
		}
	} // End of AllMissionCompleted
	
} // End of class MissionsManager
