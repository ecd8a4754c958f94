using UnityEngine;

/// <summary>
/// Scales in like DialogScaleInOut, but overshoots its full size and settles back (ease-out
/// "back" curve), so a number that changes pops; scaling out runs the same curve backwards.
/// </summary>
public class DialogBounceScaleInOut : DialogScaleInOut
{
    /// <summary>
    /// How far it overshoots; 1.70158 goes about 10% past full size.
    /// </summary>
    public float _Overshoot = 1.70158f;

    protected override void SetScale(float fScale)
    {
        float t = fScale - 1.0f;
        base.SetScale(1.0f + t * t * ((_Overshoot + 1.0f) * t + _Overshoot));
    }
}
