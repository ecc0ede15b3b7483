using UnityEngine;
using System;

// 친구, 신청 목록 팝업
public class SAUIFriendItem : SAUIFriendItemBase {
	/// <summary>
	/// Total is not a real row kind. It is the start value of m_eType, so the first assignment to
	/// type always differs and lays the row out.
	/// </summary>
	public enum E_TYPE {
		Friend = 0,		//	친구
		Response,		// 수신
		Request,		// 발신
		Block,			// 차단
		Search,			// 검색
		Total,
	}

	public UILabel uiLabelTime;						// 꺼짐까지 남은 시간

	public UISprite uiSpriteButtonDelete;   // 삭제 버튼
	

	public UISprite uiSpriteButtonRequest;  // 요청 버튼
	public UISprite uiSpriteButtonSearchRequest;

	public UISprite uiSpriteButtonSearchBlock;  // 차단 버튼
	public UISprite uiSpriteProgressBg;

	public GameObject goTime;						// 남은시간 스테이지
	public GameObject goList;						// 친구목록 버튼
	public GameObject goRequest;					// 친구요청 버튼
	public GameObject goResponse;					// 응답 버튼
	public GameObject goBlock;						// 차단 버튼
	public GameObject goSearch;						// 찾기 버튼

	/// <summary>
	/// Starts at Total so the type setter's change check never skips the first layout.
	/// </summary>
	E_TYPE m_eType = E_TYPE.Total;

	public System.Action<SAUIFriendItem> callbackRequest { get; set; }			//	친구요청 리퀘스트에 대한 응답 콜백
	public System.Action<SAUIFriendItem> callbackDelete { get; set; }			//	친구삭제 리퀘스트에 대한 응답 콜백

	public System.Action<SAUIFriendItem> callbackAgree { get; set; }			//	친구 수락 리퀘스트에 대한 응답 콜백
	public System.Action<SAUIFriendItem> callbackRefuse { get; set; }			//	친구 거절 리퀘스트에 대한 응답 콜백
	public System.Action<SAUIFriendItem> callbackCancel { get; set; }			//	친구 취소 리퀘스트에 대한 응답 콜백
	public System.Action<SAUIFriendItem> callbackBlock { get; set; }			//	친구차단 리퀘스트에 대한 응답 콜백
	public System.Action<SAUIFriendItem> callbackBlockRelease { get; set; }     //	친구 차단 해제 리퀘스트에 대한 응답 콜백

	/// <summary>
	/// Showing the row refreshes its buttons, because deleteCount may have changed while the row
	/// was hidden.
	/// </summary>
	public override bool visible {
		get {
			return base.visible;
		}
		set {
			base.visible = value;
			if( true == value ) {
				UpdateButtonState();
			}
		}
	}

	/// <summary>
	/// The layout is rebuilt only when the kind actually changes. Assigning the same kind again
	/// does nothing, including the button refresh.
	/// </summary>
	public E_TYPE type {
		get {
			return m_eType;
		}
		set {
			if( m_eType != value ) {
				m_eType = value;

				// Default label and bar widths are restored on every change, so a row that
				// switches away from Request does not keep the wider layout.
				uiLabelWinPoint.cachedTransform.localPosition = new Vector3( 122f, 1f, 0f );
				uiLabelWinPoint.width = 222;
				uiSpriteProgressBg.width = 228;
				switch( m_eType ) {
				//	친구리스트
				case E_TYPE.Friend:
					goList.SetActive( true );
					goRequest.SetActive( false );
					goResponse.SetActive( false );
					goBlock.SetActive( false );
					goSearch.SetActive( false );

					goTime.SetActive( false );
					break;

				//	친구 수신
				case E_TYPE.Response:
					goList.SetActive( false );
					goRequest.SetActive( false );
					goResponse.SetActive( true );
					goBlock.SetActive( false );
					goSearch.SetActive( false );

					goTime.SetActive( true );
					break;

				//	친구요청
				case E_TYPE.Request:
					goList.SetActive( false );
					goRequest.SetActive( true );
					goResponse.SetActive( false );
					goBlock.SetActive( false );
					goSearch.SetActive( false );

					goTime.SetActive( true );
					// Request rows use a wider win point label and bar (298 and 305 against 222
					// and 228).
					uiLabelWinPoint.cachedTransform.localPosition = new Vector3( 160f, 1f, 0f );
					uiLabelWinPoint.width = 298;
					uiSpriteProgressBg.width = 305;
					break;

				//	차단
				case E_TYPE.Block:
					goList.SetActive( false );
					goRequest.SetActive( false );
					goResponse.SetActive( false );
					goBlock.SetActive( true );
					goSearch.SetActive( false );

					goTime.SetActive( false );
					break;

				//	검색결과
				case E_TYPE.Search:
					goList.SetActive( false );
					goRequest.SetActive( false );
					goResponse.SetActive( false );
					goBlock.SetActive( false );
					goSearch.SetActive( true );

					goTime.SetActive( false );
					break;
				}

				UpdateButtonState();
			}
		}
	}

	/// <summary>
	/// The countdown runs only for rows whose time display is active (Response and Request) and
	/// only once data has loaded.
	/// </summary>
	public override void Update() {
		base.Update();

		if( false == goTime.activeSelf ||
			null == data ) {
			return;
		}

		//	꺼짐까지 남은 시간
		int nLeftTime = leftTime;
		// At zero or less the row asks the friend screen to remove it. It returns at once, so no
		// label is written for a removed row.
		if( 0 >= nLeftTime ) {
			// 강제 삭제 시킴
			GUIManager.Inst.Get< SAUIFriend >().RemoveItem( m_eType, this );
			return;
		}

		//	남은 시간 텍스트
		int nHour = nLeftTime / 3600;
		int nMin = (nLeftTime / 60 ) % 60;
		int nSec = nLeftTime % 60;

		string strLeftTimer = null;
		if( 0 < nHour ) {
			if( 24 <= nHour ) {
				// Whole days only, so 47 hours still shows "01" days.
				strLeftTimer = string.Format( "{0:D2}{1}", ( nHour / 24 ), Localization.Get( "TEXT_DAY" ) );
			} else {
				strLeftTimer = string.Format( "{0:D2}{1}", nHour, Localization.Get( "TEXT_HOUR" ) );
			}
		} else if( 0 < nMin ) {
			strLeftTimer = string.Format( "{0:D2}{1}", nMin, Localization.Get( "TEXT_MIN" ) );
		} else {
			strLeftTimer = string.Format( "{0:D2}{1}", nSec, Localization.Get( "TEXT_SEC" ) );
		}

		uiLabelTime.text = string.Format( Localization.Get( "TEXT_FRIEND_AUTO_DEL_DESC" ), strLeftTimer );
	}

	//	버튼 활성화 설정
	public void UpdateButtonState() { 
		// Only Friend rows change state here. Grayscale 1 marks the delete button as used up for
		// the day.
		switch( m_eType ) {

		//	친구목록
		case E_TYPE.Friend:
			if( (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_DEL_MAX_DAILY ) <= GSingletonMono< SAFriendManager >.Inst.deleteCount ) {
				uiSpriteButtonDelete.grayscale = 1f;
			} else {
				uiSpriteButtonDelete.grayscale = 0f;
			}
			break;
		}
	}

	//	친구삭제
	public void OnClickDelete() {
		// The daily delete limit is checked before the confirmation box, so a blocked delete never
		// reaches the server.
		if( (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_DEL_MAX_DAILY ) <= GSingletonMono< SAFriendManager >.Inst.deleteCount ) {
			GUIManager.Inst.Get< SAUIToastMessage >().Show( "TEXT_FRIEND_DEL_LIMIT_DESC", (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_DEL_MAX_DAILY ) );
			return;
		}

		// The Yes callback is set before the box is filled, so confirming sends the delete request
		// for this row's uid.
		GUIManager.Inst.Get< SAUIMessageBox >().callbackYes = OnMsgBoxDeleteCB;
		GUIManager.Inst.Get< SAUIMessageBox >().SetText(
			Localization.Get( "TEXT_FRIEND_DEL_TITLE" ),
			string.Format( "{0}{1}", data.nickName, Localization.Get( "TEXT_FRIEND_DEL_DESC" ) ),
			string.Format( Localization.Get( "TEXT_FRIEND_DEL_LIMIT" ), GSingletonMono< SAFriendManager >.Inst.deleteCount, 5 ),
			SAUIMessageBox.E_BUTTON_TYPE.YesNo
		);

		GSoundManager.Inst.Add( GSingleton< SACSVManager >.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BASIC_BUTTON ) );
	}

	//	친구 수락
	public void OnClickAgree() {
		// Accepting is refused while the friend list is at FRIEND_MAX.
		if( (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_MAX ) <= GSingletonMono< SAFriendManager >.Inst.listFriend.Count ) {
			GUIManager.Inst.Get< SAUIMessageBox >().SetText( string.Empty,
				Localization.Get( "TEXT_FRIEND_LIST_MAX" ), 
				SAUIMessageBox.E_BUTTON_TYPE.OK
			);
			return;
		}

		// The wait popup blocks input until the response arrives. Every response callback hides it
		// first.
		GUIManager.Inst.Get< SAUIWait >().Show( true, E_POPUP_TYPE.Fixed,  E_SHOW_TYPE.Hide );
		SAWeb.Request< NetBase.FriendAllow.Req >( OnWebResponseFriendAgreeCB, new NetBase.FriendAllow.Req( data.uid ) );

		GSoundManager.Inst.Add( GSingleton< SACSVManager >.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BASIC_BUTTON ) );
	}

	//	친구 거절
	public void OnClickRefuse() {
		GUIManager.Inst.Get< SAUIWait >().Show( true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );
		SAWeb.Request< NetBase.FriendReject.Req >( OnWebResponseFriendRefuseCB, new NetBase.FriendReject.Req( data.uid ) );

		GSoundManager.Inst.Add( GSingleton< SACSVManager >.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BASIC_BUTTON ) );
	}

	//	친구 요청
	public void OnClickRequest() {
        // 버튼 상태 업데이트
        UpdateButtonState();

        // 버튼 활성화 체크
        if ((uiSpriteButtonRequest.gameObject.activeInHierarchy &&
            Mathf.Approximately(uiSpriteButtonRequest.grayscale, 1f)) ||
            (uiSpriteButtonSearchRequest.gameObject.activeInHierarchy &&
            Mathf.Approximately(uiSpriteButtonSearchRequest.grayscale, 1f)))
        {
            // A visible grayed request button ignores the click. Grayscale is a float, hence the
            // approximate compare.
            return;
        }

		// 인원 체크
		if( (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_MAX ) <= GSingletonMono< SAFriendManager >.Inst.listFriend.Count ) {
			GUIManager.Inst.Get< SAUIToastMessage >().Show( "TEXT_FRIEND_LIST_MAX" );
			return;
		}

		if( (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_SEND_MAX ) <= GSingletonMono< SAFriendManager >.Inst.listRequest.Count ) {
			GUIManager.Inst.Get< SAUIToastMessage >().Show( "TEXT_FRIEND_SEND_MAX" );
			return;
		}

		GUIManager.Inst.Get< SAUIWait >().Show( true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );
		SAWeb.Request< NetBase.FriendRequest.Req >( OnWebResponseFriendRequestCB,
			new NetBase.FriendRequest.Req( data.uid )
		);

		GSoundManager.Inst.Add( GSingleton< SACSVManager >.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BASIC_BUTTON ) );
	}

	//	친구 취소
	public void OnClickCancel() {
		GUIManager.Inst.Get< SAUIWait >().Show( true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );
		SAWeb.Request< NetBase.FriendRequestRemove.Req >( OnWebResponseFriendRequestCancelCB,
			new NetBase.FriendRequestRemove.Req( data.uid )
		);

		GSoundManager.Inst.Add( GSingleton< SACSVManager >.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BASIC_BUTTON ) );
	}

	//	친구 차단
	public void OnClickBlock() {
		// A grayed block button ignores the click.
		if( Mathf.Approximately( uiSpriteButtonSearchBlock.grayscale, 1f ) ) {
			return;
		}

		GUIManager.Inst.Get< SAUIWait >().Show( true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );
		SAWeb.Request< NetBase.FriendBlock.Req >( OnWebResponseFriendBlockCB, new NetBase.FriendBlock.Req( data.uid ) );

		GSoundManager.Inst.Add( GSingleton< SACSVManager >.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BASIC_BUTTON ) );
	}

	// 친구 차단해제
	public void OnClickBlockRelease() {
		GUIManager.Inst.Get< SAUIWait >().Show( true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );
		SAWeb.Request< NetBase.FriendBlockRemove.Req >( OnWebResponseFriendBlockReleaseCB,
			new NetBase.FriendBlockRemove.Req( data.uid )
		);

		GSoundManager.Inst.Add( GSingleton< SACSVManager >.Inst.systemSound.GetData( SACSVSystemSound.E_ID.BASIC_BUTTON ) );
	}
	#region msgbox cb
	// 삭제 체크
	private void OnMsgBoxDeleteCB() {
		GUIManager.Inst.Get< SAUIWait >().Show( true, E_POPUP_TYPE.Fixed,  E_SHOW_TYPE.Hide );
		SAWeb.Request< NetBase.FriendDelete.Req >( OnWebResponseFriendDeleteCB, new NetBase.FriendDelete.Req( data.uid ) );
	}
	#endregion //msgbox cb

	#region web response
	//	친구 허락 웹요청 콜백
	public void OnWebResponseFriendAgreeCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp ) {

		// The wait popup is hidden before the result is read, so no branch leaves the screen
		// locked.
		GUIManager.Inst.Get< SAUIWait >().Show( false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );
        NetBase.FriendAllow.Ack ack = null;
        switch( SAWeb.Response< NetBase.FriendAllow.Ack >( req, resp, out ack ) ) {
        // Local results only run the callback and refresh the received count. The friend lists are
        // left unchanged.
        case SAWeb.E_RESPONSE.Local:
			// 아이템 삭제
            if( null != callbackAgree )
            {
                callbackAgree( this );
            }

			GUIManager.Inst.Get< SAUIFriend >().UpdateRecvFriendCount();
            break;
        // On success the received row is removed by uid and the uid is added to listFriend before
        // the callback runs.
        case SAWeb.E_RESPONSE.Success:
            {
                // 아이템 삭제
                GUIManager.Inst.Get< SAUIFriend >().RemoveItem( E_TYPE.Response, data.uid );

                // 데이터 추가
                GSingletonMono< SAFriendManager >.Inst.AddList( GSingletonMono< SAFriendManager >.Inst.listFriend, data.uid );

                if( null != callbackAgree ) {
                    callbackAgree( this );
                }

                GUIManager.Inst.Get< SAUIFriend >().UpdateRecvFriendCount();
            }
            break;

        // A server error at a full list shows the limit message and returns.
        case SAWeb.E_RESPONSE.Server:
            // 허락에서 처리되는 문제.. 클라에서 먼저 체크후 넘기자
            if( (int)GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_MAX ) <= GSingletonMono< SAFriendManager >.Inst.listFriend.Count ) {

                GUIManager.Inst.Get< SAUIMessageBox >().SetText( string.Empty,
                    Localization.Get( "TEXT_FRIEND_HIS_LIST_MAX" ),
                    SAUIMessageBox.E_BUTTON_TYPE.OK
                );
                return;
            }
            break;

        // Transport and parse failures disconnect, using the request URI.
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect( req.Uri.ToString() );
            break;

        // Redirects are ignored.
        case SAWeb.E_RESPONSE.Redirects:
            break;
        }
	}

	//	친구 삭제 웹요청 콜백
	public void OnWebResponseFriendDeleteCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp ) {

		// The confirmation box is closed together with the wait popup.
		GUIManager.Inst.Get< SAUIWait >().Show( false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );
		// 친구 삭제하면서 닫아줌
		GUIManager.Inst.Get< SAUIMessageBox >().Show( false, E_POPUP_TYPE.Popup,  E_SHOW_TYPE.Hide );

		NetBase.FriendDelete.Ack ack = null;
		switch( SAWeb.Response< NetBase.FriendDelete.Ack >( req, resp, out ack ) ) {
		case SAWeb.E_RESPONSE.Local:
			// 아이템 삭제
            GUIManager.Inst.Get< SAUIFriend >().RemoveItem( E_TYPE.Friend, data.uid );

            if( null != callbackDelete )
            {
                callbackDelete(this);
            }
			break;

		// deleteCount grows only on a server success, so Local results and failures do not count
		// toward the daily limit.
		case SAWeb.E_RESPONSE.Success:
            {
                // 삭제회수 증가
                GSingletonMono< SAFriendManager >.Inst.deleteCount++;

                // 아이템 삭제
                GUIManager.Inst.Get< SAUIFriend >().RemoveItem( E_TYPE.Friend, data.uid );

				// 팀메이크 떠난다
				if( GUIManager.Inst.Get< SAUITeamMakePopup >().isShow ) {
					GUIManager.Inst.Get< SAUITeamMakePopup >().OnClickExit();
				}

				// 친구초대 팀장 취소
				if( GUIManager.Inst.Get< SAUITeamMakeInvite >().isShow ) {
					GUIManager.Inst.Get< SAUITeamMakeInvite >().OnClickCancel();
				}

                if( null != callbackDelete ) {
                    callbackDelete( this );
                }
            }
			break;

        case SAWeb.E_RESPONSE.Server:
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect( req.Uri.ToString() );
            break;

        case SAWeb.E_RESPONSE.Redirects:
            break;
		}
	}

	//	친구 요청 웹요청 콜백
	public void OnWebResponseFriendRequestCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp ) {
		GUIManager.Inst.Get< SAUIWait >().Show( false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );

		NetBase.FriendRequest.Ack ack = null;
		switch( SAWeb.Response< NetBase.FriendRequest.Ack >( req, resp, out ack ) ) {
		case SAWeb.E_RESPONSE.Local:
            if( null != callbackRequest )
            {
                callbackRequest( this );
            }
			break;

		// The sent request is stored with the server's ack.Tm and the local time, then its uid is
		// added to listRequest, which counts toward FRIEND_SEND_MAX.
		case SAWeb.E_RESPONSE.Success:
            {
				// 데이타 추가
                GSingletonMono< SAFriendManager >.Inst.AddData(
                    data.uid,
                    data.nickName,
					data.userExp,
                    data.winPoint,
					ack.Tm,
                    GDateTime.Now
				);

                // 전송 리키스트 목록 추가
                GSingletonMono< SAFriendManager >.Inst.AddList( GSingletonMono< SAFriendManager >.Inst.listRequest, data.uid );

                if( null != callbackRequest ) {
                    callbackRequest( this );
                }
            }
			break;

		// Server errors are ignored here; the wait popup was already hidden.
		case SAWeb.E_RESPONSE.Server:
			// 보낼 시 체크하는 관계로 nickNmae Null 은 현재 상태에서 발생할 수 없음
			break;

        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect( req.Uri.ToString() );
            break;

        case SAWeb.E_RESPONSE.Redirects:
            break;
		}
	}

	//	친구 요청 취소 웹요청 콜백
	public void OnWebResponseFriendRequestCancelCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp ) {
		GUIManager.Inst.Get< SAUIWait >().Show( false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );

        NetBase.FriendRequestRemove.Ack ack = null;
        switch (SAWeb.Response<NetBase.FriendRequestRemove.Ack>(req, resp, out ack))
        {
        case SAWeb.E_RESPONSE.Local:
            // Local and Success both remove the Request row by uid before the callback.
            GUIManager.Inst.Get<SAUIFriend>().RemoveItem(E_TYPE.Request, data.uid);
            if (null != callbackCancel)
            {
                callbackCancel(this);
            }
            break;

        case SAWeb.E_RESPONSE.Success:
            {
                // 아이템 삭제
                GUIManager.Inst.Get<SAUIFriend>().RemoveItem(E_TYPE.Request, data.uid);

                if (null != callbackCancel)
                {
                    callbackCancel(this);
                }
            }
            break;

        case SAWeb.E_RESPONSE.Server:
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect( req.Uri.ToString() );
            break;

        case SAWeb.E_RESPONSE.Redirects:
            break;
		}
	}

	//	친구 거절 웹요청 콜백
	public void OnWebResponseFriendRefuseCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp ) {
		GUIManager.Inst.Get< SAUIWait >().Show( false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );

		NetBase.FriendReject.Ack ack = null;
		switch( SAWeb.Response< NetBase.FriendReject.Ack >( req, resp, out ack ) ) {
		case SAWeb.E_RESPONSE.Local:
            // Both Local and Success remove the received row and refresh the received count.
            GUIManager.Inst.Get<SAUIFriend>().RemoveItem(E_TYPE.Response, data.uid);
            if( null != callbackRefuse )
            {
                callbackRefuse(this);
            }
            GUIManager.Inst.Get<SAUIFriend>().UpdateRecvFriendCount();
			break;

		case SAWeb.E_RESPONSE.Success:
            {
                // 아이템 삭제
                GUIManager.Inst.Get<SAUIFriend>().RemoveItem(E_TYPE.Response, data.uid);

                if (null != callbackRefuse)
                {
                    callbackRefuse(this);
                }

                GUIManager.Inst.Get<SAUIFriend>().UpdateRecvFriendCount();
            }
			break;

        case SAWeb.E_RESPONSE.Server:
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect( req.Uri.ToString() );
            break;

        case SAWeb.E_RESPONSE.Redirects:
            break;
		}
	}

	//	친구 차단 웹요청 콜백
	public void OnWebResponseFriendBlockCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp ) {
		GUIManager.Inst.Get< SAUIWait >().Show( false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );

		NetBase.FriendBlock.Ack ack = null;
		switch( SAWeb.Response<NetBase.FriendBlock.Ack>( req, resp, out ack ) ) {
		case SAWeb.E_RESPONSE.Local:
			// Blocking, whether Local or Success, adds the uid to listBlock before the callback.
			GSingletonMono< SAFriendManager >.Inst.AddList( GSingletonMono< SAFriendManager >.Inst.listBlock, data.uid );

			if( null != callbackBlock ) {
				callbackBlock( this );
			}
			break;

		case SAWeb.E_RESPONSE.Success:
            {
                // 블락 추가
                GSingletonMono< SAFriendManager >.Inst.AddList( GSingletonMono< SAFriendManager >.Inst.listBlock, data.uid );

                if( null != callbackBlock ) {
                    callbackBlock( this );
                }
            }
			break;

        case SAWeb.E_RESPONSE.Server:
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect( req.Uri.ToString() );
            break;

        case SAWeb.E_RESPONSE.Redirects:
            break;
		}
	}

	//	친구 차단 해제 웹요청 콜백
	public void OnWebResponseFriendBlockReleaseCB( BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp ) {
		GUIManager.Inst.Get< SAUIWait >().Show( false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide );

		NetBase.FriendBlockRemove.Ack ack = null;
		switch( SAWeb.Response< NetBase.FriendBlockRemove.Ack >( req, resp, out ack ) ) {
		case SAWeb.E_RESPONSE.Local:
            // Unblocking removes the Block row by uid in both Local and Success.
            GUIManager.Inst.Get<SAUIFriend>().RemoveItem(E_TYPE.Block, data.uid);

            if( null != callbackBlockRelease )
            {
                callbackBlockRelease(this);
            }
			break;

		case SAWeb.E_RESPONSE.Success:
            {
                // 아이템 삭제
                GUIManager.Inst.Get<SAUIFriend>().RemoveItem(E_TYPE.Block, data.uid);

                if (null != callbackBlockRelease)
                {
                    callbackBlockRelease(this);
                }
            }
			break;

        case SAWeb.E_RESPONSE.Server:
        case SAWeb.E_RESPONSE.Web:
        case SAWeb.E_RESPONSE.Json:
            SAWeb.Disconnect( req.Uri.ToString() );
            break;

        case SAWeb.E_RESPONSE.Redirects:
            break;
        }
	}
	#endregion //web response
}
