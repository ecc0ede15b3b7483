/*
 * Tracks the local player's social state. This covers player summaries fetched from the web
 * server, online status reported by Photon, and sorted uid lists for friends, requests, responses
 * and blocks. It also keeps a saved list of recently met players and the current team invitations.
 * Lookups that miss the cache send a UserSummary web request and return null, and the callback
 * fills the cache for later calls. Two Unity repeating invokes poll Photon friend presence and
 * expire pending responses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Newtonsoft.Json;

public class SAFriendManager : GSingletonMono< SAFriendManager > {
    /// <summary>
    /// Cached summary of one player. FindData uses dtRecv, the local receive time, to expire the
    /// entry, and level comes from userExp through the CSV level table.
    /// </summary>
    public class S_Data {

        private GCryptValue< string > m_cvUId;
        private GCryptValue< string > m_cvNickname;
        private GCryptValue< int > m_cvUserExp;
        private GCryptValue<int> m_cvWinPoint;
        private GCryptValue< DateTime > m_cvAccTime;
        
        public string uid { get { return m_cvUId.value; } set { m_cvUId.value = value; } }
        public string nickName { get { return m_cvNickname.value; } set { m_cvNickname.value = value; } }
        public int userExp { get { return m_cvUserExp.value; } set { m_cvUserExp.value = value; } }
        public int winPoint { get { return m_cvWinPoint.value; } set { m_cvWinPoint.value = value; } }
        public DateTime accTime { get { return m_cvAccTime.value; } set { m_cvAccTime.value = value; } }
        
        public int level { get { return GSingleton< SACSVManager >.Inst.userLevel.GetLevel( userExp ); } }
        public DateTime dtRecv;
    }

    public enum E_STATUS {
        Disconnect ,
        Lobby ,
        Play ,

        Total ,
    }

    private GCryptValue< int > m_cvDeleteCount;

    private Dictionary< string , E_STATUS > m_hashStatus = new Dictionary< string , E_STATUS >();
    private Dictionary< string , S_Data > m_hashData = new Dictionary< string , S_Data >();
    /// <summary>
    /// Maps nickname to uid, filled only when a uid is first cached.
    /// </summary>
    private Dictionary< string , string > m_hashDataNick = new Dictionary<string, string>();
    /// <summary>
    /// Sorted uids that already have a UserSummary request sent, so no request goes out twice.
    /// </summary>
    private List< string > m_listRequestData = new List< string >();

    private List< string > m_listFriend  = new List< string >();
    private List< string > m_listRequest = new List< string >();
    private List< string > m_listResponse = new List< string >();

    private List< string > m_listNewly = new List< string >();
    private List< string > m_listBlock = new List< string >();

    private Dictionary< string , DateTime > m_hashTeam = new Dictionary< string , DateTime >();

    public string teamOwnerID { get; set; }

    /// <summary>
    /// Sorted uids that the server failed to resolve.
    /// </summary>
    private List< string > m_listSearchFaile = new List<string>();

    private GList< string > m_listFindFriend = new GList< string >();

    public List< string > listFriend { get { return m_listFriend; } }
    public List< string > listRequest { get { return m_listRequest; } }
    public List < string > listResponse { get { return m_listResponse; } }
    public List < string > listNewly  { get { return m_listNewly; } }
    public List< string > listBlock { get { return m_listBlock; } }
    public int deleteCount { get { return m_cvDeleteCount.value; } set { m_cvDeleteCount.value = value; } }

    /// <summary>
    /// Zero cancels polling. Any other value registers the Photon callback and calls
    /// _OnInvokeUpdateFriendList at once, then every value seconds.
    /// </summary>
    public float updateFriendListTime {
        set {
            if( Mathf.Approximately( value , 0 ) ) {
                CancelInvoke( "_OnInvokeUpdateFriendList" );
            } else {
                GSingletonPun< GPhotonManager >.Inst.callbackUpdateFriendList = OnPhotonUpdateFriendList;
                InvokeRepeating( "_OnInvokeUpdateFriendList" , 0f , value );
            }
        }
    }

    /// <summary>
    /// Zero cancels. A non-zero value starts polling only if it is not already running, so a new
    /// interval set while it runs is ignored.
    /// </summary>
    public float updateResponseListTime {
        set {
            if( Mathf.Approximately( value , 0 ) ) {
                CancelInvoke( "_OnInvokeUpdateResponse" );
            } else if( IsInvoking( "_OnInvokeUpdateResponse" ) == false ) {
                InvokeRepeating( "_OnInvokeUpdateResponse" , 0f , value );
            }
        }
    }

    public int teamCount { get { return m_hashTeam.Count; } }

    /// <summary>
    /// Stops friend polling and clears status, the lists and the team. Cached summaries, the
    /// nickname map, the Photon find list and deleteCount are kept.
    /// </summary>
    public void Destroy() {
        updateFriendListTime = 0;

        m_hashStatus.Clear();
        m_listRequestData.Clear();
        m_listFriend.Clear();
        m_listRequest.Clear();
        m_listResponse.Clear();
        m_listNewly.Clear();
        m_listBlock.Clear();
        m_listSearchFaile.Clear();

        DestroyTeam();
    }

    /// <summary>
    /// Walks listResponse from the last index down to 0. A response expires FRIEND_RECV_DURATION
    /// minutes after accTime. Remaining seconds are rounded by adding 0.5 before truncation, so 0.4
    /// s left gives 0 and counts as expired, which removes the UI item and refreshes the lobby
    /// notice count. Uids with no cached summary are skipped for this tick.
    /// </summary>
    private void _OnInvokeUpdateResponse() {
        if( null == listResponse ) return;
        
        for( int i = listResponse.Count ; 0 < i ; ) {
            string uid = listResponse[ --i ];

            S_Data data = FindData( uid );
            if( null == data ) continue;

            DateTime dtEnd = data.accTime.AddMinutes( GSingleton<SACSVManager>.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_RECV_DURATION ) );
            
            int left = (int)( (float)( dtEnd - GDateTime.Now ).TotalSeconds + 0.5f);
            if( 0 >= left ) {
                GSingletonMono< GUIManager >.Inst.Get< SAUIFriend >().RemoveItem( SAUIFriendItem.E_TYPE.Response , uid );
                GSingletonMono< GUIManager >.Inst.Get< SAUILobbyMenu >().UpdateNoticeCount( SAItemCountManager.E_FLAG.Friend );
            }
        }
    }

    /// <summary>
    /// Presence is queried only while connected and outside a room. Results come back through the
    /// callback set by updateFriendListTime.
    /// </summary>
    private void _OnInvokeUpdateFriendList() {
        if( GSingletonPun<GPhotonManager>.Inst.connected == false || GSingletonPun< GPhotonManager >.Inst.inRoom ) {
            return;
        }

        if( 0 < m_listFindFriend.Count ) {
            PhotonNetwork.FindFriends( m_listFindFriend.ToArray() );
        }
    }

    public void UpdateStatus( string uid , E_STATUS status ) {
        m_hashStatus[ uid ] = status;
    }

    /// <summary>
    /// Any uid not yet reported returns Disconnect.
    /// </summary>
    public E_STATUS GetStatus( string uid ) {
        E_STATUS status = E_STATUS.Total;

        if( m_hashStatus.TryGetValue( uid , out status ) ) {
            return status;
        }

        return E_STATUS.Disconnect;
    }    

    /// <summary>
    /// An empty uid gives null. The nickname map is written only on first insert, so a later
    /// nickname change keeps the old key. A null or empty accTime keeps the previous value. The uid
    /// also leaves the pending list, so a later cache miss can request it again.
    /// </summary>
    public S_Data AddData( string uid , string nickName , int userExp , int winPoint , string accTime , DateTime dtRecv ) {
        if( string.IsNullOrEmpty( uid ) ) return null;

        S_Data data = null;
        if( false == m_hashData.TryGetValue( uid , out data ) ) {
            data = new S_Data();
            m_hashData.Add( uid , data );

            m_hashDataNick[ nickName ] = uid;
        }

        data.uid = uid;
        data.nickName = nickName;
        data.userExp = userExp;
        data.winPoint = winPoint;
        data.dtRecv = dtRecv;
        if( false == string.IsNullOrEmpty( accTime ) ) {
            data.accTime = GValueParse.DateParse( accTime );
        }

        int index = m_listRequestData.BinarySearch( uid );
        if( 0 <= index ) {
            m_listRequestData.RemoveAt( index );
        }
        return data;
    }

    /// <summary>
    /// Returns a cached summary only if userExp is not -1 and it was received less than 300 s ago:
    /// at 240 s it is returned, at 300 s it is dropped. Otherwise it returns null and sends a
    /// UserSummary request unless one is already pending, so callers must ask again after the
    /// response. Entries with userExp -1 stay cached but are never returned.
    /// </summary>
    public S_Data FindData( string uid ) {
        if( string.IsNullOrEmpty( uid ) ) {
            return null;
        }

        S_Data data = null;
        if( m_hashData.TryGetValue( uid , out data ) ) {
            if( -1 != data.userExp ) {
                if( 300f <= ( GDateTime.Now - data.dtRecv ).TotalSeconds ) {
                    m_hashData.Remove( uid );
                } else {
                    return data;
                }
            }
        }

        if( 0 > m_listRequestData.BinarySearch( uid ) ) {
            m_listRequestData.Add( uid );
            m_listRequestData.Sort();

            SAWeb.Request< NetBase.UserSummary.Req >(this.OnWebResponseUserSummaryCB, new NetBase.UserSummary.Req( 
                    uid
                    ));
        }
        
        return null;
    }

    /// <summary>
    /// Resolves the uid through the nickname map, then applies FindData's expiry and request rules.
    /// </summary>
    public S_Data FindDataNickName(string nickName)
    {
        if (string.IsNullOrEmpty(nickName))
        {
            return null;
        }

        string uid;

        if (m_hashDataNick.TryGetValue(nickName, out uid))
        {
            return FindData(uid);
        }

        return null;
    }

    /// <summary>
    /// m_listSearchFaile is sorted after every insert, which BinarySearch needs.
    /// </summary>
    public bool IsSearchFailedData( string uid ) {
        if( 0 <= m_listSearchFaile.BinarySearch( uid ) ) {
            return true;
        }

        return false;
    }

    public void AddFindList( string uid ) {
        if( m_listFindFriend.Contains( uid ) ) return;
        m_listFindFriend.Add( uid );
    }

    /// <summary>
    /// Returns false for a null list or a uid already present; the list must be sorted, and it is
    /// sorted again after the add. The uid also joins the Photon find list and, unless the target
    /// is the newly list itself, leaves the newly list.
    /// </summary>
    public bool AddList( List< string > list , string uid ) {
        if( null == list || 0 <= list.BinarySearch( uid ) ) return false;

        list.Add( uid );
        list.Sort();

        AddFindList( uid );

        if( m_listNewly != list ) {
            RemoveNewly( uid );
        }

        return true;
    }    

    /// <summary>
    /// A null list or the newly list goes to RemoveNewly, which removes linearly and saves. Other
    /// lists use BinarySearch and must be sorted.
    /// </summary>
    public bool RemoveList( List< string > list , string uid ) {
        if( null == list || m_listNewly == list ) {
            return RemoveNewly( uid );
        }

        int index = list.BinarySearch( uid );
        if( 0 > index ) return false;

        list.RemoveAt( index );
        return true;
    }

    public bool ContainsList( List< string > list , string uid ) {
        if( 0 > list.BinarySearch( uid ) ) return false;

        return true;
    }

    /// <summary>
    /// Does nothing when nothing is stored. Each restored uid goes through AddList, which also adds
    /// it to the Photon find list and leaves the list sorted. Unreadable JSON is ignored, keeping
    /// whatever was added before the failure.
    /// </summary>
    public void LoadNewly() {
        string json = PlayerPrefs.GetString( "Newly_Player" , string.Empty );
        if( false == string.IsNullOrEmpty( json ) ) {
            m_listNewly.Clear();

            try {
                List< string > list = JsonConvert.DeserializeObject< List< string > >( json );
                for( int i = 0 , max = list.Count ; i < max ; ++i ) {
                    AddList( m_listNewly , list[ i ] );
                }
            } catch( Exception ) {
            }
        }
    }

    private void _SaveNewly() {
        PlayerPrefs.SetString( "Newly_Player" , JsonConvert.SerializeObject( m_listNewly ) );
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Skips empty uids, the local player, and anyone already in the friend, request, response or
    /// block lists. The uid moves to the end, then the oldest entries are trimmed from the front
    /// down to FRIEND_PLAY_BEFORE: with a limit of 3, [a,b,c] plus d becomes [b,c,d]. The list is
    /// saved on every accepted call.
    /// </summary>
    public void AddNewly( string uid ) {
        if( string.IsNullOrEmpty( uid ) || SAWeb.UID.Equals( uid ) ) return;
        if( ContainsList( listFriend , uid ) ) return;
        if( ContainsList( listRequest , uid ) ) return;
        if( ContainsList( listResponse , uid ) ) return;
        if( ContainsList( listBlock , uid ) ) return;

        int playBefore = (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_PLAY_BEFORE );
        if( 0 < m_listNewly.Count ) {
            m_listNewly.Remove( uid );
        }
        m_listNewly.Add( uid );

        if( playBefore < m_listNewly.Count ) {
            m_listNewly.RemoveRange( 0 , m_listNewly.Count - playBefore );
        }

        _SaveNewly();
    }

    /// <summary>
    /// Saves even when the uid was not in the list.
    /// </summary>
    public bool RemoveNewly( string uid ) {
        bool ret = m_listNewly.Remove( uid );
        _SaveNewly();

        return ret;
    }

    public void DestroyTeam() {
        m_hashTeam.Clear();

        teamOwnerID = string.Empty;
    }

    /// <summary>
    /// Adding a uid again keeps its first timestamp.
    /// </summary>
    public void AddTeam( string uid ) {
        if( m_hashTeam.ContainsKey( uid ) ) return;
        m_hashTeam.Add( uid , GDateTime.Now );
    }

    public void RemoveTeam( string uid ) {
        m_hashTeam.Remove( uid );
    }

    public bool IsTeam( string uid ) {
        return m_hashTeam.ContainsKey( uid );
    }

    public List< string > GetTeamList() {
        List< string > list = new List< string >();
        Dictionary< string , DateTime >.Enumerator e = m_hashTeam.GetEnumerator();
        while( e.MoveNext() ) {
            list.Add( e.Current.Key );
        }

        return list;
    }

    /// <summary>
    /// Returns the seconds elapsed since the uid was added, a number that grows over time; an
    /// unknown uid gives 0.
    /// </summary>
    public float GeTeamInviteLeftTime( string uid ) {
        DateTime dtStart;
        if( m_hashTeam.TryGetValue( uid , out dtStart ) ) {
            return (float)( GDateTime.Now - dtStart ).TotalSeconds;
        }

        return 0f;
    }

    /// <summary>
    /// Success caches the summary with no accTime and the current time as receive time. On Server
    /// errors the original request body is decrypted to recover its target uid, which joins the
    /// sorted failure list. Web and Json errors disconnect. On every outcome except Success the uid
    /// stays in m_listRequestData, so FindData sends no further request for it.
    /// </summary>
    private void OnWebResponseUserSummaryCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp) {
        NetBase.UserSummary.Ack ack = null;
        switch(SAWeb.Response(req, resp, out ack)) {
        case SAWeb.E_RESPONSE.Success:
            AddData(ack.Summary.Uid, ack.Summary.Nick, ack.Summary.Exp, ack.Summary.WP, null, GDateTime.Now);
            break;
        case SAWeb.E_RESPONSE.Local:
            break;
        case SAWeb.E_RESPONSE.Server:
            {
                var decrypted = GCrypt.AES_decrypt(System.Text.Encoding.UTF8.GetString(req.RawData), SAWeb.AES_KEY);
                var origReq = JsonConvert.DeserializeObject<NetBase.UserSummary.Req>(decrypted);
                m_listSearchFaile.Add(origReq.TargetUid);
                m_listSearchFaile.Sort();
            }
            break;
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect(req.Uri.ToString());
            break;
        case SAWeb.E_RESPONSE.Redirects:
            break;
        }
    }

    /// <summary>
    /// Online and in a room maps to Play, online elsewhere to Lobby, and offline to Disconnect.
    /// </summary>
    private void OnPhotonUpdateFriendList( List< FriendInfo > listFriend ) {
        if( null == listFriend ) return;

        for( int i = 0 , max = listFriend.Count ; i < max ; ++i ) {
            E_STATUS status = E_STATUS.Disconnect;
            if(listFriend[i].IsOnline) {
                if( listFriend[i].IsInRoom ) {
                    status = E_STATUS.Play;
                } else {
                    status = E_STATUS.Lobby;
                }
            }

            m_hashStatus[listFriend[i].UserId] = status;
        }
    }
}
