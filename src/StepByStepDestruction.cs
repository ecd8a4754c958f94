/*
 * Swaps an enemy's visuals through a sequence of damage stages as its health falls, optionally
 * emitting an effect at each stage, and disables itself after the last one.
 */
using UnityEngine;
using System;

public class StepByStepDestruction : MonoBehaviour
{
    [Serializable]
    public class DestructionStep
    {
        public GameObject _Activate;
        public GameObject _Deactivate;
        [Range(0.0f, 1.0f)]
        public float _HealthThreshold;        
        public GameObject _ParticleFXPrefab;
        public Transform _ParticleSpawnPlace;
    }

    public Enemy _Enemy;
    public DestructionStep[] _Steps;

    private float m_fMaxHealth;
    private int m_nCurrentStep = 0;

    void Start()
    {
        // Health at Start is taken as the maximum that the thresholds scale.
        m_fMaxHealth = _Enemy.Health;
    }

    void Update()
    {
        // Steps must be ordered by falling threshold. With a maximum of 100 and a threshold of
        // 0.5, a step fires when health drops below 50, and at most one step advances per frame.
        if (_Enemy.Health < m_fMaxHealth * _Steps[m_nCurrentStep]._HealthThreshold)
        {
            _Steps[m_nCurrentStep]._Activate.SetActive(true);
            _Steps[m_nCurrentStep]._Deactivate.SetActive(false);
            if (_Steps[m_nCurrentStep]._ParticleFXPrefab)
            {
                TSingleton<FXManager>.singleton.EmitFX(_Steps[m_nCurrentStep]._ParticleFXPrefab, _Steps[m_nCurrentStep]._ParticleSpawnPlace.position);
            }
            m_nCurrentStep++;
            if (m_nCurrentStep >= _Steps.Length)
                this.enabled = false;
        }
    }
}
