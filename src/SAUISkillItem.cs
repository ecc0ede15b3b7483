/*
 * Shows one skill slot and keeps its gauge and overlays in step with the local player's resources.
 * Assigning id loads the skill's CSV row and sets the icon, the type marker and the MP pips.
 * Assigning level then looks up level data using that row's id, so id must be set first. Each
 * frame, unless UI mode is on or no local player exists, Update takes one of two paths. A charge
 * skill eases its gauge toward sp divided by mp; any other skill shows an MP wait fill, then hides
 * the icon and plays a scale tween once MP is enough. Show runs Update right away when shown and
 * turns both textures back on when hidden.
 */
using UnityEngine;
using ZeroFormatter;

// 게임 스킬 표한 슬롯 UI 클래스
public class SAUISkillItem : GUIBase
{
    public UILabel              uiLabelName;
    public UITexture            uiTextureIcon;
    public UITexture            uiTextureCoolTime;
    public GameObject[]         goNeedMP;
    public UIProgressBar        uiProgressBarGauge;
    public GameObject           goTypeChar;
    public GameObject           goTypeAttack;
    public GameObject           goTypeWeapon;
    public TweenScale           tweenScaleComplete;
    public TweenAlpha           tweenAlphaComplete;
    public GameObject           goEffect;
    public UILocalize           uiLocalizeName;

    /// <summary>
    /// These three values are kept in GCryptValue wrappers and are touched only through the
    /// chargeLevel, costumeBuffID and costumeTarget properties below; nothing else in this class
    /// reads them.
    /// </summary>
    GCryptValue<int>                        m_cvChargeLevel;            // 차지 레벨
    GCryptValue<int>                        m_cvCostumeBuffID;          // 의상 버프 ID
    GCryptValue<SACSVSkill.E_TARGET>        m_cvCostumeTarget;          // 의상 버프 타겟

    /// <summary>
    /// State for easing the charge gauge: m_fRateBegin is the fill at the moment the target
    /// changed, m_fRateTarget is the last sp/mp ratio, and m_fRateTime is the elapsed time used as
    /// the clamped Lerp factor.
    /// </summary>
    float                                   m_fRateTime;
    float                                   m_fRateBegin;
    float                                   m_fRateTarget;
    /// <summary>
    /// Set while the slot is showing an MP wait fill; it decides whether regaining MP plays the
    /// scale tween from the start or snaps it to its end.
    /// </summary>
    bool                                    m_IsTweenComplete;
    /// <summary>
    /// Once true, Update returns at once, so the slot keeps whatever static look the isUI setter
    /// gave it.
    /// </summary>
    bool                                    m_IsUI;

    // [ Property ]

    // 스킬 정보
    public SACSVSkill.S_Data csv { get; private set; }

    // 스킬 레벨 정보
    public SACSVSkillLevel.S_Data csvLevel { get; private set; }

    // UI 콜라이더
    public Collider             colliderButton { get; set; }

    public int id
    {
        get { return csv.id.value; }
        set
        {
            // The row is loaded before the zero check, so id 0 still stores whatever GetData
            // returns for 0.
            csv = GSingleton<SACSVManager>.Inst.skill.GetData(value);

            // Id 0 clears both textures and hides all three type markers; the name key and the MP
            // pips are left as they were.
            if(value == 0)
            {
                uiTextureIcon.mainTexture       = null;
                uiTextureCoolTime.mainTexture   = null;
                goTypeChar.SetActive(false);
                goTypeAttack.SetActive(false);
                goTypeWeapon.SetActive(false);
            }
            else
            {
                // 차지 스킬
                if(csv.isCharSkill.value)
                {
                    goTypeChar.SetActive(true);
                    goTypeAttack.SetActive(false);
                    goTypeWeapon.SetActive(false);
                    // A charge slot starts with a full gauge on assignment; Update then eases it
                    // from the current fill toward the real ratio.
                    uiProgressBarGauge.value = 1.0f;
                }
                // 쿨타임 스킬
                else
                {
                    // 무기 스킬
                    if(0 < csv.mp.value)
                    {
                        goTypeChar.SetActive(false);
                        goTypeAttack.SetActive(false);
                        goTypeWeapon.SetActive(true);

                        // MP
                        for(int i = 0; i < goNeedMP.Length; ++i)
                            if(i < csv.mp.value)
                                goNeedMP[i].SetActive(true);
                            else
                                goNeedMP[i].SetActive(false);
                    }
                    // 일반 공격 스킬
                    else
                    {
                        goTypeChar.SetActive(false);
                        goTypeAttack.SetActive(true);
                        goTypeWeapon.SetActive(false);
                    }
                }

                uiTextureIcon.mainTexture = GResources.Load<Texture>(csv.icon.value);
                // The cool-time overlay uses the same texture as the icon, so its fillAmount
                // reveals the same image.
                uiTextureCoolTime.mainTexture = uiTextureIcon.mainTexture;

                uiLocalizeName.setKey = csv.name.value;
            }
        }
    }

    public int level
    {
        set
        {
            // The lookup uses the id already stored in csv, so this must be set after id.
            csvLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(csv.id.value, value);
        }
    }

    public int chargeLevel
    {
        get { return m_cvChargeLevel.value; }
        set { m_cvChargeLevel.value = value; }
    }

    public int costumeBuffID
    {
        get { return m_cvCostumeBuffID.value; }
        set { m_cvCostumeBuffID.value = value; }
    }

    public SACSVSkill.E_TARGET costumeTarget
    {
        get { return m_cvCostumeTarget.value; }
        set { m_cvCostumeTarget.value = value; }
    }

    public bool isUI
    {
        set
        {
            // Only a change does anything; setting it back to false just clears the flag and
            // restores none of the textures.
            if(m_IsUI != value)
            {
                m_IsUI = value;

                if(m_IsUI)
                {
                    if(csv.isCharSkill.value)
                    {
                        uiProgressBarGauge.value = 1f;
                        tweenAlphaComplete.enabled = true;
                    }

                    // With a full overlay shown and the icon hidden, the slot looks ready; for
                    // charge skills the alpha tween is started as well.
                    uiTextureCoolTime.fillAmount = 1.0f;
                    uiTextureCoolTime.gameObject.SetActive(true);
                    uiTextureIcon.gameObject.SetActive(false);
                }
            }
        }
    }

    // [ Function ]

    // 보여집니다
    public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide )
    {
        // If the base class refuses the show or hide, the slot is left untouched and false is
        // passed up.
        if(!base.Show(IsShow, ePopup, eType))
            return false;

        if(IsShow)
        {
            // Running Update here sets the fill at once instead of one frame later.
            Update();
        }
        else
        {
            // Hiding turns both textures back on, undoing any state the isUI setter or Update
            // left.
            uiTextureIcon.gameObject.SetActive(true);
            uiTextureCoolTime.gameObject.SetActive(true);
        }

        return true;
    }


    //-------------------------------------------------------------------------

    void Update ()
    {
        // UI 모드
        if(m_IsUI || null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
            return;

        // 차지 모드
        if(csv.isCharSkill.value)
        {
            float sp = GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.sp;
            float value;

            value = sp / csv.mp.value;

            // 현재 보간 진행 상황을 저장해야 하기 때문에 파라미터를 체크 합니다
            if(!Mathf.Approximately(m_fRateTarget, value))
            {
                // A new target restarts the ease from the current fill, so a change in the middle
                // of a transition does not jump.
                m_fRateTarget = value;
                m_fRateBegin = uiTextureCoolTime.fillAmount;

                // A drop to zero from a non-zero fill sets the time to 1, so the gauge empties in
                // one step. Any other change restarts at 0 and reaches the target once the summed
                // GDateTime.deltaTime reaches 1.
                if(!Mathf.Approximately(uiTextureCoolTime.fillAmount, 0f) && Mathf.Approximately(value, 0f))
                    m_fRateTime = 1.0f;
                else
                    m_fRateTime = 0f;
            }
            else
            {
                m_fRateTime += GDateTime.deltaTime;
            }

            // Example: begin 0.2, target 0.6 and time 0.5 give a fill of 0.4, which the progress
            // bar copies.
            uiTextureCoolTime.fillAmount = Mathf.Lerp(m_fRateBegin, value, Mathf.Clamp01(m_fRateTime));
            uiProgressBarGauge.value = uiTextureCoolTime.fillAmount;

            // 게이지가 가득 찾을 경우
            if(1f <= uiTextureCoolTime.fillAmount)
            {
                // The effect object's active flag works as a latch, so the switch to the full look
                // happens once and not every frame.
                if(!goEffect.activeSelf)
                {
                    uiTextureIcon.gameObject.SetActive(false);
                    tweenAlphaComplete.enabled = true;
                    goEffect.SetActive(true);
                }
            }
            else
            {
                // Leaving the full state undoes it once and restores the gauge foreground alpha,
                // which the alpha tween may have changed.
                if(goEffect.activeSelf)
                {
                    uiTextureIcon.gameObject.SetActive(true);
                    tweenAlphaComplete.enabled = false;
                    uiProgressBarGauge.foregroundWidget.alpha = 1.0f;
                    goEffect.SetActive(false);
                }
            }
        }
        // NonChar Skill 모드
        else
        {
            // MP가 부족한 경우 처리
            if(csv.mp.value > GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.mp)
            {
                // The fill shows the rate GetNeedMPTimeRate returns for this skill's cost; a
                // non-positive rate leaves the fill and the flag as they were.
                float timeRate = GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.GetNeedMPTimeRate(csv.mp.value);
                if(0f < timeRate)
                {
                    uiTextureCoolTime.fillAmount = timeRate;
                    
                    if(!uiTextureIcon.gameObject.activeSelf)
                    {
                        uiTextureIcon.gameObject.SetActive(true);
                        tweenScaleComplete.enabled = false;
                    }

                    // Records that a wait was shown, so the next switch to enough MP plays the
                    // scale tween.
                    m_IsTweenComplete = true;
                }
            }

            // MP가 모자랐다가 충분한 경우
            else if(uiTextureIcon.gameObject.activeSelf)
            {
                // An active icon means the slot was last in the waiting state; enough MP now fills
                // the overlay and hides the icon, and this runs once because the icon stays hidden
                // afterwards.
                uiTextureCoolTime.fillAmount = 1f;
                uiTextureIcon.gameObject.SetActive(false);

                if(m_IsTweenComplete)
                {
                    // After a real wait the scale tween plays from its start; otherwise it is
                    // sampled at its end and switched off, so nothing animates.
                    tweenScaleComplete.ResetToBeginning();
                    tweenScaleComplete.PlayForward();
                    m_IsTweenComplete = false;
                }
                else
                {
                    tweenScaleComplete.Sample(1, true);
                    tweenScaleComplete.enabled = false;
                }
            }
        }
    }

    public void OnEndTweenScaleComplete()
    {
        // Called when the scale tween ends; it resets this slot's scale to one, whatever the tween
        // left.
        tmCache.localScale = Vector3.one;
    }
}
