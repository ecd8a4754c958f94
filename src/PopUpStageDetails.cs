/*
 * Drives a stage details popup that shows one of several panels chosen by EPopUpType: the
 * difficulty mover for stage details, or the optional coming-soon, finish-previous-stage, poll and
 * tournament panels. Each panel's end-of-show and end-of-hide callbacks are forwarded as this
 * component's EventEndShowing and EventEndHiding. Show switches panels through their Visible
 * properties and the tournament popup's Show and Hide, while SetVisible calls each panel's
 * SetVisible. Optional panels left unassigned are skipped by Unity's null check.
 */
using UnityEngine;

public class PopUpStageDetails : MonoBehaviour
{
	public DifficultyMover _DifficultyMover;
	public DialogSelectStage _DialogSelectStage;
	public TextMesh _DetailsStageName;
	public TextMesh _DetailsStageScore;
	public string   _BonusStageLocalizationID;
	public string   _StageLocalizationID;
	public DialogFadeInOut _FadeCommingSoon;
	public DialogFadeInOut _FadeFinishPrevStage;
	public DialogFadeInOut _FadePoll;
	public PopUpTournamentsDetails _PopUpTournament;

	public event System.Action EventEndShowing;
	public event System.Action EventEndHiding;
	
	void Awake()
	{
		// Every panel reports to the same two handlers, so listeners learn that some panel
		// finished but not which one.
		_DifficultyMover._EventEndHiding += EvEndHiding;
		_DifficultyMover._EventEndShowing += EvEndShowing;

		if(_FadeCommingSoon)
		{
			_FadeCommingSoon._EvEndHiding += EvEndHiding;
			_FadeCommingSoon._EvEndShowing += EvEndShowing;
		}
		if(_FadeFinishPrevStage)
		{
			_FadeFinishPrevStage._EvEndHiding += EvEndHiding;
			_FadeFinishPrevStage._EvEndShowing += EvEndShowing;
		}
		if(_FadePoll)
		{
			_FadePoll._EvEndHiding += EvEndHiding;
			_FadePoll._EvEndShowing += EvEndShowing;
		}
		if (_PopUpTournament)
		{
			_PopUpTournament._Fade._EvEndHiding += EvEndHiding;
			_PopUpTournament._Fade._EvEndShowing += EvEndShowing;
		}
	}
	
	public void UpdateDetails(StageData   cStageData,
		                      int         nSelectedStageIndex,
		                      GameSettings.EStageType eStageType)
	{
		// Only unlocked stages outside tournaments get their name and score filled in; otherwise
		// the labels keep their previous text.
		if(cStageData.Unlocked == true && eStageType != GameSettings.EStageType.TOURNAMENT)
		{
			_DifficultyMover.Init(cStageData, GameSettings.SelectedDifficulty);
			
			string strTextID = GameSettings.IsSelectedBonusStage ? _BonusStageLocalizationID : _StageLocalizationID;
			_DetailsStageName.text  = TSingleton<LocalizationManager>.singleton.GetText(strTextID) + " " + (nSelectedStageIndex + 1).ToString("D2");
			// The high score key uses the 1-based stage number. A score of 1234 formats as
			// "000001234", and the two inserts turn it into "000 001 234". Scores longer than nine
			// digits are not padded, so the spaces still fall after the third and sixth
			// characters.
			string strScore          = PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.ShortStageNamePrefix + (nSelectedStageIndex + 1) + "_HiS", 0).ToString("D9");
			strScore                 = strScore.Insert(3, " ");
			strScore                 = strScore.Insert(7, " ");
			_DetailsStageScore.text = strScore;
		}
	}	
	
	public void ShowStageDetails(StageData cStageData, int nSelectedStageIndex)
	{
		_DifficultyMover.Visible = true;	
	}
	
	public bool ShowBtnDifficulty(bool bPlaySfx, StageData cStageData)
	{
		return _DifficultyMover.PlayAnimPressNextDifficulty(cStageData, GameSettings.SelectedDifficulty, bPlaySfx);
	}
	
	public bool ShowMedalJustCompleted(StageData cStageData, int nSelectedStageIndex)
	{
		return _DifficultyMover.ShowMedalJustCompleted(cStageData, nSelectedStageIndex);
	}
				
	public void Hide()
	{
		// Only panels that are currently visible are turned off, and the mover's just-completed
		// effect is cleared before the mover hides.
		if(_DifficultyMover.Visible)
		{
			_DifficultyMover.DisableFxJustCompleted();
			_DifficultyMover.Visible = false;
		}
		if(_FadeCommingSoon && _FadeCommingSoon.Visible)
		{
			_FadeCommingSoon.Visible = false;
		}
		if(_FadeFinishPrevStage && _FadeFinishPrevStage.Visible)
		{
			_FadeFinishPrevStage.Visible = false;
		}
		if(_FadePoll && _FadePoll.Visible)
		{
			_FadePoll.Visible = false;
		}
		if (_PopUpTournament)
		{
			_PopUpTournament.Hide();
		}
		
	}
	
	public void Show(StageData cStage, EPopUpType eType)
	{
		// At most one panel matches the type, and NONE hides them all. Leaving stage details also
		// clears the mover's just-completed effect.
		_DifficultyMover.Visible = (eType == EPopUpType.STAGE_DETAILS);
		if(eType != EPopUpType.STAGE_DETAILS)
		{
			_DifficultyMover.DisableFxJustCompleted();
		}
		if(_FadeCommingSoon)
		{
			_FadeCommingSoon.Visible = (eType == EPopUpType.COMMING_SOON);
		}
		if(_FadeFinishPrevStage)
		{
			_FadeFinishPrevStage.Visible = (eType == EPopUpType.UNLOCK_PREV_STAGE);
		}
		if(_FadePoll)
		{
			_FadePoll.Visible = (eType == EPopUpType.POLL);
		}	
		if (_PopUpTournament)
		{
			if(eType == EPopUpType.TOURNAMENT)
			{
				// The as cast passes null when the stage is not tournament data.
				_PopUpTournament.Show(cStage as TournamentStageData);
			}
			else
			{
				_PopUpTournament.Hide();
			}
		}
	}
	
	/// <summary>
	/// Uses the same selection as Show, but goes through each panel's SetVisible method.
	/// </summary>
	public void SetVisible(EPopUpType eType)
	{
		_DifficultyMover.SetVisible(eType == EPopUpType.STAGE_DETAILS);		
		if(eType != EPopUpType.STAGE_DETAILS)
		{
			_DifficultyMover.DisableFxJustCompleted();
		}
		if(_FadeCommingSoon)
		{
			_FadeCommingSoon.SetVisible(eType == EPopUpType.COMMING_SOON);
		}
		if(_FadeFinishPrevStage)
		{
			_FadeFinishPrevStage.SetVisible(eType == EPopUpType.UNLOCK_PREV_STAGE);
		}
		if(_FadePoll)
		{
			_FadePoll.SetVisible(eType == EPopUpType.POLL);
		}
		if (_PopUpTournament)
		{
			_PopUpTournament.SetVisible(eType == EPopUpType.TOURNAMENT);
		}
	}
	
	public void EvEndShowingDetails(StageData cStageData)
	{
		_DifficultyMover.EvEndShowingDetails(cStageData);
	}
	
	private void EvEndShowing()
	{
		if(EventEndShowing != null)
		{
			EventEndShowing();
		}
	}
	private void EvEndHiding()
	{
		if(EventEndHiding != null)
		{
			EventEndHiding();
		}
	}	
	
	/// <summary>
	/// NONE matches no panel, so Show and SetVisible hide every one.
	/// </summary>
	public enum EPopUpType
	{
		NONE,
		STAGE_DETAILS,
		COMMING_SOON,
		UNLOCK_PREV_STAGE,
		POLL,
		TOURNAMENT,
	}	
}
