/*
 * One row of the arena grade list. It shows a grade's minimum point, icon and name, and places the
 * characters and weapons that grade unlocks as pooled card items in two grids. Assigning csv fills
 * the labels and creates the unlock cards; UpdateInfo then marks whether this row is the player's
 * grade and greys out cards the player does not own. ReleaseUI returns the unlock cards to the
 * pool and has to run before csv is assigned again, because the setter only adds to m_listItem.
 * The reward button opens the shared box info list for this row's grade.
 */
using UnityEngine;
using System.Collections.Generic;



public class SAUILobbyArenaGradeItem : GUIBase
{
    /// <summary>
    /// goMeMarker is active only on the row whose grade equals the player's arena grade.
    /// </summary>
    public    GameObject    goMeMarker;
    public    UILabel       uiLabelNeedPoint; // 최소 포인트
    public    UISprite      uiSpriteIcon;     // 등급 아이콘
    public    UILabel       uiLabelGradeName; // 등급 이름
    public    UIGrid        uiGridUnlockChar; // 보상 캐릭터
    public    UIGrid        uiGridUnlockWeapon; // 보상 무기
    public    UILocalize    uiLocalizeGrade;   // 등급명
    public    UILocalize    uiLocalizeBoxInfo; // 보상
    public    UILocalize    uiLocalizeChar;    // 캐릭터
    public    UILocalize    uiLocalizeWeapon;  // 무기

    SAObjectBoxUI           m_objBoxUI            = null;

    List<SAUICardItem>      m_listItem = new List<SAUICardItem>();
    SACSVArenaGrade.S_Data  m_stCSV    = new SACSVArenaGrade.S_Data();
    /// <summary>
    /// Stays -1 until csv is set, so UpdateInfo keeps the marker off on a row that has no data yet.
    /// </summary>
    int                     m_nArenaGrade = -1;
    // Property ------------------------------------------------------------------------------------
    public SACSVArenaGrade.S_Data csv
    {
        set
        {
            m_stCSV            = value;
            m_nArenaGrade      = m_stCSV.arenaGrade.value;
            // For example, a needPoint of 1200 is shown as "1200+".
            uiLabelNeedPoint.text = string.Format("{0}+", value.needPoint.value);
            uiSpriteIcon.spriteName = value.icon.value;
            uiLabelGradeName.text   = Localization.Get(value.name.value);

            uiLocalizeGrade.setKey      = value.name.value;
            uiLocalizeBoxInfo.setKey    = "TEXT_ARENA_GRADE_REWARD_INFO";
            uiLocalizeChar.setKey       = "TEXT_CHAR_MANAGE_TITLE";
            uiLocalizeWeapon.setKey     = "TEXT_WEAPON_MANAGE_TITLE";

            // 해금 리스트 초기화
            List<SACSVArenaUnlock.S_Data> listUnlock   = null;
            // A grade with no unlock rows returns here after the labels are set, so no cards are
            // created and the grids are not repositioned.
            if (null == (listUnlock = GSingleton<SACSVManager>.Inst.arenaUnlock.GetData(value.arenaGrade.value)))
                return;

            // Cards are grouped by type only to apply the collider rule below, and the dictionary
            // holds just Character and Weapon keys.
            Dictionary<SACSVArenaUnlock.E_TYPE, List<SAUICardItem>> dicUnlockCardGroup = new Dictionary<SACSVArenaUnlock.E_TYPE, List<SAUICardItem>>
            {
                { SACSVArenaUnlock.E_TYPE.Character, new List<SAUICardItem>() },
                { SACSVArenaUnlock.E_TYPE.Weapon  , new List<SAUICardItem>() },
            };

            for (int i = 0, max = listUnlock.Count; i < max; i++)
            {
                SACSVArenaUnlock.S_Data unlockCSV = listUnlock[i];

                // Costume rows are skipped before the dictionary lookup, because that type has no
                // group and no grid.
                if (SACSVArenaUnlock.E_TYPE.Costume == unlockCSV.unlockType.value)
                    continue;

                SAUICardItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItem>(GUIBase.E_SHOW_TYPE.Default);
                // Cards are named by their three-digit unlock id, e.g. 5 becomes "005".
                uiItem.name = listUnlock[i].unlockID.value.ToString("000");
                uiItem.type = listUnlock[i].unlockType.value;
                uiItem.id   = listUnlock[i].unlockID.value;
                uiItem.callbackClick = OnClickItemCB;

                uiItem.visibleLevel = false;
                uiItem.selected     = false;

                // Turning off UIButtonScale stops the card from scaling when it is pressed.
                UIButtonScale uiButtonScale = uiItem.uiSpriteBG.GetComponent<UIButtonScale>();
                uiButtonScale.enabled       = false;

                m_listItem.Add(uiItem);
                dicUnlockCardGroup[uiItem.type].Add(uiItem);                
                
                switch (uiItem.type)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                    {
                        uiItem.tmCache.parent = uiGridUnlockChar.transform;

                        // The character title label is hidden as soon as one character card is
                        // placed; the weapon case below does the same for weapons.
                        uiLocalizeChar.gameObject.SetActive(false);
                    }
                    break;

                    case SACSVArenaUnlock.E_TYPE.Weapon:
                    {
                        uiItem.tmCache.parent = uiGridUnlockWeapon.transform;

                        uiLocalizeWeapon.gameObject.SetActive(false);
                    }
                    break;
                }

                uiItem.tmCache.localPosition = Vector3.zero;
                uiItem.tmCache.localRotation = Quaternion.identity;
                uiItem.tmCache.localScale    = Vector3.one;

                // Cards are shown only after the parent and local transform are set, so each
                // appears already in its grid.
                uiItem.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            }

            foreach (var pair in dicUnlockCardGroup)
            {
                var listGroup = pair.Value;
                // A group with fewer than five cards loses its background colliders, so e.g. three
                // weapon cards cannot be clicked, while five or more stay clickable.
                if (5 > listGroup.Count)
                {
                    for (int j = 0, max = listGroup.Count; j < max; j++)
                        listGroup[j].uiSpriteBG.GetComponent<BoxCollider>().enabled = false;
                }
            }

            // Both grids are laid out again after all new cards are parented to them.
            uiGridUnlockChar.Reposition();
            uiGridUnlockWeapon.Reposition();
        }
    }
    // MonoBehaviour -------------------------------------------------------------------------------
    // Public --------------------------------------------------------------------------------------
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // Showing refreshes the marker and icons; hiding also closes the box info list this row
        // may have opened.
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            UpdateInfo();
        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
        }
        return true;
    }

    public void UpdateInfo()
    {
        // 등급 깃발
        int userGrade = GSingletonMono<SAUserManager>.Inst.arenaGrade;
        goMeMarker.SetActive(userGrade == m_nArenaGrade);

        // 해금 리스트
        for (int i = 0, max = m_listItem.Count; i < max; i++)
        {
            SAUICardItem uiItem = m_listItem[i];
            // _GetItemLevel returns -1 for any type other than Character or Weapon, and such cards
            // are left untouched.
            int itemLevel       = _GetItemLevel(uiItem);

            // 데이터가 없을 경우
            if (-1 == itemLevel)
                continue;

            // 레벨에 따른 활성화 컨트롤
            if (itemLevel == 0)
                uiItem.hasItem = false;
            else
                uiItem.hasItem = true;

            // 강제 레벨값이 있을경우
            if (0 != uiItem.fixedLevel)
                itemLevel = uiItem.fixedLevel;

            // hasItem uses the real level, but the greyscale uses fixedLevel when it is nonzero,
            // e.g. a real level of 0 with fixedLevel 3 gives hasItem false and a full-colour icon.
            if (itemLevel == 0)
            {
                uiItem.uiTextureIcon.grayscale = 1.0f;
            }
            else
            {
                uiItem.uiTextureIcon.grayscale = 0.0f;
            }
        }
    }

    /// <summary>
    /// The level comes from the user manager by the card's id, and 0 there means the player does
    /// not have the item yet.
    /// </summary>
    int _GetItemLevel(SAUICardItem uiItem)
    {
        switch (uiItem.type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                return GSingletonMono<SAUserManager>.Inst.GetCharLevel(uiItem.id);

            case SACSVArenaUnlock.E_TYPE.Weapon  :
                return GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(uiItem.id);
            
            default:
                return -1;
        }
    }

    public void ReleaseUI()
    {
        // Each card is moved back under the GUI manager's cache transform and hidden, and the list
        // is then cleared so the next csv starts empty.
        for (int i = 0; i < m_listItem.Count; i++)
        {
            m_listItem[i].tmCache.parent = GSingletonMono<GUIManager>.Inst.tmCache;
            m_listItem[i].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
        }
        m_listItem.Clear();

        // Both grids are laid out again once their cards have been removed.
        uiGridUnlockChar.Reposition();
        uiGridUnlockWeapon.Reposition();
    }

    /// <summary>
    /// Returns the box object to the play manager's pool under its tmCache and clears the
    /// reference.
    /// </summary>
    void _ReleaseObject()
    {
        if (m_objBoxUI != null)
        {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objBoxUI = null;
        }
    }

    // UIButtonMessage Callback --------------------------------------------------------------------
    public void OnClickRewardInfo()
    {
        // arenaGrade is set before Show; the list only builds its entries while it is empty, and
        // it is emptied only when hidden.
        GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().arenaGrade = m_stCSV.arenaGrade.value;
        GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().Show(true, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Hide);
    }

    void OnClickItemCB(int id)
    {
    }

}
