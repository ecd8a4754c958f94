/*
 * Sets this renderer's material render queue to the chosen base queue plus an offset, e.g.
 * Transparent with offset 5 gives 3005.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour
{
    public enum RenderQueueType
    {
        Background = 1000,
        Geometry = 2000,
        AlphaTest = 2450,
        Transparent = 3000,
        Overlay = 4000
    }

    public int _Offset;
    public RenderQueueType _Type = RenderQueueType.Geometry;

    private void Start()
    {
        renderer.material.renderQueue = (int)(_Type + _Offset);
    }
}
