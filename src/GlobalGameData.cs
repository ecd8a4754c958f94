/*
 * Holds gameplay and scoring tuning values as fields of a GlobalGameData instance, together with
 * per-difficulty multiplier sets. It also provides static helpers for stage counts and for the sum
 * of saved high scores.
 */
using UnityEngine;

/// <summary>
/// Marked Serializable so Unity saves and edits these multipliers inside the difficulty fields
/// below.
/// </summary>
[System.Serializable]
public class DifficultyLevel
{
    public float damageMultiplier = 1.0f;
    public float aggressivityMultiplier = 1.0f;
    public float scoreMultiplier = 1.0f;
    public float starsMultiplier = 1.0f;
    public float scrollMultiplier = 1.0f;
}

public class GlobalGameData : TSingleton<GlobalGameData>
{
    public Vector2 _MinMaxSpeedMultipier = new Vector2(0.5f, 1.0f);
    public float _UpgradeShieldMultiplier = 2.0f;
    public float _UpgradeSpeedMultiplier = 2.0f;
    public float _UpgradedFireRateMultipier = 2.0f;
    public Color _FlashTargetColor;
    public Color _FlashFadeColor;
    public float _ShieldPowerupProbability = 0.5f;
    public int _MaxUpgradeVal = 10;
    public int _NumGCFriendsToUnlock = 5;

    public float _FireRateUpgradeProbabilityIncrement = 0.05f;
    public float _fireRateMax = 100f;

    public DifficultyLevel difficultyNormal;
    public DifficultyLevel difficultyHard;
    public DifficultyLevel difficultyInsane;

    public int _PointsForStar = 50;
    public int _BonusPointsForAllStars = 2000;
    public int _PointsForSavedPeople = 500;
    public int _BonusPointsForSavedPeople = 4000;
    public int _PointsForDestroyedObjects = 100;
    public int _BonusPointsForDestroyedObjects = 6000;
    public int _BonusPointsForUntouched = 5000;

    /// <summary>
    /// GetMaxNumStages and GlobalHiScore read these counts.
    /// </summary>
    public const int TOTAL_NUM_STAGES = 8;
    public const int TOTAL_NUM_BONUS_STAGES = 1;
    public const int TOTAL_NUM_TOURNAMENT_STAGES = 1;
   

    public int _MaxNumCollectedMegaBomb = 3;
    public int _MaxNumCollectedLaser = 5;
    public int _MaxNumCollectedEnergyShield = 5;


	/// <summary>
	/// Zwraca liczbe 
	/// </summary>
	/// <param name="eStageType"></param>
	/// <returns></returns>
	public static int  GetMaxNumStages( GameSettings.EStageType eStageType )
	{
		// An unknown type logs an error and is counted as having the normal number of stages.
		switch(eStageType){
		case GameSettings.EStageType.NORMAL:
			return GlobalGameData.TOTAL_NUM_STAGES;
		case GameSettings.EStageType.BONUS:
			return GlobalGameData.TOTAL_NUM_BONUS_STAGES;
		case GameSettings.EStageType.TOURNAMENT:
			return GlobalGameData.TOTAL_NUM_TOURNAMENT_STAGES;
		default:
			Debug.LogError ("Game Settings GetMaxNumStages -> Nieznany Typ -> Uzupełnic !");
			return GlobalGameData.TOTAL_NUM_STAGES;
		}
	}
    /// <summary>
    /// Zwraca score
    /// </summary>
    public static int GlobalHiScore
    {
        // Adds up the saved high scores of normal stages 1 to 8 and of the bonus stage, read from
        // keys such as "St_1_HiS" and "St_B1_HiS". Missing keys count as 0, and tournament scores
        // aren't included.
        get
        {
            int score = 0;
            for (int i = 1; i <= TOTAL_NUM_STAGES; i++)
            {
                score += PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiS", 0);
            }
            for (int i = 1; i <= TOTAL_NUM_BONUS_STAGES; i++)
            {
                score += PlayerPrefsWrapper.GetIntSecureCloud(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS", 0);
            }

            return score;
        }
    }

    /// <summary>
    /// Gets the difficultyLevel for a specific game mode.
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    public DifficultyLevel GetDifficultyLevel(EGameDifficulty mode)
	{
		// Any difficulty not matched below falls back to the normal set.
		DifficultyLevel difficultyLevel = difficultyNormal;
		switch (mode)
		{
		case EGameDifficulty.Default:
			difficultyLevel = difficultyNormal;
			break;
		case EGameDifficulty.Hard:
			difficultyLevel = difficultyHard;
			break;
		case EGameDifficulty.Insane:
			difficultyLevel = difficultyInsane;
			break;
		}
		return difficultyLevel;
	}

	/// <summary>
	/// Reads only ScoreMultiplier
	/// </summary>
	/// <param name="eDifficulty"></param>
	/// <returns></returns>
	public float GetScoreMultiplier(EGameDifficulty eDifficulty)
	{
		// An unmatched difficulty returns 1.0 here rather than the normal multiplier that
		// GetDifficultyLevel would give.
		switch (eDifficulty)
		{
		case EGameDifficulty.Default:
			return difficultyNormal.scoreMultiplier;
		case EGameDifficulty.Hard:
			return difficultyHard.scoreMultiplier;
		case EGameDifficulty.Insane:
			return difficultyInsane.scoreMultiplier;
		}
	
		return 1.0f;
	}
}
