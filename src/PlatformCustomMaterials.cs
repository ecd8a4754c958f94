using UnityEngine;

/// <summary>
/// Materials for one graphics device: QualityManager takes the first entry whose lowercase
/// _GraphicsDeviceName occurs in the device name, or entry 0 when none does.
/// </summary>
[System.Serializable]
public class PlatformCustomMaterials
{
    public string _GraphicsDeviceName = "";
    public Material _WaterMaterial;
}
