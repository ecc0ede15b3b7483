/*
 * Runs the login screen, from version patching through account loading to the first game-server
 * connection. The state property decides which panel is visible and stops running coroutines on
 * every change. Entering Login starts OnWebMaxCCU, which sends ClientLogin. Each web callback then
 * sends the next request in turn: login, CreateAccount when needed, AccountData, FriendList and
 * MailList, and the last of these calls _ConnectPhotonServer. OnPhotonConnectCB then either loads
 * the lobby or, when the manager reports a room to rejoin, lets OnJoinRoom wait for room data
 * before it picks a scene. The server held in m_eServerURL selects the web URL, the CCU URL and
 * the Photon settings asset.
 */
using System.Collections; //!< IEnumerator..
using System.Collections.Generic;
using UnityEngine;

using BestHTTP;
using BestHTTP.WebSocket;

using ExitGames.Client.Photon;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

using NetBase;

public class SAUISceneLogin : GUIBase
{
	/// <summary>
	/// Which login panel is showing; the state setter turns on exactly one panel for each value.
	/// Total is the starting value, so the first real assignment always counts as a change.
	/// </summary>
	public enum E_STATE
	{
		Version,
		Wait,
		LoginInput,
		LoginTouch,
		Login,
        PlatformLogin,
        Total,
	}

	/// <summary>
	/// Target server. The numeric values are also the indices into uiToggleServer and the integer
	/// saved under SERVER_URL, so reordering the members breaks saved choices and toggle sync.
	/// </summary>
	public enum E_SERVER_URL
	{
		Dev,
		TaltevikQA,
        Local,
        Service,
		Total,
	}

    /// <summary>
    /// Steps of the OnWebMaxCCU loop: Req sends the query, Wait polls, MaxCCU shows the full-server
    /// popup, and Next ends the loop. OnWebResponseCCUCB moves Wait on to Next or MaxCCU.
    /// </summary>
    public enum E_WEB_CCU
    {
        Req,
        Wait,
        MaxCCU,
        Next,
        Total,
    }

	/// <summary>
	/// Shape of the JSON body returned by the CCU endpoint; only CCU is read, and it is compared
	/// against SAConfig.MAX_CCU.
	/// </summary>
	[System.Serializable]
	public class ServerCCU
	{
		public int CCU;
		public string Date;
	}

    #region Field

	public UIInput uiInputID = null;
	public UIToggle[] uiToggleServer = null;
    public GameObject goServer = null;
    public GameObject goWait = null;
    public GameObject goLoginInput = null;
	public GameObject goLoginTouch = null;
    public GameObject goPlatformLogin = null;
	public UILabel uiLabelVersion = null;
	public GameObject goVersion = null;
    public UILabel uiLabelPatchState = null;
    public UILabel uiLabelPatchProgress = null;
    public UIProgressBar uiProgressPatchState = null;
    public GameObject goGoogle = null;
    public GameObject goiOS = null;
    /// <summary>
    /// Set while a one-player room is being created after a failed rejoin, so OnPhotonConnectCB
    /// returns early instead of loading the lobby. _ConnectPhotonServer and
    /// OnPhotonJoinErrorCreateCB clear it.
    /// </summary>
    bool m_IsTempCreateRoom = false;

	E_STATE m_eState = E_STATE.Total;
	E_SERVER_URL m_eServerURL = E_SERVER_URL.Total;
    E_WEB_CCU m_eWebCCU = E_WEB_CCU.Total;
    #endregion

    #region Properties

    public SASceneLogin sceneLogin { get; set; }
    /// <summary>
    /// Raised by one for each achievement load callback after a platform login. Guest login sets it
    /// straight to 2, the value that two callbacks reach when it starts from zero.
    /// </summary>
    public int gameCenterCnt { get; set; }

    /// <summary>
    /// The setter ignores repeated values. On a real change it calls StopAllCoroutines first, so
    /// any change aborts an OnWebMaxCCU or OnJoinRoom run in progress. Version disables
    /// SAUserManager and Login enables it again; the other states leave its enabled flag as it is.
    /// </summary>
    public E_STATE state
	{
		get
		{
			return m_eState;
		}
		set
		{
			if(m_eState != value)
			{
				m_eState = value;
                StopAllCoroutines();
				switch(m_eState)
				{
					case E_STATE.Version:
                        GSingletonMono<SAUserManager>.Inst.enabled = false;
                        goWait.SetActive(false);
						goLoginInput.SetActive(false);
						goLoginTouch.SetActive(false);
                        goPlatformLogin.SetActive(false);
						goVersion.SetActive(true);
                        uiProgressPatchState.value = 0.0f;
						break;
                    case E_STATE.Wait:
						goWait.SetActive(true);
						goLoginInput.SetActive(false);
						goLoginTouch.SetActive(false);
                        goPlatformLogin.SetActive(false);
						goVersion.SetActive(false);
						break;
					case E_STATE.LoginInput:
						goWait.SetActive(false);
						goLoginInput.SetActive(true);
						goLoginTouch.SetActive(false);
                        goPlatformLogin.SetActive(false);
						goVersion.SetActive(false);
                        break;
					case E_STATE.LoginTouch:
						goWait.SetActive(false);
						goLoginInput.SetActive(false);
						goLoginTouch.SetActive(true);
                        goPlatformLogin.SetActive(false);
						goVersion.SetActive(false);
						break;
					case E_STATE.Login:
                        GSingletonMono<SAUserManager>.Inst.enabled = true;
                        goWait.SetActive(true);
						goLoginInput.SetActive(false);
						goLoginTouch.SetActive(false);
                        goPlatformLogin.SetActive(false);
						goVersion.SetActive(false);
                        // Entering Login is the only place that starts the login request chain;
                        // the coroutine runs until it sends ClientLogin.
                        StartCoroutine(OnWebMaxCCU());
                        break;
                    case E_STATE.PlatformLogin:
                        goWait.SetActive(false);
                        goLoginInput.SetActive(false);
                        goLoginTouch.SetActive(false);
                        goPlatformLogin.SetActive(true);
                        goVersion.SetActive(false);
                        break;
				}
			}
		}
	}

	/// <summary>
	/// Write-only. It acts only when the value changes. Local sets an empty web URL, which later
	/// skips the CCU check and turns off web authentication in _ConnectPhotonServer.
	/// </summary>
	public E_SERVER_URL serverURL
	{
		set
		{
			if(m_eServerURL != value)
			{
				m_eServerURL = value;

				switch (m_eServerURL) 
				{
					case E_SERVER_URL.Dev:
                        SAConfig.WEB_SERVER_URL = "http://dev.example:3301/";
						break;
					case E_SERVER_URL.TaltevikQA: 
                        SAConfig.WEB_SERVER_URL = "http://203.0.113.10:3301/";
						break;
                    case E_SERVER_URL.Local:
                        SAConfig.WEB_SERVER_URL = string.Empty;
                        break;
                    case E_SERVER_URL.Service:
                        SAConfig.WEB_SERVER_URL = "http://service.example:3301/";
                        break;
				}

                // Persisted so that Show can restore the same server on the next DEV launch.
                PlayerPrefs.SetInt("SERVER_URL", (int)m_eServerURL);
                PlayerPrefs.Save();
			}
		}
	}

	#endregion
    #region Public Methods

    public override void Awake()
    {
		base.Awake();

		_FitPosition();
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

		uiLabelVersion.text = string.Format("v{0}", Application.version);
        goPlatformLogin.SetActive(false);
        goGoogle.SetActive(true);
        goiOS.SetActive(false);
	}

	/// <summary>
	/// Returns false without doing anything when the base class refuses. When showing in DEV
	/// builds, it restores the saved server (Local by default), syncs the toggles and refills the
	/// saved user ID. Other builds always use Service. Hiding the screen stops its coroutines, so a
	/// pending CCU check or rejoin wait ends.
	/// </summary>
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide) 
	{
		if(false == base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		if(IsShow)
		{
            GSingletonMono<GBlurManager>.Inst.Release();
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayLimitMaxPing>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
			if(SAConfig.DEV)
			{
				goServer.SetActive(true);

                serverURL = (E_SERVER_URL)PlayerPrefs.GetInt("SERVER_URL", (int)E_SERVER_URL.Local);
				// A toggle is on only when its index equals the enum value. For example, a saved
				// value of 1 turns on only uiToggleServer[1], which is TaltevikQA.
				for(int i=0; i<uiToggleServer.Length; i++)
				{
					if((int)m_eServerURL == i)
					{
						uiToggleServer[i].value = true;
					}
					else
					{
						uiToggleServer[i].value = false;
					}
				}

                uiInputID.value = PlayerPrefs.GetString("USER_ID");
			}
			else
			{
				goServer.SetActive(false);
				serverURL = E_SERVER_URL.Service;
			}
		}
        else
        {
            StopAllCoroutines();
        }

		return true;
	}

    /// <summary>
    /// A null or empty text hides the label instead of showing it blank.
    /// </summary>
    public void SetPatchState(string text)
    {
        if(string.IsNullOrEmpty(text))
        {
            uiLabelPatchState.gameObject.SetActive(false);
        }
        else
        {
            uiLabelPatchState.text = text;
            uiLabelPatchState.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The rate goes straight to the progress bar; the bundle callbacks below compute it as a 0 to
    /// 1 fraction.
    /// </summary>
    public void SetPatchProgress(string text, float rate)
    {
        uiLabelPatchProgress.text = text;
        uiProgressPatchState.value = rate;
    }

	#endregion

	#region Private Methods

	private void _FitPosition()
	{
	}

	#endregion

	#region Event Method

	/// <summary>
	/// Proceeds only when the scene controller is in its None state and the tap panel is showing.
	/// After the first tap the state is Login, so further taps do nothing.
	/// </summary>
	public void OnClickLoginTouch()
	{
		if(SASceneLogin.E_STATE.None == sceneLogin.state && E_STATE.LoginTouch == state)
		{
			state = E_STATE.Login;
		}
	}

	/// <summary>
	/// Uses the typed ID as the web user ID, shows the wait panel and saves the ID so that Show can
	/// refill it next time.
	/// </summary>
	public void OnClickLogin()
	{
        SAWeb.USERID = uiInputID.value;
        state = E_STATE.Wait;

        PlayerPrefs.SetString("USER_ID", SAWeb.USERID);
        PlayerPrefs.Save();
	}

    public void OnClickDeviceLink()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIDeviceCodeInput>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null,  true, 0.0f, false, 1.0f, 100.0f, 1.0f);
    }

	public void OnClickDev()
	{
		serverURL = E_SERVER_URL.Dev;
	}

	public void OnClickQA()
	{
		serverURL = E_SERVER_URL.TaltevikQA;
	}

    public void OnClickLocal()
    {
        serverURL = E_SERVER_URL.Local;
    }

    /// <summary>
    /// Shows the wait panel first. If the game service is already authenticated, it skips the
    /// platform login and calls the same callback with success.
    /// </summary>
    public void OnClickLoginGoogle()
    {
        state = E_STATE.Wait;

        if (GSingletonMono<GVBGameServicesManager>.Inst.authenticated)
        {
            OnGameServiceLoginCB(true, string.Empty);
        }
        else
        {
            GSingletonMono<GVBGameServicesManager>.Inst.Login(OnGameServiceLoginCB, 30.0f);
        }
    }

    /// <summary>
    /// From the platform-login panel it asks for confirmation first, and the Yes callback performs
    /// the login. From any other state it logs in at once.
    /// </summary>
    public void OnClickLoginGuest()
    {
        if(E_STATE.PlatformLogin == m_eState)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackYes = _OnMessageBoxGuestLoginCB;
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(string.Empty, Localization.Get("TEXT_GUEST_LOGIN_WARN"), SAUIMessageBox.E_BUTTON_TYPE.YesNo);
        }
        else
        {
            _OnMessageBoxGuestLoginCB();
        }
    }

    /// <summary>
    /// The device's unique identifier becomes the user ID. gameCenterCnt is set to 2 here because
    /// no achievement loads happen on this path.
    /// </summary>
    void _OnMessageBoxGuestLoginCB()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        SAWeb.USERID = SystemInfo.deviceUniqueIdentifier;
        gameCenterCnt = 2;
        state = E_STATE.Wait;
        PlayerPrefs.SetString("USER_ID", SAWeb.USERID);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Failure returns to the platform-login panel so the player can retry or choose guest. On
    /// success, each of the two loads later raises gameCenterCnt through OnGameServiceCB. The log
    /// line runs in both cases.
    /// </summary>
    void OnGameServiceLoginCB(bool success, string error)
    {
        if(success)
        {
            SAWeb.USERID = NPBinding.GameServices.LocalUser.Identifier;

            GSingletonMono<GVBGameServicesManager>.Inst.LoadAchievements(OnGameServiceCB);
            GSingletonMono<GVBGameServicesManager>.Inst.LoadAchievementDescriptions(OnGameServiceCB);
        }
        else
        {
            state = E_STATE.PlatformLogin;
        }
        Debug.LogFormat("OnGameServiceLoginCB success={0} error={1} userId={2}", success, error, SAWeb.USERID);
    }

    /// <summary>
    /// Counts a completion whether or not the error flag is set.
    /// </summary>
    void OnGameServiceCB(bool error)
    {
        gameCenterCnt++;
    }

    #endregion

    #region Redirect SUB

    /// <summary>
    /// Gate before login: it can poll a CCU endpoint and hold the player on a full-server popup,
    /// then hides that popup and sends ClientLogin.
    /// </summary>
    IEnumerator OnWebMaxCCU()
    {
        // Because the step starts at Next, the while condition is false on the first check and the
        // coroutine goes straight to the login request. The Req, Wait and MaxCCU branches run only
        // when m_eWebCCU holds another value at that check.
        m_eWebCCU = E_WEB_CCU.Next;

        while (E_WEB_CCU.Next != m_eWebCCU)
		{
            switch (m_eWebCCU)
            {
                case E_WEB_CCU.Req:
                    // An empty web URL, as with Local, skips the check entirely.
                    if (false == string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
                    {
                        // Only Dev and TaltevikQA assign the CCU URL here. For other servers the
                        // current value of SAConfig.CUU_SERVER_URL is kept, and an empty one skips
                        // the check.
                        switch (m_eServerURL)
                        {
                            case E_SERVER_URL.Dev:
                                SAConfig.CUU_SERVER_URL = "https://ccu.example/dev/Dev_CCU";
                                break;
                            case E_SERVER_URL.TaltevikQA:   
                                SAConfig.CUU_SERVER_URL = "https://ccu.example/dev/Dev_CCU";
                                break;
                        }

                        if (false == string.IsNullOrEmpty(SAConfig.CUU_SERVER_URL))
                        {
                            HTTPRequest req = new HTTPRequest(new System.Uri(SAConfig.CUU_SERVER_URL), HTTPMethods.Get, OnWebResponseCCUCB);
                            req.Send();

                            m_eWebCCU = E_WEB_CCU.Wait; 
                        }
                        else
                        {
                            m_eWebCCU = E_WEB_CCU.Next;
                        }
                    }
                    else
                    {
                        m_eWebCCU = E_WEB_CCU.Next;
                    }
                    break;
                // Yields once per frame until OnWebResponseCCUCB changes the step.
                case E_WEB_CCU.Wait:
                    yield return null;
                    break;
                // Shows the full-server popup, waits 5 seconds and then queries again from Req.
                // This repeats until the count drops below the limit.
                case E_WEB_CCU.MaxCCU:
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.Web;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
                    yield return new WaitForSeconds(5.0f);
                    m_eWebCCU = E_WEB_CCU.Req;
                    break;
            }
        }

        // Hides any CCU popup left from MaxCCU, then sends ClientLogin with the app version. The
        // reply arrives in OnWebResponseLoginCB.
        GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        SAWeb.Request<ClientLogin.Req>(OnWebResponseLoginCB, new ClientLogin.Req(Application.version));
    }

    /// <summary>
    /// Public entry that connects again with the same callback as the first login.
    /// </summary>
    public void ReconnectPhoton()
    {
        _ConnectPhotonServer(OnPhotonConnectCB);
    }

    /// <summary>
    /// Picks the Photon settings asset that matches the current server; with Total no case matches
    /// and the previous settings stay. Requires SAWeb.UID to be set by the login callbacks first,
    /// since it becomes the Photon user ID.
    /// </summary>
    void _ConnectPhotonServer(System.Action<bool, DisconnectCause> callback)
    {
        switch (m_eServerURL)
        {
            case E_SERVER_URL.Dev:
                PhotonNetwork.PhotonServerSettings = GResources.Load<ServerSettings>("PhotonServerSettings");
                break;
            case E_SERVER_URL.TaltevikQA:
                PhotonNetwork.PhotonServerSettings = GResources.Load<ServerSettings>("PhotonServerSettingsTaltevikQA");
                break;
            case E_SERVER_URL.Local:
                PhotonNetwork.PhotonServerSettings = GResources.Load<ServerSettings>("PhotonServerSettingsLocal");
                break;
            case E_SERVER_URL.Service:
                PhotonNetwork.PhotonServerSettings = GResources.Load<ServerSettings>("PhotonServerSettingsService");
                break;
        }

        // Custom web authentication is used only when a web server is configured, so Local
        // connects without it.
        GSingletonPun<GPhotonManager>.Inst.webAuth = (false == string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL));
        GSingletonPun<GPhotonManager>.Inst.userID = SAWeb.UID;
        GSingletonPun<GPhotonManager>.Inst.callbackCustomAuthentication = OnPhotonCustomAuthenticationResponse;

        string version = Application.version;
        if(false == SAConfig.DEV)
        {
            string[] tempstring = Application.version.Split('.');
            for (int i = 0; i < tempstring.Length && i < 2; ++i)
            {
                if (0 < i)
                {
                    version += ".";
                }

                version += tempstring[i];
            }
        }
        // A fresh connection is never a temporary-room one.
        m_IsTempCreateRoom = false;
        GSingletonPun<GPhotonManager>.Inst.Connect(version, callback);
    }

	/// <summary>
	/// Handles every connect result, both from the login chain and from SceneLoading when
	/// OnJoinRoom registers this method.
	/// </summary>
	void OnPhotonConnectCB(bool error, DisconnectCause cause)
	{
		if(error)
		{
            // MaxCcuReached keeps the current panel and shows the popup. Every other error sends
            // the player back to ID entry in DEV builds or to the tap panel otherwise.
            if (DisconnectCause.MaxCcuReached != cause)
            {
                if (SAConfig.DEV)
                {
                    state = E_STATE.LoginInput;
                }
                else
                {
                    state = E_STATE.LoginTouch;
                }
            }

            switch(cause)
            {
                case DisconnectCause.MaxCcuReached:
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.Login;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
                    break;
                case DisconnectCause.DisconnectByClientTimeout:
                case DisconnectCause.DisconnectByServerTimeout:
                    SAWeb.Disconnect("Photon Timeout");
                    break;
                default:
                    SAWeb.Disconnect("Photon connection error=" + cause.ToString());
                    break;
            }
		}
		else
		{
            // Success: clears the full-server popup before any early return.
            GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

			// No scene change once a web disconnect has been flagged.
			if(SAWeb.DISCONNECT)
			{
				return;
			}

            // This connect belongs to the temporary room creation, which OnPhotonJoinErrorCreateCB
            // finishes.
            if (m_IsTempCreateRoom)
            {
                return;
            }

            GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

            if (false == string.IsNullOrEmpty(SAWeb.WS_IP))
            {
                // The port and path are fixed; only the IP comes from the AccountData reply.
                GSingletonMono<SAWebSocketManager>.Inst.Connect(string.Format("ws://{0}:3301/ws", SAWeb.WS_IP));
            }

            GSingletonMono<SAFriendManager>.Inst.updateFriendListTime = 5.0f;
            GSingletonMono<SAFriendManager>.Inst.updateResponseListTime = 1.0f;

			GSingletonMono<SAUserManager>.Inst.Init();

			// For a rejoin it does not load a level here. It only registers callbacks so that the
			// join result reaches OnPhotonJoinCB and a later leave reaches OnPhotonLeaveRoomCB.
			if(GSingletonPun<GPhotonManager>.Inst.isRejoinRoom)
			{
				GSingletonPun<GPhotonManager>.Inst.callbackJoin = OnPhotonJoinCB;
				GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;
			}
			else
			{
				GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
			}
		}
	}

	void OnPhotonCustomAuthenticationResponse(bool error, Dictionary<string, object> data)
	{
		if(error)
		{
			SAWeb.Disconnect("Photon CustomAuthenticatio");
		}
	}

	/// <summary>
	/// A failed rejoin creates an unnamed room for one player on map 2 using the team popup's room
	/// properties. A joined room with at most one player slot or a MapId of 0 is left, which leads
	/// to the lobby through OnPhotonLeaveRoomCB. Any other room goes on to OnJoinRoom.
	/// </summary>
	void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		if(error)
		{
            m_IsTempCreateRoom = true;
            GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 2;
            GSingletonPun<GPhotonManager>.Inst.CreateRoom(string.Empty, 1, OnPhotonJoinErrorCreateCB, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties);
        }
        else if (1 >= PhotonNetwork.room.MaxPlayers || 0 == GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("MapId"))
        {
            GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
        }
        else
		{
            StartCoroutine(OnJoinRoom());
		}
	}

    /// <summary>
    /// Both outcomes end in the lobby. An error calls the leave handler directly, and success
    /// leaves the room just created, which fires the leave callback.
    /// </summary>
    void OnPhotonJoinErrorCreateCB(bool error, object[] codeAndMsg)
    {
        m_IsTempCreateRoom = false;
        if (error)
        {
            OnPhotonLeaveRoomCB();
        }
        else
        {
            GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
        }
    }

	/// <summary>
	/// Does nothing while a web disconnect is flagged. Otherwise it clears the play state before
	/// loading the lobby.
	/// </summary>
	void OnPhotonLeaveRoomCB()
	{
		if(SAWeb.DISCONNECT)
		{
			return;
		}

		GSingletonMono<SAPlayManager>.Inst.Destroy(true);
		GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
	}


	/// <summary>
	/// Waits for the rejoined room to deliver its data, then decides between the lobby, the lobby
	/// with room settings open, and the loading scene. Each timed wait adds up Time.deltaTime and
	/// leaves the room after 10 seconds, for example after about 600 frames at 60 fps.
	/// </summary>
	IEnumerator OnJoinRoom()
	{
		float fTime = 0.0f;

        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("MapId");
        SAProperties.E_ROOM_STATE eRoomState = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<SAProperties.E_ROOM_STATE>("RS");
		// The room's RS property decides what to wait for: None needs no extra data,
		// MatchSettingEnter waits for the match-setting time and then for matching to finish, and
		// RoomUpdateTime waits for a fresh update timestamp.
		switch(eRoomState)
		{
		case SAProperties.E_ROOM_STATE.None:
			GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
			break;
		case SAProperties.E_ROOM_STATE.MatchSettingEnter:
			{
				GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;

				while(0 == GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime)
				{
					fTime += Time.deltaTime;
					if(10.0f <= fTime)
					{
						GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
						yield break;
					}

					yield return null;
				}

				// The timer restarts, so each wait gets its own 10 seconds.
				fTime = 0.0f;
				while(false == GSingletonMono<SAPlayManager>.Inst.matchingComlete)
				{
					fTime += Time.deltaTime;
					if(10.0f <= fTime)
					{
						GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
						yield break;
					}

					yield return null;
				}
			}
			break;
		case SAProperties.E_ROOM_STATE.RoomUpdateTime:
			{
				// Room data is expected to arrive again in this state, so the flag is cleared
				// before waiting.
				GSingletonPun<GPhotonManager>.Inst.recvRoomData = false;

				while(0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
				{
					fTime += Time.deltaTime;
					if(10.0f <= fTime)
					{
						GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
						yield break;
					}

					yield return null;
				}
			}
			break;
		}

		// This wait for the local player object has no time limit.
		while(null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
		{
			yield return null;
		}

		// Stops early if room data has already arrived, even when not every user is synced.
		while(false == GSingletonPun<GPhotonManager>.Inst.allUserEnableSync)
		{
			if(GSingletonPun<GPhotonManager>.Inst.recvRoomData)
			{
				break;
			}

			yield return null;
		}

		// When connectedUserCount is below 1, no other user is there to send room data, so the
		// copy stored in the room properties is fed through the same RPC handler. A null or empty
		// copy leaves the flag false, and the next wait leaves the room after 10 seconds.
		if(false == GSingletonPun<GPhotonManager>.Inst.recvRoomData && 1 > GSingletonPun<GPhotonManager>.Inst.connectedUserCount)
		{
			byte[] roomData = GSingletonPun<GPhotonManager>.Inst.GetRoomPropertiesData();
			if(null != roomData && 0 < roomData.Length)
			{
				GPhotonManager.callbackRPCRoomData(roomData);
				GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
			}
		}

		fTime = 0.0f;
		while(false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
		{
			fTime += Time.deltaTime;
			if(10.0f <= fTime)
			{
				GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
				yield break;
			}

			yield return null;
		}

		// A zero match-setting time, or one still ahead of the server clock, means no match is
		// under way, so the lobby is loaded and later joins go to the team popup.
		int nMatchSettingEnter = GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;
		if(0 == nMatchSettingEnter)
		{
			// The comparison below casts both values to uint, so a negative int counts as larger
			// than int.MaxValue; for example, -1 becomes 4294967295.
			GSingletonPun<GPhotonManager>.Inst.callbackJoin = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB;
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
		}
		else if((uint)nMatchSettingEnter > (uint)GSingletonPun<GPhotonManager>.Inst.serverTimestamp)
		{
			GSingletonPun<GPhotonManager>.Inst.callbackJoin = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB;
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
		}
		else if(false == SASceneLoading.isOtherPlayerReadyComplete && 0.0f < GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().leftTime)
		{
			// Other players are not ready yet and the wait room still has time left, so the lobby
			// opens straight to the room settings menu, with join and leave routed to the team
			// popup.
			GSingletonPun<GPhotonManager>.Inst.callbackJoin = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB;
			GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonLeaveRoomCB;

			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.SettingRoom;
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
		}
        else
        {
            // The match is under way. The loading scene follows, and its next connect result comes
            // back to OnPhotonConnectCB.
            GSingletonPun<GPhotonManager>.Inst.callbackConnect = OnPhotonConnectCB;
            GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLoading");
        }
	}

    #endregion

    #region Redirect CB

    /// <summary>
    /// A finished, successful reply is parsed, and a CCU at or above MAX_CCU counts as full. For
    /// example, with MAX_CCU 1000, a CCU of 1000 sets MaxCCU and 999 sets Next.
    /// </summary>
    void OnWebResponseCCUCB(HTTPRequest req, HTTPResponse resp)
    {
        if (HTTPRequestStates.Finished == req.State && resp.IsSuccess)
        {
            ServerCCU ccu = JsonConvert.DeserializeObject<ServerCCU>(resp.DataAsText);
            if (SAConfig.MAX_CCU <= ccu.CCU)
            {
                m_eWebCCU = E_WEB_CCU.MaxCCU;
            }
            else
            {
                m_eWebCCU = E_WEB_CCU.Next;
            }
        }
        else
        {
            // RedirectCount serves as a retry budget here: each failure uses one and sends the
            // same request again. Once it reaches zero the server is treated as full, and the
            // coroutine retries after its 5-second wait.
            if (0 < req.RedirectCount)
            {
                --req.RedirectCount;
                req.Send();
            }
            else
            {
                m_eWebCCU = E_WEB_CCU.MaxCCU;
            }
        }
    }

    /// <summary>
    /// Starts the account chain. A success stores the session and goes to AccountData, or to
    /// CreateAccount when no account exists yet.
    /// </summary>
    void OnWebResponseLoginCB(HTTPRequest req, HTTPResponse resp)
    {
        ClientLogin.Ack ack = null;
        SAWeb.E_RESPONSE response = SAWeb.Response(req, resp, out ack);
        switch (response)
        {
            case SAWeb.E_RESPONSE.Success:      // 정상
                {
                    // A non-empty Uid means an existing account. An empty one triggers account
                    // creation with an empty argument.
                    if (false == string.IsNullOrEmpty(ack.Uid))
                    {
                        SAWeb.SESSION_KEY = ack.SessionKey;
                        SAWeb.UID = ack.Uid;

                        SAAnalytics.SetUserId(ack.Uid);

                        SAWeb.Request<AccountData.Req>(OnWebResponseAccountDataCB, new AccountData.Req());
                    }
                    else
                    {
                        SAWeb.Request<CreateAccount.Req>(OnWebResponseCreateAccountCB, new CreateAccount.Req(string.Empty));
                    }
                }
                break;
			// With no web server, the typed user ID serves as both the UID and the nickname.
			case SAWeb.E_RESPONSE.Local:
				{
                    SAWeb.UID = SAWeb.USERID;
                    GSingletonMono<SAUserManager>.Inst.nickName = SAWeb.USERID;
					SAWeb.Request<AccountData.Req>(OnWebResponseAccountDataCB, new AccountData.Req());
				}
				break;
            case SAWeb.E_RESPONSE.Server:
                {
                    // Only errors that start with invalid_version show the update prompt; every
                    // other server error disconnects with the request URI.
                    if (ack.Err.StartsWith("invalid_version"))
                    {
                        SASceneLogin.ShowNewVersion();
                    }
                    else
                    {
                        SAWeb.Disconnect(req.Uri.ToString());
                    }
                }
                break;
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                {
                    SAWeb.Disconnect(req.Uri.ToString());
                }
                break;
            // Redirects is accepted here with no action.
            case SAWeb.E_RESPONSE.Redirects:
                break;
        }
    }

    //!> CreateAccount Response
    void OnWebResponseCreateAccountCB(HTTPRequest req, HTTPResponse resp)
    {
        CreateAccount.Ack ack = null;
        // Success adopts the new session key and uid the same way a login does, then continues to
        // AccountData; the Local result goes straight on.
        SAWeb.E_RESPONSE response = SAWeb.Response(req, resp, out ack);
        switch (response)
        {
            case SAWeb.E_RESPONSE.Success:      // 정상
                {
                    SAWeb.SESSION_KEY = ack.SessionKey;
                    SAWeb.UID = ack.Uid;

                    SAAnalytics.SetUserId(ack.Uid);

                    SAWeb.Request<AccountData.Req>(OnWebResponseAccountDataCB, new AccountData.Req());
                }
                break;
			case SAWeb.E_RESPONSE.Local:
				{
					SAWeb.Request<AccountData.Req>(OnWebResponseAccountDataCB, new AccountData.Req());
				}
				break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                {
                    SAWeb.Disconnect(req.Uri.ToString());
                }
                break;
            case SAWeb.E_RESPONSE.Redirects:
                break;
        }
    }

	//!> FriendList Response
	void OnWebResponseFriendListCB(HTTPRequest req, HTTPResponse resp)
	{
		FriendList.Ack ack = null;
		// Resets the friend data with LoadNewly, then fills the friend, response, request and
		// block lists, skipping any the server left null. The MailList request follows in both the
		// Success and Local cases.
		SAWeb.E_RESPONSE response = SAWeb.Response(req, resp, out ack);
		switch (response)
		{
			case SAWeb.E_RESPONSE.Success:		// 정상
				{
					GSingletonMono<SAFriendManager>.Inst.LoadNewly();

					if(null != ack.Friends)
					{
						for (int i = 0, count = ack.Friends.Count; i < count; ++i)	//!> 상대방 목록
						{
                            GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listFriend, ack.Friends[i]);
						}
					}

                    if (null != ack.AckList)
                    {
                        for (int i = 0, count = ack.AckList.Count; i < count; ++i)	//!> 상대방한테 요청 목록
                        {
                            GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listResponse, ack.AckList[i].Uid);
                            GSingletonMono<SAFriendManager>.Inst.AddData(ack.AckList[i].Uid, ack.AckList[i].Nick, -1, 0, ack.AckList[i].Tm, GDateTime.Now);
                        }
                    }

					if(null != ack.ReqList)
					{
						for (int i = 0, count = ack.ReqList.Count; i < count; ++i)	//!> 상대방 허가 대기 요청 목록
						{
                            GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listRequest, ack.ReqList[i].Uid);
                            GSingletonMono<SAFriendManager>.Inst.AddData(ack.ReqList[i].Uid, ack.ReqList[i].Nick, -1, 0, ack.ReqList[i].Tm, GDateTime.Now);
						}
					}

					if(null != ack.BlockList)
					{
						for (int i = 0, count = ack.BlockList.Count; i < count; ++i)
						{
                            GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listBlock, ack.BlockList[i]);
						}
					}

                    SAWeb.Request<MailList.Req>(OnWebResponseMailListCB, new MailList.Req());
				}
				break;
			case SAWeb.E_RESPONSE.Local:
				{
					GSingletonMono<SAFriendManager>.Inst.LoadNewly();
                    SAWeb.Request<MailList.Req>(OnWebResponseMailListCB, new MailList.Req());
				}
				break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                {
                    SAWeb.Disconnect(req.Uri.ToString());
                }
                break;
            case SAWeb.E_RESPONSE.Redirects:
                break;
		}
	}

    /// <summary>
    /// Copies the account snapshot into the user, friend, event, quest and tutorial managers, then
    /// requests FriendList. The Local result fills fixed values instead, so every feature works
    /// without a server.
    /// </summary>
    void OnWebResponseAccountDataCB(HTTPRequest req, HTTPResponse resp)
    {
        AccountData.Ack ack = null;
        SAWeb.E_RESPONSE response = SAWeb.Response(req, resp, out ack);
        switch (response)
        {
            case SAWeb.E_RESPONSE.Success:      // 정상
                {
                    GSingletonMono<SANotificationManager>.Inst.Load();
                    GSingletonMono<SANotificationManager>.Inst.ShopPiece();

                    // The IP stored here is the one OnPhotonConnectCB later uses to open the web
                    // socket.
                    SAWeb.WS_IP = ack.IpAddr;
					
					GSingletonMono<SAUserManager>.Inst.dtCreateAccount = GValueParse.DateParse(ack.Account.TmCreate);
					GSingletonMono<SAUserManager>.Inst.nickName = ack.Account.Nick;
					GSingletonMono<SAUserManager>.Inst.exp = (int)ack.Account.Exp;
                    GSingletonMono<SAUserManager>.Inst.SetInfo((int)ack.Account.Gold, (int)ack.Account.Cash);
                    GSingletonMono<SAUserManager>.Inst.winPoint = ack.Account.WP;
                    GSingletonMono<SAUserManager>.Inst.dailyGoldReward = ack.Account.BlackOutRewardLimit;
                    GSingletonMono<SAUserManager>.Inst.teamGoldRewardCount = ack.Account.TeamBattleRewardLimit;

					GSingletonMono<SAFriendManager>.Inst.deleteCount = ack.Account.FDel;

                    GSingletonMono<SAUserManager>.Inst.avgRank = ack.Account.AverageRank;
                    // The first BattleRecord entry, or 0 when the list is null or empty.
                    GSingletonMono<SAUserManager>.Inst.winCount = (null != ack.Account.BattleRecord && 0 < ack.Account.BattleRecord.Count) ? ack.Account.BattleRecord[0] : 0;

                    GSingletonMono<SAUserManager>.Inst.abortReward = ack.Account.AbortReward;

                    GSingletonMono<SAUserManager>.Inst.attend.attend = ack.Account.attend;
                    GSingletonMono<SAUserManager>.Inst.mostWinPoint = ack.Account.MaxWP;

                    GSingletonMono<SAUserManager>.Inst.adOpenBoxLimit = ack.Account.ADLimit;

                    GSingletonMono<SAEventManager>.Inst.SetEvent(ack.Account.Event);

                    GSingletonMono<SAUserManager>.Inst.SetShopPiece(ack.Account.Goods);
                    GSingletonMono<SAUserManager>.Inst.SetPackageBuyCount(ack.Account.PackageBuy);

                    // Character, costume and weapon entries are keyed by string IDs parsed to int;
                    // each entry sets both a level and a piece count.
                    if(null != ack.Account.IChar)
                    {
                        var it = ack.Account.IChar.GetEnumerator();
                        while(it.MoveNext())
                        {
                            int key = GValueParse.IntParse(it.Current.Key);
                            GSingletonMono<SAUserManager>.Inst.SetCharLevelUp(key, it.Current.Value.Lv);
                            GSingletonMono<SAUserManager>.Inst.SetCharPiece(key, it.Current.Value.Cnt);
                        }
                    }

                    if(null != ack.Account.ICostume)
                    {
                        var it = ack.Account.ICostume.GetEnumerator();
                        while(it.MoveNext())
                        {
                            int key = GValueParse.IntParse(it.Current.Key);
                            GSingletonMono<SAUserManager>.Inst.SetCostumeLevelUp(key, it.Current.Value.Lv);
                            GSingletonMono<SAUserManager>.Inst.SetCostumePiece(key, it.Current.Value.Cnt);
                        }
                    }

                    if(null != ack.Account.IWeapon)
                    {
                        var it = ack.Account.IWeapon.GetEnumerator();
                        while(it.MoveNext())
                        {
                            int key = GValueParse.IntParse(it.Current.Key);
                            GSingletonMono<SAUserManager>.Inst.SetWeaponLevelUp(key, it.Current.Value.Lv);
                            GSingletonMono<SAUserManager>.Inst.SetWeaponPiece(key, it.Current.Value.Cnt);
                        }
                    }

                    if(null != ack.Account.Boxs)
                    {
                        for(int i=0, count=ack.Account.Boxs.Count; i<count; ++i)
                        {
                            // The list position becomes the box slot, and an IsUse of 0 maps to
                            // false while any other value maps to true.
                            GSingletonMono<SAUserManager>.Inst.AddBox(i, ack.Account.Boxs[i].Arena, ack.Account.Boxs[i].Grade, 0 == ack.Account.Boxs[i].IsUse ? false : true, GValueParse.DateParse(ack.Account.Boxs[i].Tm), false);
                        }
                    }

                    GSingletonMono<SAUserManager>.Inst.dailyBox.tmOpenBox = GValueParse.DateParse(ack.Account.DayBoxTm);
                    GSingletonMono<SAUserManager>.Inst.SetDailyBox(ack.Account.DayBoxCnt);

                    GSingletonMono<SAQuestManager>.Inst.id = ack.Account.DailyQuest.Id;
                    GSingletonMono<SAQuestManager>.Inst.targetID = ack.Account.DailyQuest.SId;
                    GSingletonMono<SAQuestManager>.Inst.progress = ack.Account.DailyQuest.Cnt;
                    // Changing the quest is allowed only when C is 0.
                    GSingletonMono<SAQuestManager>.Inst.enableChange = (0 == ack.Account.DailyQuest.C);
                    GSingletonMono<SAQuestManager>.Inst.recv = ack.Account.DailyQuest.Recv;
                    GSingletonMono<SAQuestManager>.Inst.recvCount = ack.Account.DailyQuest.RecvCnt;
                    // A reward is offered only if nothing has been received yet and progress has
                    // reached targetCount. For example, a target of 5 with progress 5 gives true,
                    // and progress 4 gives false.
                    if (0 == GSingletonMono<SAQuestManager>.Inst.recv)
                    {
                        GSingletonMono<SAQuestManager>.Inst.enableReward = GSingletonMono<SAQuestManager>.Inst.targetCount <= GSingletonMono<SAQuestManager>.Inst.progress ? true : false;
                    }
                    else
                    {
                        GSingletonMono<SAQuestManager>.Inst.enableReward = false;
                    }

                    if (null != ack.Account.TutorialStep)
                    {
                        for (int i = 0, count = ack.Account.TutorialStep.Count; i < count; ++i)
                        {
                            GSingletonMono<SATutorialManager>.Inst.AddComplete(ack.Account.TutorialStep[i]);
                        }
                    }

                    // Outside tutorial mode every tutorial term is marked complete, so Init, which
                    // runs after these calls, sees all of them as done.
                    if(false == SAConfig.TUTORIAL_MODE)
                    {
                        var it = GSingleton<SACSVManager>.Inst.tutorialTerms.hashList.GetEnumerator();
                        while (it.MoveNext())
                        {
                            GSingletonMono<SATutorialManager>.Inst.AddComplete(it.Current.Key);
                        }
                    }
                    GSingletonMono<SATutorialManager>.Inst.Init();
					// The four flags are combined, passed through a byte and cast back before
					// being ORed into the pending updates.
					GSingletonMono<SAItemCountManager>.Inst.updateFlags |= (SAItemCountManager.E_FLAG)((byte)(SAItemCountManager.E_FLAG.OpenBox | SAItemCountManager.E_FLAG.MailCount | SAItemCountManager.E_FLAG.FriendCount | SAItemCountManager.E_FLAG.Quest));
                    GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Total);

                    SAWeb.Request<FriendList.Req>(OnWebResponseFriendListCB, new FriendList.Req());
                }
                break;
			case SAWeb.E_RESPONSE.Local:
				{
					GSingletonMono<SAUserManager>.Inst.dtCreateAccount = GDateTime.Now;

					GSingletonMono<SAUserManager>.Inst.exp = 1;
					GSingletonMono<SAUserManager>.Inst.SetInfo(9999999, 9999999);
					GSingletonMono<SAUserManager>.Inst.winPoint = 3000;
					GSingletonMono<SAUserManager>.Inst.winCount = 12345;
                    GSingletonMono<SAFriendManager>.Inst.deleteCount = 0;

                    GSingletonMono<SAUserManager>.Inst.dailyBox.tmOpenBox = new System.DateTime(2018, 7, 19, 18, 0, 0);
                    GSingletonMono<SAUserManager>.Inst.dailyBox.progress = 300;
                    GSingletonMono<SAUserManager>.Inst.dailyGoldReward = 1000;
                    GSingletonMono<SAUserManager>.Inst.teamGoldRewardCount = 3;

                    S_Attend attend = new S_Attend();
                    attend.Cnt = 1;
                    attend.Cycle = 1;
                    attend.Tm = new System.DateTime(2018, 9, 5, 15, 2, 34);
                    GSingletonMono<SAUserManager>.Inst.attend.attend = attend;

					var itChar = GSingleton<SACSVManager>.Inst.character.hashList.GetEnumerator();
					while (itChar.MoveNext())
					{
						GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(itChar.Current.Key, 9999);
					}

					var itWeapon = GSingleton<SACSVManager>.Inst.weapon.hashList.GetEnumerator();
					while (itWeapon.MoveNext())
					{
						GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(itWeapon.Current.Key, 9999);
					}

                    Dictionary<int, List<int>> listPackage = new Dictionary<int, List<int>>();
                    List<int> triple = new List<int>();

                    GSingletonMono<SAUserManager>.Inst.SetPackageBuyCount(listPackage);

                    var itCostume = GSingleton<SACSVManager>.Inst.costume.hashList.GetEnumerator();
					while (itCostume.MoveNext())
					{
						GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(itCostume.Current.Key, 9999);
					}

					GSingletonMono<SAUserManager>.Inst.AddBox(0, 1, 1, true, GDateTime.Now);
                    GSingletonMono<SAUserManager>.Inst.AddBox(1, 1, 2, true, GDateTime.Now);
                    GSingletonMono<SAUserManager>.Inst.AddBox(2, 1, 3, true, GDateTime.Now);

                    if(false == SAConfig.TUTORIAL_MODE)
                    {
						var it = GSingleton<SACSVManager>.Inst.tutorialTerms.hashList.GetEnumerator();
                        while (it.MoveNext())
						{
							GSingletonMono<SATutorialManager>.Inst.AddComplete(it.Current.Key);
						}
                    }
					GSingletonMono<SATutorialManager>.Inst.Init();

					GSingletonMono<SAItemCountManager>.Inst.updateFlags |= (SAItemCountManager.E_FLAG)((byte)(SAItemCountManager.E_FLAG.OpenBox | SAItemCountManager.E_FLAG.MailCount | SAItemCountManager.E_FLAG.FriendCount | SAItemCountManager.E_FLAG.Quest));
                    GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Total);

                    SAWeb.Request<FriendList.Req>(OnWebResponseFriendListCB, new FriendList.Req());

					int questIdx = 0;
					// A random quest for the current arena grade; the out value gives its target
					// index.
					GSingletonMono<SAQuestManager>.Inst.id = GSingleton<SACSVManager>.Inst.quest.GetDataRandom(GSingletonMono<SAUserManager>.Inst.arenaGrade, out questIdx);
					GSingletonMono<SAQuestManager>.Inst.targetID = questIdx;
					GSingletonMono<SAQuestManager>.Inst.progress = 0;
					GSingletonMono<SAQuestManager>.Inst.enableChange = true;
					GSingletonMono<SAQuestManager>.Inst.recv = 0;
					GSingletonMono<SAQuestManager>.Inst.recvCount = 0;
					GSingletonMono<SAQuestManager>.Inst.enableReward = false;
				}
				break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                {
                    SAWeb.Disconnect(req.Uri.ToString());
                }
                break;
            case SAWeb.E_RESPONSE.Redirects:
                break;
		}
    }

    /// <summary>
    /// On success the mail list is cleared and refilled, with each dictionary key as the mail's
    /// first argument and the item type cast to E_ITEM. It then connects to Photon, which ends the
    /// web chain.
    /// </summary>
    void OnWebResponseMailListCB(HTTPRequest req, HTTPResponse resp)
    {
        MailList.Ack ack = null;
        SAWeb.E_RESPONSE response = SAWeb.Response(req, resp, out ack);
        switch (response)
        {
            case SAWeb.E_RESPONSE.Success:      // 정상
                {
                    GSingletonMono<SAMailManager>.Inst.Destroy();
                    if(null != ack.Mails)
                    {
                        var it = ack.Mails.GetEnumerator();
                        while(it.MoveNext())
                        {
                            GSingletonMono<SAMailManager>.Inst.Add(it.Current.Key, it.Current.Value.Id, (E_ITEM)it.Current.Value.Item.Type, 1, 1, it.Current.Value.Item.Id, it.Current.Value.Item.Amount, GValueParse.DateParse(it.Current.Value.Tm));
                        }
                    }

                    _ConnectPhotonServer(OnPhotonConnectCB);
                }
				break;
			case SAWeb.E_RESPONSE.Local:
				{
					// The Local result adds fifteen sample mails, expiring two days from now,
					// without clearing the list first.
					GSingletonMono<SAMailManager>.Inst.Add("1", 1, E_ITEM.Box, 1, 1, 0, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("2", 1, E_ITEM.Box, 1, 1, 0, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("3", 1, E_ITEM.Box, 1, 1, 0, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("4", 1, E_ITEM.Box, 1, 1, 0, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("5", 1, E_ITEM.Box, 1, 1, 0, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("6", 1, E_ITEM.Box, 1, 1, 0, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("7", 1, E_ITEM.Box, 2, 2, 0, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("8", 1, E_ITEM.Cash, 0, 0, 0, 1000, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("9", 1, E_ITEM.Gold, 0, 0, 0, 1000, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("10", 1, E_ITEM.Char, 0, 0, 1, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("11", 1, E_ITEM.Char, 0, 0, 2, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("12", 1, E_ITEM.Costume, 0, 0, 1011, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("13", 1, E_ITEM.Costume, 0, 0, 1021, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("14", 1, E_ITEM.Weapon, 0, 0, 1001, 1, GDateTime.Now.AddDays(2));
                    GSingletonMono<SAMailManager>.Inst.Add("15", 1, E_ITEM.Weapon, 0, 0, 1002, 1, GDateTime.Now.AddDays(2));

                    _ConnectPhotonServer(OnPhotonConnectCB);
				}
				break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                {
                    SAWeb.Disconnect(req.Uri.ToString());
                }
                break;
            case SAWeb.E_RESPONSE.Redirects:
                break;
        }
    }

	/// <summary>
	/// The rate is downloaded divided by downloadLength. For example, 512 of 1024 gives 0.5 and the
	/// label "DOWNLOAD (50%)". A downloadLength of 0 gives a non-finite float instead of an
	/// exception.
	/// </summary>
	public void OnDonwBundleProgressCB(ulong downloaded, ulong downloadLength)
	{
        float rate = (float)downloaded / (float)downloadLength;
        SetPatchProgress(string.Format("DOWNLOAD ({0}%)", (int)(rate * 100.0f)), rate);
	}

	public void OnDonwBundleCompleteCB(int now, int totalCount, ulong fileSize)
	{
		// Passing fileSize for both arguments makes the bar read 100% before the file counter
		// updates.
		OnDonwBundleProgressCB(fileSize, fileSize);
        SetPatchState(string.Format("{0} ({1}/{2})", Localization.Get("TEXT_PATH_FILE_DOWNLOAD"), now, totalCount));
	}

	/// <summary>
	/// For example, a progress of 3 of 4 gives a rate of 0.75 and the label "LOADING (75%)".
	/// </summary>
	public void OnLoadBundleProgress(string bundleName, int progress, int total)
	{
        float rate = (float)progress / (float)total;
        SetPatchProgress(string.Format("LOADING ({0}%)", (int)(rate * 100.0f)), rate);

        // This runs on every progress call that names the data bundle. It loads localization and
        // the word filter, calls the CSV Load repeatedly until it returns false, and then unloads
        // the bundle.
        if(string.Equals(bundleName, "data"))
        {
            Localization.LoadCSV(GResources.Load<TextAsset>("Data/CSV/Localization"), true);
            SAWordFilter.Load();
            while (GSingleton<SACSVManager>.Inst.csv.Load()) { };

            GSingletonMono<GAssetBundleManager>.Inst.Unload("data");
        }
	}

	#endregion
}
