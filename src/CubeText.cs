using UnityEngine;

/// <summary>
/// Text built from cube pieces in the scene. Its look comes from the scene and its own animation
/// ("StarBonus"), which Popup starts at a random point so that popups do not move in step.
/// </summary>
public class CubeText : MonoBehaviour
{
}
