/*
 * Builds two leaderboards and hands each to a caller-supplied callback: a global top ranking from
 * a web request and a friend ranking from SAFriendManager data. Rank numbers start at 1 and grow
 * by one for every entry with more current win points, so ties share a number. The global list
 * also breaks ties using the previous period's points. When a web server URL is configured,
 * RequestRank reuses the cached list for five minutes. RequestFriendRank polls every 0.1 seconds
 * until data for every friend is available. Destroy cancels polling and resets the caches and
 * timers.
 */
using System.Collections.Generic;

using NetBase;

public class SARankManager : GSingletonMono<SARankManager>
{
    public class S_Data
    {
        // sync uid
        private GCryptValue<string> m_cvUid;
        // sync nickname
        private GCryptValue<string> m_cvNickname;
        // sync rank
        private GCryptValue<int> m_cvRank;
        // sync user level
        private GCryptValue<int> m_cvUserLevel;
        // sync last winpoint
        private GCryptValue<int> m_cvPrevWinPoint;
        // sync current winpoint
        private GCryptValue<int> m_cvCurrWinPoint;

        public string uid
        {
            get { return m_cvUid.value; }
            set { m_cvUid.value = value; }
        }
        public string nickName
        {
            get { return m_cvNickname.value; }
            set { m_cvNickname.value = value; }
        }
        public int rank
        {
            get { return m_cvRank.value; }
            set { m_cvRank.value = value; }
        }
        public int userLevel
        {
            get { return m_cvUserLevel.value; }
            set { m_cvUserLevel.value = value; }
        }
        public int currWinPoint
        {
            get { return m_cvCurrWinPoint.value; }
            set { m_cvCurrWinPoint.value = value; }
        }
        public int prevWinPoint
        {
            get { return m_cvPrevWinPoint.value; }
            set { m_cvPrevWinPoint.value = value; }
        }
    }

    private System.Action<List<S_Data>> m_callbackRank = null;
    private System.Action<List<S_Data>> m_callbackFriend = null;
    /// <summary>
    /// Previous-period ranking keyed by uid. It is only read to fill prevWinPoint.
    /// </summary>
    private Dictionary<string, NetBase.WPRank> m_hashPreRank = new Dictionary<string, NetBase.WPRank>();
    private List<S_Data> m_listRank = new List<S_Data>();
    private List<S_Data> m_listFriend = new List<S_Data>();
    /// <summary>
    /// A single instance is reused and appended to the friend list on each completed poll.
    /// </summary>
    private S_Data m_stDataMe = new S_Data();
    // rank & friend reset time
    private System.DateTime m_dtUpdateRank = new System.DateTime();
    private System.DateTime m_dtUpdateFriend = new System.DateTime();

    public List<S_Data> listRank { get { return m_listRank; } }
    public List<S_Data> listFriend { get { return m_listFriend; } }
    public Dictionary<string, NetBase.WPRank> hashPreRank { get { return m_hashPreRank; } }

    // server update check
    private int rankLeftTime { get { return (int)((float)(m_dtUpdateRank - GDateTime.Now).TotalSeconds + 0.5f); } }
    /// <summary>
    /// Rounds by adding 0.5 and truncating toward zero. Example: 2.4 s gives 2 and 2.6 s gives 3.
    /// Negative values are reached only once the time is more than half a second past.
    /// </summary>
    private int friendLeftTime { get { return (int)((float)(m_dtUpdateFriend - GDateTime.Now).TotalSeconds + 0.5f); } }

    // init
    public void Destroy()
    {
        this.CancelInvoke("OnInvokeFriendResponseCB");
        m_hashPreRank.Clear();
        m_listRank.Clear();
        m_listFriend.Clear();
        // The default DateTime lies far in the past, so the next RequestRank sends a request.
        m_dtUpdateRank = new System.DateTime();
        m_dtUpdateFriend = new System.DateTime();
    }
    // callback
    public void RequestRank(System.Action<List<S_Data>> callback)
    {
        // Only the latest callback is kept, and a response delivers to whichever callback is
        // stored when it arrives.
        m_callbackRank = callback;
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            SAWeb.Request<NetBase.WPTopRanking.Req>(OnWebResponseGetRankListCB, new NetBase.WPTopRanking.Req());
        }
        else
        {
            if (0 > this.rankLeftTime)
            {
                // The five-minute window starts before the request is sent. After a failed
                // request, later calls within the window get the old list.
                m_dtUpdateRank = GDateTime.Now.AddSeconds(5 * 60f);
                GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                SAWeb.Request<NetBase.WPTopRanking.Req>(OnWebResponseGetRankListCB, new NetBase.WPTopRanking.Req());
            }
            else
            {
                if (null != m_callbackRank)
                {
                    m_callbackRank(m_listRank);
                }
            }
        }
    }
    public void RequestFriendRank(System.Action<List<S_Data>> callback)
    {
        m_callbackFriend = callback;
        m_dtUpdateFriend = GDateTime.Now.AddSeconds(5 * 60f);
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        // A call made while polling is already running only replaces the callback and keeps the
        // partially built list.
        if (!this.IsInvoking("OnInvokeFriendResponseCB"))
        {
            m_listFriend.Clear();
            this.InvokeRepeating("OnInvokeFriendResponseCB", 0f, 0.1f);
        }
    }
    private void _SetFriendRank(List<S_Data> listItem)
    {
        for (int i = 0, icnt = listItem.Count; i < icnt; i++)
        {
            for (int j = 0, jcnt = listItem.Count; j < jcnt; j++)
            {
                // Expects rank to start at 1, and calling it again adds to existing ranks.
                // Example: points 50, 30, 30, 10 give ranks 1, 2, 2, 4.
                if (listItem[i].currWinPoint < listItem[j].currWinPoint)
                {
                    listItem[i].rank += 1;
                }
            }
        }
    }
    private void _SetRank(List<S_Data> listItem)
    {
        for (int i = 0, icnt = listItem.Count; i < icnt; i++)
        {
            for (int j = 0, jcnt = listItem.Count; j < jcnt; j++)
            {
                if (listItem[i].currWinPoint < listItem[j].currWinPoint)
                {
                    listItem[i].rank += 1;
                }
                else
                {
                    // On equal current points, the entry with the higher previous points gets the
                    // larger rank number. Example: A with 30 points and 20 previous, B with 30 and
                    // 10: A is 2 and B is 1. An entry never counts itself.
                    if ((listItem[i].currWinPoint == listItem[j].currWinPoint) && (listItem[i].prevWinPoint > listItem[j].prevWinPoint))
                    {
                        listItem[i].rank += 1;
                    }
                }
            }
        }
    }
    private int _GetPrevWinPoint(string uid)
    {
        NetBase.WPRank data = null;
        if (m_hashPreRank.TryGetValue(uid, out data))
        {
            return data.Score;
        }
        // Players absent from the previous list count as 0.
        return 0;
    }
    private bool _Has(List<S_Data> listData, string uid)
    {
        for (int i = 0; i < listData.Count; i++)
        {
            if (listData[i].uid == uid)
            {
                return true;
            }
        }
        return false;
    }
    private void OnInvokeFriendResponseCB()
    {
        for (int i = 0, cnt = GSingletonMono<SAFriendManager>.Inst.listFriend.Count; i < cnt; i++ )
        {
            SAFriendManager.S_Data data = null;
            if (null != (data = GSingletonMono<SAFriendManager>.Inst.FindData(GSingletonMono<SAFriendManager>.Inst.listFriend[i])))
            {
                S_Data client = new S_Data();
                client.currWinPoint = data.winPoint;
                client.nickName = data.nickName;
                client.uid = data.uid;
                client.userLevel = data.level;
                client.rank = 1;
                if (!_Has(m_listFriend, data.uid))
                {
                    m_listFriend.Add(client);
                }
            }
            else
            {
                // One missing friend ends this tick. Entries found so far stay in the list, and
                // _Has keeps later ticks from adding them twice.
                return;
            }
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
        m_stDataMe.currWinPoint = GSingletonMono<SAUserManager>.Inst.winPoint;
        m_stDataMe.nickName = GSingletonMono<SAUserManager>.Inst.nickName;
        m_stDataMe.uid = SAWeb.UID;
        m_stDataMe.userLevel = GSingletonMono<SAUserManager>.Inst.level;
        m_stDataMe.rank = 1;
        // Your own entry is added without a duplicate check. This relies on the list being cleared
        // when polling starts.
        m_listFriend.Add(m_stDataMe);
        _SetFriendRank(m_listFriend);
        // Cancelled before the callback, so a callback calling RequestFriendRank again starts a
        // new poll.
        this.CancelInvoke("OnInvokeFriendResponseCB");
        if (null != m_callbackFriend)
        {
            m_callbackFriend(m_listFriend);
        }
    }
    public void OnWebResponseGetRankListCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        // The wait popup is hidden before the result is examined, so it closes on every outcome.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
        NetBase.WPTopRanking.Ack ack = null;
        switch (SAWeb.Response<NetBase.WPTopRanking.Ack>(req, resp, out ack))
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    if (null == ack.List || null == ack.PreList)
                    {
                        // Returns without calling back, leaving the previous lists as they were.
                        return;
                    }
                    m_hashPreRank.Clear();
                    for (int j = 0, jcnt = ack.PreList.Length; j < jcnt; j++)
                    {
                        NetBase.WPRank data = ack.PreList[j];
                        // A duplicate uid keeps the last entry.
                        m_hashPreRank[data.Uid] = data;
                    }
                    m_listRank.Clear();
                    for (int i = 0, icnt = ack.List.Length; i < icnt; i++)
                    {
                        S_Data client = new S_Data();
                        NetBase.WPRank data = ack.List[i];
                        client.currWinPoint = data.Score;
                        if (client.currWinPoint.Equals(0))
                        {
                            // Entries with zero points are left out of the ranking.
                            continue;
                        }
                        client.rank = 1;
                        client.userLevel = data.Lv;
                        client.uid = data.Uid;
                        client.nickName = data.Nick;
                        client.prevWinPoint = this._GetPrevWinPoint(client.uid);
                        m_listRank.Add(client);
                    }
                    _SetRank(m_listRank);
                    if (null != m_callbackRank)
                    {
                        m_callbackRank(m_listRank);
                    }
                    break;
                }
            case SAWeb.E_RESPONSE.Local:
                {
                    m_listRank.Clear();
                    // Without a server, nine placeholder entries with points 1 to 9 are built,
                    // because i = 0 is skipped. Points 9 get rank 1 and points 1 get rank 9.
                    for (int i = 0, icnt = 10; i < icnt; i++)
                    {
                        S_Data client = new S_Data();
                        client.currWinPoint = i;
                        if (client.currWinPoint.Equals(0))
                        {
                            continue;
                        }
                        client.rank = 1;
                        client.prevWinPoint = i;
                        client.nickName = "local" + i;
                        client.userLevel = i;
                        m_listRank.Add(client);
                    }
                    _SetRank(m_listRank);
                    if (null != m_callbackRank)
                    {
                        m_callbackRank(m_listRank);
                    }
                    break;
                }
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                {
                    if (null != req && null != req.Uri)
                    {
                        // Error responses drop the connection for this URI and do not call the
                        // rank callback.
                        SAWeb.Disconnect(req.Uri.ToString());
                    }
                    break;
                }
            case SAWeb.E_RESPONSE.Redirects: break;
        }
    }
}
