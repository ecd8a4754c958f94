/*
 * On start, the intro animator's speed is matched to the difficulty's scroll multiplier. An
 * animation event then hands control over by turning that animator off and enabling the boss
 * animator, enemies and colliders.
 */
using UnityEngine;

public class BossActivation : MonoBehaviour
{
    public Animator _DisableAnimator;
    public Animator _EnableAnimator;
    public Enemy[] _EnemiesToEnable;
    public Collider[] _CollidersToEnable;

    void Start()
    {
        DifficultyLevel level = GlobalGameData.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);
        _DisableAnimator.speed = level.scrollMultiplier;
    }

    // animation event
    void SwitchToBossControl()
    {
        // The optional animator is enabled only when it is assigned.
        _DisableAnimator.enabled = false;
        if (_EnableAnimator)
            _EnableAnimator.enabled = true;

        foreach (Enemy e in _EnemiesToEnable)
            e.enabled = true;
        foreach (Collider c in _CollidersToEnable)
            c.enabled = true;
   }
}
