/*
 * Announces each shadow caster through static events, removing the component when the selected
 * quality turns shadows off.
 */
using System;

public class ShadowCaster : UnityEngine.MonoBehaviour
{

    public static event System.Action<ShadowCaster> EventCreated;

    public static event System.Action<ShadowCaster> EventDestroyed;

    public void Start()
    {
        if (QualityManager._Selected != null && !QualityManager._Selected._RenderShadows)
        {
            // Destroy takes effect later, so EventCreated still fires for this caster and
            // EventDestroyed follows when OnDestroy runs.
            Destroy(this);
        }
        if (ShadowCaster.EventCreated != null)
        {
            ShadowCaster.EventCreated(this);
        }
    }

    public void OnDestroy()
    {
        if (ShadowCaster.EventDestroyed != null)
        {
            ShadowCaster.EventDestroyed(this);
        }
    }

}
