/*
 * Drives one normal stage's entry on the stage-select screen: lock state, selection marker, medal
 * rows per difficulty and an optional poll-progress ring. Init reads the stage status and each
 * mission's per-difficulty result from saved preferences, paints medals on or off, and turns
 * just-earned results into plain earned ones in the cloud store. Later calls such as
 * SetJustUnlocked, ClearJustCompleted and SetProgressUnlockVisible update the same visuals as the
 * dialog reveals new progress. A status of 0 means locked, any non-zero value means unlocked, and
 * 2 means completed.
 */
using UnityEngine;

[System.Serializable]
public class NormalStageData : StageData
{
	public int _MedalsToUnlock;
	
	public TextMesh _StageName;
	
	public Renderer[] _MedalsDefault;
	public GameObject _MedalsHardRoot;
	public Renderer[] _MedalsHard;
	
	public GameObject _MedalsInsineRoot;
	public Renderer[] _MedalsInsine;
	
	public int _NumVotesToUnlock;
	public GameObject _ProgressRoot;
	public Renderer _ProgressRing;
	public TextMesh _ProgressPercent;
	public GameObject _MarkerProgress;

	public bool _CommingSoon;
	public Color _ProgressTextSelectedColor = Color.white;
	public Color _ProgressTextNotSelectedColor = Color.white;
	
	public override bool Selected
	{
		get
		{
			return _Marker.activeSelf || _LockedSelected.activeSelf;
		}
		
		set
		{
			// Unlocked stages toggle the marker and its effect. Locked stages with a visible
			// progress ring tint the percent text and the optional marker; other locked stages
			// swap the lock icon for its selected version.
			if( Unlocked )
			{
				_Marker.SetActive( value );
				FxSelectedEnabled = value;
			}
			else
			{
				if( _ProgressRoot != null && _ProgressRoot.activeSelf)
				{
					if( _MarkerProgress != null )
					{
						_MarkerProgress.SetActive( value );
						_ProgressPercent.color = value ? _ProgressTextSelectedColor : _ProgressTextNotSelectedColor;
					}
					else
						_ProgressPercent.color = value ? _ProgressTextSelectedColor : _ProgressTextNotSelectedColor;
				}
				else
				{
					_LockedSelected.SetActive( value );
					_Locked.SetActive( !value );
				}
			}
		}
	}

	public override bool IconLockedVisible
	{
		get
		{
			return base.IconLockedVisible;
		}
		
		set 
		{
			base.IconLockedVisible = value;
			// The stage name is hidden whenever the lock icon is shown.
			_StageName.gameObject.SetActive( !value );
		}
	}
	
	
	public override bool IsUnlockedByPoll
	{
		get
		{
			// potrzebny jest GUI ramki z ankieta jezeli iloscglosow jest za mala
			return _ProgressRoot != null;
		}
	}
	
	public override int NumMedalsToUnlock { get { return _MedalsToUnlock; } }
	
	public override int NumVotesToUnlock { get { return _NumVotesToUnlock; } }
	
	public override bool SufficientNumVotes 
	{
		get 
		{
			int nPoll = 0;
			// Stored as a string per stage with a default of "1"; an unparsable value leaves nPoll
			// at 0, so for example "abc" fails any positive vote requirement.
			int.TryParse( PlayerPrefsWrapper.GetString( "poll_level" + m_nStageNumber, "1" ), out nPoll );
			
			return nPoll >= NumVotesToUnlock;
		}
	}
	
	public override void Init( int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType )
	{
		base.Init( nSelectedStage, coDialog, eStageType );
		
		m_bCompleted = PlayerPrefsWrapper.GetIntCloud( m_sStageStatusKey, 0 ) == 2;
		m_bUnlocked = PlayerPrefsWrapper.GetIntCloud( m_sStageStatusKey, 0 ) != 0;
		
		m_bBtnHardPressed = PlayerPrefsWrapper.GetIntCloud( "Btn_Hard_St" + m_sStageStatusKey, 0 ) == 1;
		m_bBtnInsinePressed = PlayerPrefsWrapper.GetIntCloud( "Btn_Insine_St" + m_sStageStatusKey, 0 ) == 1;
		
		// Four missions per stage, so the medal arrays and the dialog's material arrays must hold
		// at least four entries.
		for( int i = 0; i < 4; i++ )
		{	
			// nGameDifficulty = {0=Default, 1=Hard, 2=Insane}
			
			_MissionsComplete[ i, 0 ] = PlayerPrefsWrapper.GetInt( MissionsManager.GetNameForMission( nSelectedStage, i, EGameDifficulty.Default, eStageType ), 0 );
			_MissionsComplete[ i, 1 ] = PlayerPrefsWrapper.GetInt( MissionsManager.GetNameForMission( nSelectedStage, i, EGameDifficulty.Hard, eStageType ), 0 );
			_MissionsComplete[ i, 2 ] = PlayerPrefsWrapper.GetInt( MissionsManager.GetNameForMission( nSelectedStage, i, EGameDifficulty.Insane, eStageType ), 0 );
			
			// Only a stored 1 turns a medal on here; a just-earned value of 2 stays off so that
			// ClearJustCompleted can reveal it later.
			_MedalsDefault[ i ].material = _MissionsComplete[ i, 0 ] == 1 ? coDialog._MaterialMedalsOn[ i ] : coDialog._MaterialMedalsOff[ i ];
			_MedalsHard[ i ].material = _MissionsComplete[ i, 1 ] == 1 ? coDialog._MaterialMedalsOn[ i ] : coDialog._MaterialMedalsOff[ i ];
			_MedalsInsine[ i ].material = _MissionsComplete[ i, 2 ] == 1 ? coDialog._MaterialMedalsOn[ i ] : coDialog._MaterialMedalsOff[ i ];
			
			for( int j = 0; j < 3; j++ )
			{
				if( _MissionsComplete[ i, j ] == 2 )
				{
					// The saved value becomes 1 so the just-earned state is shown only once, while
					// the in-memory 2 remains for ClearJustCompleted.
					PlayerPrefsWrapper.SetIntCloud( MissionsManager.GetNameForMission( m_nStageNumber, i, (EGameDifficulty) j, eStageType ), 1 );
				}
			}
		} // End of for i
		
		// A harder row stays hidden while the easier difficulty has a just-completed mission,
		// until ShowSmallMedalsRows reveals it.
		_MedalsHardRoot.SetActive( HardUnlocked && !IsMissionJustCompleted( EGameDifficulty.Default ) );
		_MedalsInsineRoot.SetActive( InsineUnlocked  && !IsMissionJustCompleted( EGameDifficulty.Hard ) );
			
		// Unlock-all overrides the saved status only after the medals are read, so the medals
		// still reflect real progress.
		if( GameSettings.UnlockAll )
		{
			m_bUnlocked = true;
			m_bCompleted = true;
		}
		
		if( m_bUnlocked )
		{
			if( _Line )
			{
				Util.SetMaterialColor( _Line.material, coDialog._ColorStageUnlocked );
			}
		}
		else
		{
			_MedalsDefault[ 0 ].transform.parent.gameObject.SetActive( false );
			
			if( _Line )
			{
				Util.SetMaterialColor( _Line.material, coDialog._ColorStageLocked );
			}
			
			// Locked stages lose their touch-down object; SetJustUnlocked puts m_GOBtnOnTouchDown
			// back.
			_Button._GameObjectOnTouchDown = null;
			
		} // end if _bUnlocked
		
		_Button.Enabled = true;
		
		if( _ProgressRoot )
			_ProgressRoot.SetActive( false );
		
		_Locked.SetActive( !m_bUnlocked);
		
		_BkgLeft.gameObject.SetActive( m_bUnlocked );
		_StageName.gameObject.SetActive( m_bUnlocked );
		
	} // End of Init()
	
	public override void SetJustUnlocked()
	{
		// Unlocks the stage in memory and saves status 1, showing the exclamation mark and the
		// medals but keeping the stage name hidden.
		m_bUnlocked = true;
		JustUnlocked = true;
		ExclamationMarkVisible = true;
		
		_MedalsDefault[ 0 ].transform.parent.gameObject.SetActive( true );
		
		_Button._GameObjectOnTouchDown = m_GOBtnOnTouchDown;
		
		if( _Line )
		{
			Util.SetMaterialColor( _Line.material, m_CODialogSelectStage._ColorStageUnlocked );
		}
		
		if( !_ProgressRoot )
		{
			_Locked.SetActive( true );
		}
		else
		{
			// With a progress ring present, the lock icon shows only while the ring is hidden.
			_Locked.SetActive( !_ProgressRoot.activeSelf );
		}
		
		
		_BkgLeft.gameObject.SetActive( m_bUnlocked );
		_StageName.gameObject.SetActive( false );
		
		PlayerPrefsWrapper.SetIntCloud( m_sStageStatusKey, 1 );
	} // End of SetJustUnlocked
	
	public override void SetUnlocked( bool bUnlocked, Color vNotSelected, Color vSelected )
	{
		base.SetUnlocked( bUnlocked, vNotSelected, vSelected );
		
		if( bUnlocked )
		{
			_StageName.color = vSelected;
		}
		else
		{
			_StageName.color = vNotSelected;
		}
	} // End of SetUnlocked()
	
	public override void ShowSmallMedalsRows()
	{
		_MedalsHardRoot.SetActive( HardUnlocked );
		_MedalsInsineRoot.SetActive( InsineUnlocked );
	}
	
	public override void ClearJustCompleted( int nMissionIndex, EGameDifficulty eDifficulty )
	{
		// Acts only on a just-completed result, turning it into a plain earned one and lighting
		// that medal; any other value is ignored.
		if( _MissionsComplete[ nMissionIndex, (int) eDifficulty ] == 2 )
		{
			_MissionsComplete[ nMissionIndex, (int) eDifficulty ] = 1;
			
			switch( eDifficulty )
			{
				case EGameDifficulty.Default:
					_MedalsDefault[ nMissionIndex ].gameObject.SetActive( true );
					_MedalsDefault[ nMissionIndex ].material = m_CODialogSelectStage._MaterialMedalsOn[ nMissionIndex ];
				break;
					
				case EGameDifficulty.Hard:
					_MedalsHard[ nMissionIndex ].gameObject.SetActive( true );
					_MedalsHard[ nMissionIndex ].material = m_CODialogSelectStage._MaterialMedalsOn[ nMissionIndex ];
				break;
					
				case EGameDifficulty.Insane:
					_MedalsInsine[ nMissionIndex ].gameObject.SetActive( true );
					_MedalsInsine[ nMissionIndex ].material = m_CODialogSelectStage._MaterialMedalsOn[ nMissionIndex ];
				break;
			} // End of switch
		}
	} // End of ClearJustCompleted()
	
	public override void SetProgressUnlockVisible( bool bVisible, float fProgress )
	{
		if( _ProgressRoot )
			_ProgressRoot.SetActive( bVisible );
		
		if( bVisible )
		{
			_Locked.SetActive( false );
			_LockedSelected.SetActive( false );
			
			if( _ProgressRing )
				_ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( -0.5f + fProgress, 0  ) );
			
			if( _ProgressPercent )
				_ProgressPercent.text = Mathf.FloorToInt( fProgress * 100.0f ).ToString() + "%";
		}
		else
		{
			// Re-applies the stored selection to restore the lock icons hidden above.
			Selected = m_bSelected;
		}
	} // End of SetProgressUnlockVisible()
	
} // End of class NormalStageData
