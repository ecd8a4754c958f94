using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the wrecks that destroyed enemies leave behind. Each is stamped with the distance the
/// camera had flown when it fell and removed once the camera has flown _KeepDistance further; the
/// rest go when the stage is completed.
/// </summary>
public class WrecksManager : TSingleton<WrecksManager>
{
    public float _KeepDistance = 30.0f;

    private float m_fDistance;
    private List<KeyValuePair<GameObject, float>> m_vWrecks = new List<KeyValuePair<GameObject, float>>();

    public void AddWreck(GameObject goWreck)
    {
        m_vWrecks.Add(new KeyValuePair<GameObject, float>(goWreck, m_fDistance));
    }

    /// <summary>
    /// The camera scrolled fDistance further.
    /// </summary>
    public void AddDistance(float fDistance)
    {
        m_fDistance += fDistance;
        for (int i = m_vWrecks.Count - 1; i >= 0; --i)
        {
            // A wreck destroyed on its own (one that fell onto the ground) compares to null.
            if (!m_vWrecks[i].Key)
            {
                m_vWrecks.RemoveAt(i);
            }
            else if (m_fDistance - m_vWrecks[i].Value > _KeepDistance)
            {
                Destroy(m_vWrecks[i].Key);
                m_vWrecks.RemoveAt(i);
            }
        }
    }

    public void onLevelCompleted()
    {
        foreach (KeyValuePair<GameObject, float> wreck in m_vWrecks)
        {
            if (wreck.Key)
            {
                Destroy(wreck.Key);
            }
        }
        m_vWrecks.Clear();
    }
}
