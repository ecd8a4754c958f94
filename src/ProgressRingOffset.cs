/*
 * Shows a fill fraction by sliding the main texture of each renderer horizontally, skipping the
 * span between the dead-zone bounds.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ProgressRingOffset : MonoBehaviour
{
    public void Fill(float fPercent)
    {
        float fAvaibleRange = 1.0f - (_DeadZoneMax - _DeadZoneMin);
        float fRealPercent = fPercent;
        fRealPercent *= fAvaibleRange;

        // Example: dead zone 0.4 to 0.6 leaves a range of 0.8; Fill(0.6) gives 0.48, and since 0.6
        // exceeds 0.5 it jumps by 0.2 to 0.68, giving an x offset of 0.1818.
        if(fPercent > ( _DeadZoneMin / fAvaibleRange))
        {
            fRealPercent += _DeadZoneMax - _DeadZoneMin;
        }

        for (int i = 0; i < _Renderers.Length; i++)
        {
            _Renderers[i].material.SetTextureOffset("_MainTex", new Vector2(-0.505f + fRealPercent * 1.01f, _OffsetY));
        }
    }

    public float _DeadZoneMin;
    public float _DeadZoneMax;
    public float _OffsetY;

    public Renderer[] _Renderers;
}
