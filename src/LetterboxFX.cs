/*
 * Letterboxes the cameras in _CropCameras by shrinking their viewport rects to a centered band,
 * while a margin-colored child camera made in Start fills the strips left uncovered. While the
 * margins show, the main camera's clear is switched off so that it does not paint over them.
 * Launch turns the effect on and enables Update, which moves a 0-to-1 timer and hands the curve
 * value at that timer to UpdateSize.
 */
using UnityEngine;

/*
A child camera created at start renders the margins.
_CropCameras are the cameras to crop.
*/
public class LetterboxFX : MonoBehaviour
{
    public float            _MarginSize = 0.1f;
    public Color            _MarginColor = Color.black;
    public AnimationCurve   _MarginFadeAnim;
    public float            _MarginFadeSpeed = 1;
    public bool             _ActiveOnStart;

    public Camera[]         _CropCameras;

    Camera                  m_ClearCamera;
    Rect                    m_NormalizedRect;
    float                   m_fTimer;
    float                   m_fFadeSpeed;

    void Start()
    {
        m_NormalizedRect = new Rect(0,0,1,1);

        GameObject GO = new GameObject("Clear Camera",typeof(Camera));
        GO.transform.parent = transform;
        m_ClearCamera = GO.GetComponent<Camera>();
        m_ClearCamera.clearFlags = CameraClearFlags.Color;
        m_ClearCamera.backgroundColor = _MarginColor;
        // Depth -10 draws this camera before cameras of higher depth, and culling mask 0 makes it
        // only clear the screen to the margin color.
        m_ClearCamera.depth = -10;
        m_ClearCamera.cullingMask = 0;
        // Update stays off until Launch, so full margins on an active start show at once with no
        // animation.
        enabled = false;
        Enable( _ActiveOnStart );
        if( _ActiveOnStart )
        {
            m_fTimer = 1.0f;
            UpdateSize();
        }
    }

    void Enable( bool bEnable )
    {
        m_ClearCamera.enabled = bEnable;
        Camera.main.clearFlags = bEnable ? CameraClearFlags.Nothing : CameraClearFlags.Color;
    }

    public void Launch()
    {
        Camera.main.clearFlags = CameraClearFlags.Nothing;
        m_ClearCamera.enabled = true;
        // The positive speed makes Update run the timer up, fading the margins in, and stop at 1.
        m_fFadeSpeed = _MarginFadeSpeed;
        UpdateSize();
        enabled = true;
    }

    void Update()
    {
        m_fTimer += m_fFadeSpeed * Time.deltaTime;
        if( m_fFadeSpeed> 0.0f )
        {
            if( m_fTimer >= 1.0f )
            {
                m_fTimer = 1.0f;
                enabled = false;
            }
        }
        else if( m_fTimer <= 0f )
        {
            m_fTimer = 0f;
            Enable( false );
            enabled = false;
        }
        UpdateSize();
    }

    void UpdateSize()
    {
        float fReduce = _MarginSize * _MarginFadeAnim.Evaluate( m_fTimer );
        foreach( Camera C in _CropCameras )
        {
            // Example: _MarginSize 0.1 and a curve value of 1 give height 0.9 and y 0.05, a 5%
            // band at the top and bottom of every crop camera.
            m_NormalizedRect.height = 1.0f - fReduce;
            m_NormalizedRect.y = fReduce * 0.5f;
            C.rect = m_NormalizedRect;
        }
    }
}
