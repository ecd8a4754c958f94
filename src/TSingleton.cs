using UnityEngine;

/// <summary>
/// Base of the scene singletons: the first instance to wake becomes the singleton, a later one
/// destroys its own game object; the singleton is cleared when it is destroyed.
/// </summary>
public class TSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Singleton;

    public static T singleton
    {
        get { return m_Singleton; }
    }

    protected virtual void Awake()
    {
        if (m_Singleton == null)
        {
            m_Singleton = this as T;
        }
        else if (m_Singleton != this)
        {
            Destroy(gameObject);
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_Singleton == this)
        {
            m_Singleton = null;
        }
    }
}
