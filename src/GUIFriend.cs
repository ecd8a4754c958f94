/*
 * Fills one friend row with a name, rank, score, background color and an invite or harvest button.
 * Both InitForGC overloads set the same text fields and then differ. One shows the invite button
 * for friends who are not playing; the other hides it and records stars to harvest. Stars pass
 * through three calls in order: SetHarvestStars stores them with the button hidden,
 * ShowStarsToharvest reveals the button if there are any, and HarvestStars credits them and clears
 * the stored count.
 */
using UnityEngine;

public class GUIFriend : MonoBehaviour
{
    public Color[] _BgrColors;
    public Renderer _AvatarRenderer;

    public GameObject _AvatarBgr;
    public Renderer _BgrRenderer;
    public Renderer _BgrPointsRenderer;

    public TextMesh _FriendName;
    public TextMesh _FriendScore;
    public TextMesh _FriendIndex;

    public TextMesh _HarvestStars;
    public TButton _HarvestButton;
    public TButton _InviteButton;

    public Color _ColorHarvestingDisabled;
    public Material _MaterialStarHarvestingDisabled;

    string m_friend_id;
    int m_nStarsToHarvest = 0;

    int m_index = 0;

    public bool HasStarsToHarvest
    {
        get
        {
            return m_nStarsToHarvest > 0;
        }
    }

    public Vector3 LocalPosition
    {
        get
        {
            return m_COTransform.localPosition;
        }
        set
        {
            m_COTransform.localPosition = value;
        }
    }

    public Transform Parent
    {
        set
        {
            m_COTransform.parent = value;
        }
    }

    public Transform COTransform
    {
        get
        {
            return m_COTransform;
        }
    }

    Transform m_COTransform;

    void Awake()
    {
        m_COTransform = transform;
    }

    public void SetBgrColor(int nIndex)
    {
        // An index past the end of _BgrColors leaves the current colors unchanged.
        if (nIndex < _BgrColors.Length)
        {
            _BgrRenderer.material.color = _BgrColors[nIndex];

            if (_BgrPointsRenderer)
            {
                _BgrPointsRenderer.material.color = _BgrColors[nIndex];
            }
        }
    }

    public void SetFriendName(string strName)
    {
		strName = strName.ToUpper();

        _FriendName.text = strName;
    }

    public void SetFriendScore(int nScore)
    {

        if (nScore >= 0)
        {
             _FriendScore.gameObject.SetActive(true);

            // Example: 1234567 becomes "001234567", then "001 234567", then "001 234 567".
            string strText = nScore.ToString("D9");

            // format for score
            strText = strText.Insert(3, " ");
            strText = strText.Insert(7, " ");
         
            _FriendScore.text = strText;
        }
        else
        {
            _FriendScore.gameObject.SetActive(false);
        }
    }

    public void SetFriendIndex(int nIndex)
    {
        if (nIndex >= 0)
        {
            _FriendIndex.gameObject.SetActive(true);

            // A rank of 7 shows as "07"; a negative rank hides the text.
            _FriendIndex.text = nIndex.ToString("D2");
        }
        else
        {
            _FriendIndex.gameObject.SetActive(false);
        }
    }

    public void SetHarvestStars(int stars_no)
    {
        m_nStarsToHarvest = stars_no;
        if (stars_no > 0)
        {
            // A count of 0 or less leaves the previous text in place. The button is hidden here
            // whatever the count, until ShowStarsToharvest runs.
            _HarvestStars.text = stars_no.ToString();
        }
        _HarvestButton.SetVisible(false);


    }

    public void ShowStarsToharvest()
    {
        _HarvestButton.SetVisible(m_nStarsToHarvest > 0);
    }

    public void SetFriendID(string id, int index)
    {
        m_friend_id = id;
        // This index is kept for GetIndex and is separate from the displayed rank.
        m_index = index;
    }

    public int GetIndex()
    {
        return m_index;
    }

    public void InitEmpty()
    {
        // An empty row hides the rank, score, invite button and avatar background, clears the name
        // and uses color 0.
        SetFriendIndex(-1);
        SetFriendName(string.Empty);
        SetFriendScore(-1);
        SetBgrColor(0);
		if (_InviteButton)
			_InviteButton.SetVisible(false);
        _AvatarBgr.SetActive(false);
    }

    public void InitForGC(int nIndex, string strName, int nScore, int nBgrColorIndex, bool bIsPlaying)
    {
        SetFriendIndex(nIndex);
        SetFriendName(strName);
        SetFriendScore(nScore);
        SetBgrColor(nBgrColorIndex);		

        if (_InviteButton)
        {
            _InviteButton.SetVisible(!bIsPlaying);
        }
    }

    public void InitForGC(int nIndex, string strName, int nScore, int nBgrColorIndex, int nHarvestStars)
    {
        SetFriendIndex(nIndex);
        SetFriendName(strName);
        SetFriendScore(nScore);
        SetBgrColor(nBgrColorIndex);

        if (_InviteButton)
        {
            _InviteButton.SetVisible(false);
        }

        SetHarvestStars(nHarvestStars);
    }

    public void HarvestStars()
    {
        // Writing 0 under the friend's key clears the stored count before the stars are added to
        // the saved total.
        PlayerPrefsWrapper.SetInt("harvest_" + m_friend_id, 0);
        SaveGame.CurrentNumCollectedStars += m_nStarsToHarvest;
        m_nStarsToHarvest = 0;
        _HarvestButton.SetVisible(false);
    }

}
