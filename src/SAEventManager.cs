/*
 * Stores the currently announced events, at most one per SACSVEvent.E_GROUP, and switches the
 * matching mode-select UI on or off. SetEvent resets the previous set, turning its UI off, before
 * it loads a new list. Refresh turns the UI on again for every stored event. IsValidEvent reports
 * whether a group's event has not yet ended.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class SAEventManager : GSingletonMono< SAEventManager > {
    
    /// <summary>
    /// One entry per group; a second event with the same group in a SetEvent list makes
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary< SACSVEvent.E_GROUP , S_Event > m_hashEvent = new Dictionary<SACSVEvent.E_GROUP , S_Event>();

    public class S_Event {

        private GCryptValue<int> m_cvIndex;
        private GCryptValue<SACSVEvent.E_GROUP> m_cvGroup;
        private GCryptValue<int> m_cvLeftTime;
        private GCryptValue<string> m_cvBegin;
        private GCryptValue<string> m_cvEnd;
        private GCryptValue<float> m_cvValue;
        private GCryptValue<string> m_cvUrl;

        public int index { get { return m_cvIndex.value; } set { m_cvIndex.value = value; } }
        public SACSVEvent.E_GROUP group { get { return m_cvGroup.value; } set { m_cvGroup.value = value; } }
        public string begin { get { return m_cvBegin.value; } set { m_cvBegin.value = value; } }
        public string end { get { return m_cvEnd.value; } set { m_cvEnd.value = value; } }
        public float value { get { return m_cvValue.value; } set { m_cvValue.value = value; } }
        public string url { get { return m_cvUrl.value; } set { m_cvUrl.value = value; } }
    }
    /// <summary>
    /// Only the end time is checked, not the begin time. The clock is the local DateTime.Now when
    /// no web server URL is set, and GDateTime.Now otherwise. Remaining seconds are truncated to
    /// int, so with 0.7 s left the event already counts as ended.
    /// </summary>
    public bool IsValidEvent( SACSVEvent.E_GROUP group ) {
        S_Event stEvent = null;
        if( m_hashEvent.TryGetValue( group , out stEvent ) ) {
            System.DateTime dtEnd = GValueParse.DateParse( stEvent.end );

            if( string.IsNullOrEmpty( SAConfig.WEB_SERVER_URL ) ) {
                return 0 < (int)( dtEnd - DateTime.Now ).TotalSeconds ? true : false;
            } else {
                return 0 < (int)( dtEnd - GDateTime.Now ).TotalSeconds ? true : false;
            }


        }
        return false;
    }
    /// <summary>
    /// Also returns the event's value truncated to int (1.9 gives 1). The value is 0 when the group
    /// has no event, and it is still set when the event has ended.
    /// </summary>
    public bool IsValidEvent( SACSVEvent.E_GROUP group , out int value ) {
        value = 0;

        S_Event stEvent = null;
        if( m_hashEvent.TryGetValue( group , out stEvent ) ) {
            value = (int)stEvent.value;

            System.DateTime dtEnd = GValueParse.DateParse( stEvent.end );
            if( string.IsNullOrEmpty( SAConfig.WEB_SERVER_URL ) ) {
                return 0 < (int)( dtEnd - DateTime.Now ).TotalSeconds ? true : false;
            } else {
                return 0 < (int)( dtEnd - GDateTime.Now ).TotalSeconds ? true : false;
            }
        }

        return false;
    }


    public void Refresh() {
        Dictionary< SACSVEvent.E_GROUP , S_Event >.Enumerator e = m_hashEvent.GetEnumerator();
        while( e.MoveNext() ) {
            if( null == e.Current.Value ) continue;

            _SetGroup( true , e.Current.Value );
        }
    }

    /// <summary>
    /// Earlier events are always reset first, so a null list leaves no events and all event UI
    /// turned off.
    /// </summary>
    public void SetEvent( List< NetBase.Event > _event ) {
        _Reset();

        if( null == _event ) return;

        for( int i = 0 , max = _event.Count ; i < max ; ++i ) {
            S_Event cachedEvent = new S_Event();
            cachedEvent.group = (SACSVEvent.E_GROUP)_event[i].Group;
            cachedEvent.begin = _event[ i ].Begin;
            cachedEvent.end = _event[i].End;
            cachedEvent.url = _event[i].Url;
            cachedEvent.value = _event[ i ].Value;

            m_hashEvent.Add( cachedEvent.group , cachedEvent );

            _SetGroup( true , cachedEvent );
        }
    }

    private void _Reset() {
        Dictionary< SACSVEvent.E_GROUP , S_Event >.Enumerator e = m_hashEvent.GetEnumerator();
        while( e.MoveNext() ) {
            if( null == e.Current.Value ) continue;

            _SetGroup( false , e.Current.Value );            
        }
        m_hashEvent.Clear();
    }

    /// <summary>
    /// Only BattleSchool and TeamBattle drive UI; the other groups are stored but have no effect
    /// here.
    /// </summary>
    private void _SetGroup( bool value , S_Event stEvent ) {
        switch( stEvent.group ) {
        case SACSVEvent.E_GROUP.Visit:
            break;

        case SACSVEvent.E_GROUP.Inspect:
            break;
        case SACSVEvent.E_GROUP.Message:
            break;      
            
        case SACSVEvent.E_GROUP.Announce:
            break;

        case SACSVEvent.E_GROUP.BattleSchool:
            GSingletonMono< GUIManager >.Inst.Get< SAUIModeSelectSurvival >().ActiveEventUI( value , stEvent );
            break;

        case SACSVEvent.E_GROUP.TeamBattle:
            GSingletonMono< GUIManager >.Inst.Get< SAUIModeSelectTeam >().ActiveEventUI( value , stEvent );
            break;
        }
    }

    /// <summary>
    /// True only when now lies strictly between begin and end; a time equal to either bound gives
    /// false.
    /// </summary>
    private bool _IsInTimespan( DateTime now , DateTime begin , DateTime end ) {
        if( 1 == DateTime.Compare( now , begin ) &&
            1 == DateTime.Compare( end , now ) ) {
            return true;
        }

        return false;
    }
}
