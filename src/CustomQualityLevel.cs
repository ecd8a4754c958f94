/// <summary>
/// The quality levels that QualityManager picks from the device and maps to a QualityOption.
/// </summary>
public enum CustomQualityLevel
{
    High,
    Medium,
    Low,
}
