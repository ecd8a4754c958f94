/*
 * Counts down _Seconds as mm:ss text and a progress ring, and shows the second info panel after
 * two seconds. The countdown ends when time runs out or the speed-up button is clicked. Either way
 * it switches to the third panel, then after 0.5 s disables itself and raises
 * EventCounterFinished. A click also speeds up "Shield" production and raises
 * EventBtnSpeedUpPressed.
 */
using UnityEngine;
using System.Collections;
using System;

public class TutorialDialogTimer : MonoBehaviour
{
    public static event Action EventCounterFinished;
    public static event Action EventBtnSpeedUpPressed;

    public TextMesh _TextMesh;
    public GameObject _Info1;
    public GameObject _Info2;
    public GameObject _Info3;
    public Renderer _ProgressRing;
    public TButton _SpeedUpBtn;
    public GameObject _BlinkBtnSpeedUp;

    public float _Seconds = 15.0f;
    public float _DelayEnableSpeedUpBlinkig = 2.0f;

    /// <summary>
    /// Runtime copies, so the inspector values stay untouched and serve as totals.
    /// </summary>
    private float m_fSeconds;
    private float m_fDelayEnableSpeedUpBlinkig;

    //--------------------------------------
    void Awake()
    {
        m_fSeconds = _Seconds;
        m_fDelayEnableSpeedUpBlinkig = _DelayEnableSpeedUpBlinkig;
        _Info3.SetActive(false);
        _Info2.SetActive(false);
    }

    void Start()
    {
        // The delay is fixed at 2 s, not taken from a field.
        StartCoroutine(DelaysShowSpeedUp(2.0f));
    }

    void Update()
    {
        // Once seconds reach zero, the text and ring stop updating.
        if (m_fSeconds > 0)
        {
            m_fSeconds -= Time.deltaTime;
            if (m_fSeconds <= 0)
            {
                m_fSeconds = 0;
                _Info1.SetActive(false);
                _Info2.SetActive(false);
                _Info3.SetActive(true);
                StartCoroutine(DelaysShowPressBack(0.5f));
            }

            // Rounds up, so 14.2 s shows 00:15, and only exactly zero shows 00:00.
            TimeSpan timeSpan = new TimeSpan(0, 0, Mathf.CeilToInt(m_fSeconds));
            _TextMesh.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
            // Offset runs from -0.5 with all time left to 0 at half and 0.5 at zero. With 7.5 of
            // 15 s left, it is 0.
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - m_fSeconds / _Seconds, 0));
            CheckSpeedUpPressed();
        }
    }

    IEnumerator DelaysShowSpeedUp(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        _Info2.SetActive(true);
    }

    IEnumerator DelaysShowPressBack(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        // Disabling stops Update before listeners hear that the countdown finished.
        enabled = false;
        if (EventCounterFinished != null)
        {
            EventCounterFinished();
        }
    }

    void CheckSpeedUpPressed()
    {
        // The button responds only while the second panel is visible and time remains. The blink
        // delay also counts down only then.
        if (_Info2.activeSelf)
        {
            if (m_fSeconds > 0)
            {
                if (m_fDelayEnableSpeedUpBlinkig > 0)
                {
                    m_fDelayEnableSpeedUpBlinkig -= Time.deltaTime;
                    if (m_fDelayEnableSpeedUpBlinkig <= 0)
                    {
                        _BlinkBtnSpeedUp.SetActive(true);
                    }
                }

                if (Input.GetMouseButtonDown(0))
                {
                    Ray ray = TSingleton<GUICamera>.singleton._GUICamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    // The click ray from the GUI camera is tested against this button's collider
                    // alone.
                    if (_SpeedUpBtn._Collider.Raycast(ray, out hit, Mathf.Infinity))
                    {
                        // Zeroing the time stops Update's countdown branch and makes the text read
                        // 00:00.
                        m_fSeconds = 0;
                        _Info1.SetActive(false);
                        _Info2.SetActive(false);
                        _Info3.SetActive(true);
                        StartCoroutine(DelaysShowPressBack(0.5f));

                        TimeSpan timeSpan = new TimeSpan(0, 0, Mathf.CeilToInt(m_fSeconds));
                        _TextMesh.text = timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
                        _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - m_fSeconds / _Seconds, 0));
                        TSingleton<UpgradeManager>.singleton.SpeedUpProduction("Shield");
                        if (EventBtnSpeedUpPressed != null)
                        {
                            EventBtnSpeedUpPressed();
                        }
                    }
                }
            }
        }
    }
}
