/*
 * Holds one stage-selector entry's state: its scene objects, lock and selection flags, and a 4×3
 * mission completion grid indexed by mission and difficulty. Init must run first, since it sets
 * the stage number, the stage type and the key prefix that the persisted button and
 * exclamation-mark flags use. Virtual members give neutral defaults that subclasses override. The
 * exclamation mark and the just-unlocked effect are instantiated from prefabs next to the button
 * and kept in fields, so later calls can toggle or replace them.
 */
using System;
using UnityEngine;


[Serializable]
public class StageData
{
    public enum EStageStatus { HIDE, UNLOCKED, COMPLETED };

    /// <summary>
    /// One-based stage number; SelectedStageIndex subtracts one from it.
    /// </summary>
    protected int m_nStageNumber = 1;
    /// <summary>
    /// Suffix for the cloud-saved button keys; Init rebuilds it as the stage-type prefix plus the
    /// stage number plus "Status".
    /// </summary>
    protected string m_sStageStatusKey = "1";
    [HideInInspector]
    public int[,] _MissionsComplete = new int[4, 3];
    public Transform _Root;
    public Renderer _BkgLeft;
    public TButton _Button;
    public GameObject _Locked;
    public GameObject _LockedSelected;
    public Renderer _Line;
    public GameObject _Marker;
    public GameObject _FxSelected;

    protected GameObject m_GOExclamationMark;
    protected GameObject m_GOJustUnlockedFx;
	protected bool m_bCompleted;
    protected bool m_bUnlocked;
    protected bool m_bJustUnlocked;
    protected bool m_bSelected;
    protected bool m_bBtnHardPressed;
    protected bool m_bBtnInsinePressed;
    protected bool m_bExclamationMarkVisible;
    protected GameSettings.EStageType m_eStageType;
    protected DialogSelectStage m_CODialogSelectStage;
    protected GameObject m_GOBtnOnTouchDown;

    public virtual bool CanStartStage
    {
        // Reads the stored flag directly, so unlike Unlocked it is not affected by
        // GameSettings.UnlockAll.
        get { return m_bUnlocked; }
    }

    public bool Completed
	{
		get { return m_bCompleted; }
		set { m_bCompleted = value; }
	}

    public virtual bool Selected
    {
        // Counts as selected when either the marker or the locked-selected icon is active; the
        // setter does nothing while the stage is locked.
        get { return _Marker.activeSelf || _LockedSelected.activeSelf; }
        set
        {
            if (Unlocked)
            {
                _Marker.SetActive(value);
                FxSelectedEnabled = value;
            }
        }
    }

    public bool FxSelectedEnabled
    {
        set
        {
            // Every particle system under _FxSelected is started or stopped together.
            ParticleSystem[] aFxParticleSystem = _FxSelected.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < aFxParticleSystem.Length; i++)
            {
                if (value)
                {
                    aFxParticleSystem[i].Play();
                }
                else
                {
                    aFxParticleSystem[i].Stop();
                }
            }
        }
    }

    public bool Unlocked
    {
        // GameSettings.UnlockAll makes every stage report unlocked without changing the stored
        // flag.
        get { return (GameSettings.UnlockAll) ? true : m_bUnlocked; }
        set { m_bUnlocked = value; }
    }

    public bool JustUnlocked
    {
        get { return m_bJustUnlocked; }
        set { m_bJustUnlocked = value; }
    }

    public bool AllMissionsCompleted(EGameDifficulty eDifficulty)
    {
        // True only when all four missions in the difficulty's column are nonzero.
        for (int j = 0; j < 4; j++)
        {
            if (_MissionsComplete[j, (int)eDifficulty] == 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Hard opens once every Default mission is done, and the next tier opens once every Hard
    /// mission is done.
    /// </summary>
    public bool HardUnlocked
    {
        get { return AllMissionsCompleted(EGameDifficulty.Default); }
    }

    public bool InsineUnlocked
    {
        get { return AllMissionsCompleted(EGameDifficulty.Hard); }
    }


    public bool BtnHardPressed
    {
        get { return m_bBtnHardPressed; }
        set
        {
            m_bBtnHardPressed = value;
            // Persisted under "Btn_Hard_St" plus the status key, so the saved entry depends on
            // Init having set that key.
            PlayerPrefsWrapper.SetIntCloud("Btn_Hard_St" + m_sStageStatusKey, (value) ? 1 : 0);
        }
    }

    public bool BtnInsinePressed
    {
        get { return m_bBtnInsinePressed; }
        set
        {
            m_bBtnInsinePressed = value;
            PlayerPrefsWrapper.SetIntCloud("Btn_Insine_St" + m_sStageStatusKey, (value) ? 1 : 0);
        }
    }


    public virtual bool IconLockedVisible
    {
        get { return _Locked.activeSelf; }
        set { _Locked.SetActive(value); }
    }

    /// <summary>
    /// Creates the mark on first use at the button position, offset by the prefab's own position,
    /// and parents it to the button. Later calls reuse that mark and ignore goPrefab.
    /// </summary>
    public void SetMarkerUnlockedVisible(bool bVisible, GameObject goPrefab)
    {
        if (!m_GOExclamationMark)
        {
            m_GOExclamationMark = UnityEngine.Object.Instantiate(goPrefab, _Button.transform.position + goPrefab.transform.position, Quaternion.identity) as GameObject;
            m_GOExclamationMark.transform.parent = _Button.transform;
        }

        m_GOExclamationMark.SetActive(bVisible);
    }

    public bool GetMarkerUnlockedVisible()
    {
        if (!m_GOExclamationMark)
            return false;

        return m_GOExclamationMark.activeSelf;
    }

    public int SelectedStageIndex
    {
        get { return m_nStageNumber - 1; }
    }

    public bool ExclamationMarkVisible
    {
        get { return m_bExclamationMarkVisible; }
        set
        {
            m_bExclamationMarkVisible = value;
            // This is the same key that Init reads back, so the visibility carries over to later
            // sessions; the mark object itself is toggled only if it already exists.
            PlayerPrefsWrapper.SetInt(GameSettings.GetStageStatusPrefix(m_eStageType) + "ExVisibleStage" + m_nStageNumber, (value) ? 1 : 0);

            if (m_GOExclamationMark)
            {
                m_GOExclamationMark.SetActive(value);
            }

        }
    }

	public virtual bool IsUnlockedByPoll { get { return false; } }

	public virtual int NumMedalsToUnlock { get { return 0; } }

	public virtual int NumVotesToUnlock { get { return 0; } }

	public virtual bool SufficientNumVotes { get { return true; } }


    /// <summary>
    /// Base of 1, 6 or 11 by difficulty plus one per completed mission: Hard with three missions
    /// done gives 6 + 3 = 9. A difficulty outside these cases starts at 0.
    /// </summary>
    public int GetMultiplier(EGameDifficulty eDifficulty)
    {
        int nMultiplier = 0;
        switch (eDifficulty)
        {
            case EGameDifficulty.Default:
                nMultiplier = 1;
                break;
            case EGameDifficulty.Hard:
                nMultiplier = 6;
                break;
            case EGameDifficulty.Insane:
                nMultiplier = 11;
                break;
        }

        for (int i = 0; i < 4; i++)
        {
            nMultiplier += (IsMissionCompleted(i, eDifficulty)) ? 1 : 0;
        }

        return nMultiplier;
    }

    public virtual void ClearJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
    {
    }

    public bool IsMissionCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
    {
        return _MissionsComplete[nMissionIndex, (int)eDifficulty] > 0;
    }

    public bool IsMissionJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
    {
        return _MissionsComplete[nMissionIndex, (int)eDifficulty] == 2;
    }

    public bool IsMissionJustCompleted(EGameDifficulty eDifficulty)
    {
        // True if any of the four missions in that difficulty is flagged as just completed.
        for (int i = 0; i < 4; i++)
        {
            if (IsMissionJustCompleted(i, eDifficulty))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Must run before the persisted properties are used. It fixes the stage number, type and
    /// status key, then restores the exclamation mark from the saved flag using the dialog's
    /// unlocked-stage effect prefab.
    /// </summary>
    public virtual void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
    {
        m_GOBtnOnTouchDown = _Button._GameObjectOnTouchDown;
        m_CODialogSelectStage = coDialog;
        m_nStageNumber = nSelectedStage;
        m_eStageType = eStageType;
        m_sStageStatusKey = GameSettings.GetStageStatusPrefix(eStageType) + nSelectedStage + "Status";
        m_bExclamationMarkVisible = PlayerPrefsWrapper.GetInt(GameSettings.GetStageStatusPrefix(eStageType) + "ExVisibleStage" + m_nStageNumber, 0) == 1;
        if (m_bExclamationMarkVisible) CreateExclamationMark(coDialog._FxStageUnlocked);
    }


    public virtual void ShowSmallMedalsRows()
    {
    }

    public virtual void SetUnlocked(bool bUnlocked, Color vNotSelected, Color vSelected)
    {
        // The base version records the flag in m_bSelected, which GetSelected returns.
        m_bSelected = bUnlocked;
    }


    public bool GetSelected()
    {
        return m_bSelected;
    }

    public virtual void SetProgressUnlockVisible(bool bVisible, float fProgress)
    {
    }

    public virtual void SetProgress(float fProgress)
    {
    }

    public virtual void SetJustUnlocked()
    {
    }

    public void HideExclamationMark()
    {
        if (m_GOExclamationMark)
        {
            m_GOExclamationMark.SetActive(false);
        }
    }

    public void ShowExclamationMark()
    {
        if (m_GOExclamationMark)
        {
            m_GOExclamationMark.SetActive(true);
        }
    }


    public void HideJustUnlockedFx()
    {
        if (m_GOJustUnlockedFx)
        {
            m_GOJustUnlockedFx.SetActive(false);
        }
    }


    /// <summary>
    /// Destroys any previous mark so only one exists, and parents the new one to _Root rather than
    /// to the button.
    /// </summary>
    public void CreateExclamationMark(GameObject goPrefab)
    {
        if (m_GOExclamationMark)
        {
            UnityEngine.Object.Destroy(m_GOExclamationMark);
        }
        m_GOExclamationMark = UnityEngine.Object.Instantiate(goPrefab, _Button.transform.position + goPrefab.transform.position, Quaternion.identity) as GameObject;
        m_GOExclamationMark.transform.parent = _Root;
    }

    /// <summary>
    /// The prefab must carry an FxNoEmitDestroy component; EventDestroyed is subscribed to that
    /// component's destroyed event so the caller is notified through it.
    /// </summary>
    public void CreateFxJustUnlocked(GameObject goPrefab, Action EventDestroyed)
    {
        if (m_GOJustUnlockedFx)
        {
            UnityEngine.Object.Destroy(m_GOJustUnlockedFx);
        }
        m_GOJustUnlockedFx = UnityEngine.Object.Instantiate(goPrefab, _Button.transform.position + goPrefab.transform.position, Quaternion.identity) as GameObject;
        m_GOJustUnlockedFx.transform.parent = _Root;
        m_GOJustUnlockedFx.GetComponent<FxNoEmitDestroy>().EventFxDestroyed += EventDestroyed;
    }
}
