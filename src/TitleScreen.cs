/*
 * Runs the title screen's fade and hands off to the next screen. Awake reads from the save game
 * whether the intro has played, sets default stage and difficulty, darkens the background and
 * logo, and sizes the logo. Each Update runs one of two fades while a timer counts down
 * bkgFadeTime, then invokes LoadMainMenu once. On the first run the logo fades along bkgFadeAnim
 * and the loading screen opens for stage 0 with ship 3. Otherwise the background fades in and
 * FadeScreen is shown. When FadeScreen finishes showing, EvEndFadingToStage lowers the resolution
 * and opens the loading screen.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
    private float timer;
    private bool m_bIntro = true;
    //--------------------------------------
    void Awake()
    {
        // The intro path runs only when the save game says the intro has not played;
        // ShowStageSelector is then stored as 0.
        m_bIntro = !SaveGame.IsIntroPlayed;
        GameSettings.SelectedStage = 1;
        GameSettings.SelectedDifficulty = EGameDifficulty.Default;
        PlayerPrefsWrapper.SetInt("ShowStageSelector", m_bIntro ? 0 : 1);
        // Init Flurry
        FlurryWrapper.startSession(string.Empty, "FLURRY_API_KEY");

		// In app billing
        TSingleton<BillingManager>.singleton.Init();

        // Static flag reset on each load so LoadMainMenu is invoked only once per visit.
        launched = false;

		timer = bkgFadeTime;
		
		// Przyciemnij tlo i logo
		bkgRenderer.material.color = Color.black;
	    logoIdRenderer.color = Color.white * 0.5f;

        ResizeSplash();

        if (m_bIntro)
        {
            copyrightRenderer.material.color = Color.black;
			copyrightRenderer.GetComponent<TextMesh>().color = Color.black;
        }
        else
        {
            titleAnim.Play();
        }
    }

    public float scaleIPhone5 = 1.0F;
    public float scaleIPhone = 1.0F;
    public float scaleIPad = 1.0F;
    public float scaleAndroid = 1.0F;

    void Start()
    {
        TSingleton<FadeScreen>.singleton.SetVisble(false);
        // The background's scale and x position are stretched by GUICamera.aspectMultiplier.
        bkgRenderer.transform.localScale *= GUICamera.aspectMultiplier;
        Vector3 pos = bkgRenderer.transform.localPosition;
        pos.x *= GUICamera.aspectMultiplier;
        bkgRenderer.transform.localPosition = pos;

        if (!m_bIntro)
        {
            // Subscribed only on the menu path; the handler unsubscribes itself.
            FadeScreen.EventEndShowing += EvEndFadingToStage;
        }
    }

    void Update()
    {
        if (m_bIntro)
        {
            FadeToIntro();
        }
        else
        {
            FadeToMenu();
        }
    }

    private void FadeToMenu()
    {
        logoIdRenderer.color = logoRenderer.material.color*0.5f;

        // With bkgFadeTime at or near zero nothing happens here, and LoadMainMenu is never
        // invoked.
        if (bkgFadeTime>float.Epsilon)
        {
            timer -= Time.deltaTime;
            if (timer < 0 && !launched)
            {
                launched = true;
                bkgRenderer.material.color = Color.white;
                timer = 0;
                Invoke("LoadMainMenu", 0.0f);
            }

            // Jasnosc ekranu
            float phase = 1.0f - Mathf.Clamp01(Mathf.Max(timer, 0) / bkgFadeTime);

            // Here the phase rises from 0 to 1 as the timer runs down. With bkgFadeTime 2 and
            // timer 0.5, the phase is 0.75.
            Color col = Color.white;
            col.a = bkgFadeAnim.Evaluate(phase);
            bkgRenderer.material.color = col;
        }
    }

    private void FadeToIntro()
    {
        if (bkgFadeTime > float.Epsilon)
        {
            timer -= Time.deltaTime;
            if (timer < 0 && !launched)
            {
                launched = true;
                timer = 0;
                Invoke("LoadMainMenu", 0.0f);
            }

            // Jasnosc ekranu
            float phase = Mathf.Clamp01(Mathf.Max(timer, 0) / bkgFadeTime);

            // On the intro path the phase falls from 1 to 0, and the logo ID follows at half
            // strength.
            Color col = Color.white;
            col.a = bkgFadeAnim.Evaluate(phase);
            logoRenderer.material.color = col;
            logoIdRenderer.color = col * 0.5f;
        }
    }

    private void LoadMainMenu()
    {
        if (m_bIntro)
        {
            GameSettings.SelectedShip = 3;
            GameSettings.SelectedStage = 0;
            TSingleton<LevelLoadingScreen>.singleton.Visible = true;
        }
        else
        {
            TSingleton<FadeScreen>.singleton.Visible = true;
        }
    }

    private void ResizeSplash()
    {
        float phoneMultiplier = 0.8F;
        float defaultMultiplier = 0.5F;

        float aspect = (float) Screen.height/(float) Screen.width;

        // Width is scaleAndroid times 0.5 and height is width divided by height/width. Height is
        // then halved. At 1920x1080 with scale 1, that gives x 0.5 and y ≈ 0.444. The Vector2
        // widens with z = 0, so z scale becomes 0.
        phoneMultiplier = scaleAndroid;
        phoneMultiplier *= defaultMultiplier;

        Vector3 scale = logoIdRenderer.transform.localScale;
        scale.x = phoneMultiplier;
        scale.y = scale.x/aspect;
        scale = Vector3.Scale(scale, new Vector2(1, 0.5f));
        logoIdRenderer.transform.localScale = scale;
    }

    public AnimationCurve bkgFadeAnim;
    public float bkgFadeTime;
    public Renderer bkgRenderer;
    public Renderer copyrightRenderer;
    public Renderer logoRenderer;
    public GUITexture logoIdRenderer;

    public Animation titleAnim;

    public static bool launched;

    private void EvEndFadingToStage()
    {
        // Runs once, after FadeScreen finishes showing on the menu path.
        GameSettings.SetLowResolution();
        FadeScreen.EventEndShowing -= EvEndFadingToStage;
        TSingleton<LevelLoadingScreen>.singleton.Visible = true;
    }
}
