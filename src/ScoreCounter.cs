using UnityEngine;
using System;

/// <summary>
/// Counts a number up on its TextMesh: Init sets the range and shows the start value, StartAnim
/// counts to the end value over _CountTime seconds and raises EventEndCounting when it gets there.
/// Given a total, the text reads "value/total".
/// </summary>
public class ScoreCounter : MonoBehaviour
{
    public TextMesh _TextMesh;
    public float _CountTime = 1.0f;

    public event Action EventEndCounting;

    private int m_nFrom = 0;
    private int m_nTo = 0;
    private int m_nTotal = -1;
    private bool m_bCounting = false;
    private float m_fTimer = 0;
    private float m_fSpeed = 1.0f;

    public void Init(int nFrom, int nTo)
    {
        Init(nFrom, nTo, -1);
    }

    public void Init(int nFrom, int nTo, int nTotal)
    {
        m_nFrom = nFrom;
        m_nTo = nTo;
        m_nTotal = nTotal;
        m_bCounting = false;
        ShowValue(nFrom);
    }

    public void StartAnim()
    {
        m_fTimer = 0;
        m_fSpeed = 1.0f;
        m_bCounting = true;
    }

    /// <summary>
    /// Counts the rest of a running count fSpeed times faster.
    /// </summary>
    public void FastForward(float fSpeed)
    {
        if (m_bCounting)
        {
            m_fSpeed = fSpeed;
        }
    }

    private void Update()
    {
        if (!m_bCounting)
        {
            return;
        }
        m_fTimer += Time.deltaTime * m_fSpeed;
        if (m_fTimer < _CountTime)
        {
            ShowValue(Mathf.RoundToInt(Mathf.Lerp(m_nFrom, m_nTo, m_fTimer / _CountTime)));
            return;
        }
        m_bCounting = false;
        ShowValue(m_nTo);
        if (EventEndCounting != null)
        {
            EventEndCounting();
        }
    }

    private void ShowValue(int nValue)
    {
        _TextMesh.text = m_nTotal >= 0 ? nValue + "/" + m_nTotal : nValue.ToString();
    }
}
