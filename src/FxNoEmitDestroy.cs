using System;
using UnityEngine;

/// <summary>
/// A one-shot effect: its particle systems emit for _EmitTime seconds and then stop emitting; when
/// the particles already out have had _FadeTime seconds to die, it raises EventFxDestroyed and
/// destroys its object.
/// </summary>
public class FxNoEmitDestroy : MonoBehaviour
{
    public event Action EventFxDestroyed;

    public float _EmitTime = 1.0f;
    public float _FadeTime = 1.0f;

    void Start()
    {
        Invoke("StopEmission", _EmitTime);
    }

    void StopEmission()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.enableEmission = false;
        }
        Invoke("DestroyFx", _FadeTime);
    }

    void DestroyFx()
    {
        if (EventFxDestroyed != null)
        {
            EventFxDestroyed();
        }
        Destroy(gameObject);
    }
}
