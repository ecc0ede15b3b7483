/*
 * Lobby main menu: widgets wired in the inspector, the switch between the mode-select button and
 * the match-search indicator, the notice badges read from SAItemCountManager, per-aspect-ratio
 * placement, and the button handlers. Each menu button handler does nothing while the lobby scene
 * is tweening; otherwise it sets the lobby scene's menu and plays a sound, or opens the rank or
 * quest popup. _FitPosition runs once from Awake in the other half of this class and again on
 * every resize callback from SAUIFitManager.
 */
using UnityEngine;

public partial class SAUILobbyMenu : GUIBase
{
    #region UI Properties
    public GameObject goModeSelect;
    public GameObject goTeamMake;
    public GameObject goSearch;

    public GameObject goShopNotice;

    public GameObject goEvent;

    public UISprite uiSpriteModeSelect;
    public UILabel uiLabelSearchName;

    public UILabel uiLabelCreatorNoticeCount;
    public UILabel uiLabelFriendNoticeCount;
    public UILabel uiLabelWeaponNoticeCount;
    public UILabel uiLabelShopNoticeCount;

    public UILocalize uiLocalizeModeName;

    public GameObject goCreatorNoticeCount;
    public GameObject goFriendNoticeCount;
    public GameObject goWeaponNoticeCount;

    public GameObject goQuestNotice;

    public Transform tmMenu;
    public Transform tmModeSelect;
    #endregion
    #region Public Methods
    /// <summary>
    /// Search state shows only goSearch; otherwise only goModeSelect is shown, and goTeamMake is
    /// hidden in both cases. The mode name key is read from the team-make popup's mapID rather than
    /// from the mapID argument.
    /// </summary>
    public void SetButtonMode(bool searchMatch, int mapID)
    {
        if (searchMatch)
        {
            goModeSelect.SetActive(false);
            goTeamMake.SetActive(false);
            goSearch.SetActive(true);

            uiLocalizeModeName.setKey = SACSVMap.GetMapNameID(GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID);
        }
        else
        {
            goModeSelect.SetActive(true);
            goTeamMake.SetActive(false);
            goSearch.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes one badge group, or all of them for E_FLAG.Total; any other flag changes nothing.
    /// </summary>
    public void UpdateNoticeCount(SAItemCountManager.E_FLAG type)
    {
        switch (type)
        {
            case SAItemCountManager.E_FLAG.Char:
                {
                    int creatorNoticeCount = GSingletonMono<SAItemCountManager>.Inst.creatorNoticeCount;
                    // The badge object is shown only for a positive count, but the label text is
                    // written either way, so a count of 0 leaves a hidden label reading "0".
                    goCreatorNoticeCount.SetActive(creatorNoticeCount > 0);
                    uiLabelCreatorNoticeCount.text = creatorNoticeCount.ToString();
                }
                break;
            case SAItemCountManager.E_FLAG.Friend:
                {
                    int friendNoticeCount = GSingletonMono<SAItemCountManager>.Inst.friendResponseCount;
                    goFriendNoticeCount.SetActive(friendNoticeCount > 0);
                    uiLabelFriendNoticeCount.text = friendNoticeCount.ToString();
                }
                break;
            case SAItemCountManager.E_FLAG.Weapon:
                {
                    int weaponNoticeCount = GSingletonMono<SAItemCountManager>.Inst.levelUpWeaponCount;
                    goWeaponNoticeCount.SetActive(weaponNoticeCount > 0);
                    uiLabelWeaponNoticeCount.text = weaponNoticeCount.ToString();
                }
                break;
            case SAItemCountManager.E_FLAG.Shop:
                {
                    // The shop badge follows the free item rather than a count: sold out hides it;
                    // otherwise it reads "1" once the item has been seen and "N" before that.
                    if (GSingletonMono<SAItemCountManager>.Inst.IsFreeItemSoldOut)
                    {
                        goShopNotice.SetActive(false);
                    }
                    else
                    {
                        goShopNotice.SetActive(true);
                        uiLabelShopNoticeCount.text = GSingletonMono<SAItemCountManager>.Inst.HasSeenFreeItem ? "1" : "N";
                    }
                }
                break;
            // Repeats the Char, Friend, Weapon and Shop cases in that order, so its result is the
            // same as calling this method once for each of those four flags.
            case SAItemCountManager.E_FLAG.Total:
                {
                    int creatorNoticeCount = GSingletonMono<SAItemCountManager>.Inst.creatorNoticeCount;
                    goCreatorNoticeCount.SetActive(creatorNoticeCount > 0);
                    uiLabelCreatorNoticeCount.text = creatorNoticeCount.ToString();

                    int friendNoticeCount = GSingletonMono<SAItemCountManager>.Inst.friendResponseCount;
                    goFriendNoticeCount.SetActive(friendNoticeCount > 0);
                    uiLabelFriendNoticeCount.text = friendNoticeCount.ToString();

                    int weaponNoticeCount = GSingletonMono<SAItemCountManager>.Inst.levelUpWeaponCount;
                    goWeaponNoticeCount.SetActive(weaponNoticeCount > 0);
                    uiLabelWeaponNoticeCount.text = weaponNoticeCount.ToString();

                    if (GSingletonMono<SAItemCountManager>.Inst.IsFreeItemSoldOut)
                    {
                        goShopNotice.SetActive(false);
                    }
                    else
                    {
                        goShopNotice.SetActive(true);
                        uiLabelShopNoticeCount.text = GSingletonMono<SAItemCountManager>.Inst.HasSeenFreeItem ? "1" : "N";
                    }
                }
                break;
        }
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Picks hard-coded local positions for the menu and mode-select roots from
    /// SAUIFitManager.ratio.
    /// </summary>
    void _FitPosition()
    {
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x9:
                tmMenu.localPosition = new Vector3(-165, 377, 0);
                tmModeSelect.localPosition = new Vector3(-173, 75.5f, 0);
                break;
            case SAUIFitManager.E_RATIO._16x10:
                // Only tmMenu moves here, so tmModeSelect keeps whatever position it had from an
                // earlier layout or from the scene.
                tmMenu.localPosition = new Vector3(-165, 420, 0);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                tmMenu.localPosition = new Vector3(-165, 532, 0);
                tmModeSelect.localPosition = new Vector3(-165, 100, 0);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmMenu.localPosition = new Vector3(-174, 383, 0);
                tmModeSelect.localPosition = new Vector3(-182, 84, 0);
                break;
            // Unknown ratios fall back to the same positions as 16x9.
            default:
                tmMenu.localPosition = new Vector3(-165, 377, 0);
                tmModeSelect.localPosition = new Vector3(-173, 75.5f, 0);
                break;
        }
        
    }
    #endregion
    #region UI Methods
    public void OnClickCharacter()
    {
        // Ignoring clicks during the lobby tween keeps a second menu change from starting while a
        // transition is still running; the other handlers use the same check.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) { return; }

        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Char;

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN),
                false, null, true);
    }

    public void OnClickFriend()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) { return; }

        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Friend;

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN),
                false, null, true);
    }

    public void OnClickWeapon()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) { return; }

        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Weapon;

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN),
                false, null, true);
    }

    public void OnClickShop()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) { return; }
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN),
                false, null, true);
    }

    public void OnClickModeSelect()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) { return; }

        // Unlike the other menu buttons, this one plays the MODE_SELECT_BUTTON sound instead of
        // MENU_IN.
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.ModeSelect;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_SELECT_BUTTON),
                false, null, true);
    }

    public void OnClickRankSelect()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) { return; }
        // Opens the rank popup on top of the lobby instead of switching the lobby menu, and plays
        // no sound here because SAUILobbyRank.Show plays its own popup sound.
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyRank>().Show(true, E_POPUP_TYPE.Popup);
    }

    public void OnClickQuest()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening) { return; }

        GSingletonMono<GUIManager>.Inst.Get<SAUIQuest>().Show(true, E_POPUP_TYPE.Popup);
    }

    /// <summary>
    /// Shows the quest notice exactly when reward is true.
    /// </summary>
    public void OnUpdateQuestReward(bool reward)
    {
        goQuestNotice.SetActive(reward);
    }
    #endregion
}
