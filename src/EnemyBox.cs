using UnityEngine;

/// <summary>
/// A crate that holds one bonus, picked at random from its slots by probability. A Star pick pays
/// out as the box's stars; any other is dropped where the box breaks.
/// </summary>
public class EnemyBox : Enemy
{
    [System.Serializable]
    public class BonusSlot
    {
        public eBonusType bonusType;
        /// <summary>
        /// Weight of this slot against the others.
        /// </summary>
        public float probability = 1.0f;
    }

    public BonusSlot[] bonusList = new BonusSlot[0];

    private int m_nBonusIdx = -1;

    /// <summary>
    /// Picks the box's bonus; a box that was never asked picks when it is first needed.
    /// </summary>
    public void RandomizeBonus()
    {
        float fTotal = 0.0f;
        foreach (BonusSlot slot in bonusList)
        {
            fTotal += slot.probability;
        }

        float fPick = Random.value * fTotal;
        m_nBonusIdx = bonusList.Length - 1;
        for (int i = 0; i < bonusList.Length; i++)
        {
            fPick -= bonusList[i].probability;
            if (fPick < 0.0f)
            {
                m_nBonusIdx = i;
                break;
            }
        }
    }

    public override int GetStarsNo()
    {
        return HoldsStars() ? base.GetStarsNo() : 0;
    }

    public override void onDestroyed(Vector3 fxPos, bool playerHit)
    {
        if (playerHit && !HoldsStars() && m_nBonusIdx >= 0)
        {
            BonusManager.singleton.putBonus(bonusList[m_nBonusIdx].bonusType, getRealPos());
        }

        base.onDestroyed(fxPos, playerHit);
    }

    private bool HoldsStars()
    {
        if (m_nBonusIdx < 0)
        {
            RandomizeBonus();
        }
        return m_nBonusIdx >= 0 && bonusList[m_nBonusIdx].bonusType == eBonusType.Star;
    }
}
