/*
 * Sets the GUI camera's orthographic size from the screen's current shape, once in Awake and again
 * whenever SystemManager reports an orientation change. Only the singleton instance subscribes to
 * that event, and only it unsubscribes in OnDestroy.
 */
using UnityEngine;

public class GUICamera : TSingleton<GUICamera> {

    public Camera _GUICamera;
    public GameObject _Vignette;
    public bool _Resize = false;
    public float _LandscapeSize = 3.17f;
    public float _PortraitSize = 3.17f;
    
    public static float aspectMultiplier = 1.0f;

	protected override void Awake () 
    {
        base.Awake();

        if (this == singleton)
        {
            SystemManager.EventScreenOrientationChanged += EvScreenRotated;

            InitCameraOrtographicSize(_Resize);
        }
    }

    protected override void OnDestroy()
    {
        if (this == singleton)
        {
            SystemManager.EventScreenOrientationChanged -= EvScreenRotated;
        }

        base.OnDestroy();        
    }

    public void InitCameraOrtographicSize(bool resize)
    {
        // The flag is stored so that a later rotation calls back in with the same value.
        _Resize = resize;
        aspectMultiplier = 1.0f;        
        // Only a screen strictly wider than tall counts as landscape; a square screen takes the
        // portrait size.
        if (Screen.width > Screen.height)
        {
            _GUICamera.orthographicSize = _LandscapeSize;
        }
        else
        {
            _GUICamera.orthographicSize = _PortraitSize;
        }
    }

    public static void InitCamera(bool resize)
    {
        // This relies on the singleton having already run Awake.
        singleton.InitCameraOrtographicSize(resize);
    }

    void EvScreenRotated(ScreenOrientation eScreenOreintation)
    {
        InitCameraOrtographicSize(_Resize);
    }

    void OnDrawGizmos()
    {
        if (_GUICamera)
        {
        }
    }
}
