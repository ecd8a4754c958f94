/*
 * Shows a ring whose texture offset tracks the fraction of the tournament's current time span that
 * has elapsed. UpdateIt refreshes it once a second, starting 0.1 s after Awake, and immediately
 * through Init. Init mirrors the root horizontally while a tournament is active and resets it
 * otherwise. A tournament status change refreshes the stage data and reruns Init.
 */
using UnityEngine;

public class TournamentTimer : MonoBehaviour
{
    public GameObject _ProgressRoot;
    public Renderer _ProgressRing;

    private TournamentStageData m_TournamentData;

    public bool Visible
    {
        get { return _ProgressRoot.activeSelf; }
        set { _ProgressRoot.SetActive(value); }
    }

    //--------------------------------------
    private void Awake()
    {
        InvokeRepeating("UpdateIt", 0.1f, 1.0f);
        Tournament.EventTournamentStatusChanged += EvTournamentStageChanged;
    }

    private void OnDestroy()
    {
        Tournament.EventTournamentStatusChanged -= EvTournamentStageChanged;
    }

    private void UpdateIt()
    {
        // Skips updates until a tournament exists.
        if (Tournament.singleton == null)
        {
            return;
        }
        float fTimeSpan = (float)Tournament.singleton.getTimeSpan().TotalSeconds;
        float fTotalTimeSpan = (float)Tournament.singleton.getTotalTimeSpan().TotalSeconds;
        // Total is floored at one second. With 30 s of 120, progress is 0.25, giving offset -0.25
        // while active and 0.25 otherwise.
        float fProgress = fTimeSpan / Mathf.Max(1, fTotalTimeSpan);
        if (m_TournamentData.IsTournamentActive)
        {
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fProgress, 0));
        }
        else
        {
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - fProgress, 0));
        }
    }

    public void Init(TournamentStageData cStageData)
    {
        m_TournamentData = cStageData;

        _ProgressRoot.SetActive(cStageData.Unlocked);
        if (cStageData.Unlocked)
        {
            float fProgress = 0.0f;

            if (cStageData.IsTournamentActive)
            {
                // Negative x scale mirrors the ring while a tournament is active.
                _ProgressRoot.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }
            else
            {
                _ProgressRoot.transform.localScale = Vector3.one;
            }

            // fProgress is still 0 here, so the ring starts at -0.5 until StartTimer applies the
            // real value.
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fProgress, 0));
            StartTimer();
        }
    }

    public void StartTimer()
    {
        UpdateIt();
    }

    public void StopTimer()
    {
    }

    void EvTournamentStageChanged()
    {
        // Refreshes the active flag before reinitialising, so mirroring and offset direction
        // follow the new status.
        m_TournamentData.UpdateIsTournamentActive();
        Init(m_TournamentData);
    }

    public void SetProgress(float fProgress)
    {
        _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fProgress, 0));
    }
}
