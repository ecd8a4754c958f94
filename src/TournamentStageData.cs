/*
 * Stage entry for tournaments: it unlocks by the number of app friends instead of by progress, can
 * start only while a tournament is running, and tints its two laurel renderers for locked,
 * inactive and active states. Init and CheckUnlocked set the unlock state, the exclamation mark
 * and the timer. UpdateIsTournamentActive polls Tournament and raises EventTournamentChangedState
 * only when the active flag flips.
 */
using System;
using UnityEngine;

[Serializable]
public class TournamentStageData : StageData
{
    public GameObject _PrefabFxUnlocked;
    public Renderer[] _Laury;
    public Color _ColorLaurLocked = Color.white;
    public Color _ColorLaurNotActive = Color.blue;
    public Color _ColorLaurActive = Color.blue;

    bool m_bIsTournamentActive;
    bool m_bIsSelected;
    public TournamentTimer _ProgressTimer;

    public event Action<TournamentStageData> EventTournamentChangedState;

    public override bool CanStartStage
    {
        get { return (m_bUnlocked && m_bIsTournamentActive); }
    }

    public override bool Selected
    {
        get { return _Marker.activeSelf || _LockedSelected.activeSelf; }
        set
        {
            if (Unlocked)
            {
                // A locked-selected icon from before the unlock goes with it.
                _LockedSelected.SetActive(false);
                _Marker.SetActive(value);
                FxSelectedEnabled = value;
            }
            else
            {
                // Locked stages swap the plain locked icon for the locked-selected one.
                _Locked.SetActive(!value);
                _LockedSelected.SetActive(value);
            }

            // Selecting dismisses the exclamation mark and clears its saved flag.
            if (value) 
                ExclamationMarkVisible = false;

            // Remembered so CheckUnlocked can reapply the selection after the unlock state
            // changes.
            m_bIsSelected = value;
        }
    }

    public bool IsTournamentActive
    {
        get { return m_bIsTournamentActive; }
    }

    public override void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
    {
        base.Init(nSelectedStage, coDialog, eStageType);

        // Tournament stages never count as completed and start with both difficulty buttons
        // unpressed. These fields are set directly, so nothing is written to cloud prefs.
        m_bCompleted = false;
        m_bIsTournamentActive = false;
        if (Tournament.singleton)
        {
            m_bIsTournamentActive = Tournament.singleton.getTournamentisActive();
        }
        m_bBtnHardPressed = false;
        m_bBtnInsinePressed = false;

		bool isLoggedIn = false;
		if (IDSocial.singleton != null)
		{
			isLoggedIn = IDSocial.singleton.isLoggedIn();
		}

		// Shown only when tournaments are enabled, the player is signed in and at least three
		// stages are unlocked.
		_Root.gameObject.SetActive(NetConfig.Tournaments && isLoggedIn && coDialog.NumUnlockedStages >= 3);
        
        _Button.Enabled = true;

        CheckUnlocked();
    }

    public void CheckUnlocked()
    {
        // Unlocked when app friends other than the player reach the required count: if 3 are
        // required and the player has 2, the stage stays locked.
        m_bUnlocked = TSingleton<FriendsManager>.singleton.NumAppFriendsNoPlayer >= TSingleton<GlobalGameData>.singleton._NumGCFriendsToUnlock;

        if (m_CODialogSelectStage)
            m_CODialogSelectStage._BtnTournamentLeaderboards.Enabled = m_bUnlocked;

        UpdateLaurColor();

        _BkgLeft.gameObject.SetActive(m_bUnlocked);

        // The saved flag defaults to 1 and is set to 0 after the first showing, so the mark
        // appears once per stage number.
        if (m_bUnlocked && PlayerPrefsWrapper.GetInt("ShowTExcMark_" + m_nStageNumber, 1) == 1)
        {
            CreateExclamationMark(m_CODialogSelectStage._FxStageUnlocked);
            ExclamationMarkVisible = true;
            PlayerPrefsWrapper.SetInt("ShowTExcMark_" + m_nStageNumber, 0);
        }
        _ProgressTimer.Init(this);

        Selected = m_bIsSelected;
    }

    public override void SetProgressUnlockVisible(bool bVisible, float fProgress)
    {
        _ProgressTimer.Visible = bVisible;
        _ProgressTimer.SetProgress(fProgress);
    }

    public void UpdateIsTournamentActive()
    {
        if (Tournament.singleton)
        {
            bool bNewVal = Tournament.singleton.getTournamentisActive();
            if (bNewVal != m_bIsTournamentActive)
            {
                m_bIsTournamentActive = bNewVal;
                UpdateLaurColor();

                if (EventTournamentChangedState != null)
                    EventTournamentChangedState(this);
            }
        }
    }

    /// <summary>
    /// Expects at least two entries in _Laury, and both get the same colour.
    /// </summary>
    void UpdateLaurColor()
    {
        if (m_bUnlocked)
        {
            if (m_bIsTournamentActive)
            {
                Util.SetMaterialColor(_Laury[0].material, _ColorLaurActive);
                Util.SetMaterialColor(_Laury[1].material, _ColorLaurActive);
            }
            else
            {
                Util.SetMaterialColor(_Laury[0].material, _ColorLaurNotActive);
                Util.SetMaterialColor(_Laury[1].material, _ColorLaurNotActive);
            }
        }
        else
        {
            Util.SetMaterialColor(_Laury[0].material, _ColorLaurLocked);
            Util.SetMaterialColor(_Laury[1].material, _ColorLaurLocked);
        }
    }
}
