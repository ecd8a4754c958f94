using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the intro of Stage_0 by itself: at start it raises EventIntroStarted and flies the camera
/// forward; after _FlyIntoDelay seconds the ship flies in (EventIntroFlyInto); when the ship's
/// fly-in ends, EventIntroFlightFinished hands the scrolling to the stage. After _PlayTime seconds
/// of play the intro stage ends with its game over, and _EndDelay seconds later the stage's
/// FinishIntro leads on to the main menu.
/// </summary>
public class Intro : MonoBehaviour
{
    public static event System.Action EventIntroStarted;
    public static event System.Action EventIntroFlyInto;
    public static event System.Action EventIntroFlightFinished;

    public float _FlyIntoDelay = 3.0f;
    public float _PlayTime = 10.0f;
    public float _EndDelay = 3.0f;

    private bool m_bFlying = true;

    void Awake()
    {
        Player.EventEndAnimFlyIntoStage += EvEndAnimFlyIntoStage;
        StageIntro.EventIntroGameOver += EvIntroGameOver;
    }

    void OnDestroy()
    {
        Player.EventEndAnimFlyIntoStage -= EvEndAnimFlyIntoStage;
        StageIntro.EventIntroGameOver -= EvIntroGameOver;
    }

    void Start()
    {
        StartCoroutine(PlayIntro());
    }

    /// <summary>
    /// Until the flight is handed over the stage has not started, so the camera does not scroll by
    /// itself; the intro carries it forward at its speed.
    /// </summary>
    void Update()
    {
        if (m_bFlying)
        {
            GameCamera.singleton.Position += Vector3.forward * (GameCamera.singleton.Speed * Time.deltaTime);
        }
    }

    private IEnumerator PlayIntro()
    {
        if (EventIntroStarted != null)
        {
            EventIntroStarted();
        }

        yield return new WaitForSeconds(_FlyIntoDelay);

        if (EventIntroFlyInto != null)
        {
            EventIntroFlyInto();
        }
    }

    private IEnumerator EndIntro()
    {
        yield return new WaitForSeconds(_PlayTime);

        // A stage that already ended (the ship lost, or the end of the level reached) is left as
        // it is.
        if (!Stage.singleton.isGameOver() && !Stage.singleton.isGameCompleted())
        {
            Stage.singleton.EvGameOver();
        }
    }

    private void EvEndAnimFlyIntoStage()
    {
        m_bFlying = false;

        if (EventIntroFlightFinished != null)
        {
            EventIntroFlightFinished();
        }

        StartCoroutine(EndIntro());
    }

    private void EvIntroGameOver()
    {
        StopAllCoroutines();
        m_bFlying = false;
        Invoke("FinishIntro", _EndDelay);
    }

    private void FinishIntro()
    {
        Stage.singleton.SendMessage("FinishIntro");
    }
}
