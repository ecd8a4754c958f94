using UnityEngine;
using System;

/// <summary>
/// The screen before a stage starts: it shows one news item about a friend (queued by GameNews
/// from the server; "{0}" the friend, "{1}" the stage, "{2}" the difficulty, "{3}" the count in
/// the text of _NewsTextIDs[type]), or _NoNewsTextID when there is none, and asks the server for
/// more. With _BtnNext shown it waits for that button ("BtnNext") or the back key; without it it
/// goes on by itself after _ShowTime seconds. Then it hides: without _BtnNext (after the start
/// button of stage selection) the chosen stage's scene is loaded, which opens on this dialog again
/// with _BtnNext; with it the equipment dialog takes over, whose button starts the stage.
/// </summary>
public class DialogNews : TDialog
{
    public GameObject _BtnNext;
    public TextMesh _TextNews;
    public string[] _NewsTextIDs = new string[0];
    public string[] _DifficultyTextIDs = new string[0];
    public string _NoNewsTextID;
    public float _ShowTime = 3.0f;

    /// <summary>
    /// A new stage run begins (like LevelLoadingScreen's).
    /// </summary>
    public static event Action EventStartNewGame;

    private bool m_bNewsPending;
    private float m_fTimer;

    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;

            if (value)
            {
                // Picked on the next frame, once the stage's GameNews has loaded its queue.
                m_bNewsPending = true;
                m_fTimer = 0.0f;

                if (EventStartNewGame != null)
                {
                    EventStartNewGame();
                }
            }
        }
    }

    void Update()
    {
        if (!Visible)
        {
            return;
        }

        if (m_bNewsPending)
        {
            m_bNewsPending = false;
            ShowNews();
        }

        if (!_BtnNext.activeSelf && IsActive)
        {
            m_fTimer += Time.unscaledDeltaTime;
            if (m_fTimer >= _ShowTime)
            {
                EvBtnNextPressed();
            }
        }
    }

    private void ShowNews()
    {
        cNewsData cNews = null;
        if (GameNews.singleton)
        {
            cNews = GameNews.singleton.getNextNews();
            if (IDSocial.singleton != null)
            {
                GameNews.singleton.DownloadNews();
            }
        }

        if (cNews == null)
        {
            _TextNews.text = TSingleton<LocalizationManager>.singleton.GetText(_NoNewsTextID);
            return;
        }

        IDGameCenterWrapper.GCFriend cFriend = TSingleton<FriendsManager>.singleton.GetAppFriend(cNews.uid);
        string strFriend = cFriend != null ? cFriend._Alias : cNews.uid;
        string strDifficulty = TSingleton<LocalizationManager>.singleton.GetText(_DifficultyTextIDs[Mathf.Clamp(cNews.d - 1, 0, _DifficultyTextIDs.Length - 1)]);
        _TextNews.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText(_NewsTextIDs[cNews.typ]), strFriend, cNews.s, strDifficulty, cNews.n);
    }

    protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        switch (coDialogComponent.name)
        {
            case "BtnNext": EvBtnNextPressed(); break;
        }
    }

    public override void EvKeyESCPressed()
    {
        if (_BtnNext.activeSelf)
        {
            EvBtnNextPressed();
        }
    }

    private void EvBtnNextPressed()
    {
        if (Visible)
        {
            Visible = false;
            if (_BtnNext.activeSelf)
            {
                TSingleton<DialogManager>.singleton.ShowDialog("DialogEquipShip");
            }
            else
            {
                Application.LoadLevel(GameSettings.SelectedStageName);
            }
        }
    }
}
