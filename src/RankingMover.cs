using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The tournament rankings: a strip (this object) of pages side by side, _PageWidth apart (world,
/// regional, friends), slid so the chosen page shows. Each page lists its players as rows made
/// from _FriendPrefab (a GUIFriend) in its scroller.
/// </summary>
public class RankingMover : MonoBehaviour
{
    [Serializable]
    public class Page
    {
        public DialogCOScrollerOpt _Scroll;
        public Transform _AllItems;
        public GameObject _FriendPrefab;
        public Color _PlayerNameColor = Color.yellow;
        public GameObject _DotSelected;

        private List<GUIFriend> m_vRows = new List<GUIFriend>();

        /// <summary>
        /// Lists the players in their ranking order, with their ranks.
        /// </summary>
        public void InitScroll(List<IDGameCenterWrapper.GCFriend> vPlayers)
        {
            InitScroll(vPlayers, new List<IDGameCenterWrapper.GCFriend>());
        }

        /// <summary>
        /// Lists the top players, then the players around this one that are not among them; the
        /// latter have no known rank, so theirs is not shown.
        /// </summary>
        public void InitScroll(List<IDGameCenterWrapper.GCFriend> vTop, List<IDGameCenterWrapper.GCFriend> vSurrounding)
        {
            Clear();

            HashSet<string> vListed = new HashSet<string>();
            int nPlayerRow = -1;
            foreach (IDGameCenterWrapper.GCFriend cPlayer in vTop)
            {
                vListed.Add(cPlayer._Id);
                nPlayerRow = AddRow(cPlayer, cPlayer._Rank) ? m_vRows.Count - 1 : nPlayerRow;
            }
            foreach (IDGameCenterWrapper.GCFriend cPlayer in vSurrounding)
            {
                if (vListed.Add(cPlayer._Id))
                {
                    nPlayerRow = AddRow(cPlayer, -1) ? m_vRows.Count - 1 : nPlayerRow;
                }
            }

            Transform[] tItems = new Transform[m_vRows.Count];
            for (int i = 0; i < tItems.Length; ++i)
            {
                tItems[i] = m_vRows[i].transform;
            }
            _Scroll.SetItems(tItems);

            if (nPlayerRow >= 0)
            {
                _Scroll.SetFocusOnItemNoOffset(nPlayerRow);
            }
        }

        public void Clear()
        {
            foreach (GUIFriend coRow in m_vRows)
            {
                UnityEngine.Object.Destroy(coRow.gameObject);
            }
            m_vRows.Clear();
            _Scroll.SetItems(new Transform[0]);
        }

        /// <summary>
        /// Adds a row under the last one; returns whether it is this player's.
        /// </summary>
        private bool AddRow(IDGameCenterWrapper.GCFriend cPlayer, int nRank)
        {
            Vector3 vPosition = m_vRows.Count > 0
                ? m_vRows[m_vRows.Count - 1].transform.localPosition - Vector3.up * _Scroll._ItemExt.y
                : _FriendPrefab.transform.localPosition;

            GUIFriend coRow = (UnityEngine.Object.Instantiate(_FriendPrefab) as GameObject).GetComponent<GUIFriend>();
            coRow.transform.parent = _AllItems;
            coRow.transform.localPosition = vPosition;
            coRow.gameObject.SetActive(true);
            coRow.InitForGC(nRank, cPlayer._Alias, (int)cPlayer._Value, m_vRows.Count % 2, true);
            m_vRows.Add(coRow);

            bool bIsPlayer = TSingleton<FriendsManager>.singleton.IsPlayerID(cPlayer._Id);
            coRow._AvatarBgr.SetActive(bIsPlayer);
            if (bIsPlayer)
            {
                coRow._FriendName.color = _PlayerNameColor;
                coRow._FriendScore.color = _PlayerNameColor;
            }
            return bIsPlayer;
        }
    }

    public Page[] _Pages = new Page[0];
    public float _PageWidth = 10.0f;
    public float _MoveTime = 0.3f;

    private int m_nPage;
    private bool m_bInit;
    private Vector3 m_vStartPosition;
    private Vector3 m_vFrom;
    private float m_fTimer;
    private bool m_bMoving;

    /// <summary>
    /// Empties the pages (a new ranking is on its way) and shows the first one at once.
    /// </summary>
    public void Init()
    {
        if (!m_bInit)
        {
            m_bInit = true;
            m_vStartPosition = transform.localPosition;
        }

        foreach (Page cPage in _Pages)
        {
            cPage.Clear();
        }

        SelectPage(0);
        m_bMoving = false;
        transform.localPosition = GetStripPosition(0);
    }

    /// <summary>
    /// Slides to the page.
    /// </summary>
    public void MoveTo(int nPage)
    {
        SelectPage(Mathf.Clamp(nPage, 0, _Pages.Length - 1));
        m_vFrom = transform.localPosition;
        m_fTimer = 0.0f;
        m_bMoving = true;
    }

    void Update()
    {
        if (m_bMoving)
        {
            m_fTimer += Time.deltaTime;
            float fTime01 = _MoveTime > 0 ? Mathf.Clamp01(m_fTimer / _MoveTime) : 1.0f;
            transform.localPosition = Vector3.Lerp(m_vFrom, GetStripPosition(m_nPage), Mathf.SmoothStep(0.0f, 1.0f, fTime01));
            m_bMoving = fTime01 < 1.0f;
        }
    }

    private void SelectPage(int nPage)
    {
        m_nPage = nPage;
        for (int i = 0; i < _Pages.Length; ++i)
        {
            _Pages[i]._DotSelected.SetActive(i == nPage);
        }
    }

    private Vector3 GetStripPosition(int nPage)
    {
        return m_vStartPosition - Vector3.right * (nPage * _PageWidth);
    }
}
