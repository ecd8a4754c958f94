using UnityEngine;

/// <summary>
/// What one quality level turns on or off: frame rate, shader LOD, mipmap bias, low-quality
/// bullets, shadows and the vignette overlay. Set in QualityManager's inspector, one per level.
/// </summary>
[System.Serializable]
public class QualityOption
{
    public CustomQualityLevel _QualityLevel = CustomQualityLevel.High;
    public int _TargetFrameRate = 60;
    public int _ShaderMaximumLOD = 600;
    public float _GlobalMipmapBias = 0.0f;
    public bool _LowQualityBullets = false;
    public bool _RenderShadows = true;
    public bool _RenderVignette = true;
}
