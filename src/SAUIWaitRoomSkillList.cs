/*
 * Fills the wait-room skill and stat panel from the CSV tables. Awake takes three skill items from
 * the GUI pool and places them under the skill grid, one each for the attack, character and weapon
 * slots. Show turns the weapon row and the slots on or off according to the current map type, then
 * repositions both grids. Setting weaponID stores the weapon's speed percentage and then assigns
 * charID, whose setter multiplies the character's base speed by that percentage for the speed
 * label, so the weapon value must be stored before the character is set.
 */
using SAData;
using System;
using UnityEngine;

/// <summary>
/// 대기실 스킬 목록 UI
/// </summary>
public class SAUIWaitRoomSkillList : GUIBase
{
    /// <summary>
    /// Slot indices into the skill item array; Total is the slot count (3) and sizes the array, so
    /// any new slot must come before Total.
    /// </summary>
    public enum E_SEL
    {
        Attack = 0,
        Char,
        Weapon,
        Total,
    }

    public UIGrid uiGridSkill;
    public UIGrid uiGridStat;
    public UILabel uiLabelDamage;
    public UILabel uiLabelHp;
    public UILabel uiLabelMoveSpeed;
    public Transform tmStat;
    public Transform tmSkill;
    public GameObject goWeapon;
    public GameObject goMoveSpeed;

    /// <summary>
    /// Character base speed already scaled by the weapon percentage; written only by the charID
    /// setter.
    /// </summary>
    private float m_fCharMovementSpeed;
    /// <summary>
    /// Weapon speed bonus as a percentage (the CSV value times 100), written by the weaponID setter
    /// and read by the charID setter; it stays 0 until a weapon has been set.
    /// </summary>
    private float m_fWeaponMovementSpeed;

    private SAUISkillItem[] m_uiSkillItem = new SAUISkillItem[(int)E_SEL.Total];

    /// <summary>
    /// Write-only: sets HP, the speed label and the character skill slot for the given character
    /// id, looked up at the user's stored level for that character.
    /// </summary>
    public int charID
    {
        set
        {
            var _character = GSingleton<SACSVManager>.Inst.character;
            var _characterLevel = GSingleton<SACSVManager>.Inst.characterLevel;
            var _charCSV = _character.GetData(value);
            var _charLevelInfo = _characterLevel.GetData(value, GSingletonMono<SAUserManager>.Inst.GetCharLevel(value, 1));

            uiLabelHp.text = _charLevelInfo.hp.value.ToString();

            // 무기 이동속도 곱해야한다
            m_fCharMovementSpeed = _charCSV.movementSpeed.value * (m_fWeaponMovementSpeed * 0.01f + 1.0f);
            // 그런데 차바이블럭 모드인경우 무기가 없다
            // 그래서 무기 이동속도 증가값만 출력해주지 말고, 아예 캐릭터 고유의 이동속도만 출력해주자
            var _mapData = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // Blackout maps show the raw CSV speed because the weapon row is hidden there; the
            // scaled value is still stored in the field above.
            if (_mapData.type.value == SACSVMap.E_TYPE.Blackout)
            {
                uiLabelMoveSpeed.text = _charCSV.movementSpeed.value.ToString();
            }
            else
            {
                // Example: base speed 5 with a 10% weapon bonus gives 5 × (10 × 0.01 + 1) = 5.5,
                // shown as "5.5(10%)".
                uiLabelMoveSpeed.text = string.Format("{0}({1}%)", m_fCharMovementSpeed.ToString("F1"), m_fWeaponMovementSpeed);
            }

            // Only the Char slot is filled here; the Attack and Weapon slots are filled by
            // weaponID.
            m_uiSkillItem[(int)E_SEL.Char].id = _charCSV.skillID.value;
        }
    }

    /// <summary>
    /// Write-only: does nothing while the Attack slot is inactive, and Show makes it inactive for
    /// Blackout maps, so the result depends on Show having run for the current map.
    /// </summary>
    public int weaponID
    {
        set
        {
            if (m_uiSkillItem[(int)E_SEL.Attack].gameObject.activeSelf)
            {
                var _weapon = GSingleton<SACSVManager>.Inst.weapon;
                var _weaponLevel = GSingleton<SACSVManager>.Inst.weaponLevel;
                var _skillLevel = GSingleton<SACSVManager>.Inst.skillLevel;
                var _weaponCSV = _weapon.GetData(value);
                var _weaponLevelInfo = _weaponLevel.GetData(value, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(value, 1));
                // The attack skill's level comes from the weapon level row's normal skill level,
                // not from the weapon level itself; only the first damage entry is shown.
                var _attackSkillLevel = _skillLevel.GetData(_weaponCSV.defaultAttackID.value, _weaponLevelInfo.normalSkillLevel.value);

                // 무기의 자체 이동속도는 퍼센트 기준이다. (charCSV와는 다름)
                uiLabelDamage.text = _attackSkillLevel.damage[0].value.ToString();
                // A CSV value of 0.1 becomes 10, meaning a 10% bonus.
                m_fWeaponMovementSpeed = _weaponCSV.movementSpeed.value * 100;
                uiLabelMoveSpeed.text = string.Format("{0}({1}%)", m_fCharMovementSpeed, m_fWeaponMovementSpeed);

                // Reassigning the current character reruns its setter, so the speed is recomputed
                // with the weapon percentage just stored and the label text written above is
                // replaced.
                charID = GSingletonMono<SAUserManager>.Inst.charID;

                m_uiSkillItem[(int)E_SEL.Attack].id = _weaponCSV.defaultAttackID.value;
                m_uiSkillItem[(int)E_SEL.Weapon].id = _weaponCSV.skillID.value;
            }
        }
    }

    /// <summary>
    /// Fills all three slots from the pool once; each item is parented under the skill grid with a
    /// reset local transform so that the grid controls where it is placed.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        for (var i = 0; i < (int)E_SEL.Total; i++)
        {
            m_uiSkillItem[i] = GSingletonMono<GUIManager>.Inst.GetPool<SAUISkillItem>(E_SHOW_TYPE.Default);
            m_uiSkillItem[i].tmCache.parent = uiGridSkill.transform;
            m_uiSkillItem[i].tmCache.localPosition = Vector3.zero;
            m_uiSkillItem[i].tmCache.localRotation = Quaternion.identity;
            m_uiSkillItem[i].tmCache.localScale = Vector3.one;
            m_uiSkillItem[i].isUI = true;
            m_uiSkillItem[i].Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        }
    }

    /// <summary>
    /// Returns false without touching the slots when the base class refuses the call; when hiding,
    /// nothing beyond the base call is done.
    /// </summary>
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            var _map = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // Map types not listed here leave the weapon row and the slot visibility as they were.
            switch (_map.type.value)
            {
                case SACSVMap.E_TYPE.Blackout:
                    {
                        // 차바이블럭 모드는 무기 표시할 필요 없다
                        goWeapon.SetActive(false);
                        m_uiSkillItem[(int)E_SEL.Attack].gameObject.SetActive(false);
                        m_uiSkillItem[(int)E_SEL.Char].gameObject.SetActive(true);
                        m_uiSkillItem[(int)E_SEL.Weapon].gameObject.SetActive(false);
                    }
                    break;

                case SACSVMap.E_TYPE.Antenna:
                case SACSVMap.E_TYPE.Practice:
                    {
                        // 무기 정보 표시
                        goWeapon.SetActive(true);

                        for (int i = 0; i < m_uiSkillItem.Length; i++)
                            m_uiSkillItem[i].gameObject.SetActive(true);
                    }
                    break;
            }

            // Repositioning comes after the visibility changes so that the grids lay out their
            // current set of active children.
            uiGridSkill.Reposition();
            uiGridStat.Reposition();
        }

        return true;
    }
}
