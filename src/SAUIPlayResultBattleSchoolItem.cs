/*
 * One row of the battle-school result list: it fills in the name, rank, kill count and character
 * and weapon icons, highlights the local player's row and shows an estimated gold reward. The
 * result screen takes rows from a pool and calls SetData. It may later call SetGold to show the
 * reward actually received. The bounds measured in Awake let the screen scroll to the row.
 */
using UnityEngine;

public class SAUIPlayResultBattleSchoolItem : GUIBase
{
    public UILabel uiLabelRank;
    public UILabel uiLabelName;
    public UILabel uiLabelKill;

    public UILabel uiLabelGold;

    public UITexture uiTextureChar;
    public UITexture uiTextureWeapon;
    public GameObject goSelect;
    public GameObject goNonSelect;
    public GameObject goEvent;

    public Bounds bounds { get; set; }

    /// <summary>
    /// Toggles between the highlighted and plain backgrounds; exactly one of the two is active.
    /// </summary>
    private bool selected
    {
        set
        {
            goSelect.SetActive(value);
            goNonSelect.SetActive(!value);
        }
    }

    public override void Awake()
    {
        base.Awake();

        // The event marker starts hidden; SetData turns it on only for the local row during a
        // BattleSchool event.
        activeEvent = false;
        bounds = NGUIMath.CalculateRelativeWidgetBounds(tmCache);
    }

    public bool activeEvent
    {
        get { return goEvent.activeSelf; }
        set { goEvent.SetActive(value); }
    }

    public void SetData(string nickName, int charID, int charLevel, int weaponID, int weaponLevel, bool myPlayer, int rank, int killCount)
    {
        // Reset first because rows taken from the pool keep state from their last use.
        activeEvent = false;

        uiLabelName.text = nickName;
        // Rank 0 means not yet ranked and shows "?".
        uiLabelRank.text = rank == 0 ? "?" : string.Format( Localization.Get( "TEXT_RANK" ), rank );
        uiLabelKill.text = string.Format("{0}", killCount);

        // An ID of 0 clears the texture instead of looking up a table entry.
        if (charID == 0)
        {
            uiTextureChar.mainTexture = null;
        }
        else
        {
            var csvCharacter = GSingleton<SACSVManager>.Inst.character.GetData(charID);
            uiTextureChar.mainTexture = GResources.Load<Texture>(csvCharacter.icon.value);
        }

        if (weaponID == 0)
        {
            uiTextureWeapon.mainTexture = null;
        }
        else
        {
            var csvWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(weaponID);
            uiTextureWeapon.mainTexture = GResources.Load<Texture>(csvWeapon.icon.value);
        }

        if (myPlayer)
        {
            selected = true;

            // Event
            if (GSingletonMono<SAEventManager>.Inst.IsValidEvent(SACSVEvent.E_GROUP.BattleSchool))
            {
                activeEvent = true;
            }
        }
        else
        {
            selected = false;
        }

        // 배틀 보호 모드일 경우 0원
        if (GSingletonMono<SATutorialManager>.Inst.isPlay)
        {
            // While the tutorial is playing, the row always shows 0 gold.
            uiLabelGold.text = "0";
        }
        else
        {
            // Uses the same empty-slot rank offset and per-AI reduction as GetResultData on the
            // result screen.
            int nRank = rank + (GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value - GSingletonMono<SAPlayManager>.Inst.playerJoinCount);
            SACSVBlackoutReward.S_Data Data = GSingleton<SACSVManager>.Inst.blockoutReward.GetData(nRank);
            int gold = Data.gold.value;

            // AI 감소 시킴
            float decReward = GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer.Count * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_REWARD_DEC_PER_AI);
            gold = gold - (int)(decReward * gold);

            int value = 1;

            // event
            if (GSingletonMono<SAEventManager>.Inst.IsValidEvent(SACSVEvent.E_GROUP.BattleSchool, out value))
            {
                // value starts at 1 and is replaced by the event's multiplier only when a
                // BattleSchool event is valid: 80 gold with a value of 2 shows 160.
                gold *= value;
            }

            uiLabelGold.text = string.Format("{0}", gold);
        }
    }

    public void SetGold(int value)
    {
        // Overwrites the estimate written by SetData.
        uiLabelGold.text = value.ToString();
    }
}
