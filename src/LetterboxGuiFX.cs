/*
 * Draws letterbox bars as two GUI-layer quads under this object, sizes them from the orthographic
 * _GuiCamera, and slides them between hidden and shown positions. FadeIn and FadeOut set the
 * timer's start and the sign of its speed. Update then moves the timer with unscaled time until it
 * reaches 1 or 0, and UpdatePosition turns the curve value at the timer into the bars' vertical
 * offsets. Start builds the quads, can show them fully at once, and can schedule FadeIn after
 * _FadeInDelay.
 */
using UnityEngine;
using System.Collections;

public class LetterboxGuiFX : TSingleton<LetterboxGuiFX>
{
    public float            _MarginSize = 0.1f;
    public float            _MarginFadeSpeed = 1;
    public Material         _MarginMaterial;
    public AnimationCurve   _MarginFadeAnim;

    public Camera           _GuiCamera;

    public bool             _ActiveOnStart;
    public float            _FadeInDelay;

    Rect                    m_NormalizedRect;
    float                   m_fTimer;
    float                   m_fFadeSpeed;

    /// <summary>
    /// Holds a bar's transform; setting LocalPosition writes straight through to it, so CoTransform
    /// must be assigned first.
    /// </summary>
    public class Margin
    {
        Transform   m_CoTransform;
        Vector3     m_vLocalPosition;

        public Transform CoTransform
        {
            get
            {
                return m_CoTransform;
            }
            set
            {
                m_CoTransform = value;
            }
        }

        public Vector3 LocalPosition
        {
            get
            {
                return m_vLocalPosition;
            }
            set
            {
                m_vLocalPosition = value;
                m_CoTransform.localPosition = m_vLocalPosition;
            }
        }
    }

    Margin     m_TopMargin = new Margin();
    Margin     m_BottomMargin = new Margin();

    float      m_fScreenSize;
    float      m_fMarginSize;

    void Start()
    {
        //Create primitive
        GameObject TopMarginGO = GameObject.CreatePrimitive(PrimitiveType.Quad);
        Destroy(TopMarginGO.collider);
        TopMarginGO.layer = LayerMask.NameToLayer("GUI");
        TopMarginGO.name = "Top Margin";

        TopMarginGO.renderer.sharedMaterial = _MarginMaterial;
        Transform TopMarginT = TopMarginGO.transform;
        TopMarginT.parent = transform;
        //compute initial Orthographic Size.
        m_fScreenSize = _GuiCamera.orthographicSize * 2.0f;
        Vector3 vSize = Vector3.one * m_fScreenSize;
        // With that height of 10, _MarginSize 0.1 and aspect 1.5, the bar is 10 * 0.1 * 0.5 * 1.5
        // = 0.75 units tall, and the x scale becomes 15, the full visible width.
        m_fMarginSize = (m_fScreenSize * _MarginSize) * 0.5f * _GuiCamera.aspect;
        vSize.x *= _GuiCamera.aspect;
        vSize.y = m_fMarginSize;
        vSize.z = 1.0f;
        TopMarginT.localScale = vSize;


        m_TopMargin.CoTransform = TopMarginT;
        m_TopMargin.LocalPosition = new Vector3(0,0,1.0f);

        //Create the bottom margin.
        TopMarginGO = (GameObject) Instantiate(TopMarginGO);
        TopMarginGO.name = "Bottom Margin";
        Destroy(TopMarginGO.collider);
        TopMarginGO.transform.parent = transform;

        m_BottomMargin.CoTransform = TopMarginGO.transform;
        m_BottomMargin.LocalPosition = new Vector3(0,0,1.0f);

        Enable( _ActiveOnStart );
        if( _ActiveOnStart )
        {
            m_fTimer = 1.0f;
            UpdatePosition();
        }

        // With a delay the component stays enabled, but Update does nothing while the fade speed
        // is still zero.
        if( _FadeInDelay > float.Epsilon )
        {
            StartCoroutine(DelayedFade(_FadeInDelay));
        }
        else
        {
            enabled = false;
        }
    }

    IEnumerator DelayedFade(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        FadeIn();
    }


    void Enable( bool bEnable )
    {
        m_TopMargin.CoTransform.renderer.enabled = bEnable;
        m_BottomMargin.CoTransform.renderer.enabled = bEnable;
    }

    public void FadeIn()
    {
        m_fTimer = 0.0f;
        m_fFadeSpeed = _MarginFadeSpeed;
        UpdatePosition();
        Enable( true );
        enabled = true;
    }

    public void FadeOut()
    {
        // FadeOut starts from fully shown bars, and Update hides the renderers once the timer
        // reaches 0.
        m_fTimer = 1.0f;
        m_fFadeSpeed = -_MarginFadeSpeed;
        UpdatePosition();
        Enable( true );
        enabled = true;
    }

    void Update()
    {
        if( Mathf.Abs( m_fFadeSpeed ) > float.Epsilon )
        {
            // Unscaled time keeps the fade at real-time speed while the game is slowed or paused.
            m_fTimer += m_fFadeSpeed * Time.unscaledDeltaTime;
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
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        float fReduce = m_fMarginSize * _MarginFadeAnim.Evaluate( m_fTimer );
        //Top margin
        Vector3 vPos = m_TopMargin.LocalPosition;
        // Offsets are from this object's origin. With height 10 and a bar of 0.75, a curve value
        // of 0 puts the center at 5.375, so the bar's lower edge sits at the half-height 5; a
        // curve value of 1 puts the center at 4.625, so the bar spans 4.25 to 5.
        vPos.y = m_fScreenSize*0.5f + m_fMarginSize*0.5f -fReduce;
        m_TopMargin.LocalPosition = vPos;
        //Bottom margin
        vPos.y = -vPos.y;
        m_BottomMargin.LocalPosition = vPos;
    }
}
