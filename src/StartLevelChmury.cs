/*
 * Scrolls layered cloud objects toward the camera, wrapping each one back to start once it passes
 * end, with a wind sound attached. When the game starts it stops wrapping, speeds the layers up,
 * fades the wind out and destroys itself once the fade is over.
 */
using System;
using UnityEngine;

public class StartLevelChmury : MonoBehaviour 
{
    [Serializable]
    public class ChmuraLayer
    {
        public GameObject Chmura;
        public float speed_multiplier = 1.0f;
    }

    public float speed;
    public float start, end;
	public ChmuraLayer[] Warstwy;
    public float _FadeOutTargetVolume, _FadeOutTargetPitch, _FadeOutTime;

    SfxFade m_WindSfx;
    bool close = false;
    float m_fWindVolume = 1f;


    void Awake()
    {
        m_WindSfx = gameObject.GetComponent<SfxFade>();
    }

    void OnEnable()
    {
        Stage.EventStartGame += EvStartGame;
        DialogEquipShip.EventDialogIsVisible += EvEquipDialogVisible;
    }

    void OnDisable()
    {
        Stage.EventStartGame -= EvStartGame;
        DialogEquipShip.EventDialogIsVisible -= EvEquipDialogVisible;
    }


    void EvStartGame()
    {
        close = true;
        m_WindSfx.Fade(_FadeOutTargetVolume, _FadeOutTargetPitch, _FadeOutTime);

        speed = 12.0f;
        // The 0.1 s margin lets the fade finish before the object is destroyed.
        Destroy(gameObject, _FadeOutTime + 0.1f);

        // Multipliers are raised to at least 1 so no layer moves slower than the exit speed.
        for (int i = 0; i != Warstwy.Length; i++)
        {
            Warstwy[i].speed_multiplier = Mathf.Max(Warstwy[i].speed_multiplier, 1f);
        }
    }

    void EvEquipDialogVisible()
    {
        m_WindSfx.audio.Play();
    }


    void Update()
    {
        for (int i = 0; i != Warstwy.Length; i++)
        {
            Vector3 position = Warstwy[i].Chmura.transform.localPosition;
            position.z -= speed * Warstwy[i].speed_multiplier * Time.deltaTime;
            // Once close is set, layers keep moving past end instead of wrapping.
            if (position.z < end && !close)
            {
                position.z = start;
            }

            Warstwy[i].Chmura.transform.localPosition = position;
        }
    }
}
