/*
 * Runs the pre-match entry screen for the current map type. Showing it fades the screen and builds
 * one pooled entry item per player: team grids for Antenna, a row of cards for Blackout. It then
 * loads a text effect from the pool and starts OnPlay, which animates the items and finally
 * activates that effect. Update hides the screen and calls callbackEnd once the play manager's
 * progress time passes the map's start delay. Hiding returns the effect to the pool, hides and
 * clears the items, and drops the coroutine handle so the next Show can start a fresh animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUIPlayEntry : GUIBase
{
#region Variables
    public Transform                tmBlackoutAnchor;
    public Transform                tmLeft;
    public Transform                tmRight;
    public Transform                tmTextStart;
    public Transform                tmTextVS;
    public UIGrid                   uiGridBlue;
    public UIGrid                   uiGridRed;
    [Header("AnimationCurves")]
    public AnimationCurve           aniCurveScale;
    public AnimationCurve           aniCurvePosition;

    /// <summary>
    /// Non-null while OnPlay is running. OnPlay sets it back to null at its end and Show(false)
    /// clears it, so a second Show(true) during the animation does not start another one.
    /// </summary>
    private Coroutine               m_coroutine;
    /// <summary>
    /// Pooled text effect; while non-null it is reused by later Show(true) calls rather than loaded
    /// again.
    /// </summary>
    private GameObject              m_goText;
    /// <summary>
    /// Items in creation order; OnPlay uses the list index, not the player's dictionary position,
    /// to place each Blackout card.
    /// </summary>
    private List<SAUIPlayEntryItem>   m_listItem = new List<SAUIPlayEntryItem>();
    /// <summary>
    /// Total until Show reads the map; OnPlay only animates Antenna and Blackout.
    /// </summary>
    private SACSVMap.E_TYPE         m_eMap = SACSVMap.E_TYPE.Total;
#endregion Variables

#region Properties
    public System.Action            callbackBegin   { get; set; }
    public System.Action            callbackEnd     { get; set; }
#endregion Properties

#region Implementation from GUIBase
    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {                
        // If the base refuses the show or hide, none of the fade, item or effect work below runs.
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIPlayEntry>(this, IsShow, ePopup);
        if (IsShow)
        {
            if(null != callbackBegin)
                callbackBegin();

            string fs               = string.Empty;
            Transform tmRoot        = null;

            m_eMap = GSingletonMono<SAPlayManager>.Inst.csvMap.type.value;
            // Only Antenna and Blackout build items and choose an effect path and parent; any
            // other map type leaves fs and tmRoot unset.
            switch(m_eMap)
            {
            case SACSVMap.E_TYPE.Antenna:
                fs = "Effect/Prefabs/UI_text/effect_ui_vs";
                tmRoot = tmTextVS;
                _SetAntennaPlayer(PunTeams.Team.blue);
                _SetAntennaPlayer(PunTeams.Team.red);
                break;

            case SACSVMap.E_TYPE.Blackout:
                fs = "Effect/Prefabs/UI_text/effect_ui_start";
                tmRoot = tmTextStart;
                _SetBlackoutPlayer();
                break;
            }

            // The effect is created only once per shown period; OnPlay activates it at the end of
            // the animation.
            if (null == m_goText)
            {
                m_goText = GSingletonMono<SAPlayManager>.Inst.pool.Add(fs, false, tmRoot);
                if (null != m_goText)
                {
                    Transform tm = m_goText.transform;
                    tm.localPosition = Vector3.zero;
                    tm.localRotation = Quaternion.identity;
                    tm.localScale = Vector3.one;
                    GLayer.SetLayer(m_goText, SAObject.layerMask[19]);            
                }
            }

            // The voice line plays only when a new animation starts, not when Show(true) repeats
            // while one is running.
            if (null == m_coroutine)
            {            
                m_coroutine = StartCoroutine(OnPlay());

                SACSVCharacterVoice.S_Data shipVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id.value);
                if(null != shipVoice.gameStart && 0 < shipVoice.gameStart.Length)
                {
                    // Random.Range on ints excludes the upper bound, so with three voice entries
                    // idxRand is 0, 1 or 2.
                    int idxRand = UnityEngine.Random.Range(0, shipVoice.gameStart.Length);
                    GSingletonMono<GSoundManager>.Inst.Add(shipVoice.gameStart[idxRand].value, false, null, false);
                }
            }            
        }
        else
        {
            if (null != m_goText)
            {
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goText, GSingletonMono<SAPlayManager>.Inst.tmCache);
                m_goText = null;
            }

            // Hides every item and empties the list; without the Clear, the next Show would append
            // a second set of items to the old ones.
            int iCount = m_listItem.Count;
            for (int i = 0; i < iCount; ++i)
                m_listItem[i].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
            m_listItem.Clear();
            m_coroutine = null;
        }

        return true;
    }
#endregion Implementation from GUIBase

    /// <summary>
    /// Adds an item for each entry in hashPlayerInfo on the given team, parents it under that
    /// team's grid, then lets the grid lay the children out.
    /// </summary>
    void _SetAntennaPlayer(PunTeams.Team team)
    {
        UIGrid uiGrid = null;
        if (PunTeams.Team.blue == team)
            uiGrid = uiGridBlue;
        else if (PunTeams.Team.red == team)
            uiGrid = uiGridRed;

        Dictionary<int, SAPlayManager.S_PlayerInfo>.Enumerator it = GSingletonMono<SAPlayManager>.Inst.hashPlayerInfo.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value.team != team)
                continue;

            SAUIPlayEntryItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayEntryItem>(E_SHOW_TYPE.Default);
            // map is set before character and nickname because both of those setters branch on it.
            uiItem.map      = SACSVMap.E_TYPE.Antenna;
            uiItem.team     = team;
            // A costumeID of 0 takes the character's icon; any other value takes that costume's
            // icon.
            if (it.Current.Value.costumeID == 0)
                uiItem.character = GSingleton<SACSVManager>.Inst.character.GetData(it.Current.Value.charID).icon.value;
            else
                uiItem.character = GSingleton<SACSVManager>.Inst.costume.GetData(it.Current.Value.costumeID).icon.value;
            uiItem.weapon = GSingleton<SACSVManager>.Inst.weapon.GetData(it.Current.Value.weaponID).icon.value;
            uiItem.nickname = it.Current.Value.nickName;
            uiItem.tmCache.parent = uiGrid.transform;
            uiItem.tmCache.localPosition = Vector3.zero;
            uiItem.tmCache.localRotation = Quaternion.identity;
            uiItem.tmCache.localScale = Vector3.one;
            // The item stays hidden here; OnPlay shows it when the animation begins.
            uiItem.Show(false, GUIBase.E_POPUP_TYPE.Fixed);

            // Puts the item on this screen's layer so it renders with the rest of the entry UI.
            GLayer.SetLayer(uiItem.gameObject, gameObject.layer);
            m_listItem.Add(uiItem);
        }
        uiGrid.Reposition();
    }

    void _SetBlackoutPlayer()
    {
        // iIndex counts every dictionary entry, including null players, so a null entry leaves a
        // 200-unit gap in the starting positions.
        Dictionary<int, SAObjectPlayer>.Enumerator it = GSingletonMono<SAPlayManager>.Inst.hashPlayer.GetEnumerator();
        int iIndex = 0;
        while (it.MoveNext())
        {
            if (null == it.Current.Value)
            {
                ++iIndex;
                continue;
            }

            bool bIsMine = GSingletonMono<SAPlayManager>.Inst.myPlayer == it.Current.Value;

            SAUIPlayEntryItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayEntryItem>(E_SHOW_TYPE.Default);
            uiItem.map = SACSVMap.E_TYPE.Blackout;
            if(0 == it.Current.Value.csvCostume.id.value)
                uiItem.character = it.Current.Value.csvChar.icon.value;
            else
                uiItem.character = it.Current.Value.csvCostume.icon.value;
            uiItem.nickname = it.Current.Value.nickName;
            uiItem.isMine = bIsMine;
            uiItem.tmCache.parent = tmBlackoutAnchor;
            // The local player starts at x 1280 and the others further right; the entry with
            // iIndex 2 starts at 1280 + 3 * 200 = 1880. OnPlay then slides each card to its slot.
            if (bIsMine)
                uiItem.tmCache.localPosition = new Vector3(1280f, 0, 0);
            else
                uiItem.tmCache.localPosition = new Vector3(1280f + (iIndex + 1) * 200f, 0, 0);
            uiItem.tmCache.localRotation = Quaternion.identity;
            uiItem.tmCache.localScale = Vector3.one;
            uiItem.Show(false, GUIBase.E_POPUP_TYPE.Fixed);

            GLayer.SetLayer(uiItem.gameObject, gameObject.layer);
            m_listItem.Add(uiItem);
            ++iIndex;
        }
    }

    void Update()
    {
        SACSVMap.S_Data data = GSingletonMono<SAPlayManager>.Inst.csvMap;
        // Checked every frame; once progress time exceeds the map's startDelay, the end callback
        // runs and the screen hides.
        if (data.startDelay.value < GSingletonMono<SAPlayManager>.Inst.progressTime)
        {
            if (null != callbackEnd)
                callbackEnd();
            Show(false, GUIBase.E_POPUP_TYPE.Total);
        }
    }

    IEnumerator OnPlay()
    {
        float fProgressTime = GSingletonMono<SAPlayManager>.Inst.progressTime;            
        float fStartDelay   = GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value;

        switch(m_eMap)
        {
        case SACSVMap.E_TYPE.Antenna:
            float fDurationTeamUI   = .4f;
            float fTweenDelay       = .5f;
            // The side panels finish their tween at 0.5 + 0.4 = 0.9 s; the wait below adds 0.5 s,
            // so the VS effect appears 1.4 s after the start.
            float fVsEffectWait     = fTweenDelay + fDurationTeamUI;

            int iCountAntenna = m_listItem.Count;
            for (int i = 0; i < iCountAntenna; ++i)
                m_listItem[i].Show(true, E_POPUP_TYPE.Fixed);
            
            // Screen.width >> 1 is half the width; at 1920 the panels start at -960 and 960 and
            // tween to 0.
            tmLeft.localPosition = new Vector3(-(Screen.width >> 1), 0, 0);
            tmRight.localPosition = new Vector3((Screen.width >> 1), 0, 0);

            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.TEAM_USER_INFO), false, null);         
            LeanTween.moveLocalX(tmLeft.gameObject, 0f, fDurationTeamUI).setDelay(fTweenDelay).setEase(aniCurvePosition);
            LeanTween.moveLocalX(tmRight.gameObject, 0f, fDurationTeamUI).setDelay(fTweenDelay).setEase(aniCurvePosition);
        
            yield return StartCoroutine(GUIManager.OnDelay(fVsEffectWait + .5f));

            m_goText.SetActive(true);
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.TEAM_VS_EFFECT), false, null);
            m_coroutine = null;
            break;
        
        case SACSVMap.E_TYPE.Blackout:
            float fDurationCardUI   = .6f;
            float fInterval         = .1f;
            float fWait             = 3f;
            float fRotateDuration   = .05f;
            // Centres the row on the anchor: with 4 cards fHalf is (4 - 1) * 200 * 0.5 = 300, so
            // the slots are -300, -100, 100 and 300, offset by the anchor's own x.
            float fHalf             = (m_listItem.Count-1) * 200 * .5f;
            float fOrigin           = tmBlackoutAnchor.localPosition.x;

            int iCountBlackout = m_listItem.Count;
            for (int i = 0; i < iCountBlackout; ++i)
            {
                SAUIPlayEntryItem item = m_listItem[i];
                item.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
                item.tmCache.localScale = Vector3.one;

                GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BATTLESCHOOL_USER_INFO), false, null);
                // Each card slides to its slot, then wobbles to +8, -8 and back to 0 degrees, each
                // step 0.05 s and chained through onComplete. The lambdas capture the
                // per-iteration item, so each chain moves its own card.
                LeanTween.moveLocalX(item.gameObject, i * 200 - fHalf - fOrigin, fDurationCardUI).setEase(aniCurvePosition).setOnComplete(() => {
                    LeanTween.rotate(item.gameObject, new Vector3(0, 0, 8), fRotateDuration).setEase(aniCurveScale).setOnComplete(() =>{
                        LeanTween.rotate(item.gameObject, new Vector3(0, 0, -8), fRotateDuration).setEase(aniCurveScale).setOnComplete(() => {
                            LeanTween.rotate(item.gameObject, Vector3.zero, fRotateDuration).setEase(aniCurveScale);
                        });
                    });
                });
                // Cards start 0.1 s apart, so the entries sweep in one after another.
                yield return StartCoroutine(GUIManager.OnDelay(fInterval));
            }

            // Holds the row on screen for 3 s before sending the cards out.
            yield return StartCoroutine(GUIManager.OnDelay(fWait));

            for (int i = 0; i < iCountBlackout; ++i)
            {
                SAUIPlayEntryItem item = m_listItem[i];
                GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BATTLESCHOOL_USER_INFO), false, null);
                // Each exit target is the card's slot shifted left by one screen width.
                LeanTween.moveLocalX(item.gameObject, i * 200 - fHalf - fOrigin - Screen.width, fDurationCardUI).setEase(aniCurveScale);
                yield return StartCoroutine(GUIManager.OnDelay(fInterval));
            }
                        
            m_goText.SetActive(true);
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BATTLESCHOOL_START), false, null);
            // Clearing the handle here lets a later Show(true) start the animation again.
            m_coroutine = null;
            break;
        }
    }
}
