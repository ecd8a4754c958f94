/*
 * Fades rain particle emission and its sound toward a target rate, staying idle until a game
 * starts and fading to zero when the game is quit or the game-over dialog finishes.
 */
using UnityEngine;

public class RainFX : MonoBehaviour
{
    public float _MaxEmissionRate = 150f;
    private float m_fRate;
    private float m_fTargetRate;
    private float m_fRateChangeVel;
    private float m_fSmoothTime;
    private float m_fVolume;
    private float m_fTargetVolume;
    private float m_fVolumeChangeVel;
    private float m_fVolumeSmoothTime;
    private SfxStage m_CoSfxStage;

    private void Awake()
    {
        m_fTargetRate = (m_fRate = 0f);
        m_CoSfxStage = GetComponent<SfxStage>();
        // Disabled until EvStartGame so Update does nothing before the first game.
        base.enabled = false;
        Stage.EventStartGame += EvStartGame;
        Stage.EventQuitGame += EvQuitGame;
        DialogGameOver.EventEndShowing += EvEndShowingGameOver;
    }

    private void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
        Stage.EventQuitGame -= EvQuitGame;
        DialogGameOver.EventEndShowing -= EvEndShowingGameOver;
    }

    private void Update()
    {
        m_fRate = Mathf.SmoothDamp(m_fRate, m_fTargetRate, ref m_fRateChangeVel, m_fSmoothTime);
        particleSystem.emissionRate = (float)Mathf.RoundToInt(m_fRate);
        // Volume follows the current rate and is reduced as music gets louder; e.g. rate 75 of 150
        // with music volume 0.4 gives 0.5 × 0.6 = 0.3.
        m_CoSfxStage.SetVolume(Mathf.Clamp01(m_fRate / _MaxEmissionRate) * (1f - TSingleton<MusicManager>.singleton.Volume));
    }

    /// <summary>
    /// Expects the target rate then the smoothing time; arrays with fewer than two values are
    /// ignored.
    /// </summary>
    private void SetRate(float[] param)
    {
        if (param.Length >= 2)
        {
            m_fTargetRate = param[0];
            m_fSmoothTime = param[1];
            if (!audio.isPlaying)
            {
                m_CoSfxStage.SetVolume(Mathf.Clamp01(m_fRate / _MaxEmissionRate));
                audio.Play();
            }
        }
    }

    private void EvStartGame()
    {
        base.enabled = true;
    }

    /// <summary>
    /// Only the target changes, so the rain fades out over the last smoothing time and the
    /// component stays enabled.
    /// </summary>
    private void EvQuitGame()
    {
        m_fTargetRate = 0f;
    }

    private void EvEndShowingGameOver()
    {
        m_fTargetRate = 0f;
    }
}
