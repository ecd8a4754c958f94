/*
 * Stage variant for the intro sequence. It hooks the static Intro events in Awake and drops them
 * in OnDestroy, hides the player when the intro starts, switches to Game state when the flight
 * ends, and raises the start-game event five seconds after the fly-in. Point accrual and reset do
 * nothing here, and game over records both intro-launched and intro-finished statistics before
 * raising the intro's own game-over event.
 */
using System;

using UnityEngine;

public class StageIntro : Stage
{
    protected override void Awake()
    {
        base.Awake();

        Intro.EventIntroStarted += EvIntroStarted;
        Intro.EventIntroFlightFinished += EvIntroFlightFinished;
        Intro.EventIntroFlyInto += EvIntroFlyInto;

        // The parameterless overload lets the reset match the event's no-argument signature.
        Intro.EventIntroFlightFinished += ResetPornoPoints;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Intro.EventIntroStarted -= EvIntroStarted;
        Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
        Intro.EventIntroFlyInto -= EvIntroFlyInto;

        Intro.EventIntroFlightFinished -= ResetPornoPoints;
    }






    public override void AddPornoPoints(int new_points)
    {
    }

    void ResetPornoPoints()
    {
        ResetPornoPoints(false);
    }

    public override void ResetPornoPoints(bool bPlaySfx = false)
    {
    }

    public override void EvGameOver()
    {
        ResetPornoPoints(false);
        if (EventGameOver != null)
            EventGameOver();

        stage_state = eStageState.GameOver;
        GameStatistics.IntroLaunched();
        GameStatistics.IntroFinished();

        if (EventIntroGameOver != null)
            EventIntroGameOver();
    }

    void EvIntroStarted()
    {
        Player.singleton.gameObject.SetActive(false);
        GameStatistics.IntroLaunched();
    }

    void EvIntroFlightFinished()
    {
        stage_state = eStageState.Game;
    }

    void EvIntroFlyInto()
    {
        Player.singleton.gameObject.SetActive(true);
        // Invoked by name, so renaming DelayedStartGame would stop the delayed start without any
        // compile error.
        Invoke("DelayedStartGame", 5.0f);
    }

    void DelayedStartGame()
    {
        if (EventStartGame != null)
            EventStartGame();
    }

	void FinishIntro()
	{
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		GameSettings.SelectedStage = 1;
		LevelLoadingScreen.singleton.Visible = true;
	}


    public static event System.Action EventIntroGameOver;
    public static event System.Action EventBackToMainMenu;
}
