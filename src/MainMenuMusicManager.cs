/*
 * Plays menu music through one MusicSlot per active child AudioSource, each a small state machine
 * that fades its source in or out along _FadeInOutCurve. The instance that is the singleton after
 * base.Awake builds the slots, subscribes to game and dialog events, and survives scene loads;
 * OnDestroy removes the same subscriptions. Update ticks every slot each frame. A song change
 * cross-fades: the current slot fades out while the next slot fades the new clip in, and the
 * active slot's end-of-song event advances a looping playlist in _Songs.
 */
using System;
using System.Collections;
using UnityEngine;

public class MainMenuMusicManager : TSingleton<MainMenuMusicManager>
{
    public static MusicManager instance;

    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            // At least one child AudioSource is needed, since slot 0 is indexed right after the
            // array is built.
            AudioSource[] tAudio = GetComponentsInChildren<AudioSource>();
            m_tMusicSlots = new MusicSlot[tAudio.Length];

            for (int i = 0; i < m_tMusicSlots.Length; ++i)
            {
                m_tMusicSlots[i] = new MusicSlot();
                m_tMusicSlots[i].Init(tAudio[i], this);
            }
            // The active slot holds the end-of-song handler, which FadeOutFadeIn moves on.
            m_tMusicSlots[m_nCurrentMusicSlot].EventEndSong += EvEndSong;

            Stage.EventStartGame += EvStartGame;
            Intro.EventIntroStarted += EvIntroStarted;
            DialogQuitStage.EventBtnRestartPressed += EvRestartStage;
            DialogSelectStage.EventDialogActivated += EvStageSelectorDialogActivated;
            // Several separate events, such as a new game, going back to the main menu and the
            // news dialog, all call EvStartNewGame, which fades in the first song.
            LevelLoadingScreen.EventStartNewGame += EvStartNewGame;
			StageIntro.EventBackToMainMenu += EvStartNewGame;
			DialogNews.EventStartNewGame += EvStartNewGame;
            GameSettings.EventMusicMaxVolumeChanged += EvMusicMaxVolumeChanged;

            // The object and its audio sources persist across scene loads, so the music keeps
            // playing through level changes.
            DontDestroyOnLoad(gameObject);
        }
    }

    protected override void OnDestroy()
    {
        if (singleton == this)
        {
            // Unsubscribes the same handlers as Awake, since the static events would otherwise
            // keep calling into this destroyed object.
            Stage.EventStartGame -= EvStartGame;
            Intro.EventIntroStarted -= EvIntroStarted;
            DialogQuitStage.EventBtnRestartPressed -= EvRestartStage;
            DialogSelectStage.EventDialogActivated -= EvStageSelectorDialogActivated;
            GameSettings.EventMusicMaxVolumeChanged -= EvMusicMaxVolumeChanged;
            LevelLoadingScreen.EventStartNewGame -= EvStartNewGame;
			StageIntro.EventBackToMainMenu -= EvStartNewGame;
			DialogNews.EventStartNewGame -= EvStartNewGame;
            base.OnDestroy();
        }
    }

    void Start()
    {
        // Runs after every Awake, so the slots already exist, and m_nSelectedSongIndex is still 0,
        // so the first song fades in.
        if (_FadeInOnAwake)
        {
            FadeIn(_Songs[m_nSelectedSongIndex]);
        }
    }

    public AnimationCurve _FadeInOutCurve;
    public AudioClip[] _Songs;

    int m_nSelectedSongIndex;

    public float _TimeFadeIn = 2.0f;
    public float _TimeFadeOut = 1.0f;

    MusicSlot[] m_tMusicSlots;

    int m_nCurrentMusicSlot;

    public bool _FadeInOnAwake = true;

    /// <summary>
    /// Reads the active slot's maximum but writes to all slots, so a slot that fades in later also
    /// uses the new volume.
    /// </summary>
    public float Volume
    {
        get
        {
            return m_tMusicSlots[m_nCurrentMusicSlot].Volume;
        }
        set
        {
            for (int i = 0; i < m_tMusicSlots.Length; ++i)
            {
                m_tMusicSlots[i].Volume = value;
            }
        }
    }

    void Update()
    {
        for (int i = 0; i < m_tMusicSlots.Length; ++i)
        {
            m_tMusicSlots[i].Update();
        }
    }

    public void FadeIn()
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeIn();
    }

    public void FadeIn(AudioClip coAudioClip)
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeIn(coAudioClip);
    }

    public void FadeOut()
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeOut();
    }


    public void FadeOut(float fTimeFadeOut)
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeOut(fTimeFadeOut);
    }

    public void FadeOutFadeIn(AudioClip coAudioClip)
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeOut();
        // Only the active slot carries the end-of-song handler, so a slot that is fading out
        // cannot advance the playlist.
        m_tMusicSlots[m_nCurrentMusicSlot].EventEndSong -= EvEndSong;
        // Slots are used in turn and wrap, so with two slots the index goes 0, 1, 0. With one
        // slot, that slot fades out and then, being in FADE_OUT, takes the new clip and fades back
        // in.
        ++m_nCurrentMusicSlot;
        if (m_nCurrentMusicSlot >= m_tMusicSlots.Length)
        {
            m_nCurrentMusicSlot = 0;
        }
        m_tMusicSlots[m_nCurrentMusicSlot].FadeIn(coAudioClip);
        m_tMusicSlots[m_nCurrentMusicSlot].EventEndSong += EvEndSong;
    }

    public void Stop()
    {
        m_tMusicSlots[m_nCurrentMusicSlot].Stop();
    }

    /// <summary>
    /// Mutes or restores all audio through the global listener volume, separately from the slots'
    /// own volumes.
    /// </summary>
    public static void EnableSound(bool bEnabled)
    {
        if (bEnabled)
        {
            AudioListener.volume = 1.0f;
        }
        else
        {
            AudioListener.volume = 0.0f;
        }
    }

    void EvEndSong(MusicSlot coMusicSlot)
    {
        // With one song or none the playlist does not advance, and the slot stays stopped. With
        // three songs, index 2 wraps to 0.
        if (_Songs.Length > 1)
        {
            ++m_nSelectedSongIndex;
            if (m_nSelectedSongIndex >= _Songs.Length)
            {
                m_nSelectedSongIndex = 0;
            }

            FadeOutFadeIn(_Songs[m_nSelectedSongIndex]);
        }
    }

    void EvIntroStarted()
    {
        FadeOut();
    }

    void EvStartGame()
    {
        FadeOut();
    }

    void EvMusicMaxVolumeChanged(float fMaxVolume)
    {
        Volume = fMaxVolume;
    }

    /// <summary>
    /// FadeIn with a clip only acts while the active slot is stopped, paused or fading out; if the
    /// slot is playing or fading in, the call changes nothing.
    /// </summary>
    void EvStageSelectorDialogActivated()
    {
        FadeIn(_Songs[0]);
    }

    void EvQuitStage()
    {
        FadeIn(_Songs[0]);
    }

    void EvRestartStage()
    {
        FadeIn(_Songs[0]);
    }

    void EvStartNewGame()
    {
        FadeIn(_Songs[0]);
    }

    /// <summary>
    /// Loads the named .ogg file from the TempSfx folder under Application.dataPath into
    /// _Songs[nIndex]. Only index 0 starts playing, and an empty download instead fades in the
    /// slot's current clip.
    /// </summary>
    IEnumerator Load(string strSampleName, int nIndex)
    {
        strSampleName = strSampleName + ".ogg";
        WWW www = new WWW("file://" + Application.dataPath + "/TempSfx/" + strSampleName);
        yield return www;
        if (www.size > 0)
        {
            _Songs[nIndex] = www.GetAudioClip(false);
            if (nIndex == 0)
            {
                FadeIn(_Songs[nIndex]);
            }
        }
        else
        {
            FadeIn();
        }
    }

    /// <summary>
    /// Wraps one AudioSource with the states STOP, PAUSE, PLAY, FADE_IN and FADE_OUT. Update does
    /// work only while m_bEnabled is set. The fade methods set it, and reaching STOP or PAUSE
    /// clears it on the next tick, which is also how the PLAY end-of-song check ends after Stop.
    /// </summary>
    public class MusicSlot
    {
        public Action<MusicSlot> EventEndSong;

        bool m_bEnabled;

        enum EState
        {
            STOP,
            PAUSE,
            PLAY,
            FADE_IN,
            FADE_OUT
        }

        EState m_eState;

        float m_fFadeInOutTimer;
        float m_fMaxVolume = 1.0f;
        AnimationCurve m_COFadeInOutCurve;
        AudioSource m_COAudioSource;

        float m_fTimeFadeIn = 2.0f;
        float m_fInitTimeFadeOut = 1.0f;
        /// <summary>
        /// Duration of the current fade-out. FadeOut(float) overrides it, and the end of each
        /// fade-out restores m_fInitTimeFadeOut.
        /// </summary>
        float m_fTimeFadeOut = 1.0f;
        public bool Loop
        {
            get
            {
                return m_COAudioSource.loop;
            }
            set
            {
                m_COAudioSource.loop = value;
            }
        }

        public float Volume
        {
            get
            {
                return m_fMaxVolume;
            }
            set
            {
                //Recalculate current volume with the rule of three
                if (m_fMaxVolume > 0)
                {
                    // Keeps the fade's fraction of the maximum: a current volume of 0.4, a maximum
                    // of 0.8 and a new maximum of 0.5 give 0.4 / 0.8 * 0.5 = 0.25. With a zero
                    // maximum no fraction can be formed, so the new value is used as it is.
                    m_COAudioSource.volume = m_COAudioSource.volume / m_fMaxVolume * value;
                }
                else
                {
                    m_COAudioSource.volume = value;
                }
                m_fMaxVolume = value;
            }
        }

        public void Init(AudioSource coAudio, MainMenuMusicManager coMusicManager)
        {
            m_COAudioSource = coAudio;
            m_fTimeFadeIn = coMusicManager._TimeFadeIn;
            m_fInitTimeFadeOut = coMusicManager._TimeFadeOut;
            m_fTimeFadeOut = m_fInitTimeFadeOut;
            m_COFadeInOutCurve = coMusicManager._FadeInOutCurve;
            // The starting maximum comes from GameSettings.MusicVolume, not from the manager.
            m_fMaxVolume = GameSettings.MusicVolume;
            m_COAudioSource.volume = m_fMaxVolume;
        }

        public void Update()
        {
            if (m_bEnabled)
            {
                switch (m_eState)
                {
                    case EState.FADE_IN:
                        UpdateFadeIn();
                        break;
                    case EState.FADE_OUT:
                        UpdateFadeOut();
                        break;
                    case EState.PAUSE:
                        m_bEnabled = false;
                        break;
                    case EState.PLAY:
                        UpdatePlay();
                        break;
                    case EState.STOP:
                        m_bEnabled = false;
                        break;
                }
            }
        }

        #region State methods

        void UpdateFadeIn()
        {
            // The timer runs in seconds from 0 to m_fTimeFadeIn; with a 2-second fade, 1 second in
            // gives a curve input of 0.5.
            m_fFadeInOutTimer += GameTime.DeltaTimeNoScale;
            if (m_fFadeInOutTimer >= m_fTimeFadeIn)
            {
                m_fFadeInOutTimer = m_fTimeFadeIn;
                m_eState = EState.PLAY;

                m_bEnabled = true;
            }
            m_COAudioSource.volume = m_COFadeInOutCurve.Evaluate(m_fFadeInOutTimer / m_fTimeFadeIn) * m_fMaxVolume; 
        }

        void UpdateFadeOut()
        {
            // Counts down from the fade-out duration to 0, where the slot stops and the curve at
            // input 0 sets the final volume.
            m_fFadeInOutTimer -= GameTime.DeltaTimeNoScale;
            if (m_fFadeInOutTimer <= 0.0f)
            {
                m_fFadeInOutTimer = 0.0f;
                m_fTimeFadeOut = m_fInitTimeFadeOut;
                m_bEnabled = false;
                Stop();
            }
            m_COAudioSource.volume = m_COFadeInOutCurve.Evaluate(m_fFadeInOutTimer / m_fTimeFadeOut) * m_fMaxVolume;
        }

        /// <summary>
        /// A song that has come to its end (a source that does not loop stops by itself) stops the
        /// slot and is reported, so that the manager fades in the next song.
        /// </summary>
        void UpdatePlay()
        {
            if (!m_COAudioSource.isPlaying)
            {
                Stop();
                if (EventEndSong != null)
                {
                    EventEndSong(this);
                }
            }
        }

        #endregion

        public void Stop()
        {
            m_COAudioSource.Stop();
            m_eState = EState.STOP;
        }

        public void Pause()
        {
            m_COAudioSource.Pause();
            m_eState = EState.PAUSE;
        }

        public void Resume()
        {
            if (m_eState == EState.PAUSE || m_eState == EState.STOP)
            {
                m_COAudioSource.Play();
                m_eState = EState.PLAY;
            }
        }

        public void Play()
        {
            // Starts at the full maximum volume, with no fade.
            m_COAudioSource.volume = m_fMaxVolume;
            m_COAudioSource.Play();
            m_eState = EState.PLAY;
        }

        public void Play(ulong delay)
        {
            m_COAudioSource.Play(delay);
            m_eState = EState.PLAY;
        }

        public void FadeOut()
        {
            if (m_eState == EState.PLAY)
            {
                m_eState = EState.FADE_OUT;
                m_fFadeInOutTimer = m_fTimeFadeOut;
                m_bEnabled = true;
            }
            else if (m_eState == EState.FADE_IN)
            {
                m_eState = EState.FADE_OUT;
                // Converts progress so the curve input stays the same. With a fade-in of 2, a
                // fade-out of 1 and a timer of 1.5 (input 0.75), the fade-out timer becomes 0.75,
                // also input 0.75, so the volume does not jump. Other states leave the slot
                // unchanged.
                m_fFadeInOutTimer = m_fFadeInOutTimer / m_fTimeFadeIn * m_fTimeFadeOut;
            }
        }

        public void FadeOut(float fTimeFadeOut)
        {
            if (m_eState == EState.PLAY)
            {
                m_fTimeFadeOut = fTimeFadeOut;
                m_eState = EState.FADE_OUT;
                m_fFadeInOutTimer = m_fTimeFadeOut;
                m_bEnabled = true;
            }
            else if (m_eState == EState.FADE_IN)
            {
                // The new duration is set before converting, so the carried-over progress is
                // scaled to it.
                m_fTimeFadeOut = fTimeFadeOut;
                m_eState = EState.FADE_OUT;
                m_fFadeInOutTimer = m_fFadeInOutTimer / m_fTimeFadeIn * m_fTimeFadeOut;
            }
        }

        public void FadeIn()
        {
            if (m_eState == EState.STOP || m_eState == EState.PAUSE)
            {
                m_eState = EState.FADE_IN;
                m_fFadeInOutTimer = 0.0f;
                // Starts at the curve's value for input 0, so the first frame does not jump to
                // full volume.
                m_COAudioSource.volume = m_COFadeInOutCurve.Evaluate(0f) * m_fMaxVolume;
                m_COAudioSource.Play();

                m_bEnabled = true;
            }
            else if (m_eState == EState.FADE_OUT)
            {
                m_eState = EState.FADE_IN;
                // Reverses a fade-out at the same curve input, mirroring the conversion in
                // FadeOut.
                m_fFadeInOutTimer = m_fFadeInOutTimer / m_fTimeFadeOut * m_fTimeFadeIn;
            }
        }

        public void FadeIn(AudioClip coClip)
        {
            // Ignored while the slot is in PLAY or FADE_IN, so a running song is not replaced.
            if (m_eState == EState.STOP || m_eState == EState.PAUSE || m_eState == EState.FADE_OUT)
            {
                m_COAudioSource.clip = coClip;
                FadeIn();
                // Changing the clip stops the source, which the fade-out branch of FadeIn does not
                // restart.
                if (!m_COAudioSource.isPlaying)
                {
                    m_COAudioSource.Play();
                }
            }
        }

        public bool IsPlaying()
        {
            return m_COAudioSource.isPlaying;
        }
    }

}
