using UnityEngine;
using System;

/// <summary>
/// Plays a timed sequence of effect objects: ResetSequence hides them all and restarts the clock,
/// and each step's object is switched on once its time is reached.
/// </summary>
public class ZALNORIA_FxSequencer : MonoBehaviour
{
    [Serializable]
    public class Step
    {
        public float _Time;
        public GameObject _Object;
    }

    /// <summary>
    /// In order of time.
    /// </summary>
    public Step[] _Steps;

    private float m_fTimer;
    private int m_nNextStep;

    void Awake()
    {
        enabled = false;
    }

    public void ResetSequence()
    {
        for (int i = 0; i < _Steps.Length; i++)
        {
            _Steps[i]._Object.SetActive(false);
        }
        m_fTimer = 0.0f;
        m_nNextStep = 0;
        enabled = true;
    }

    void Update()
    {
        m_fTimer += Time.deltaTime;
        while (m_nNextStep < _Steps.Length && m_fTimer >= _Steps[m_nNextStep]._Time)
        {
            _Steps[m_nNextStep]._Object.SetActive(true);
            m_nNextStep++;
        }
        if (m_nNextStep >= _Steps.Length)
        {
            enabled = false;
        }
    }
}
