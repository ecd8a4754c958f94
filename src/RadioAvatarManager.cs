using UnityEngine;

/// <summary>
/// The radio in the corner of the stage: ShowAvatar shows one speaker (a child object from
/// _Avatars, by number) for _ShowTime seconds and hides the others. When a boss enters, its avatar
/// (_BossAvatar) shows what the boss says (BossTalk) in _Text.
/// </summary>
public class RadioAvatarManager : TSingleton<RadioAvatarManager>
{
    public GameObject[] _Avatars;
    public float _ShowTime = 3.0f;
    public int _BossAvatar = 15;
    public TextMesh _Text;

    private float m_fTimer;

    protected override void Awake()
    {
        base.Awake();
        HideAll();
        Boss.EventBossEnteredStage += EvBossEnteredStage;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Boss.EventBossEnteredStage -= EvBossEnteredStage;
    }

    private void EvBossEnteredStage(Boss coBoss)
    {
        if (BossTalk.singleton && _Text)
        {
            _Text.text = BossTalk.singleton.GetText();
            ShowAvatar(_BossAvatar);
        }
    }

    public void ShowAvatar(int nAvatar)
    {
        HideAll();
        _Avatars[nAvatar].SetActive(true);
        m_fTimer = _ShowTime;
    }

    void Update()
    {
        if (m_fTimer > 0.0f)
        {
            m_fTimer -= Time.deltaTime;
            if (m_fTimer <= 0.0f)
            {
                HideAll();
            }
        }
    }

    private void HideAll()
    {
        for (int i = 0; i < _Avatars.Length; i++)
        {
            _Avatars[i].SetActive(false);
        }
    }
}
