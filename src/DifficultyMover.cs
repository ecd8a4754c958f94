using UnityEngine;
using System;

/// <summary>
/// The details of the selected stage: a strip (this object) with a page a difficulty (normal,
/// hard, insane), slid so the chosen one shows, and the stage's mission rows with their medals
/// for that difficulty. Hard opens once every normal mission is done and insane once every hard
/// one is; a locked difficulty cannot be chosen. Choosing one selects it and keeps it for the
/// stage. The details are shown and hidden through _Fade, whose end events it passes on.
/// </summary>
public class DifficultyMover : MonoBehaviour
{
    /// <summary>
    /// One difficulty's page; _Pages follows EGameDifficulty.
    /// </summary>
    [Serializable]
    public class Page
    {
        public TextMesh _Multiplier;
        public GameObject _Locked;
        public GameObject _DotSelected;
    }

    [Serializable]
    public class MissionRow
    {
        public TextMesh _Description;
        public Renderer _Medal;
        public GameObject _FxJustCompleted;
    }

    public DialogFadeInOut _Fade;
    public Page[] _Pages = new Page[0];
    public MissionRow[] _Missions = new MissionRow[0];
    public float _PageWidth = 10.0f;
    public float _MoveTime = 0.3f;
    /// <summary>
    /// The hint on the next-difficulty arrow, shown until the player first goes to a difficulty
    /// that has just opened.
    /// </summary>
    public GameObject _AnimPressNext;
    public AudioSource _SfxPressNext;

    public Action _EventEndShowing;
    public Action _EventEndHiding;

    private StageData m_COStageData;
    private TMission[] m_tMissions = new TMission[0];
    private Material[] m_tMaterialsNotCompleted;
    private int m_nPage;

    private bool m_bInit;
    private Vector3 m_vStartPosition;
    private Vector3 m_vFrom;
    private float m_fTimer;
    private bool m_bMoving;

    public bool Visible
    {
        get { return _Fade.Visible; }
        set
        {
            HookFade();
            _Fade.Visible = value;
        }
    }

    public void SetVisible(bool bVisible)
    {
        HookFade();
        _Fade.SetVisible(bVisible);
    }

    private void HookFade()
    {
        _Fade._EvEndShowing = EvFadeEndShowing;
        _Fade._EvEndHiding = EvFadeEndHiding;
    }

    private void EvFadeEndShowing()
    {
        if (_EventEndShowing != null)
        {
            _EventEndShowing();
        }
    }

    private void EvFadeEndHiding()
    {
        if (_EventEndHiding != null)
        {
            _EventEndHiding();
        }
    }

    /// <summary>
    /// Shows the stage at the given difficulty, or at the highest open one below it.
    /// </summary>
    public void Init(StageData cStageData, EGameDifficulty eDifficulty)
    {
        if (!m_bInit)
        {
            m_bInit = true;
            m_vStartPosition = transform.localPosition;
            // The medals' starting material is their not-completed look.
            m_tMaterialsNotCompleted = new Material[_Missions.Length];
            for (int i = 0; i < _Missions.Length; ++i)
            {
                m_tMaterialsNotCompleted[i] = _Missions[i]._Medal.sharedMaterial;
            }
        }

        m_COStageData = cStageData;
        m_nPage = (int)eDifficulty;
        while (m_nPage > 0 && !IsUnlocked(cStageData, m_nPage))
        {
            --m_nPage;
        }
        GameSettings.SelectedDifficulty = (EGameDifficulty)m_nPage;

        m_bMoving = false;
        transform.localPosition = GetStripPosition(m_nPage);
        _AnimPressNext.SetActive(false);
        DisableFxJustCompleted();
        Refresh();
    }

    public void MoveToNextPage()
    {
        MoveTo(m_nPage + 1);
    }

    public void MoveToPrevPage()
    {
        MoveTo(m_nPage - 1);
    }

    /// <summary>
    /// Chooses the difficulty of that page, if it is open, and slides to it.
    /// </summary>
    public void MoveTo(int nPage)
    {
        if (nPage < 0 || nPage >= _Pages.Length || nPage == m_nPage || !IsUnlocked(m_COStageData, nPage))
        {
            return;
        }

        m_nPage = nPage;
        GameSettings.SelectedDifficulty = (EGameDifficulty)nPage;
        PlayerPrefsWrapper.SetInt(GameSettings.StageNamePrefix + "_SelDif" + m_COStageData.SelectedStageIndex, nPage);

        if (nPage == (int)EGameDifficulty.Hard)
        {
            m_COStageData.BtnHardPressed = true;
        }
        else if (nPage == (int)EGameDifficulty.Insane)
        {
            m_COStageData.BtnInsinePressed = true;
        }

        _AnimPressNext.SetActive(false);
        DisableFxJustCompleted();
        Refresh();

        m_vFrom = transform.localPosition;
        m_fTimer = 0.0f;
        m_bMoving = true;
    }

    void Update()
    {
        if (m_bMoving)
        {
            m_fTimer += Time.deltaTime;
            float fTime01 = _MoveTime > 0 ? Mathf.Clamp01(m_fTimer / _MoveTime) : 1.0f;
            transform.localPosition = Vector3.Lerp(m_vFrom, GetStripPosition(m_nPage), Mathf.SmoothStep(0.0f, 1.0f, fTime01));
            m_bMoving = fTime01 < 1.0f;
        }
    }

    /// <summary>
    /// Shows the hint on the next-difficulty arrow when the next difficulty is open and the player
    /// has not been to it yet; returns whether it is shown.
    /// </summary>
    public bool PlayAnimPressNextDifficulty(StageData cStageData, EGameDifficulty eDifficulty, bool bPlaySfx)
    {
        int nNext = (int)eDifficulty + 1;
        bool bShow = nNext < _Pages.Length && IsUnlocked(cStageData, nNext) && !IsVisited(cStageData, nNext);

        _AnimPressNext.SetActive(bShow);
        if (bShow && bPlaySfx)
        {
            _SfxPressNext.Play();
        }
        return bShow;
    }

    /// <summary>
    /// Awards the medals just won on the chosen difficulty: lights them here and on the stage's
    /// button, with their effect; returns whether there were any.
    /// </summary>
    public bool ShowMedalJustCompleted(StageData cStageData, int nSelectedStageIndex)
    {
        EGameDifficulty eDifficulty = (EGameDifficulty)m_nPage;
        bool[] tJustCompleted = new bool[_Missions.Length];
        bool bAny = false;

        for (int i = 0; i < _Missions.Length; ++i)
        {
            if (cStageData.IsMissionJustCompleted(i, eDifficulty))
            {
                cStageData.ClearJustCompleted(i, eDifficulty);
                tJustCompleted[i] = true;
                bAny = true;
            }
        }

        // The new medals may open the next difficulty and raise the multipliers.
        Refresh();
        for (int i = 0; i < _Missions.Length; ++i)
        {
            _Missions[i]._FxJustCompleted.SetActive(tJustCompleted[i]);
        }
        return bAny;
    }

    public void DisableFxJustCompleted()
    {
        for (int i = 0; i < _Missions.Length; ++i)
        {
            _Missions[i]._FxJustCompleted.SetActive(false);
        }
    }

    /// <summary>
    /// The details have been shown again (not by the stage selection's opening animation).
    /// </summary>
    public void EvEndShowingDetails(StageData cStageData)
    {
        PlayAnimPressNextDifficulty(cStageData, (EGameDifficulty)m_nPage, false);
    }

    private void Refresh()
    {
        for (int i = 0; i < _Pages.Length; ++i)
        {
            _Pages[i]._Multiplier.text = "x" + m_COStageData.GetMultiplier((EGameDifficulty)i);
            _Pages[i]._Locked.SetActive(!IsUnlocked(m_COStageData, i));
            _Pages[i]._DotSelected.SetActive(i == m_nPage);
        }

        m_tMissions = TSingleton<MissionsManager>.singleton.GetMissionsContainer(m_COStageData.SelectedStageIndex, GameSettings.SelectedStageType)._Missions;

        EGameDifficulty eDifficulty = (EGameDifficulty)m_nPage;
        for (int i = 0; i < _Missions.Length; ++i)
        {
            bool bShown = i < m_tMissions.Length;
            _Missions[i]._Description.gameObject.SetActive(bShown);
            if (bShown)
            {
                _Missions[i]._Description.text = m_tMissions[i].Description;
                // A medal just won stays dark until ShowMedalJustCompleted awards it.
                bool bCompleted = m_COStageData.IsMissionCompleted(i, eDifficulty) && !m_COStageData.IsMissionJustCompleted(i, eDifficulty);
                Util.SetMaterialKeepAlpha(_Missions[i]._Medal, bCompleted ? m_tMissions[i]._MaterialIconMissionCompleted : m_tMaterialsNotCompleted[i]);
            }
        }
    }

    private Vector3 GetStripPosition(int nPage)
    {
        return m_vStartPosition - Vector3.right * (nPage * _PageWidth);
    }

    private static bool IsUnlocked(StageData cStageData, int nPage)
    {
        switch ((EGameDifficulty)nPage)
        {
            case EGameDifficulty.Hard: return cStageData.HardUnlocked;
            case EGameDifficulty.Insane: return cStageData.InsineUnlocked;
        }
        return true;
    }

    private static bool IsVisited(StageData cStageData, int nPage)
    {
        return nPage == (int)EGameDifficulty.Hard ? cStageData.BtnHardPressed : cStageData.BtnInsinePressed;
    }
}
