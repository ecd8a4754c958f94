/*
 * Runs one stage of a shooter. It keeps the score, the lives, a kill combo that pays bonus points
 * at set thresholds, the stage statistics, and the stage state. Awake loads the selected player
 * ship under the game camera, collects the enemies already placed under a "Wave" object, and
 * subscribes to static events from enemies, bonuses, the player and dialogs; OnDestroy and
 * OnDisable remove those subscriptions again. A start event from a dialog counts the stage totals
 * and switches to Game. In that state, Update adds play time, waits until the final boss waves are
 * destroyed, and then completes the stage once the camera reaches the level-end object. Completion
 * and game over both save the star count, send statistics and raise static events for other code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Stage : MonoBehaviour
{
	/// <summary>
	/// isStarted treats both Game and GameCompleted as started, so the delay after completion still
	/// counts as a running stage.
	/// </summary>
	public enum eStageState
	{
		Intro = 0,
		Game,
		Pause,
		GameOver,
		GameCompleted
	}
	
	/// <summary>
	/// DurabitiltyMultiplier picks one of these three by the selected difficulty.
	/// </summary>
	public float _DurabilityMultiplierNormal = 1;
	public float _DurabilityMultiplierHard = 1;
	public float _DurabilityMultiplierInsane = 1;
	public float _BulletsSpeedMultipier = 1;
	public bool _EnableWeapons = true;

	/// <summary>
	/// The bool is true when the change comes through Points and false when it comes through
	/// PointsNoAnim or the distance bonus.
	/// </summary>
	public static System.Action<int, bool> EventPointsChanged;
	public static System.Action<int> EventLivesChanged;
	public static System.Action EventGameOver;
	public static System.Action EventGameCompleted;
	public static System.Action EventStartGame;
	public static System.Action EventQuitGame;
	public static System.Action EventBossDestroyed;
	public static System.Action EventDelayedGameCompletedStarted;
	/// <summary>
	/// Arguments are the current level's lower bound, the combo count, the level's upper bound and
	/// the level index.
	/// </summary>
	public static System.Action<int, int, int, int> EventPornoPointsChanged;
	public static System.Action EventEndlessLap;

	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static Stage singleton = null;

	public Transform _GameCamera = null;
	/// <summary>
	/// Total bonus paid out in proportion to how far the camera has travelled toward LevelEnder; 0
	/// turns the distance bonus off.
	/// </summary>
	public int _DistanceBonusScore = 0;
	/// <summary>
	/// Seconds between reaching the end of the stage and the delayed completion.
	/// </summary>
	public float LevelEnderDelay = 5.0f;
	/// <summary>
	/// A bonus stage completes as soon as the destroyed count reaches the counted unit total,
	/// without needing LevelEnder.
	/// </summary>
	public bool _BonusStage = false;
	
	public static bool _IntroStage = false;
	
	
	public int _Stats_StarsCollected = 0;
	[HideInInspector]
	public int _Stats_ShotsFired = 0;
	[HideInInspector]
	public int _Stats_ShotsMissed = 0;
	public int _Stats_HumanRescued = 0;
	public int _Stats_UnitsDestroyed = 0;
	[HideInInspector]
	public int _Stats_WavesDestroyed = 0;
	public float _Stats_GameTime = 0;
	public int _Stats_UnitsTotal = 0;
	public int _Stats_StarsTotal = 0;
	public int _Stats_HumansTotal = 0;
	public int _Stats_WavesTotal = 0;

	/// <summary>
	/// Every non-null wave here must be destroyed before reaching LevelEnder can complete the
	/// stage; a null or empty array counts as already destroyed.
	/// </summary>
	public Wave[] FinalBossLevelEnder;
	public GameObject LevelEnder = null;

	private int _points = 0;

	/// <summary>
	/// Kills counted toward the combo since the last reset.
	/// </summary>
	private int _porno_points = 0;
	/// <summary>
	/// Sum of the extra points that combo levels have paid out.
	/// </summary>
	private int m_nPornoExtraPoints = 0;
	/// <summary>
	/// Lowest health fraction seen this stage. It starts at 1 and is forced to 0 on game over.
	/// </summary>
	private float m_fMinimalShield01 = 1.0f;

	/// <summary>
	/// Combo thresholds: porno_points_level indexes the lower bound and the next entry is the upper
	/// bound, so level 3 has the range 60..100. Levels 1..10 match the counts 10..1000 enqueued in
	/// AddPornoPoints; the last two entries serve only as upper bounds.
	/// </summary>
	private int[] porno_points_levels = { 0, 10, 30, 60, 100, 150, 210, 250, 300, 500, 1000, 10000, 10000000 };
	private string[] porno_levels_names = { "", "NICE", "GOOD", "GREAT", "EXCELLENT", "WONDERFUL", "SUPERB", "GODLIKE", "FUNKY", "FANTASTIC", "DOMINATING", "EMPTY" };
	/// <summary>
	/// Combo levels that have been reached but not yet paid out, stored as boxed ints in the order
	/// they were reached.
	/// </summary>
	private Queue porno_popup_queue = new Queue();
	
	private int _lifes = 0;
	/// <summary>
	/// Part of the distance bonus already added to the score.
	/// </summary>
	private int m_nCurrentDistanceBonusScore = 0;
	/// <summary>
	/// Enemies currently alive, kept up to date by the spawn and kill handlers.
	/// </summary>
	private List<Enemy> _hostile_list;
	private List<Bonus> _bonus_list;

	public GameObject[] PornoPopups;
	public GameObject PixelGameOver;
	public GameObject PixelStageCompleted;
	public GameObject _SfxPornoPointsLost;

	public bool _Endless = false;
	
	protected eStageState stage_state = eStageState.Intro;
	
	private Vector3 m_vStageStartPosition;
	private float m_fStageDistance;
	/// <summary>
	/// Current combo level. Dequeued levels are at most 10, which keeps the +1 index in
	/// PornoPointsRangeMax valid.
	/// </summary>
	private int porno_points_level;

	public static event System.Action<int, int> EventNumDestroyedObjectsChanged;
	public static System.Action<int> EventAddPoints = null;

	/// <summary>
	/// Latches once the final boss waves are gone, so EventBossDestroyed fires once and Update
	/// moves on to checking LevelEnder.
	/// </summary>
	private bool bossDestroyed = false;

	/// <summary>
	/// Goes through the event with its flag set to true; AddPoints and the combo rewards both use
	/// this setter.
	/// </summary>
	public int Points
	{
		get { return _points; }
		set 
		{ 
			_points = value; 
			if (EventPointsChanged != null )
			{
				EventPointsChanged( Points, true );
			}
		}
	}

	/// <summary>
	/// Writes the same field as Points but raises the event with its flag set to false.
	/// </summary>
	public int PointsNoAnim
	{
		get { return _points; }
		set 
		{ 
			_points = value; 
			if (EventPointsChanged != null )
			{
				EventPointsChanged( Points, false );
			}
		}
	}

	public float MinimalShield01
	{
		get { return m_fMinimalShield01; }
	}

	public int CollectedPornoPoints
	{
		get { return m_nPornoExtraPoints; }
		set { m_nPornoExtraPoints = value; }
	}

	private int PornoPoints
	{
		get { return _porno_points; }
		set { _porno_points = value; }
	}

	private int PornoPointsRangeMin { get { return porno_points_levels[porno_points_level]; } }
	private int PornoPointsRangeMax { get { return porno_points_levels[porno_points_level + 1]; } }

	/// <summary>
	/// The fraction of the stage distance covered, clamped to 0..1, times _DistanceBonusScore,
	/// rounded. Example: start z 0, LevelEnder z 1000, camera z 250 and a bonus of 2000 give 0.25 ×
	/// 2000 = 500. Without a LevelEnder the very large distance keeps the fraction near 0.
	/// </summary>
	public int DistanceBonusScore
	{
		get
		{
			int nBonus = 0;
			if ( m_fStageDistance > 0 )
			{
				float fT = Mathf.Clamp01( ( _GameCamera.position.z - m_vStageStartPosition.z ) / m_fStageDistance );
				nBonus = Mathf.RoundToInt( fT * _DistanceBonusScore );
			}
			return nBonus;
		}
	}
	
	public int Lifes
	{
		get { return _lifes;}
		set { _lifes = value; }
	}

	/// <summary>
	/// Any difficulty outside the three handled cases returns 0.
	/// </summary>
	public float DurabitiltyMultiplier 
	{
		get
		{
			float fRet = 0.0f;
			switch( GameSettings.SelectedDifficulty )
			{
				case EGameDifficulty.Default:
					fRet = _DurabilityMultiplierNormal;
					break;

				case EGameDifficulty.Hard:
					fRet = _DurabilityMultiplierHard;
					break;

				case EGameDifficulty.Insane:
					fRet = _DurabilityMultiplierInsane;
					break;

				default:
					break;
			}

			return fRet;
		}
	}

	private void dupa( bool a, string b )
	{
		print( "a = " + a + " b = " + b );
	}

	/// <summary>
	/// The ship prefab path appends SelectedShip + 1, so ship 0 loads "PlayerShips/PlayerShip1".
	/// The ship is parented to the camera pivot when a GameCamera component exists, and to the
	/// camera transform otherwise.
	/// </summary>
	protected virtual void Awake () 
	{
		singleton = this;

		if( HerokuStatistics.singleton != null )
		{
		}

		// Caps the frame rate at 60 only when no quality setting has been chosen.
		if( QualityManager._Selected == null )
			Application.targetFrameRate = 60;

		GameObject goShipObj = Resources.Load( "PlayerShips/PlayerShip" + ( GameSettings.SelectedShip + 1 ) ) as GameObject;
		GameObject goShipInstance = GameObject.Instantiate( goShipObj ) as GameObject;

		GameCamera gameCamera = _GameCamera.gameObject.GetComponent<GameCamera>();

		if ( gameCamera )
		{
			goShipInstance.transform.parent = gameCamera._Pivot;
		}
		else
		{
			goShipInstance.transform.parent = _GameCamera;
		}

		// Recorded before the camera moves; DistanceBonusScore measures progress along z from
		// here.
		m_vStageStartPosition = _GameCamera.position;
		
		if ( LevelEnder != null )
		{
			m_fStageDistance = LevelEnder.transform.position.z - m_vStageStartPosition.z;
		}
		else
		{
			// The fallback keeps the division in DistanceBonusScore defined when there is no
			// LevelEnder.
			m_fStageDistance = 50000000;
		}

		// Setting the parent keeps the world pose from Instantiate, so the prefab's local pose is
		// copied again to place the ship relative to its new parent.
		goShipInstance.transform.localPosition = goShipObj.transform.localPosition;
		goShipInstance.transform.localRotation = goShipObj.transform.localRotation;

		// Only enemies under a GameObject named "Wave" start in the list; enemies spawned later
		// are added through OnEnemySpawned.
		GameObject goWave = GameObject.Find( "Wave" );
		if ( goWave )
		{
			_hostile_list = new List< Enemy >( goWave.GetComponentsInChildren< Enemy >() );
		}
		else
		{
			_hostile_list = new List< Enemy >();
		}

		_bonus_list = new List< Bonus >();
		
		// These handlers stay subscribed from Awake until OnDestroy, while the ones in OnEnable
		// follow the enabled state.
		BonusStar.EventStarCollected += EvCollectedStar;
		BonusLife.EventLifeCollected += EvCollectedLife;
		Enemy.onSpawnedEvent += this.OnEnemySpawned;
		Enemy.onKilledEvent += this.OnEnemyKilled;
		Player.EventHealthChanged += EvHealthChanged;
		Player.EventShipTookDamage += EvShipTookDamage;
		Bonus.EventCreated += OnBonusSpawned;
		Bonus.EventDestroyed += OnBonusDestroyed;
		DialogQuitStage.EventQuitStage += EvQuitStage;

		gameObject.AddComponent( typeof( GameNews ) );

		Shader.WarmupAllShaders();
	}

	protected virtual void OnDestroy()
	{
		BonusStar.EventStarCollected -= EvCollectedStar;
		BonusLife.EventLifeCollected -= EvCollectedLife;
		Enemy.onSpawnedEvent -= this.OnEnemySpawned;
		Enemy.onKilledEvent -= this.OnEnemyKilled;
		Player.EventHealthChanged -= EvHealthChanged;
		Player.EventShipTookDamage -= EvShipTookDamage;
		Bonus.EventCreated -= OnBonusSpawned;
		Bonus.EventDestroyed -= OnBonusDestroyed;
		DialogQuitStage.EventQuitStage -= EvQuitStage;
	}
	
	/// <summary>
	/// Points goes through its setter so listeners see the reset score. Bullet speed is set to a
	/// fixed 0.75 here.
	/// </summary>
	private void Start()
	{
		Points = 0;
		Lifes = 1;

		Bullet.speedMultiplier = 0.75f;

		m_fMinimalShield01 = 1.0f;

	}
	
	private void OnEnemySpawned( Enemy enemy )
	{
		_hostile_list.Add( enemy );
	}

	/// <summary>
	/// Removes the enemy, counts it unless it opts out of stats, adds its points and advances the
	/// combo, then reports progress and may end a bonus stage.
	/// </summary>
	private void OnEnemyKilled( Enemy enemy )
	{
		_hostile_list.Remove( enemy );

		if ( enemy.ignoreStats == false )
		{
			_Stats_UnitsDestroyed ++;
		}

		AddPoints( enemy.points );
		// Each kill counts toward the combo; a level reached shows its popup at once.
		AddPornoPoints( 1 );
		UsePornoPoints();

		if ( EventNumDestroyedObjectsChanged != null )
		{
			EventNumDestroyedObjectsChanged( _Stats_UnitsDestroyed, _Stats_UnitsTotal );
		}

		// The state check stops a second GameCompleted, which would schedule a second delayed
		// completion.
		if ( _BonusStage && _Stats_UnitsDestroyed >= _Stats_UnitsTotal && stage_state != eStageState.GameCompleted )
		{
			GameCompleted();
		}
	}

	/// <summary> A hit loses the combo. </summary>
	private void EvShipTookDamage()
	{
		ResetPornoPoints( true );
	}

	/// <summary>
	/// Keeps the lowest health seen; it only ever goes down.
	/// </summary>
	private void EvHealthChanged( float fHealth01 )
	{
		m_fMinimalShield01 = Mathf.Clamp01( Mathf.Min( m_fMinimalShield01, fHealth01 ) );
	}

	/// <summary>
	/// Returns a copy, so callers may iterate it while enemies spawn or die.
	/// </summary>
	public Enemy[] GetEnemyUnits()
	{
		return _hostile_list.ToArray();
	}

	/// <summary>
	/// Returns the live list that the spawn and kill handlers change.
	/// </summary>
	public List< Enemy > GetEnemyUnitsList()
	{
		return _hostile_list;
	}
	
	private void OnBonusSpawned( Bonus bonus )
	{
		_bonus_list.Add( bonus );
	}
	
	private void OnBonusDestroyed( Bonus bonus )
	{
		_bonus_list.Remove( bonus );
	}
	
	/// <summary>
	/// Only bonuses of the given type that are inside the camera frustum count.
	/// </summary>
	public bool IsBonusOnScene( eBonusType type )
	{
		foreach ( Bonus bonus in _bonus_list )
		{
			if ( bonus.Type == type &&
				GameCamera.singleton.IsInsideFrustrum( bonus.transform.position, 0, false ) )
			{
				return true;
			}
		}
		return false;
	}

	private void OnEnable()
	{
		Player.EventPlayerDestroyed += onPlayerDestroyed;
		DialogSelectStage.EventStartStage += EvStartGame;
		DialogEquipShip.EventStartStagePressed += EvStartGame;
		DialogQuitStage.EventQuitStage += EvResetPornoPoints;
		DialogQuitStage.EventRestartStage += EvResetPornoPoints;
	}
	
	private void OnDisable()
	{
		Player.EventPlayerDestroyed -= onPlayerDestroyed;
		DialogEquipShip.EventStartStagePressed -= EvStartGame;
		DialogSelectStage.EventStartStage -= EvStartGame;
		DialogQuitStage.EventQuitStage -= EvResetPornoPoints;
		DialogQuitStage.EventRestartStage -= EvResetPornoPoints;
	}

	private void EvResetPornoPoints()
	{
		ResetPornoPoints();
	}

	/// <summary>
	/// The distance bonus updates in every state; the rest runs only while the state is Game.
	/// </summary>
	private void Update()
	{
		if ( _DistanceBonusScore > 0 )
		{
			UpdateDistanceBonus( DistanceBonusScore );
		}

		if ( stage_state == eStageState.Game )
		{
			_Stats_GameTime += Time.deltaTime;
			bool bossCheck = false;

			// Phase one waits for the boss waves and raises EventBossDestroyed once; from the next
			// frame on, phase two watches for the camera to reach LevelEnder.
			if(!bossDestroyed){

				if(FinalBossLevelEnder != null){
					bool bDestroyed = true;
					foreach(Wave wave in FinalBossLevelEnder){
						if(wave != null){
							bDestroyed &= wave.isWaveDestroyed();
						}
					}
					bossCheck = bDestroyed;
				}else{
					bossCheck = true;
				}

				if(bossCheck){
					bossDestroyed = true;

					if(EventBossDestroyed != null){
						EventBossDestroyed();
					}

				}

			}else{
				// LevelEnder must be active in the hierarchy. GameCompleted changes the state, so
				// this check stops once it has fired.
				if ( LevelEnder != null && LevelEnder.activeInHierarchy )
				{
					if ( GameCamera.singleton.Position.z >= LevelEnder.transform.position.z )
					{
						GameCompleted();
					}
				}

			}

		}
	}

	/// <summary>
	/// Adds pending bonus only in steps of at least 100, or once the full bonus is reached.
	/// Example: with 400 already paid, a current bonus of 480 adds nothing; at 500 it adds 100 and
	/// the paid amount becomes 500.
	/// </summary>
	private void UpdateDistanceBonus( int nBonusScore )
	{
		int nPointsToAdd = Mathf.FloorToInt( nBonusScore - m_nCurrentDistanceBonusScore );
		if ( nPointsToAdd >= 100 || nBonusScore >= _DistanceBonusScore )
		{
			nBonusScore =  Mathf.Max( nBonusScore, _DistanceBonusScore );
			// Writes the field directly, so EventAddPoints is not raised for distance points.
			_points += nPointsToAdd;
			if ( EventPointsChanged != null )
			{
				EventPointsChanged( _points, false );
			}
			m_nCurrentDistanceBonusScore += nPointsToAdd;
		}
	}

	/// <summary>
	/// Cancelling the delayed completion means a death during LevelEnderDelay stops the stage from
	/// completing. Game over happens only when the lives reach exactly 0.
	/// </summary>
	private void onPlayerDestroyed()
	{
		CancelInvoke( "_FireDelayedGameCompleted" );
		Lifes--;
		
		if ( EventLivesChanged != null )
		{
			EventLivesChanged( Lifes );
		}
		
		if ( Lifes == 0 )
		{
			EvGameOver();
		}
	}

	/// <summary>
	/// Totals are counted from the scene at the moment play starts, before missions begin and the
	/// state becomes Game.
	/// </summary>
	private void EvStartGame()
	{
		CalculateStatistics();
		TSingleton< MissionsManager >.singleton.StartAllMissions();

		System.GC.Collect();
		
		stage_state = eStageState.Game;

		if ( EventStartGame != null )
		{
			EventStartGame();
		}
	}

	private void EvQuitStage()
	{
		stage_state = eStageState.GameOver;

		if ( EventQuitGame != null )
		{
			EventQuitGame();
		}
	}

	/// <summary>
	/// Unsubscribes itself, so it runs once per subscription and turns the cameras off after the
	/// summary dialog has finished showing.
	/// </summary>
	private void EvHideScene( string sDialogName )
	{
		TDialog dlgSummaryStage = TSingleton< DialogManager >.singleton.GetDialog( "DialogSummaryStage" );
		dlgSummaryStage.EvDialogEndShowing -= EvHideScene;
		
		GameCamera.singleton.EnableCameras( false );
	}

	/// <summary>
	/// ResetPornoPoints acts only in the Game state, so it is called before the state becomes
	/// GameOver in order to clear the combo. Afterwards, EvHideScene is hooked to the summary
	/// dialog.
	/// </summary>
	public virtual void EvGameOver()
	{
		SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		ResetPornoPoints();
		m_fMinimalShield01 = 0;

		SendStatisticsToHeroku( false );

		if ( EventGameOver != null )
		{
			EventGameOver();
		}
		
		FireGameOver();
		
		stage_state = eStageState.GameOver;

		++GameStatistics.StagesFailed;


		TDialog dlgSummaryStage = TSingleton< DialogManager >.singleton.GetDialog( "DialogSummaryStage" );
		dlgSummaryStage.EvDialogEndShowing += EvHideScene;
	}
	
	private void EvEndAnimFlyIntoStage()
	{
		stage_state = eStageState.Game;
	}

	/// <summary>
	/// Invoke finds the method by its name string. The state changes at once, so Update stops
	/// checking while isStarted stays true.
	/// </summary>
	private void GameCompleted ()
	{
		Invoke( "_FireDelayedGameCompleted", LevelEnderDelay ); // give some time for player to see end of the stage

		stage_state = eStageState.GameCompleted;

		if ( EventDelayedGameCompletedStarted != null )
		{
			EventDelayedGameCompletedStarted();
		}
	}

	/// <summary>
	/// Passing the full total meets the completion condition in UpdateDistanceBonus, so any
	/// remaining bonus is paid before completion.
	/// </summary>
	private void _FireDelayedGameCompleted()
	{
		if ( _DistanceBonusScore > 0 )
		{
			UpdateDistanceBonus( _DistanceBonusScore );
		}

		EvGameCompleted();
		
		TDialog dlgSummaryStage = TSingleton< DialogManager >.singleton.GetDialog( "DialogSummaryStage" );
		dlgSummaryStage.EvDialogEndShowing += EvHideScene;
	}
	
	/// <summary>
	/// For a normal stage, the key is the type prefix plus the stage number plus "Status"; for
	/// stage 3 that is prefix + "3Status", set to 2. Ads are enabled only for stage indices above
	/// 0.
	/// </summary>
	private void EvGameCompleted()
	{
		SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		SendStatisticsToHeroku( true );
		
		int nStage = GameSettings.SelectedStage;
		string sPrefix = GameSettings.GetStageStatusPrefix( GameSettings.SelectedStageType );

		IDAdsManager.AdsEnabled = nStage > 0;

		if ( GameSettings.IsSelectedNormalStage )
		{
			PlayerPrefsWrapper.SetIntCloud( sPrefix + nStage + "Status", 2 );
		}

		if ( GameSettings.SelectedDifficulty == EGameDifficulty.Hard )
		{
			PlayerPrefsWrapper.SetIntCloud( sPrefix + nStage + "HardCompleted", 1 );
		}

		if ( EventGameCompleted != null )
		{
			EventGameCompleted();
		}
		
		FireStageCompleted();

		WrecksManager.singleton.onLevelCompleted();


		// Checked before the increment, so ads are skipped only after the first completed stage.
		if( GameStatistics.StagesCompleted < 1 )
			IDAdsManager.SkipAds("StageSelector",1);

		GameStatistics.StagesCompleted ++;
	}

	public void AddPoints( int new_points )
	{
		Points += new_points;

		if( EventAddPoints != null )
			EventAddPoints( new_points );
	}
	
	/// <summary>
	/// The effect is parented to the camera at its local origin so it stays in view.
	/// </summary>
	private void FireStageCompleted()
	{
		GameObject pixelStageCompleted = (GameObject)Instantiate( PixelStageCompleted );
		pixelStageCompleted.transform.parent = GameCamera.singleton.transform;
		pixelStageCompleted.transform.localPosition = Vector3.zero;
	}
	
	private void FireGameOver()
	{
		if ( PixelGameOver )
		{
			GameObject pixelGameOver = (GameObject)Instantiate( PixelGameOver );
			pixelGameOver.transform.parent = GameCamera.singleton.transform;
			pixelGameOver.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Popup indices are combo level minus one.
	/// </summary>
	private void FirePornoPopup( int id )
	{
		GameObject popup = (GameObject)Instantiate( PornoPopups[ id ] );
		popup.transform.parent = GameCamera.singleton.transform;
		popup.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Counts one kill at a time so every threshold crossed is enqueued, even when many are added
	/// at once. Example: count 8 plus 5 passes 10 and enqueues level 1. The level changes only in
	/// UsePornoPoints, so the displayed count is clamped to the current range: at level 0, count 12
	/// shows as 10. Counts above 1000 enqueue nothing more.
	/// </summary>
	public virtual void AddPornoPoints( int new_points )
	{
		for (; new_points > 0; --new_points )
		{
			PornoPoints++;

			switch ( PornoPoints )
			{
			case 10:
				porno_popup_queue.Enqueue( 1 );
                    break;

			case 30:
				porno_popup_queue.Enqueue( 2 );
				break;

			case 60:
				porno_popup_queue.Enqueue( 3 );
				break;

			case 100:
				porno_popup_queue.Enqueue( 4 );
				break;

			case 150:
				porno_popup_queue.Enqueue( 5 );
				break;

			case 210:
				porno_popup_queue.Enqueue( 6 );
    			break;

			case 250:
				porno_popup_queue.Enqueue( 7 );
    			break;

			case 300:
				porno_popup_queue.Enqueue( 8 );
    			break;

			case 500:
				porno_popup_queue.Enqueue( 9 );
				break;

			case 1000:
				porno_popup_queue.Enqueue( 10 );
				break;
			}

			if ( EventPornoPointsChanged != null ) 
			{
				EventPornoPointsChanged( PornoPointsRangeMin, Mathf.Clamp( PornoPoints, PornoPointsRangeMin, PornoPointsRangeMax ), PornoPointsRangeMax, porno_points_level );
			}
		}
	}

	/// <summary>
	/// Pays out one queued level per call; the rest wait for later calls. Example: level 3 adds
	/// 1000 points and shows popup 2. Points go through Points, not AddPoints, so EventAddPoints is
	/// not raised.
	/// </summary>
	public void UsePornoPoints()
	{
		if ( porno_popup_queue.Count == 0 )
		{
			return;
		}

		porno_points_level = (int)porno_popup_queue.Dequeue();
		int nExtraPoints = 0;
		switch ( porno_points_level )
		{
		case 1:
			nExtraPoints = 100;
			FirePornoPopup( 0 );
			break;
		
		case 2:
			nExtraPoints = 500;
			FirePornoPopup( 1 );
			break;
		
		case 3:
			nExtraPoints = 1000;
			FirePornoPopup( 2 );
			break;
		
		case 4:
			nExtraPoints = 2000;
			FirePornoPopup( 3 );
			break;
		
		case 5:
			nExtraPoints = 5000;
			FirePornoPopup( 4 );
			break;
		
		case 6:
			nExtraPoints = 10000;
			FirePornoPopup( 5 );
			break;
		
		case 7:
			nExtraPoints = 20000;
			FirePornoPopup( 6 );
			break;
		
		case 8:
			nExtraPoints = 40000;
			FirePornoPopup( 7 );
			break;
		
		case 9:
			nExtraPoints = 80000;
			FirePornoPopup( 8 );
			break;
		
		case 10:
			nExtraPoints = 160000;
			FirePornoPopup( 9 );
			break;
		}

		Points += nExtraPoints;
		CollectedPornoPoints += nExtraPoints;
		
		if ( EventPornoPointsChanged != null ) 
		{
			EventPornoPointsChanged( PornoPointsRangeMin, PornoPoints, PornoPointsRangeMax, porno_points_level );
		}
	}
	
	/// <summary>
	/// Acts only in the Game state. The loss sound plays only if a level had been reached and the
	/// stage index is above 0. Clearing the queue drops any popups that were still pending.
	/// </summary>
	public virtual void ResetPornoPoints( bool bPlaySfx = false )
	{
		if ( stage_state != eStageState.Game )
		{
			return;
		}
		
		if ( bPlaySfx )
		{
			if( porno_points_level > 0 && GameSettings.SelectedStage > 0 && (stage_state == eStageState.Game) )
				TSingleton< SfxManager >.singleton.Play( _SfxPornoPointsLost );
		}

		PornoPoints = 0;
		porno_points_level = 0;

		if ( EventPornoPointsChanged != null ) 
		{
			EventPornoPointsChanged( PornoPointsRangeMin, PornoPoints, PornoPointsRangeMax, porno_points_level );
		}

		porno_popup_queue.Clear();
	}

	public bool isStarted()
	{
		return stage_state == eStageState.Game || stage_state == eStageState.GameCompleted;
	}

	public bool isGameCompleted()
	{
		return stage_state == eStageState.GameCompleted;
	}

	public bool isGameOver()
	{
		return stage_state == eStageState.GameOver;
	}

	/// <summary>
	/// Wave enemies are counted as EnemiesNo times the prefab's stars, since the prefab's instances
	/// are not in the scene yet. A boss adds its health stars and the stars of its other child
	/// enemies. Example: a wave of 5 enemies with 2 stars each adds 10.
	/// </summary>
	private void CalculateStatistics ()
	{
		Wave [] waves = ( Wave [] )FindObjectsOfType( typeof( Wave ) );
		Enemy [] placedEnemies = ( Enemy [] )FindObjectsOfType( typeof( Enemy ) );
		Human [] humans = ( Human [] )FindObjectsOfType( typeof( Human ) );
		StarsGenerator [] stars = ( StarsGenerator [] )FindObjectsOfType( typeof( StarsGenerator ) );

		_Stats_HumansTotal = 0;
		_Stats_UnitsTotal = 0;
		_Stats_StarsTotal = 0;
		_Stats_WavesTotal = 0;

		for ( int i = 0; i != humans.Length; ++i )
		{
			_Stats_HumansTotal += ( humans[i].ignoreStats ) ? 0 : 1;
		}
		
		for ( int i = 0; i != waves.Length; ++i )
		{
			int nEnemyNum = waves[i].EnemiesNo;
			
			Enemy enemy = waves[i].EnemyPrefab.GetComponent<Enemy>( );

			if ( enemy.ignoreStats == false )
			{
				_Stats_UnitsTotal += nEnemyNum;
			}

			_Stats_StarsTotal += nEnemyNum * enemy.GetStarsNo();
			
			Boss boss = enemy.GetComponent<Boss>();
			if ( boss )
			{
				_Stats_StarsTotal += boss.GetHealthStarsNo();
				Enemy [] enemies = boss.gameObject.GetComponentsInChildren< Enemy >( true );
				
				for ( int j = 0; j != enemies.Length; ++j )
				{
					if( enemies[j] != enemy )
					_Stats_StarsTotal += enemies[j].GetStarsNo();
				}
			}
		}
		
		for ( int i = 0; i != placedEnemies.Length; ++i )
		{
			Enemy enemy = placedEnemies[i].GetComponent<Enemy>();

			// The exact type check leaves subclasses of EnemyBox out. The bonus is randomized
			// before the box's stars are counted.
			if ( enemy.GetType() == typeof( EnemyBox ) )
			{
				EnemyBox box = (EnemyBox) enemy;
				box.RandomizeBonus();
			}
			
			if ( enemy.ignoreStats == false )
			{
				_Stats_UnitsTotal ++;
			}
			_Stats_StarsTotal += enemy.GetStarsNo();
		}
		
		for ( int i = 0; i != stars.Length; ++i )
		{
			_Stats_StarsTotal += stars[i].GetStarsNo();
		}

		_Stats_WavesTotal = waves.Length;
	}

	public void AddExtraStageStars( int num)
	{
		_Stats_StarsTotal += num;
	}
		
	/// <summary>
	/// A Star counts 1, a Star2x counts 5, and the bonus's points are added either way.
	/// </summary>
	private void EvCollectedStar( BonusStar coStar )
	{
		if ( coStar.Type == eBonusType.Star )
		{
			_Stats_StarsCollected ++;
		}
		if ( coStar.Type == eBonusType.Star2x )
		{
			_Stats_StarsCollected += 5;
		}
		AddPoints( coStar.Points );
	}

	private void EvCollectedLife( BonusLife coBonus )
	{
		Lifes += coBonus.Lifes;
	}

	/// <summary>
	/// Only positive stats are added, under the keys SC, HR, UD and GT, with the game time rounded
	/// to whole seconds. A failed stage adds "PL_S" plus the stage number, such as "PL_S4", set to
	/// "1". The table is sent as JSON only when the statistics singleton exists.
	/// </summary>
	private void SendStatisticsToHeroku( bool levelComplete )
	{
		Hashtable stats = new Hashtable();
		
		if ( _Stats_StarsCollected > 0 )
		{
			stats.Add( "SC", _Stats_StarsCollected.ToString() );
		}

		if ( _Stats_HumanRescued > 0 )
		{
			stats.Add( "HR", _Stats_HumanRescued.ToString() );
		}
		
		if ( _Stats_UnitsDestroyed > 0 )
		{
			stats.Add( "UD", _Stats_UnitsDestroyed.ToString() );
		}
		
		if ( _Stats_GameTime > 0 )
		{
			stats.Add( "GT", Mathf.RoundToInt( _Stats_GameTime ).ToString() );
		}

		if(levelComplete)
		{
		}
		else
		{
			stats.Add( "PL_S"+GameSettings.SelectedStage, "1" );
		}

		if ( HerokuStatistics.singleton != null )
		{
			HerokuStatistics.singleton.SendStats( Prime31.Json.encode( stats ) );
		}
	}

	/// <summary>
	/// Indexes the names array directly by level.
	/// </summary>
	public string getPornoName( int level )
	{
		
		return porno_levels_names[ level ];

	}

	/// <summary>
	/// Unity calls this with true when the app pauses, and the collected star count is saved then.
	/// </summary>
	public void OnApplicationPause( bool bPause )
	{
		if ( bPause )
		{
			SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		}
	}
			
	/// <summary>
	/// Runs from the component's context menu in the editor for each of the three difficulties.
	/// </summary>
	[ContextMenu( "Debug Stars Num" )]
	private void DebugStatistics()
	{
		DebugDifficultyMode( EGameDifficulty.Default );
		DebugDifficultyMode( EGameDifficulty.Hard );
		DebugDifficultyMode( EGameDifficulty.Insane );

	}

	/// <summary>
	/// Mirrors CalculateStatistics but applies the difficulty's star multiplier and, for bosses,
	/// its durability multiplier. Box stars are tallied separately, once per box whose bonus list
	/// holds a Star slot, and nothing is randomized.
	/// </summary>
	private void DebugDifficultyMode( EGameDifficulty mode )
	{
		Wave [] waves = ( Wave [] )FindObjectsOfType( typeof( Wave ) );
		Enemy [] placedEnemies = ( Enemy [] )FindObjectsOfType( typeof( Enemy ) );
		Human [] humans = ( Human [] )FindObjectsOfType( typeof( Human ) );
		StarsGenerator [] stars = ( StarsGenerator [] )FindObjectsOfType( typeof( StarsGenerator ) );
		GlobalGameData ggd = ( GlobalGameData ) FindObjectOfType( typeof( GlobalGameData ) );
		DifficultyLevel level = ggd.GetDifficultyLevel( mode );

		int nHumanum = 0;

		int nUnitsTotalNum = 0;
		int nStarTotalNum = 0;
		int nStarOnEnemyTotal = 0;
		float fBonusStarMultiplier = level.starsMultiplier;
		float fBossDurabilityMultiplier = 1;
		switch ( mode )
		{
			case EGameDifficulty.Default:
				fBossDurabilityMultiplier = _DurabilityMultiplierNormal;
				break;
				
			case EGameDifficulty.Hard:
				fBossDurabilityMultiplier = _DurabilityMultiplierHard;
				break;
						
			case EGameDifficulty.Insane:
				fBossDurabilityMultiplier = _DurabilityMultiplierInsane;
				break;
		}
			
		for ( int i = 0; i != humans.Length; ++i )
		{
			nHumanum += ( humans[i].ignoreStats ) ? 0 : 1;
		}
		
		for ( int i = 0; i != waves.Length; ++i )
		{
			int nEnemyNum = waves[i].EnemiesNo;
			
			Enemy enemy = waves[i].EnemyPrefab.GetComponent<Enemy>( );

			if ( enemy.ignoreStats == false )
			{
				nUnitsTotalNum += nEnemyNum;
			}

			nStarTotalNum += nEnemyNum * enemy.DebugGetStarsNo( fBonusStarMultiplier );
			
			Boss boss = enemy.GetComponent<Boss>();
			if ( boss )
			{
				nStarTotalNum += boss.DebugGetHealthStarsNo( fBossDurabilityMultiplier );
				Enemy [] enemies = boss.gameObject.GetComponentsInChildren< Enemy >( true );
				
				for ( int j = 0; j != enemies.Length; ++j )
				{
					if( enemies[j] != enemy )
					nStarTotalNum += enemies[j].DebugGetStarsNo( fBonusStarMultiplier );
				}
			}
		}
		
		for ( int i = 0; i != placedEnemies.Length; ++i )
		{
			Enemy enemy = placedEnemies[i].GetComponent<Enemy>();
			
			if ( enemy.ignoreStats == false )
			{
				nUnitsTotalNum ++;
			}

			if ( enemy.GetType() == typeof( EnemyBox ) )
			{
				EnemyBox box = (EnemyBox) enemy;

				foreach ( EnemyBox.BonusSlot slot in box.bonusList )
				{
					if ( slot.bonusType == eBonusType.Star )
					{
						nStarOnEnemyTotal += box.DebugGetStarsNo( fBonusStarMultiplier );
						break;
					}
				}
			}
			else
			{
				nStarTotalNum += enemy.DebugGetStarsNo( fBonusStarMultiplier );
			}
		}
		
		for ( int i = 0; i != stars.Length; ++i )
		{
			nStarTotalNum += stars[i].DebugGetStarsNo( fBonusStarMultiplier );
		}
	}

	/// <summary>
	/// Raises EventEndlessLap only on endless stages.
	/// </summary>
	public void EndlessLoop()
	{
		if(_Endless && EventEndlessLap != null)
			EventEndlessLap();
	}
}
