/*
 * Runs the lobby chat panel. It adds plain and linked messages to a text list and switches between
 * normal and whisper input. It also resizes between shrunk and extended layouts. Normal messages
 * pass a local spam check: too many distinct or repeated messages within a time window start a
 * ban. The ban start is kept in the "ChatLock" PlayerPrefs key so it survives restarts. Sender
 * names are written as links, and clicking another user's name makes that user the whisper target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SAUILobbyChat : GUIBase
{
	public UITextList uiTextList;
	public UILabel uiLabelText;
	public GameObject goInput;
	public UIInput uiInput;

	public GUILinkLabelOnClick uiLinkLabelOnClick;
	public UIInput uiInputWhisper;
	public UILabel uiLabelWhisperNick;

	public UISprite uiSpriteShowList;
	public GameObject goListExtend;
	public GameObject goListShrink;
	public GameObject goChannelButton;
    public UISprite uiSpriteScrollBar;

	[Header("Highlight Chat Color")]
	public Color colorFriend = new Color();

    public bool useChatNotice;
    public Transform tmPivot;

    /// <summary>
    /// Counts each distinct message sent since m_dtBeginChat. _IsBanned uses both the number of
    /// keys and the per-message counts as spam limits.
    /// </summary>
    Dictionary<string, int> m_hashChatHistory = new Dictionary<string, int>();
    DateTime m_dtBeginChat = new DateTime();
    /// <summary>
    /// Start of the current ban; read from and written to "ChatLock".
    /// </summary>
    DateTime m_dtBeginBan = new DateTime();
	
    public string whisperNickname { get; set; }
    string m_strWhisperUID;
    BoxCollider m_bcScrollBox;

    string	m_strColorFriend;

    DateTime banTime
    {
	    // The ban ends CHAT_FREEZE_TIME seconds after it began.
	    get { return m_dtBeginBan.AddSeconds(SAConfig.CHAT_FREEZE_TIME); }
    }

    float elapsedChatSeconds
    {
	    get { return (float)(GDateTime.Now - m_dtBeginChat).TotalSeconds; }
    }

    bool isBanned
    {
        get { return GDateTime.Now < banTime; }
    }

    /// <summary>
    /// _FitPosition reruns on every resize callback. The panel starts shrunk, with the normal input
    /// showing and no whisper target. The friend color is turned into an RGBA hex string for
    /// message markup.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _FitPosition();
        GSingletonMono<SAUIFitManager>.Inst.callbackResize  += _FitPosition;
        uiLinkLabelOnClick.callback                         = OnLinkOnClick;
        whisperUID                                          = string.Empty;
        whisperNickname                                     = string.Empty;
        goListExtend.SetActive(false);
        goListShrink.SetActive(true);
        uiSpriteShowList.flip = UIBasicSprite.Flip.Nothing;
        extend = false;
        m_strColorFriend = ColorUtility.ToHtmlStringRGBA( colorFriend );
    }

    private void Start()
    {
        // With no saved lock, the default lies CHAT_FREEZE_TIME seconds in the past, so banTime
        // equals now and no ban applies. The string is written and parsed in the current culture's
        // DateTime format.
        string lockTime = PlayerPrefs.GetString("ChatLock", GDateTime.Now.AddSeconds(-Mathf.Abs(SAConfig.CHAT_FREEZE_TIME)).ToString());
        m_dtBeginBan = DateTime.Parse(lockTime);
        m_dtBeginChat = GDateTime.Now;
                
    }

    private void OnApplicationQuit()
    {
	    // Saves the ban start on quit; _IsBanned only sets the key without saving.
	    PlayerPrefs.SetString("ChatLock",    m_dtBeginBan.ToString());
	    PlayerPrefs.Save();
    }
    
    private void Update()
    {
	    if (!goInput.activeSelf)
	    {
		    // Enter selects the active input, but only while goInput is hidden.
		    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		    {
			    OnClickInput();
		    }
	    }
    }

    public void Reset()
    {
	    uiTextList.Clear();
    }

    void _FitPosition()
    {
        // The iPhone X ratio shifts the pivot by (36, 9); every other ratio uses the origin.
        switch ( SAUIFitManager.ratio )
        {
        case SAUIFitManager.E_RATIO._IPhoneX:
            tmPivot.localPosition = new Vector3( 36, 9, 0 );
            break;
        case SAUIFitManager.E_RATIO._16x9:
        case SAUIFitManager.E_RATIO._18x9:
        case SAUIFitManager.E_RATIO._16x10:
        case SAUIFitManager.E_RATIO._4x3:
        default:
            tmPivot.localPosition = Vector3.zero;
            break;
        }
    }

    /// <summary>
    /// Extended shows the scrollbar and a label 186 high, with the scroll collider 506 by 222 at
    /// the center. Shrunk uses a label 44 high and a collider 506 by 77, moved down 70. The
    /// collider is fetched from uiTextList on first use.
    /// </summary>
    public bool extend
    {
        get { return m_bExtend; }
        set
        {
            m_bExtend = value;
            if ( null == m_bcScrollBox )
            {
                m_bcScrollBox = uiTextList.GetComponent <BoxCollider>();
            }

            if ( value )
            {
                uiSpriteShowList.flip   = UIBasicSprite.Flip.Vertically;
                uiSpriteScrollBar.enabled = true;
                goListExtend.SetActive( true );
                goListShrink.SetActive( false );

				uiLabelText.height					= 186;
				goChannelButton.transform.localPosition = new Vector3( 0, 279, 0 );

				m_bcScrollBox.center				= Vector3.zero;
				m_bcScrollBox.size					= new Vector3( 506, 222f, 0 );
            }
            else
            {
                uiSpriteShowList.flip   = UIBasicSprite.Flip.Nothing;
                uiSpriteScrollBar.enabled = false;
                goListExtend.SetActive( false );
                goListShrink.SetActive( true );

				uiLabelText.height					= 44;
				goChannelButton.transform.localPosition = new Vector3( 0, 137, 0 );

				m_bcScrollBox.center				= new Vector3( 0, -70, 0 );
				m_bcScrollBox.size					= new Vector3( 506, 77, 0 );
            }
        }
    }

	/// <summary>
	/// A non-empty UID swaps in the whisper input, and an empty one restores the normal input.
	/// OnClickInput reads the same field to choose which input to select.
	/// </summary>
	public string whisperUID
	{
		set
		{
			m_strWhisperUID = value;

			if( !string.IsNullOrEmpty(m_strWhisperUID) )
			{
				uiInputWhisper.gameObject.SetActive( true );
				uiInput.gameObject.SetActive( false );
			}
			else
			{
				uiInputWhisper.gameObject.SetActive( false );
				uiInput.gameObject.SetActive( true );
			}
		}
	}

	bool m_bExtend;

	public void OnClickChatWindow()
	{
		if( !extend )
		{
			extend = true;
			GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false, null, true, 0, false, 1, 100, 1 );
		}
	}

	public void OnClickInput()
	{
		if( !string.IsNullOrEmpty(m_strWhisperUID) )
			uiInputWhisper.isSelected = true;
		else
			uiInput.isSelected = true;
	}

	public void OnClickChannelChange()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIChatChangeChannel>().Show( true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide );
		GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP), false, null, true, 0, false, 1, 100, 1 );
	}

	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide );
	}

	public void OnClickCloseWhisper()
	{
		whisperUID = string.Empty;
		whisperNickname = string.Empty;
	}

	public void OnClickShowList()
	{
		// The arrow is unflipped only while shrunk, so each click toggles the layout.
		extend = ( UIBasicSprite.Flip.Nothing == uiSpriteShowList.flip );
		GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false, null, true, 0, false, 1, 100, 1 );
	}

    public void OnSubmitNormal()
    {
        string   chat = NGUIText.StripSymbols( uiInput.value );
        // If nothing is left after NGUI symbols are stripped, nothing is sent or counted, but the
        // input is still deselected.
        if ( !string.IsNullOrEmpty( chat ) )
        {
            uiInput.value = string.Empty;

            if (_IsBanned(chat))
            {
                // Remaining ban time is shown in whole minutes from 60 seconds up, so 150 seconds
                // shows 2 with the minute unit. Returning here leaves the input selected.
                int second = (int)(banTime - GDateTime.Now).TotalSeconds;
                string unit = null;
                string amount = null;
                if (60 <= second)
                {
                    unit = Localization.Get("TEXT_MIN");
                    amount = (second / 60).ToString();
                }
                else
                {
                    unit = Localization.Get("TEXT_SEC");
                    amount = second.ToString();
                }

                uiTextList.Add(string.Format(Localization.Get("TEXT_BAN_CHAT_MESSGE"),amount,unit));
                return;
            }

            SAWordFilter.TryGetFilter( ref chat );
            // Own messages appear locally in white. They are sent over the web socket only when a
            // web server URL is configured.
            AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, chat, "FFFFFF", useChatNotice);
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                GSingletonMono<SAWebSocketManager>.Inst.SendChatMessage(GSingletonMono<SAUserManager>.Inst.nickName, chat);
            }
        }

        uiInput.isSelected = false;
    }

	/// <summary>
	/// Whispers skip the spam check. With a server, they go to the whisper target and appear in
	/// magenta; without one, they only appear locally in white.
	/// </summary>
	public void OnSubmitWhisper()
	{
        string   chat = NGUIText.StripSymbols(uiInputWhisper.value);
		if( !string.IsNullOrEmpty(chat) )
		{
			uiInputWhisper.value = string.Empty;

			SAWordFilter.TryGetFilter( ref chat );

            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                GSingletonMono<SAWebSocketManager>.Inst.SendWhisperMessage(m_strWhisperUID, whisperNickname, chat);
                AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, chat, "FF00FFFF", useChatNotice);
            }
            else
            {
                AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, chat, "FFFFFF", useChatNotice);
            }
		}

		uiInputWhisper.isSelected = false;
	}

	public void AddMessage(string message, bool addNotice)
	{
		uiTextList.Add( message );
		if (addNotice)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIChatNotice>().SetText(message);
		}
	}

	public enum E_LINK
	{
		User = 1,
		Item = 2,

		Total = 3,
	}

	/// <summary>
	/// The name becomes a link with data "1@uid@nickname", which OnLinkOnClick reads back. Friends
	/// get an underlined name in colorFriend, while the message text always uses color. For
	/// example, a non-friend gives "[url=1@u1@nick][FFFFFF]nick[-][/url][FFFFFF]: hi[-]".
	/// </summary>
	public void AddMessage(string uid, string nickName, string message, string color, bool addNotice)
	{
		bool isFriend = GSingletonMono<SAFriendManager>.Inst.listFriend.Contains( uid );

		// @warn: 사용자 고유 아이디지만 가독성을 위해 NickName을 출력한다.
		string	color_friend = isFriend ? m_strColorFriend : color;
		string url			= string.Format( "{0}@{1}@{2}", (int)E_LINK.User, uid, nickName );

		string msgNew = null;
		if( isFriend )
		{
			string msgFriend	= string.Format( "[url={0}][u][{1}]{2}[-][/u][/url]", url, color_friend, nickName );
			msgNew				= string.Format( "{0}[{1}]: {2}[-]", msgFriend, color, message );
			uiTextList.Add( msgNew );
		}
		else
		{
			string msgName		= string.Format( "[url={0}][{1}]{2}[-][/url]", url, color_friend, nickName );
			msgNew				= string.Format( "{0}[{1}]: {2}[-]", msgName, color, message );
			uiTextList.Add( msgNew );
		}

		if (addNotice)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIChatNotice>().SetText( msgNew );
		}
	}

    public void ChatUnlock()
    {
        // Moving the ban start back by the freeze time puts banTime at now, which ends the ban.
        // The window also restarts with an empty history.
        m_dtBeginBan = GDateTime.Now.AddSeconds(-SAConfig.CHAT_FREEZE_TIME);
        m_dtBeginChat = GDateTime.Now;
        m_hashChatHistory.Clear();
    }

    bool _IsBanned( string chat )
    {
        if (isBanned)
        {
	        return true;
        }
            
        // A window older than CHAT_RESTRIC_TIME seconds starts over, with an empty history, before
        // this message is counted.
        if (SAConfig.CHAT_RESTRIC_TIME < elapsedChatSeconds)
        {
            m_hashChatHistory.Clear();
            m_dtBeginChat = GDateTime.Now;
        }

        if (!m_hashChatHistory.ContainsKey(chat))
        {
            m_hashChatHistory.Add(chat, 0);
        }
        ++m_hashChatHistory[chat];

        // A ban starts when the distinct messages in the window reach CHAT_SAME_USER_COUNT, or
        // when this message repeats CHAT_SAME_CONV_COUNT times. With a repeat limit of 3, the
        // third identical message triggers it.
        if ( SAConfig.CHAT_SAME_USER_COUNT <= m_hashChatHistory.Count || 
             SAConfig.CHAT_SAME_CONV_COUNT <= m_hashChatHistory[chat] )
        {
            m_dtBeginBan = GDateTime.Now;
            m_hashChatHistory.Clear();
            PlayerPrefs.SetString("ChatLock", m_dtBeginBan.ToString());

            // The message that starts the ban is still shown and sent; OnSubmitNormal then adds
            // the ban notice.
            AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, chat, "FFFFFF" ,useChatNotice);
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                GSingletonMono<SAWebSocketManager>.Inst.SendChatMessage(GSingletonMono<SAUserManager>.Inst.nickName, chat);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Link data is split on '@' into type, UID and nickname. Clicking another user's name makes
    /// them the whisper target on the chat panel held by GUIManager. Clicking one's own name or an
    /// item link changes nothing.
    /// </summary>
    public static void OnLinkOnClick( GUILinkLabelOnClick uiLinkLabel, string data )
    {
		string[] param	= data.Split( '@' );
		E_LINK eType	= (E_LINK)GValueParse.IntParse( param[0] );

		switch ( eType )
		{
		case E_LINK.User:
			if( !SAWeb.UID.Equals(param[1]) )
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().whisperUID = param[1];
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().whisperNickname = param[2];
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().uiLabelWhisperNick.text = param[2];
			}
			break;
		case E_LINK.Item:
			break;
		}
    }
}
