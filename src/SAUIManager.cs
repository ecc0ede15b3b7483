/*
 * Keeps a front layer of popups above the rest of the UI: the popup on show goes under the
 * Camera_Top transform, and the others go back under the GUI manager's cache. Show with isShow
 * true pushes whatever is shown onto a stack and blurs the screen behind the new popup. Show with
 * false hides it and brings the last covered popup back. With usingTimeScale set, time stops while
 * a popup covers another and resumes when the stack empties or on Destroy.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class SAUIManager : GSingletonMono<SAUIManager>
{
	//----------------------------------------------------------------------------------------------------
	// Global Definition
	public const float BLUR_DURATION = 0.25f;

	//----------------------------------------------------------------------------------------------------
	// Define
	public bool					usingTimeScale;

	private Transform				m_tmTop;						// 최상단에 둘 객체

	/// <summary>
	/// Covered popups, newest on top; a hide pops one back in front.
	/// </summary>
	private Stack< GUIBase >		m_stackTop = new Stack< GUIBase >();
	/// <summary>
	/// Popups shown under tmTop; Show empties it before adding, so after Show it holds one popup.
	/// </summary>
	private GList< GUIBase >		m_listItem = new GList< GUIBase >();	

	//----------------------------------------------------------------------------------------------------
	// Get, Set
	public Transform tmUI		{ get { return GSingletonMono< GUIManager >.Inst.tmCache;		} }
	public Transform tmTop		
	{
		get
		{
			// A failed lookup is not cached, so each get retries it until Camera_Top exists.
			if ( null == m_tmTop )
			{
				if ( null != (m_tmTop = UIRoot.list[ 0 ].transform.Find( "Camera_Top" )) )
				{
					m_tmTop.gameObject.layer = SAObject.layerMask[ (int)SAObject.E_LAYER_MASK.UITop ];
				}
			}
			return m_tmTop;
		}
	}

	//----------------------------------------------------------------------------------------------------
	// Public Function
	public void Destroy()
	{
		// Stacked and shown popups all return to the cache, leaving both collections empty.
		while ( 0 < m_stackTop.Count )
		{
			GUIBase		uiBase	= m_stackTop.Pop();
			uiBase.parent	= GSingletonMono< GUIManager >.Inst.tmCache;
		}

		if ( 0 < m_listItem.Count )
		{
			for ( int i = 0, count = m_listItem.Count; i < count; i++ )
			{
				GUIBase			uiBase	= m_listItem[ i ];
				uiBase.parent	= GSingletonMono< GUIManager >.Inst.tmCache;
			}
			m_listItem.Clear();
		}

		// Undoes the pause Show sets when one popup covers another.
		if ( true == usingTimeScale )
			Time.timeScale = 1.0f;
	}
	
	//----------------------------------------------------------------------------------------------------
	// Private Function
	//--------------------------------------------------
	// Start, Update, LateUpdate, OnDestroy
	void Start()
	{
		// The blur calls back through this delegate to ask whether it may refresh its texture.
		GBlur.IsUpdateTexture = IsUpdateTexture;
	}

	void Update()
	{
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			if ( GSingletonMono< SATutorialManager >.Inst.isPlay )
				return;

			string		scene	= SceneManager.GetActiveScene().name;
			
			// In the setting room Escape acts only when the team popup's map ID is 3, leaving via
			// the wait-room list; otherwise it is ignored.
			if ( SAUISceneLobby.E_MENU.SettingRoom == GSingletonMono< GUIManager >.Inst.Get< SAUISceneLobby >().menu )
			{
				if ( 3 == GSingletonMono< GUIManager >.Inst.Get< SAUITeamMakePopup >().mapID )
					GSingletonMono< GUIManager >.Inst.Get< SAUIWaitRoomPlayerList >().OnClickLobby();

				return;
			}
			else if ( true == GSingletonMono< GUIManager >.Inst.Get< SAUIPopupMatchSettingEnter >().isShow ||
					  true == scene.Equals( "SceneLoading" ) ||
				      null !=  SAScenePlay.g_inst )
			{
				return;
			}
			else if ( true == SAUIArenaGradeChange.KeyLock )
			{
				return;
			}

			// Outside the Total and Lobby menus Escape goes back one state unless the map ID is 3;
			// in them it opens a Yes/No quit box whose Yes quits the app.
			if ( GSingletonMono< GUIManager >.Inst.IsEmptyList() == true )
			{
				if ( SAUISceneLobby.E_MENU.Total != GSingletonMono< GUIManager >.Inst.Get< SAUISceneLobby >().menu && SAUISceneLobby.E_MENU.Lobby != GSingletonMono< GUIManager >.Inst.Get< SAUISceneLobby >().menu )
				{
					if ( 3 != GSingletonMono< GUIManager >.Inst.Get< SAUITeamMakePopup >().mapID )
						GSingletonMono< GUIManager >.Inst.Get< SAUILobbyState >().OnClickBack();
				}
				else
				{
					GSingletonMono< GUIManager >.Inst.Get< SAUIMessageBox >().callbackYes	= OnMessageBoxQuit;
					GSingletonMono< GUIManager >.Inst.Get< SAUIMessageBox >().SetText( Localization.Get( "TEXT_QUIT_TITLE" ),
																					   Localization.Get( "TEXT_QUIT_DESC" ),
																					   SAUIMessageBox.E_BUTTON_TYPE.YesNo );
				}
			}
		}
	}

	/// <summary>
	/// Example: Show A, then Show B pushes A and shows B; hiding B pops A back under tmTop and
	/// returns B to the cache.
	/// </summary>
	public void Show< T >( T uiBase, bool isShow, GUIBase.E_POPUP_TYPE ePopup, bool useTexture = false ) where T : GUIBase
	{
		if ( true == isShow )
		{
			if ( true == m_listItem.Contains( uiBase ) ||
				 true == m_stackTop.Contains( uiBase ) )
			{
				return;
			}

			// Time stops only when something is being covered, not for the first popup.
			if ( 0 < m_listItem.Count )
			{
				if ( true == usingTimeScale )
					Time.timeScale	= 0.0f;

				for ( int i = 0; i < m_listItem.Count; i++ )
				{
					GUIBase		ui	= m_listItem[ i ];
					if ( null == ui )
						continue;

					ui.parent		= GSingletonMono< GUIManager >.Inst.tmCache;
					m_stackTop.Push( ui );
				}
				m_listItem.Clear();
			}
			
			uiBase.parent	= tmTop;
			m_listItem.Add( uiBase );

			// BLUR_DURATION is set only if the blur is already up; otherwise its current duration
			// is kept.
			if ( true == GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().isShow )
				GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().duration	= BLUR_DURATION;
			GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().Show( true, GUIManager.uiCameraMain, uiBase, useTexture, 0.0f );
		}
		else
		{
			if ( 0 < m_stackTop.Count )
			{
				// The covered popup comes back at once, since the duration is zero and the
				// background texture is hidden.
				GUIBase		ui	= m_stackTop.Pop();

				ui.parent		= tmTop;
				m_listItem.Add( ui );

				GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().uiTextureBG.gameObject.SetActive( false );
				GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().duration	= 0.0f;
				GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().Show( true, GUIManager.uiCameraMain, ui, useTexture, 0.0f );
			}
			else
			{
				// With nothing left to show, time resumes and the blur fades out over
				// BLUR_DURATION.
				if ( true == usingTimeScale )
					Time.timeScale = 1.0f;

				GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().duration	= BLUR_DURATION;
				GSingletonMono< GUIManager >.Inst.Get< SAUIScreenBlur >().Show( false, GUIManager.uiCameraMain, uiBase, useTexture, 0.0f );
			}

			uiBase.parent	= GSingletonMono< GUIManager >.Inst.tmCache;
			m_listItem.Remove( uiBase );
		}
	}

	/// <summary>
	/// False only while the fade is enabled and shown, unless its tween has stopped while set to
	/// forward; true in every other case.
	/// </summary>
	public bool IsUpdateTexture()
	{
		if ( true == GSingletonMono< GUIManager >.Inst.Get< SAUIScreenFade >().enabled &&
			 true == GSingletonMono< GUIManager >.Inst.Get< SAUIScreenFade >().isShow )
		{
			if ( false == GSingletonMono< GUIManager >.Inst.Get< SAUIScreenFade >().tweenAlpha.enabled &&
				 AnimationOrTween.Direction.Forward == GSingletonMono< GUIManager >.Inst.Get< SAUIScreenFade >().tweenAlpha.direction )
				return true;

			return false;
		}

		return true;
	}

	void OnMessageBoxQuit()
	{
		Application.Quit();
	}
}
