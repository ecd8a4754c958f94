/*
 * Shows a floating health panel for one enemy: it follows the enemy with a lerp, draws a flat line
 * from the panel toward the enemy, and updates a health bar and percentage text on each health
 * event. A health change shows the panel and, while health stays above the always-show threshold,
 * schedules a fade-out. Destroying the enemy or ending the game sets the stored health to 0 and
 * hides the panel. When the fade's end callback arrives with health at 0, the panel destroys its
 * own GameObject, so hiding and destruction share that one path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EnemyPanel : MonoBehaviour
{
    public float _PositionLerp = 0.9f;
    public float _MinHealthPercentToAlwaysShow = 50;
    public float _MinHealthPercentToBlink = 25;
    public float _ActiveTime = 2;
    public bool _DestroyAfterEnemyDestroyed = true;

    public Vector3 _LocalOffset = Vector3.zero;

    public Enemy _Enemy;
    public DialogFadeInOut _FadeInOut;
    public TextMesh _TextHealthPercent;
    public GUILineRenderer _LineToShip;
    public Color _ColorHealthWarning = Color.red;
    public Renderer _RendererHealthBar;
    public Transform _EnemyTransform;

    private Material m_COMaterialEnergyLeft;

    private Color m_vColorInitHealthText;
    
    public bool Visible
    {
        get
        {
            return _FadeInOut.Visible;
        }
        set
        {
            // Snapping to the target as the panel turns visible keeps it from lerping in from
            // wherever it was last left.
            if (value && !_FadeInOut.Visible)
            {
                m_COTransform.position = _EnemyTransform.position + _LocalOffset;
            }
            _FadeInOut.Visible = value;
        }
    }
    
    private Transform m_COTransform;
    private Transform m_COTransformLineToShip;

    private float m_fHealthPercent = 100;
    private List<GUILineRenderer.GUILinePoint> m_LinePoints = new List<GUILineRenderer.GUILinePoint>();

    void Awake()
    {
        m_COTransform = transform;
        m_COTransformLineToShip = _LineToShip.transform;
        // Once detached from its parent, the panel moves only by its own lerp in world space, not
        // with the enemy.
        m_COTransform.parent = null;

        m_vColorInitHealthText = _TextHealthPercent.color;

        // Point 0 stays at the line's own origin and LateUpdate rewrites point 1 every frame, so
        // the line always has exactly these two points.
        m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));
        m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));

        // Renderer.material gives this renderer its own material instance, so scrolling this bar
        // leaves other panels' bars alone.
        m_COMaterialEnergyLeft = _RendererHealthBar.material;


        _Enemy.EventEnemyHealthChanged += EvHealthChanged;
        _Enemy.EventEnemyDestroyed += EvEnemyDestroyed;
        Stage.EventGameOver += EvGameOver;
        _FadeInOut._EvEndHiding += EvEndHiding;
    }

    void OnDestroy()
    {
        _Enemy.EventEnemyHealthChanged -= EvHealthChanged;
        _Enemy.EventEnemyDestroyed -= EvEnemyDestroyed;
        Stage.EventGameOver -= EvGameOver;
    }

    void LateUpdate()
    {
        if (_Enemy && _EnemyTransform)
        {
            // Each frame the panel closes _PositionLerp * deltaTime of the remaining gap; at 0.9
            // and 60 fps that is about 1.5% per frame.
            m_COTransform.position = Vector3.Lerp(m_COTransform.position, _EnemyTransform.position + _LocalOffset, _PositionLerp * Time.deltaTime);

            if (m_LinePoints.Count > 1)
            {
                Vector3 vToEnemy = _EnemyTransform.position - m_COTransformLineToShip.position;
                // Flattening y keeps the line in the horizontal plane in which GUILineRenderer
                // widens it.
                vToEnemy.y = 0;
                m_LinePoints[1].pos = vToEnemy;
                _LineToShip.SetPoints(m_LinePoints);
            }
        }
        else
        {
            // A destroyed enemy or transform compares as null, so a missing target is handled as
            // if the enemy had been destroyed.
            EvEnemyDestroyed();
        }
    }

    void EvHealthChanged(float fCurrentHealth, float fMaxHealth)
    {
        if (fCurrentHealth > 0 && fMaxHealth > 0)
        {
            // Example: 30 of 120 health gives 0.25 and the text "25%". That is at the default
            // threshold of 25, so the text takes the warning color.
            float fHealthPercent = fCurrentHealth / fMaxHealth;
            SetHealthBar(fHealthPercent);

            Visible = true;

            m_fHealthPercent = fHealthPercent * 100;

            _TextHealthPercent.text = Mathf.CeilToInt(m_fHealthPercent).ToString() + "%";
            if (m_fHealthPercent <= _MinHealthPercentToBlink)
            {
                _TextHealthPercent.color = _ColorHealthWarning;
            }
            else
            {
                _TextHealthPercent.color = m_vColorInitHealthText;
            }

            // Stopping coroutines cancels any pending hide, so each hit restarts the timer. At or
            // below the always-show percentage no new hide starts and the panel stays up.
            StopAllCoroutines();
            if (CanHide())
            {
                StartCoroutine(DelayHide(_ActiveTime));
            }
        }
    }

    void OnEnable()
    {
        // The panel shows the health it holds (full at first) until the next hit changes it.
        SetHealthBar(m_fHealthPercent / 100.0f);
        _TextHealthPercent.text = Mathf.CeilToInt(m_fHealthPercent).ToString() + "%";
    }

    void EvGameOver()
    {
        Visible = false;
        m_fHealthPercent = 0;
    }

    void EvEnemyDestroyed()
    {
        StopAllCoroutines();

        // Hiding runs the fade, whose end callback reaches EvEndHiding and destroys the panel.
        // When the panel is already hidden no fade will run, so EvEndHiding is called directly.
        if (Visible)
        {
            Visible = false;
            m_fHealthPercent = 0;
            SetHealthBar(0);
            _TextHealthPercent.text = "0%";
        }
        else
        {
            m_fHealthPercent = 0;
            EvEndHiding();
        }

        // Disabling the component stops LateUpdate from calling this again every frame once the
        // target is gone.
        enabled = false;
    }

    IEnumerator DelayHide(float fTime)
    {
        if (fTime > 0)
        {
            yield return new WaitForSeconds(fTime);
        }

        // The test is repeated after the wait because EvGameOver can zero the percentage in the
        // meantime without stopping this coroutine.
        if (m_fHealthPercent > _MinHealthPercentToAlwaysShow)
        {
            Visible = false;
        }
    }

    bool CanHide()
    {
        return m_fHealthPercent > _MinHealthPercentToAlwaysShow;
    }

    void EvEndHiding()
    {
        // A plain timed hide leaves health above 0, so only the destroyed and game-over paths
        // reach Destroy.
        if (m_fHealthPercent <= 0 && _DestroyAfterEnemyDestroyed)
        {
            GameObject.Destroy(gameObject);
        }
    }

    void SetHealthBar(float fPercent)
    {
        // The texture offset runs from -0.5 at 0% to 0.5 at 100%, and is 0 at half health.
        m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(-0.5f + fPercent, 0.0f);
    }

    void OnDrawGizmos()
    {
        if (_EnemyTransform)
        {
            Gizmos.DrawSphere(_EnemyTransform.position, 0.2f);
        }
    }
}
