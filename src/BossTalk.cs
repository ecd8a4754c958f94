/*
 * Picks a line of boss dialogue for the selected stage and difficulty, using two counters saved
 * per stage. Stage events keep the counters up to date: a completed game raises the play count and
 * sets the status to 1, and a game over or a quit sets the status to 0. GetText reads both
 * counters back to choose the PierwszyRaz text, the DrugiRaz text or a random text from one of the
 * two arrays.
 */
using UnityEngine;

public class BossTalk : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last.
    /// </summary>
    public static BossTalk singleton;    
    
    [System.Serializable]
    public class cTalkStage
    {
        public cTalkScenario Normal;
        public cTalkScenario Hard;
        public cTalkScenario Insane;
    }

    [System.Serializable]
    public class cTalkScenario
    {
        public string PierwszyRaz;
        public string DrugiRaz;
        public string[] KolejneRazyPoWygranej;
        public string[] KolejneRazyPoPrzegranej;
    }

    public cTalkStage[] Stages;

    /// <summary>
    /// The key includes SelectedStage, so each stage keeps its own count, and every get or set goes
    /// to the wrapper. It rises only in PlayerWins, so it counts completed games, not attempts.
    /// </summary>
    public int StagePlayCount
    {
        get { return PlayerPrefsWrapper.GetInt("BossTalk_StageCount_" + GameSettings.SelectedStage, 0); }
        set { PlayerPrefsWrapper.SetInt("BossTalk_StageCount_" + GameSettings.SelectedStage, value); }
    }

    /// <summary>
    /// Holds 1 after the last game was won and 0 after a loss or a quit. It defaults to 0 when
    /// nothing has been saved yet.
    /// </summary>
    public int StageStatus
    {
        get { return PlayerPrefsWrapper.GetInt("BossTalk_StageStatus_" + GameSettings.SelectedStage, 0); }
        set { PlayerPrefsWrapper.SetInt("BossTalk_StageStatus_" + GameSettings.SelectedStage, value); }
    }

    void Awake()
    {
       singleton = this;
    }

    void OnEnable()
    {
       Stage.EventGameOver += PlayerFails;
       Stage.EventQuitGame += PlayerFails;
       Stage.EventGameCompleted += PlayerWins;
    }

    void OnDisable()
    {
       Stage.EventGameOver -= PlayerFails;
       Stage.EventQuitGame -= PlayerFails;
       Stage.EventGameCompleted -= PlayerWins;
    }

    public string GetText()
    {
        int stage = GameSettings.SelectedStage;

        cTalkScenario scenario = null;
        if (GameSettings.SelectedDifficulty == EGameDifficulty.Normal)
        {
            // Stages is indexed directly by the stage number, so it needs an entry for every
            // selectable stage.
            scenario = Stages[stage].Normal;
        }

        if (GameSettings.SelectedDifficulty == EGameDifficulty.Hard)
        {
            scenario = Stages[stage].Hard;
        }

        if (GameSettings.SelectedDifficulty == EGameDifficulty.Insane)
        {
            scenario = Stages[stage].Insane;
        }

        if (scenario != null)
        {
            // For example, with no wins the count is 0 and PierwszyRaz is shown. After one win it
            // is DrugiRaz. From two wins on, the last result decides which array a random line is
            // taken from.
            if (StagePlayCount == 0)
            {
                return scenario.PierwszyRaz;
            }
            else if(StagePlayCount == 1)
            {
                return scenario.DrugiRaz;
            }
            else if (StagePlayCount > 1)
            {
                // If the status is 1 but the win array is empty, the else-if does not match
                // either, so an empty string is returned instead of a line from the other array.
                if (StageStatus == 1 && scenario.KolejneRazyPoWygranej.Length > 0)
                {
                    return scenario.KolejneRazyPoWygranej[Random.Range(0, scenario.KolejneRazyPoWygranej.Length)];
                }
                else if (StageStatus == 0 && scenario.KolejneRazyPoPrzegranej.Length > 0)
                {
                    return scenario.KolejneRazyPoPrzegranej[Random.Range(0, scenario.KolejneRazyPoPrzegranej.Length)];
                }
            }
        }

        // Reached when the difficulty matched no scenario, or when the chosen array is empty.
        return string.Empty;
    }

    private void PlayerFails()
    {
        StageStatus = 0;
    }

    private void PlayerWins()
    {
        StagePlayCount++;
        StageStatus = 1;
    }

}
