using UnityEngine;
using System;

// 친구 리스트 팝업
public class SAUIFriendItemBase : GUIBase {
	public GameObject goDataRequest;		// 정보요청 폴더
	public GameObject goInfo;				// 정보 폴더

	public GameObject goStatus;				// 상태 폴더
	public UIToggle uiToggleConnect;		// 접속여부
	public GameObject goStatusPlay;			// 플레이중

	public UILabel uiLabelUserLevel;		// 유저 레벨
	public UILabel uiLabelName;				// 이름
	public UILabel uiLabelWinPoint;         // 승수

	public UILabel uiLabelArenaGrade;
	public UISprite uiSpriteGrade;          // 등급
	public UILocalize uiLocalizeArenaGrade; // 등급	
	
	SAFriendManager.S_Data m_stData;
	
	/// <summary>
	/// Empty until uid is assigned; data lookups use this key.
	/// </summary>
	string m_uid = string.Empty;
	DateTime m_dtDelete = new DateTime();	//	이 시간가지 유효

	/// <summary>
	/// Setting uid looks the data up at once. If it is not there yet, the row polls every 0.1 s
	/// until it appears or the row is hidden. The IsInvoking check keeps repeated uid sets from stacking pollers.
	/// </summary>
	public string uid {
		get {
			return m_uid;
		}
		set {
			m_uid = value;

			data = GSingletonMono< SAFriendManager >.Inst.FindData( m_uid );
			if( null == m_stData &&
				false == IsInvoking( "_OnInvokeRequest" ) ) {
				InvokeRepeating( "_OnInvokeRequest", 0f, 0.1f );
			}
		}
	}

	/// <summary>
	/// A null value shows the loading group and hides the info; otherwise the labels, grade and
	/// expiry are filled.
	/// </summary>
	public virtual SAFriendManager.S_Data data {
		get {
			return m_stData;
		}
		set {
			m_stData = value;
			if( null != m_stData ) {
				// The grade comes from winPoint, not from level.
				int n = GSingleton< SACSVManager >.Inst.arenaGrade.GetGradeLevel( m_stData.winPoint );
				SACSVArenaGrade.S_Data hData =  GSingleton< SACSVManager >.Inst.arenaGrade.GetData( n );

				if( null != goDataRequest ) {
					goDataRequest.SetActive( false );
				}

				goInfo.SetActive( true );

				uiLabelUserLevel.text = string.Format( "Lv.{0}", m_stData.level );
				uiLabelName.text = m_stData.nickName;
				uiLabelWinPoint.text = string.Format( "{0}", m_stData.winPoint );

				uiLocalizeArenaGrade.setKey = hData.name.value;
				uiSpriteGrade.spriteName = hData.icon.value;

				// 삭제 시간 체크
				m_dtDelete = m_stData.accTime.AddMinutes( GSingleton< SACSVManager >.Inst.config.GetData( SACSVConfig.E_TYPE.FRIEND_RECV_DURATION ) );

			} else {
				if( null != goDataRequest ) {
					goDataRequest.SetActive( true );
				}

				goInfo.SetActive( false );
			}
		}
	}

	public int leftTime {
		get {
			// Rounds to the nearest second (12.4 s gives 12, 12.6 s gives 13). It turns zero or
			// negative once the expiry has passed.
			return( int )( ( float )( m_dtDelete - GDateTime.Now).TotalSeconds + 0.5f );
		}
	}


	//=========================
	//	cb
	//=========================
	public virtual void Update() {

		// Status is drawn only when data exists and the status group is shown.
		if( null == m_stData ||
			null == goStatus ||
			false == goStatus.activeSelf ) {
			return;
		}

		switch( GSingletonMono< SAFriendManager >.Inst.GetStatus( m_stData.uid ) ) {
		case SAFriendManager.E_STATUS.Disconnect:
			goStatusPlay.SetActive( false );
			uiToggleConnect.value = false;
			uiToggleConnect.gameObject.SetActive( true );
			break;

		case SAFriendManager.E_STATUS.Lobby:
			goStatusPlay.SetActive( false );
			uiToggleConnect.value = true;
			uiToggleConnect.gameObject.SetActive( true );
			break;

		// While playing, the online toggle is hidden and the play marker takes its place.
		case SAFriendManager.E_STATUS.Play:
			goStatusPlay.SetActive( true );
			uiToggleConnect.gameObject.SetActive( false );
			break;
		}
	}


	/// <summary>
	/// A row put away (hidden, back in the pool) stops asking for its player's data.
	/// </summary>
	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide ) {
		if( false == IsShow ) {
			CancelInvoke( "_OnInvokeRequest" );
		}
		return base.Show( IsShow, ePopup, eType );
	}

	/// <summary>
	/// Polled by InvokeRepeating until the data is found or the row is hidden, then the polling is
	/// cancelled.
	/// </summary>
	protected virtual void _OnInvokeRequest() {

		// data요청 -> 하지만 친구 데이터가 UID밖에 없음
		// 받아오면 데이터 갱신
		data = GSingletonMono< SAFriendManager >.Inst.FindData( m_uid );
		if( null != data ) {
			CancelInvoke( "_OnInvokeRequest" );
		}
	}
}
