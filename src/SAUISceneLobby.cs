/*
 * Drives the lobby screen: each menu choice picks up to five panels for the top, bottom, left,
 * right and center slots, then swaps them in with slide and fade tweens. Setting `menu` records
 * history, chooses the panels, blur, title and camera animation, and hands them to `_Show`.
 * `_Show` stores them as the reserve set and either reverses the tweens or swaps at once.
 * `OnEndTweenPosition` runs when the reverse ends: it hides the active panels, parents the reserve
 * panels under the tween slots and plays the tweens forward. The class also loads the lobby
 * character model and its weapon, plays voice clips and runs the user experience gain effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAUISceneLobby : GUIBase
{
    /// <summary>
    /// Delay passed with every sub camera blur, used by the Friend, Shop, ModeSelect, TeamMake and
    /// ArenaGrade menus.
    /// </summary>
    private const float BLUR_START_DELAY = 0.8f;
    /// <summary>
    /// Total is the "no menu" value: `m_eMenu` holds it while hidden or during `Back`, and
    /// `menuReserve` holds it when nothing is queued.
    /// </summary>
    public enum E_MENU
    {
        Lobby = 0,
        Char,
        Weapon,
        Costume,
        CharLevelUp,
        WeaponLevelUp,
        Friend,
        Shop,
        ModeSelect,
        TeamMake,
        SettingRoom,
        ArenaGrade,
        Total,
    }

    /// <summary>
    /// Panel swap phase: Reserve means the tweens are reversing and a panel set waits to be swapped
    /// in, Forward means the new panels are sliding in, and Total means idle.
    /// </summary>
    public enum E_STATE
    {
        Reserve = 0,
        Forward,

        Total,
    }

    public TweenPosition tpTop;
    public TweenPosition tpBottom;
    public TweenPosition tpLeft;
    public TweenPosition tpRight;
    public TweenAlpha taCenter;
    public Transform tmAnchorTop;
    public Transform tmAnchorBottom;
    public Transform tmAnchorLeft;
    public Transform tmAnchorRight;
    /// <summary>
    /// Holds the five tween slots in the order top, bottom, left, right, center. `_Show` fills
    /// `m_listReserve` in the same order, so reserve entry n is parented under the transform of
    /// `m_tpList[n]`.
    /// </summary>
    private UITweener[] m_tpList = new UITweener[5];
    /// <summary>
    /// Panels chosen by the latest menu change, waiting for the next swap; null entries mark unused
    /// slots.
    /// </summary>
    private List<GUIBase> m_listReserve = new List<GUIBase>();
    /// <summary>
    /// Panels currently shown in the slots. Only non-null reserve entries are ever added.
    /// </summary>
    private List<GUIBase> m_listActive = new List<GUIBase>();

    private Animator m_animatorCamera = null;
    /// <summary>
    /// Starts at Total, so the first reverse request in `_Play(false)` is not skipped.
    /// </summary>
    private E_STATE m_eState = E_STATE.Total;
    /// <summary>
    /// Menu history for `Back`, with Lobby at the bottom whenever it is filled through the `menu`
    /// setter.
    /// </summary>
    private Stack<E_MENU> m_stackList = new Stack<E_MENU>();
    private E_MENU m_eMenu = E_MENU.Total;
    private GSound m_soundVoice = null;
    private Transform m_tmObjRotate = null;
    private Transform m_tmCharPos = null;
    private SAObjectPlayer m_objChar = null;
    private int m_nSelChar;
    private int m_nSelCostume;
    private int m_nWeaponID = 0;
    private string m_strTitleID = string.Empty;
    private Camera m_cameraMain = null;
    private Camera m_cameraSub = null;
    private SAUIGetItemFX m_uiGetItemFXExp = null;

    /// <summary>
    /// A menu requested while the screen is hidden; `Show(true)` applies it and resets it to Total.
    /// </summary>
    private E_MENU m_eMenuReserve = E_MENU.Total;
    public E_MENU menuReserve
    {
        set { m_eMenuReserve = value; }
        get { return m_eMenuReserve; }
    }

    /// <summary>
    /// Caches the Animator on the main camera on first use. A destroyed component compares equal to
    /// null under Unity's overload, so the lookup then runs again.
    /// </summary>
    public Animator animatorCamera
    {
        get
        {
            if( null == m_animatorCamera && null != Camera.main )
            {
                m_animatorCamera = Camera.main.GetComponent<Animator>();
            }
            return m_animatorCamera;
        }
    }

    /// <summary>
    /// True while any slot tween is running on an active object. Tweens on objects inactive in the
    /// hierarchy are ignored, so a hidden slot never keeps this true.
    /// </summary>
    public bool isTweening
    {
        get
        {
            for( int n = 0, max = m_tpList.Length ; n < max ; ++n )
            {
                if( m_tpList[n].enabled )
                {
                    if( false == m_tpList[n].gameObject.activeInHierarchy )
                    {
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }
    }

    public Camera subCamera
    {
        get { return m_cameraSub; }
    }

    /// <summary>
    /// The setter does nothing when the value equals the current menu, which is why `Show(false)`
    /// and `Back` reset `m_eMenu` to Total before assigning.
    /// </summary>
    public E_MENU menu
    {
        get { return m_eMenu; }
        set
        {
            if( m_eMenu != value )
            {
                // While hidden, only the first request is queued: a later one is dropped until
                // `menuReserve` is back at Total.
                if( false == isShow )
                {
                    if( menuReserve == E_MENU.Total )
                    {
                        menuReserve = value;
                    }
                    return;
                }

                string strAniName = string.Empty;

                //history class
                if( 0 == m_stackList.Count && E_MENU.Lobby != m_eMenu )
                {
                    // Reached when there is no history and the current menu is not Lobby,
                    // including Total on first entry. Lobby then becomes the bottom entry.
                    m_stackList.Push( E_MENU.Lobby );
                }
                // Pushes the menu being left. For example, from Lobby (stack [Lobby]) to Char
                // nothing is pushed, and from Char to CharLevelUp Char is pushed, giving [Lobby,
                // Char].
                if( E_MENU.Total != m_eMenu && E_MENU.Lobby != m_eMenu )
                {
                    m_stackList.Push( m_eMenu );
                }

                // The shortcut panel is hidden on every menu change.
                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShortcut>().Show(false);
                // Assigned before the switch, because `_Show` and, later, `OnEndTweenPosition`
                // read `m_eMenu` to decide per menu setup.
                m_eMenu = value;

                switch( m_eMenu )
                {
                    case E_MENU.Lobby:
                        {
                            // Entering Lobby drops all history and leaves Lobby as the single
                            // entry, so `_Show` always sees a non-empty stack here.
                            m_stackList.Clear();
                            m_stackList.Push( m_eMenu );

                            // Leaving preview mode restores the user's character to the list's
                            // last valid ID before the lobby loads the model.
                            if ( GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().IsPreviewMode )
                            {
                                GSingletonMono<SAUserManager>.Inst.charID = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().recentValidCharID;
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().IsPreviewMode = false;
                            }

                            //처음에는 Info모드로 가서 추천맵을 먼저 보여준다.See TD-847
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.Info;

                            // Lobby has no bottom or center panel and an empty title ID.
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                null,//bottom
                                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>(),//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>(),//right
                                null,//center
                                string.Empty );
                            // Lobby turns off blur on both cameras.
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, Camera.main );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, cameraSub );
                            strAniName = "Lobby";
                            SAActon.Log( SAActon.E_TYPE.Lobby, 0, 1 );
                        }
                        break;
                    case E_MENU.Char:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementMenu>().type = SACSVArenaUnlock.E_TYPE.Character;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementMenu>().charID = GSingletonMono<SAUserManager>.Inst.charID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().typeReserve = SACSVArenaUnlock.E_TYPE.Character;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().type = SACSVArenaUnlock.E_TYPE.Character;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>(),//bottom
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>(),//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementMenu>(),//right
                                null,//center
                                "TEXT_CHAR_MANAGE_TITLE"
                                );
                            // Management menus blur the main camera with the list panel passed in,
                            // and turn off sub camera blur.
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, Camera.main, GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>() );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, cameraSub );
                            strAniName = "Char";
                            SAActon.Log( SAActon.E_TYPE.CharMenu, 0, 1 );
                        }
                        break;
                    case E_MENU.Weapon:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementMenu>().type = SACSVArenaUnlock.E_TYPE.Weapon;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().typeReserve = SACSVArenaUnlock.E_TYPE.Weapon;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().type = SACSVArenaUnlock.E_TYPE.Weapon;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>(),//bottom
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>(),//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementMenu>(),//right
                                null,//center
                                "TEXT_WEAPON_MANAGE_TITLE"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, Camera.main, GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>() );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, cameraSub );
                            strAniName = "Weapon";
                            SAActon.Log( SAActon.E_TYPE.WeaponMenu, 0, 1 );
                        }
                        break;
                    // Costume sets no camera animation name, so `playAniCamera` receives an empty
                    // string and the camera animator is left as it is.
                    case E_MENU.Costume:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().typeReserve = SACSVArenaUnlock.E_TYPE.Costume;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().type = SACSVArenaUnlock.E_TYPE.Costume;
                            // The right panel shows the costume currently selected in the list.
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().type = SACSVArenaUnlock.E_TYPE.Costume;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>(),//bottom
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>(),//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>(),//right
                                null,//center
                                "TEXT_COSTUME_MANAGE_TITLE"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, Camera.main, GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>() );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, cameraSub );
                            SAActon.Log( SAActon.E_TYPE.CostumeMenu, 0, 1 );
                        }
                        break;
                    case E_MENU.CharLevelUp:
                        {
                            // Sets `mode` at once instead of `modeReserve` as the other submenus
                            // do.
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().mode = SAUILobbyState.E_MODE.SubMenu;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().type = SACSVArenaUnlock.E_TYPE.Character;
                            // Info and name panels both take the list's `selectID`, so they
                            // describe the same item.
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().type = SACSVArenaUnlock.E_TYPE.Character;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSelect>().type = SACSVArenaUnlock.E_TYPE.Character;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>(),//bottom
                                null,//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>(),//right
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSelect>(),//center
                                "TEXT_CHAR_MANAGE_INFO_TITLE"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, Camera.main, GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>() );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, cameraSub );
                            // Some menus set a camera trigger name (Lobby, Char, Weapon, CharInfo,
                            // WeaponInfo, WaitRoom). The others leave it empty, and the camera
                            // keeps its current animation.
                            strAniName = "CharInfo";
                            SAActon.Log( SAActon.E_TYPE.CharLevelupMenu, 0, 1 );
                        }
                        break;
                    case E_MENU.WeaponLevelUp:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().type = SACSVArenaUnlock.E_TYPE.Weapon;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().type = SACSVArenaUnlock.E_TYPE.Weapon;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSelect>().type = SACSVArenaUnlock.E_TYPE.Weapon;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>(),//bottom
                                null,//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>(),//right
                                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSelect>(),//center
                                "TEXT_WEAPON_MANAGE_INFO_TITLE"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, Camera.main, GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>() );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, cameraSub );
                            strAniName = "WeaponInfo";
                            SAActon.Log( SAActon.E_TYPE.WeaponLevelUpMenu, 0, 1 );
                        }
                        break;
                    case E_MENU.Friend:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>(),//bottom
                                null,//left
                                null,//right
                                null,//center
                                "TEXT_FRIEND_MANAGE_TITLE"
                                );
                            // Menus without a 3D view blur the sub camera with their main panel,
                            // passing `BLUR_START_DELAY`, and leave the main camera blur as it is.
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, cameraSub, GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>(),
                                true, BLUR_START_DELAY );
                            SAActon.Log( SAActon.E_TYPE.Friend, 0, 1 );
                        }
                        break;
                    case E_MENU.Shop:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>(),//bottom
                                null,//left
                                null,//right
                                null,//center
                                "TEXT_SHOP_TITLE"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, cameraSub, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>(),
                                true, BLUR_START_DELAY );
                            SAActon.Log( SAActon.E_TYPE.Shop, 0, 1 );
                        }
                        break;
                    case E_MENU.ModeSelect:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                null,//bottom
                                GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectSurvival>(),//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>(),//right
                                null,//center
                                "TEXT_LOBBY_MODE_SELECT_BTN"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, cameraSub, GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectSurvival>(),
                                true, BLUR_START_DELAY );
                            SAActon.Log( SAActon.E_TYPE.ModeSelect, 0, 1 );
                        }
                        break;
                    case E_MENU.TeamMake:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                null,//bottom
                                GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>(),//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>(),//right
                                null,//center
                                "TEXT_MODE_TEAM_MAKE_TITLE"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, cameraSub, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>(),
                                true, BLUR_START_DELAY );
                            SAActon.Log( SAActon.E_TYPE.TeamMake, 0, 1 );
                        }
                        break;
                    case E_MENU.SettingRoom:
                        {
                            // The setting room alone switches the background music and uses its
                            // own four panels without `SAUILobbyState`. It also has an empty title
                            // ID, so the title is cleared when the swap completes.
                            GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/paly_setting", 0.2f);

                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSkillList>(),//bottom
                                GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelect>(),//left
                                GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>(),//right
                                null,//center
                                string.Empty
                                );
                            strAniName = "WaitRoom";
                            // Main camera blur here is turned on without a panel argument, unlike
                            // the management menus.
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, Camera.main );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( false, cameraSub );
                            SAActon.Log( SAActon.E_TYPE.SettingRoom, 0, 1 );
                        }
                        break;
                    case E_MENU.ArenaGrade:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.SubMenu;
                            _Show( GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>(),//top
                                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyArenaGrade>(),//bottom
                                null,//left
                                null,//right
                                null,//center
                                "TEXT_ARENA_GRADE_INFO"
                                );
                            GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show( true, cameraSub, GSingletonMono<GUIManager>.Inst.Get<SAUILobbyArenaGrade>(),
                                true, BLUR_START_DELAY );
                            SAActon.Log( SAActon.E_TYPE.ArenaGrade, 0, 1 );
                        }
                        break;
                }
                // Fires the camera trigger chosen above; an empty name is ignored by the setter.
                playAniCamera = strAniName;
            }
        }
    }

    public E_STATE state { get { return m_eState; } }

    /// <summary>
    /// Finds the "char_pos" child of `tmObjRotate` and caches it. It stays null while the rotate
    /// object is missing, and the character pool then receives a null parent.
    /// </summary>
    public Transform tmCharPos
    {
        get
        {
            if( null == m_tmCharPos && null != tmObjRotate )
            {
                m_tmCharPos = tmObjRotate.Find( "char_pos" );
            }
            return m_tmCharPos;
        }
    }

    /// <summary>
    /// Looks up the rotate object by scene path and caches it. A failed lookup is retried on the
    /// next access.
    /// </summary>
    public Transform tmObjRotate
    {
        get
        {
            if( null == m_tmObjRotate )
            {
                GameObject go = GameObject.Find( "[Pos]/obj_rotate" );
                if( null != go )
                {
                    m_tmObjRotate = go.transform;
                }
            }
            return m_tmObjRotate;
        }
    }

    public SAObjectPlayer objChar { get { return m_objChar; } }

    public int weaponID { get { return m_nWeaponID; } }

    /// <summary>
    /// Write-only trigger: the name must match a trigger in the camera Animator, and null or empty
    /// names are skipped.
    /// </summary>
    public string playAniCamera
    {
        set
        {
            if( null != animatorCamera && false == string.IsNullOrEmpty( value ) )
            {
                animatorCamera.SetTrigger( value );
            }
        }
    }

    /// <summary>
    /// Enables or disables both cameras together, skipping whichever is not found.
    /// </summary>
    public bool cameraVisible
    {
        set
        {
            if( null != cameraMain )
            {
                cameraMain.enabled = value;
            }
            if( null != cameraSub )
            {
                cameraSub.enabled = value;
            }
        }
    }

    public SAUIGetItemFX uiGetItemFXExp { get { return m_uiGetItemFXExp; } }

    /// <summary>
    /// True restarts the experience gain effect, and false cancels it and clears the pending gain
    /// shown by the lobby state panel.
    /// </summary>
    public bool playUserExpInc
    {
        set
        {
            if( true == value )
            {
                // Any running effect is hidden first so that only one is tracked.
                if( null != m_uiGetItemFXExp )
                {
                    m_uiGetItemFXExp.Show( false, E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
                }

                // Animates the gain amount from the management info experience sprite to the lobby
                // state experience sprite. `OnUserExpChangeCB` and `OnUserExpIncEndCB` are passed
                // as callbacks, and the final argument is 1f.
                m_uiGetItemFXExp = SAUIGetItemFX.Create( SAUIGetItemFX.E_TYPE.Exp,
                    GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().expInc,
                    GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().uiSpriteUserExp.cachedTransform,
                    GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().uiSpriteExp.cachedTransform,
                    OnUserExpChangeCB, OnUserExpIncEndCB, 1f );

                // The lobby state panel receives the same gain amount that the effect animates.
                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().expInc = GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().expInc;
            }
            else
            {
                // Hiding the effect here drops the reference, so `OnUserExpIncEndCB` is not relied
                // on to clear it.
                if( null != m_uiGetItemFXExp )
                {
                    m_uiGetItemFXExp.Show( false, E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
                    m_uiGetItemFXExp = null;
                }
                GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().expInc = 0;
            }
        }
    }

    /// <summary>
    /// Caches `Camera.main`; the lookup is repeated while it is null.
    /// </summary>
    private Camera cameraMain
    {
        get
        {
            if( null == m_cameraMain && null != Camera.main )
            {
                m_cameraMain = Camera.main;
            }
            return m_cameraMain;
        }
    }

    /// <summary>
    /// The sub camera is the Camera component on the first child of the main camera. With no
    /// children it stays null, and the blur calls that use it receive null.
    /// </summary>
    private Camera cameraSub
    {
        get
        {
            if( null == m_cameraSub && null != Camera.main && 0 < Camera.main.transform.childCount )
            {
                m_cameraSub = Camera.main.transform.GetChild( 0 ).GetComponent<Camera>();
            }
            return m_cameraSub;
        }
    }

    /// <summary>
    /// Fills the tween slot array from the inspector fields. All five must be assigned, because
    /// `isTweening`, `_Play` and `OnEndTweenPosition` index every slot without null checks.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_tpList[0] = tpTop;
        m_tpList[1] = tpBottom;
        m_tpList[2] = tpLeft;
        m_tpList[3] = tpRight;
        m_tpList[4] = taCenter;
        // The prefab's top tween reports the end of each slide (one callback for the set).
        tpTop.AddOnFinished( OnEndTweenPosition );
    }

    /// <summary>
    /// Returns false without doing anything when the base class rejects the request. Otherwise it
    /// releases the blur manager on both show and hide.
    /// </summary>
    public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
    {
        if( false == base.Show( IsShow, ePopup, eType ) )
        {
            return false;
        }
        GSingletonMono<GBlurManager>.Inst.Release();

        if( IsShow )
        {
            // History and both panel lists are cleared before a menu is assigned, so the new menu
            // starts from an empty stack.
            m_stackList.Clear();
            m_listActive.Clear();
            m_listReserve.Clear();

            // A menu queued while hidden wins over the default Lobby. Because `m_eMenu` is Total
            // here, the setter always runs.
            if( menuReserve != E_MENU.Total )
            {
                menu = menuReserve;
                menuReserve = E_MENU.Total;
            }
            else
            {
                menu = E_MENU.Lobby;
            }

            // Loads the user's current character, costume and weapon with animation. The Lobby
            // swap in `OnEndTweenPosition` may call this again, and a repeat with the same
            // character and costume reloads nothing.
            LoadChar( GSingletonMono<SAUserManager>.Inst.charID, GSingletonMono<SAUserManager>.Inst.GetSelectCostume( GSingletonMono<SAUserManager>.Inst.charID ), GSingletonMono<SAUserManager>.Inst.weaponID, true );
        }
        else
        {
            // Returns the character to the pool and stops any voice before the panels are hidden.
            _ReleaseChar();
            StopVoice();

            // Resetting to Total lets the next `menu` assignment run even if it repeats the
            // previous menu.
            m_eMenu = E_MENU.Total;
            menuReserve = E_MENU.Total;
            playUserExpInc = false;

            // Hides the current slot panels directly, without reversing the tweens.
            if( 0 < m_listActive.Count )
            {
                for( int n = 0, count = m_listActive.Count ; n < count ; ++n )
                {
                    m_listActive[n].Show( false, E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
                }
                m_listActive.Clear();
            }
        }
        return true;
    }

    /// <summary>
    /// Returns false only when there is no history. Otherwise it pops the last menu and reopens it.
    /// </summary>
    public bool Back()
    {
        if( 0 == m_stackList.Count )
        {
            return false;
        }
        var eType = m_stackList.Pop();
        // Setting Total first means the setter pushes nothing and always runs. For example, with
        // [Lobby, Char] while in CharLevelUp, Back pops Char and the stack becomes [Lobby].
        m_eMenu = E_MENU.Total;
        menu = eType;
        // The menu out sound plays after the new menu has been set up.
        GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData( SACSVSystemSound.E_ID.MENU_OUT ), false, null );
        return true;
    }

    /// <summary>
    /// Empty or null names are ignored, and the current voice keeps playing. A new clip replaces
    /// the previous one, so only one voice is tracked.
    /// </summary>
    public void PlayVoice( string sound )
    {
        if( false == string.IsNullOrEmpty( sound ) )
        {
            StopVoice();
            // 기존 사운드 제거
            // 새로운 사운드 추가
            m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add( sound, false, null, false ); ;
        }
    }

    public void StopVoice()
    {
        if( null != m_soundVoice )
        {
            // 히스토리 남기지 않고 바로 제거
            if( m_soundVoice.gameObject.activeSelf )
            {
                // The sound manager is only asked to remove the clip while its object is still
                // active.
                GSingletonMono<GSoundManager>.Inst.Remove( m_soundVoice );
            }
            // The reference is dropped even when the clip's object was already inactive.
            m_soundVoice = null;
        }
    }

    /// <summary>
    /// Reverses the slot tweens so that whatever is in `m_listReserve` gets swapped in. It returns
    /// false and does nothing when there is no history.
    /// </summary>
    public bool PlayReserve()
    {
        if( 0 < m_stackList.Count )
        {
            _Play( false );
            return true;
        }
        return false;
    }

    /// <summary>
    /// Takes the panels for the five slots, any of which may be null, and the title ID to show once
    /// the swap ends. It stores them for `OnEndTweenPosition`.
    /// </summary>
    private void _Show( GUIBase uiTop, GUIBase uiBottom, GUIBase uiLeft, GUIBase uiRight, GUIBase uiCenter, string titleID )
    {
        m_listReserve.Clear();
        m_listReserve.Add( uiTop );
        m_listReserve.Add( uiBottom );
        m_listReserve.Add( uiLeft );
        m_listReserve.Add( uiRight );
        m_listReserve.Add( uiCenter );
        m_strTitleID = titleID;

        // With history present, the swap waits for the reverse tween. If a reverse is already
        // pending, `_Play` does nothing, and the newer reserve set replaces the older one.
        if( 0 < m_stackList.Count )
        {
            _Play( false );
        }
        else
        {
            // With no history, the state is forced to Reserve and the swap runs at once, without
            // reversing.
            m_eState = E_STATE.Reserve;
            OnEndTweenPosition();
        }
    }

    /// <summary>
    /// Forward plays every slot tween forward. Backward reverses them only when no reverse is
    /// already pending; the top tween's finish callback then performs the swap.
    /// </summary>
    private void _Play( bool forward )
    {
        if( true == forward )
        {
            for( int n = 0 ; n < m_tpList.Length ; ++n )
            {
                m_tpList[n].PlayForward();
            }
            m_eState = E_STATE.Forward;
        }
        else
        {
            if( E_STATE.Reserve != m_eState )
            {
                bool biDone = false;
                for( int n = 0 ; n < m_tpList.Length ; ++n )
                {
                    m_tpList[n].PlayReverse();
                    // If any tween reports disabled right after `PlayReverse`, the swap is run
                    // immediately instead of waiting for the top tween's finish callback.
                    if( false == m_tpList[n].enabled )
                    {
                        biDone = true;
                    }
                }
                m_eState = E_STATE.Reserve;
                if( true == biDone )
                {
                    OnEndTweenPosition();
                }
            }
        }
    }

    // 캐릭터 로드
    public void LoadChar( bool playAnimation )
    {
        // Reloads the model from the user's current character, selected costume for that character
        // and weapon.
        int charID = GSingletonMono<SAUserManager>.Inst.charID;
        int weaponID = GSingletonMono<SAUserManager>.Inst.weaponID;
        int costumeID = GSingletonMono<SAUserManager>.Inst.GetSelectCostume( charID );
        LoadChar( charID, costumeID, weaponID, playAnimation );
    }

    /// <summary>
    /// Keeps the current model when the character and costume match, and then only swaps the
    /// weapon. Any other change rebuilds the model from the pool.
    /// </summary>
    public void LoadChar( int charID, int costumeID, int weaponID, bool playAnimation )
    {
        if( true == (null != m_objChar) && m_nSelChar == charID && m_nSelCostume == costumeID )
        {
            // The same weapon again does nothing, so no animation is triggered. For example, going
            // from character 3, costume 0, weapon 10 to weapon 12 reloads only the weapon.
            if( m_nWeaponID != weaponID )
            {
                m_nWeaponID = weaponID;
                _LoadWeapon( charID, weaponID, playAnimation );
                if( null != m_objChar )
                {
                    // Grayscale is reset to 0 only on the weapon-only path.
                    m_objChar.grayscale = 0f;
                }
            }
        }
        else
        {
            string strPrefab = string.Empty;

            // Any previous model is returned to the pool before the new one is created.
            _ReleaseChar();

            // 코스튬이 적용될 경우, 코스튬 프리팹을 생성한다.
            if( costumeID != 0)
            {
                // A non-zero costume ID takes the prefab from the costume table; costume 0 falls
                // back to the character table.
                SACSVCostume.S_Data kTable = GSingleton<SACSVManager>.Inst.costume.GetData( costumeID );
                strPrefab = kTable.prefab.value;
            }
            else
            {
                SACSVCharacter.S_Data kTable = GSingleton<SACSVManager>.Inst.character.GetData( charID );
                strPrefab = kTable.prefab.value;
            }

            // IDs are recorded before the pool call, so they describe the request even if no
            // object is returned.
            m_nSelChar = charID;
            m_nSelCostume = costumeID;
            m_nWeaponID = weaponID;

            // The pooled object is parented under the character position and reset to a local
            // identity transform. Its component is disabled while its renderers stay visible.
            if( null != (m_objChar = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPlayer>( strPrefab, true, tmCharPos )) )
            {
                m_objChar.enabled = false;
                m_objChar.visible = true;
                m_objChar.visibleRenderer = true;
                m_objChar.tmCache.localPosition = Vector3.zero;
                m_objChar.tmCache.localRotation = Quaternion.identity;
                m_objChar.tmCache.localScale = Vector3.one;
                // Moves the model onto the character layer.
                GLayer.SetLayer( m_objChar.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Character] );
                _LoadWeapon( charID, weaponID, playAnimation );
                m_objChar.SetCostumeDecoUI( true );
            }
        }


        // 코스튬 일때, 악세서리는 셋팅해줌
        if( costumeID != 0 && null != m_objChar.goCostumeDeco )
        {
            // The costume accessory is shown in the Costume menu, or elsewhere when the table row
            // for the costume at the user's level has `addParts` set. It is hidden otherwise.
            SACSVCostumeLevel.S_Data kTable = GSingleton<SACSVManager>.Inst.costumeLevel.GetData( costumeID, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel( costumeID ) );
            if( E_MENU.Costume == m_eMenu || true == kTable.addParts.value )
            {
                m_objChar.goCostumeDeco.SetActive( true );
            }
            else
            {
                m_objChar.goCostumeDeco.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Called through Invoke by `_LoadWeapon`, so it can run after the model was released and then
    /// returns at once.
    /// </summary>
    public void UpdateAnimation()
    {
        if( null == m_objChar )
        {
            return;
        }

        // With no weapon, the Select pose is used. `SelectID` is the costume ID when one is set,
        // otherwise the character ID, and `End` is set to true.
        if( 0 == m_nWeaponID )
        {
            m_objChar.animator.SetTrigger( "Select" );
            if( m_nSelCostume == 0 )
            {
                m_objChar.animator.SetInteger( "SelectID", m_nSelChar );
            }
            else
            {
                m_objChar.animator.SetInteger( "SelectID", m_nSelCostume );
            }
            m_objChar.animator.SetBool( "End", true );
        }
        else
        {
            // With a weapon, the action is picked uniformly from 0, 1 and 2. 0 plays Select, while
            // 1 or 2 plays Action with that number as `ActionType`. Each branch resets the other
            // trigger so that the two never fire together.
            int action = Random.Range( 0, 3 );
            if( 0 == action )
            {
                m_objChar.animator.ResetTrigger( "Action" );
                m_objChar.animator.SetTrigger( "Select" );
            }
            else
            {
                m_objChar.animator.ResetTrigger( "Select" );
                m_objChar.animator.SetTrigger( "Action" );
                m_objChar.animator.SetInteger( "ActionType", action );
            }
        }
    }

    /// <summary>
    /// Weapon ID 0 is passed on as -1.
    /// </summary>
    private void _LoadWeapon( int charID, int weaponID, bool playAnimation )
    {
        if( 0 != weaponID )
        {
            m_objChar.LoadWeapon( weaponID );
        }
        else
        {
            m_objChar.LoadWeapon( -1 );
        }

        // Any pending animation call is cancelled first, so repeated loads within 0.1 seconds
        // trigger the animation once. A load without animation also cancels one that is pending.
        if( playAnimation )
        {
            CancelInvoke( "UpdateAnimation" );
            Invoke( "UpdateAnimation", 0.1f );
        }
        else
        {
            CancelInvoke( "UpdateAnimation" );
        }
    }

    /// <summary>
    /// Destroys the player object and then returns its GameObject to the pool under the character
    /// position. It does nothing when no model is loaded.
    /// </summary>
    private void _ReleaseChar()
    {
        if( null != m_objChar )
        {
            m_objChar.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove( m_objChar.gameObject, tmCharPos );
            m_objChar = null;
        }
    }

    /// <summary>
    /// Also reached from the top tween's finish callback, so it runs after both reverse and forward
    /// tweens. Reserve performs the panel swap, and Forward only returns the state to Total.
    /// </summary>
    public void OnEndTweenPosition()
    {
        switch( m_eState )
        {
            case E_STATE.Reserve:
                {
                    // Null entries are skipped; they do not occur when the list was filled from
                    // the reserve set.
                    if( 0 < m_listActive.Count )
                    {
                        for( int n = 0, count = m_listActive.Count ; n < count ; ++n )
                        {
                            if( null == m_listActive[n] )
                            {
                                continue;
                            }
                            m_listActive[n].Show( false, E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide );
                        }
                        m_listActive.Clear();
                    }

                    // Each reserve panel is parented under the tween of the same index and reset
                    // to local identity. It is then shown as a fixed panel and recorded as active,
                    // so it moves with that slot.
                    if( 0 < m_listReserve.Count )
                    {
                        for( int n = 0 ; n < m_listReserve.Count ; ++n )
                        {
                            if( null == m_listReserve[n] )
                            {
                                continue;
                            }
                            m_listReserve[n].tmCache.parent = m_tpList[n].transform;
                            m_listReserve[n].tmCache.localPosition = Vector3.zero;
                            m_listReserve[n].tmCache.localRotation = Quaternion.identity;
                            m_listReserve[n].tmCache.localScale = Vector3.one;
                            m_listReserve[n].Show( true, E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide );
                            m_listActive.Add( m_listReserve[n] );
                        }
                        m_listReserve.Clear();
                    }

                    // Post swap setup: Lobby reloads the character, and the three management lists
                    // feed their current selection into the simple info panel.
                    switch( m_eMenu )
                    {
                        case E_MENU.Lobby:
                            LoadChar( GSingletonMono<SAUserManager>.Inst.charID, GSingletonMono<SAUserManager>.Inst.GetSelectCostume( GSingletonMono<SAUserManager>.Inst.charID ), GSingletonMono<SAUserManager>.Inst.weaponID, true );
                            break;
                        case E_MENU.Char:
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID;
                            break;
                        case E_MENU.Weapon:
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectWeaponID;
                            break;
                        case E_MENU.Costume:
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementSimpleInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID;
                            break;
                    }

                    // The tweens play forward after the panels are in place, so the new panels
                    // slide in rather than appearing in their final positions.
                    for( int n = 0 ; n < m_tpList.Length ; ++n )
                    {
                        m_tpList[n].PlayForward();
                    }
                    // The title is set after the forward tweens start; menus without a title pass
                    // an empty string.
                    GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().titleID = m_strTitleID;
                    m_eState = E_STATE.Forward;
                }
                break;
            case E_STATE.Forward:
                {
                    m_eState = E_STATE.Total;
                }
                break;
        }
    }

    /// <summary>
    /// Runs when the experience effect finishes. It clears the pending gain, opens the user info
    /// popup if a level-up happened, and drops the effect reference.
    /// </summary>
    private void OnUserExpIncEndCB()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().expInc = 0;
        if( true == GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().isLevelUp )
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().Show( true, E_POPUP_TYPE.Popup );
        }
        m_uiGetItemFXExp = null;
    }

    /// <summary>
    /// Plays the experience gain sound when the effect reports a change.
    /// </summary>
    private void OnUserExpChangeCB()
    {
        GSingletonMono<GSoundManager>.Inst.Add( GSingleton<SACSVManager>.Inst.systemSound.GetData( SACSVSystemSound.E_ID.USER_LEVEL_EXP_UP ), false, null );
    }
}
