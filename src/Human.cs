using UnityEngine;

/// <summary>
/// A person on the ground whom the ship rescues by flying over them (their trigger collider meets
/// the ship's). A rescue counts toward the stage's saved people unless ignoreStats; in a tournament
/// stage, which has no summary and counts only points, it also pays Points with a popup.
/// </summary>
public class Human : MonoBehaviour
{
    public int Points = 500;
    public bool ignoreStats;

    private bool m_bRescued;

    void OnTriggerEnter(Collider other)
    {
        if (m_bRescued || other.gameObject.GetComponent<Player>() == null)
        {
            return;
        }
        m_bRescued = true;

        if (!ignoreStats)
        {
            Stage.singleton._Stats_HumanRescued++;
        }

        if (GameSettings.IsSelectedTournamentStage)
        {
            Stage.singleton.AddPoints(Points);
            BonusManager.singleton.OnTournamentHumanRescued(this);
        }

        Destroy(gameObject);
    }
}
