/*
 * Shows the player's profile popup: name, win counts, level, experience bar and per-level bonuses.
 * It animates a level-up when expInc was set to a gain that crossed a level. The expInc setter
 * compares the levels before and after the gain and starts a value animation for each bonus that
 * rose. If the level changed, it also starts an experience animation that reports through
 * OnValueAniExpCB. Show then reads isLevelUp to add the level-up text effect and starts the labels
 * at the old experience. Hiding returns the pooled effect, stops the looping sound and resets
 * expInc to zero.
 */
using UnityEngine;

public class SAUIUserInfo : GUIBase
{
    public GameObject           goLevelUp;
    
    public Transform            tmText;
    public UILabel              uiLabelNickName;
    public UILabel              uiLabelLevel;
    public UIProgressBar        uiProgressBarExp;
    public UILabel              uiLabelExp;
    public UILabel              uiLabelTeamWinCount;
    public UILabel              uiLabelAvgRank;
    public UILabel              uiLabelWinPoint;
    public UILabel              uiLabelBoxRewardChar;
    public UILabel              uiLabelBoxRewardWeapon;
    public UILabel              uiLabelAntennaHP;
    public UILabel              uiLabelDefenceAttack;
    public UILabel              uiLabelDefenceHP;
    public UILabel              uiLabelCannonAttack;
    public UISprite             uiSpriteLightChar;
    public UISprite             uiSpriteLightWeapon;
    public UISprite             uiSpriteLightAntennaHP;
    public UISprite             uiSpriteLightDefenceAttack;
    public UISprite             uiSpriteLightDefenceHP;
    public UISprite             uiSpriteLightCannonAttack;
    public GUIValueAnimation    uiValueAniChar;
    public GUIValueAnimation    uiValueAniWeapon;
    public GUIValueAnimation    uiValueAniAntennaHP;
    public GUIValueAnimation    uiValueAniDefenceAttack;
    public GUIValueAnimation    uiValueAniDefenceHP;
    public GUIValueAnimation    uiValueAniCannonAttack;
    public GUIValueAnimation	uiValueAniUserExp;
    public Transform            tmAnchor;
    
    /// <summary>
    /// Looping experience-gain sound, held so it can be stopped when the animation reaches its
    /// target or the popup closes.
    /// </summary>
    private GSound              m_sound;
    private GCryptValue<int>    m_cvExpInc;
    /// <summary>
    /// Pooled level-up text effect; created at most once per showing and returned to the pool on
    /// hide.
    /// </summary>
    private GameObject            m_goText          = null;
    
    public int               exp
    {
        set
        {
            // Example: if the level found has totalExp 1000 and needExp 500, a value of 1200 shows
            // "200 / 500" and fills the bar to 0.4.
            int						nLevel		= GSingleton<SACSVManager>.Inst.userLevel.GetLevel(value);
            SACSVUserLevel.S_Data	data		= GSingleton<SACSVManager>.Inst.userLevel.GetData(nLevel);
            int						nCurExp		= value -data.totalExp.value;
            
            this.uiLabelLevel.text          = string.Format("Lv.{0}", nLevel);
            
            // At or above the table's maxLevel, the bar is full and the label shows text instead
            // of numbers.
            if(GSingleton<SACSVManager>.Inst.userLevel.maxLevel <= nLevel)
            {
                this.uiLabelExp.text            = Localization.Get("TEXT_MAX_LEVEL");
            
                this.uiProgressBarExp.value     = 1.0f;
            }
            else
            {
                this.uiLabelExp.text            = string.Format("{0:N0} / {1:N0}", nCurExp, data.needExp.value);
            
                this.uiProgressBarExp.value     = ((float)nCurExp/ (float)data.needExp.value);
            }
        }
    }
    
    public int               expInc
    {
        get
        {
            return	m_cvExpInc.value;
        }
        
        set
        {
            // Works backwards from the player's current total: nExp is the total before the gain.
            // The old level comes from that total and the new level from the current one.
            int						nExp		= GSingletonMono<SAUserManager>.Inst.exp -value;
            int						nLevelOld	= GSingleton<SACSVManager>.Inst.userLevel.GetLevel(GSingletonMono<SAUserManager>.Inst.exp -value);
            int						nLevelNext	= GSingleton<SACSVManager>.Inst.userLevel.GetLevel(GSingletonMono<SAUserManager>.Inst.exp);
            SACSVUserLevel.S_Data	dataOld		= GSingleton<SACSVManager>.Inst.userLevel.GetData(nLevelOld);
            SACSVUserLevel.S_Data	dataNext	= GSingleton<SACSVManager>.Inst.userLevel.GetData(nLevelNext);
            
            // Each bonus animates from the old level's value to the new one only if it rose.
            // Otherwise its animation and highlight are switched off.
            this._SetLevelUpStatus(dataOld.boxCharInc.value, dataNext.boxCharInc.value, this.uiValueAniChar, this.uiSpriteLightChar);
            this._SetLevelUpStatus(dataOld.boxWeaponInc.value, dataNext.boxWeaponInc.value, this.uiValueAniWeapon, this.uiSpriteLightWeapon);
            this._SetLevelUpStatus(dataOld.towerHPInc.value, dataNext.towerHPInc.value, this.uiValueAniAntennaHP, this.uiSpriteLightAntennaHP);
            this._SetLevelUpStatus(dataOld.defenceAtkInc.value, dataNext.defenceAtkInc.value, this.uiValueAniDefenceAttack, this.uiSpriteLightDefenceAttack);
            this._SetLevelUpStatus(dataOld.defenceHPInc.value, dataNext.defenceHPInc.value, this.uiValueAniDefenceHP, this.uiSpriteLightDefenceHP);
            this._SetLevelUpStatus(dataOld.cannonAtkInc.value, dataNext.cannonAtkInc.value, this.uiValueAniCannonAttack, this.uiSpriteLightCannonAttack);
            
            // The experience animation runs from the pre-gain total up to the current total (nExp
            // + value), starting with the old level's bar segment. OnValueAniExpCB moves the
            // segment on as each level is passed. A gain that stays within one level disables this
            // animation instead.
            if(nLevelOld < nLevelNext)
            {
                this.uiValueAniUserExp.value            = nExp;
                
                this.uiValueAniUserExp.progressBarTotal = dataOld.needExp.value;
                this.uiValueAniUserExp.progressBarStart = dataOld.totalExp.value;
                this.uiValueAniUserExp.valueStart       = dataOld.totalExp.value; 
                this.uiValueAniUserExp.callbackChanged  = this.OnValueAniExpCB;
                
                this.uiValueAniUserExp.target           = nExp + value;
                
                this.uiValueAniUserExp.enabled          = true;             
            }
            else
            {
                 this.uiValueAniUserExp.enabled         = false;
            }
            
            // Stored after the animations are set up; Show reads it back to start the labels at
            // the pre-gain experience.
            this.m_cvExpInc.value   = value;
        }
    }
    
    /// <summary>
    /// True while the experience animation is enabled. It stays true until expInc is set to a gain
    /// that does not change the level, such as zero.
    /// </summary>
    public bool    isLevelUp
    {
        get
        {
            return this.uiValueAniUserExp.enabled;
        }
    }
    
	public override void Awake()
	{
		base.Awake();
        
        this._FitPosition();
        
        // Positions are reapplied on every screen resize.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize      += this._FitPosition;
	}
    
    public override bool    Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
        if(false == base.Show(IsShow, ePopup, eType))
		{
			return	false;
		}
        
        // Registers this popup with the screen fade so the screen dims behind it while it is
        // shown.
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        
        GSingletonMono<SAUIManager>.Inst.Show<SAUIUserInfo>(this, IsShow, ePopup);

        GSingletonMono<GAdmobManager>.Inst.ShowBanner(IsShow);
        
        if(true == IsShow)
		{
            this.uiLabelNickName.text       = GSingletonMono<SAUserManager>.Inst.nickName;
            
            this.uiLabelTeamWinCount.text   = string.Format(Localization.Get("TEXT_USER_INFO_3VS3_WIN_POINT"), GSingletonMono<SAUserManager>.Inst.winCount);
            
            this.uiLabelAvgRank.text        = string.Format(Localization.Get("TEXT_USER_INFO_BLACKOUT_RANK_POINT"), GSingletonMono<SAUserManager>.Inst.avgRank);
            
            this.uiLabelWinPoint.text       = string.Format("{0}", GSingletonMono<SAUserManager>.Inst.winPoint);
            
            // The level-up banner appears only when a level was gained.
            this.goLevelUp.SetActive(this.isLevelUp);
            
            if(true == this.isLevelUp)
            {
                // An effect still held from an earlier show is reused rather than fetched again.
                if(null == this.m_goText)
                {
                    // The pool result is stored even when it is null. Its transform is reset and
                    // its layer matched to tmText only when the pool returned an object.
                    if(null != (this.m_goText = GSingletonMono<SAPlayManager>.Inst.pool.Add("Effect/Prefabs/UI_Text/text_user_levelup", true, this.tmText)))
                    {
                        Transform tm    = this.m_goText.transform;
                        tm.localPosition= Vector3.zero;
                        tm.localRotation= Quaternion.identity;
                        tm.localScale   = Vector3.one;
                        
                        GLayer.SetLayer(this.m_goText, this.tmText.gameObject.layer);
                    }
                }
            }
            
            if(true == this.uiValueAniUserExp.enabled)
            {
                GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LEVEL_UP_TEXT_POP), false);
                // Labels start at the pre-gain total; the animation callback then advances them.
                this.exp        = GSingletonMono<SAUserManager>.Inst.exp -this.expInc;
            }
            else
            {
                this.exp        = GSingletonMono<SAUserManager>.Inst.exp;
                // A zero gain turns off any bonus animations and highlights left from an earlier
                // setting.
                this.expInc     = 0;
            }
            
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false);
            
            // The bonus labels always show the current level's values, whatever the animations are
            // displaying.
            this._UpdateStatus(GSingleton<SACSVManager>.Inst.userLevel.GetLevel(GSingletonMono<SAUserManager>.Inst.exp));
            
            SAActon.Log(SAActon.E_TYPE.UserInfo, 0, 0);
        }
        else
        {
            if(null != this.m_goText)
            {
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(this.m_goText, GSingletonMono<SAPlayManager>.Inst.tmCache);
                this.m_goText   = null;
            }
            
			// Setting zero disables the experience animation, so the next Show does not replay the
			// level-up.
			this.expInc			= 0;
            this._ReleaseSound();
        }
        
        return	true;
    }
    
    private void    _ReleaseSound()
    {
        if(null != this.m_sound)
        {
            // Cleared after removal so the next animation starts a fresh loop.
            GSingletonMono<GSoundManager>.Inst.Remove(this.m_sound);
            this.m_sound    = null;
        }
    }
    
    public void OnClickClose()
    {
        this.Show(false, E_POPUP_TYPE.Total);
        
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false);
    }
    
    void    _SetLevelUpStatus(int now, int next, GUIValueAnimation uiValueAni, UISprite uiSpriteLight)
    {
        // Only an increase animates; equal or lower values switch both the animation and its
        // highlight off.
        if(now < next)
        {
            uiValueAni.value	= now;
            uiValueAni.target	= next;
            uiValueAni.enabled	= true;
            uiSpriteLight.gameObject.SetActive(true);
        }
        else
        {
            uiValueAni.enabled	= false;
            uiSpriteLight.gameObject.SetActive(false);
        }
    }
    
    void    _UpdateStatus(int level)
    {
        SACSVUserLevel.S_Data    data    = GSingleton<SACSVManager>.Inst.userLevel.GetData(level);
        
        // Each bonus is shown with a leading plus, for example "+3".
        this.uiLabelBoxRewardChar.text      = string.Format("+{0}", data.boxCharInc.value);
        this.uiLabelBoxRewardWeapon.text    = string.Format("+{0}", data.boxWeaponInc.value);
        this.uiLabelAntennaHP.text          = string.Format("+{0}", data.towerHPInc.value);
        this.uiLabelDefenceAttack.text      = string.Format("+{0}", data.defenceAtkInc.value);
        this.uiLabelDefenceHP.text          = string.Format("+{0}", data.defenceHPInc.value);
        this.uiLabelCannonAttack.text       = string.Format("+{0}", data.cannonAtkInc.value);
    }
    
    void    _FitPosition()
    {
        switch(SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._18x9:      break;
            case SAUIFitManager.E_RATIO._16x9:      break;
            case SAUIFitManager.E_RATIO._16x10:     break; 
            case SAUIFitManager.E_RATIO._4x3:       break;
            case SAUIFitManager.E_RATIO._IPhoneX:   break;
        }
        
        // Fixed offsets: the anchor sits 43 units up and the level-up banner 43 units down. They
        // are reapplied on each resize.
        this.tmAnchor.localPosition                 = new Vector3(0.0f, 43.0f, 0.0f);
        this.goLevelUp.transform.localPosition      = new Vector3(0.0f, -43.0f, 0.0f);
    }
    
    void    OnValueAniExpCB(float value)
    {
        // When the animated total reaches progressBarTotal, the bar switches to the segment of the
        // level that total falls in. The level and experience labels are then rewritten through
        // exp.
        if(this.uiValueAniUserExp.progressBarTotal <= value)
        {
            int						nValue		= (int)value;
            int						nLevel		= GSingleton<SACSVManager>.Inst.userLevel.GetLevel(nValue);
            SACSVUserLevel.S_Data	data		= GSingleton<SACSVManager>.Inst.userLevel.GetData(nLevel);
            
            this.uiValueAniUserExp.progressBarTotal = data.needExp.value;
            this.uiValueAniUserExp.progressBarStart = data.totalExp.value;
            this.uiValueAniUserExp.valueStart       = data.totalExp.value;
            
            this.exp    = nValue;
        }
        
        // The looping gain sound starts once while the value is still moving and is released when
        // the value reaches the target within float tolerance.
        if(Mathf.Approximately(this.uiValueAniUserExp.target, value))
        {
            this._ReleaseSound();
        }
        else
        {
            if(null == this.m_sound)
            {
                this.m_sound	= GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.USER_LEVEL_EXP_UP), true);
            }
        }
    }
}
