using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Path follower of an enemy: a polyline walked at the speed the enemy gives. Its data is plain
/// text, one "x y z" point a line (offsets from the path's origin, blank lines skipped). A path
/// swapped in while one is held is moved so that it starts where the follower stands, so paths
/// chain without a jump.
/// </summary>
public class Trajectory
{
    private List<Vector3> m_vPoints = new List<Vector3>();
    /// <summary>
    /// Distance along the path from its first point to each point.
    /// </summary>
    private List<float> m_vDistances = new List<float>();
    private float m_fDistance;

    public bool HasPath
    {
        get { return m_vPoints.Count > 0; }
    }

    public float Length
    {
        get { return HasPath ? m_vDistances[m_vDistances.Count - 1] : 0.0f; }
    }

    /// <summary>
    /// The end has been reached; a path of one point is complete at once.
    /// </summary>
    public bool IsComplete
    {
        get { return HasPath && m_fDistance >= Length; }
    }

    public Vector3 CurrentPoint
    {
        get { return GetPoint(m_fDistance); }
    }

    /// <summary>
    /// The point fFraction of the whole path ahead of the current one, held at the end.
    /// </summary>
    public Vector3 GetPointAhead(float fFraction)
    {
        return GetPoint(m_fDistance + fFraction * Length);
    }

    public void Advance(float fDistance)
    {
        m_fDistance = Mathf.Min(m_fDistance + fDistance, Length);
    }

    /// <summary>
    /// Replaces the path with the one in strData and starts it from its beginning.
    /// </summary>
    public void SwapTrajectoryData(string strData)
    {
        Vector3 vStart = CurrentPoint;
        bool bChain = HasPath;

        m_vPoints.Clear();
        m_vDistances.Clear();
        m_fDistance = 0.0f;

        foreach (string strLine in strData.Split('\n'))
        {
            string[] tValues = strLine.Split(new char[] { ' ', '\t', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (tValues.Length == 0)
            {
                continue;
            }
            m_vPoints.Add(new Vector3(float.Parse(tValues[0], CultureInfo.InvariantCulture),
                float.Parse(tValues[1], CultureInfo.InvariantCulture),
                float.Parse(tValues[2], CultureInfo.InvariantCulture)));
        }

        Vector3 vOffset = (bChain && HasPath) ? vStart - m_vPoints[0] : Vector3.zero;
        for (int i = 0; i < m_vPoints.Count; i++)
        {
            m_vPoints[i] += vOffset;
            m_vDistances.Add(i == 0 ? 0.0f : m_vDistances[i - 1] + Vector3.Distance(m_vPoints[i - 1], m_vPoints[i]));
        }
    }

    private Vector3 GetPoint(float fDistance)
    {
        if (!HasPath)
        {
            return Vector3.zero;
        }
        for (int i = 1; i < m_vPoints.Count; i++)
        {
            if (fDistance <= m_vDistances[i])
            {
                float fSegment = m_vDistances[i] - m_vDistances[i - 1];
                float fT = fSegment > 0.0f ? (fDistance - m_vDistances[i - 1]) / fSegment : 1.0f;
                return Vector3.Lerp(m_vPoints[i - 1], m_vPoints[i], fT);
            }
        }
        return m_vPoints[m_vPoints.Count - 1];
    }
}
