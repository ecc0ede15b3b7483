/// <summary>
/// Runs the in-match touch controls. Each frame, Update turns the movement pad into a
/// camera-relative move direction, advances any skill charge, and picks an aim direction, either
/// from the target found by the OnSearchTarget coroutine or from the held skill pad. OnPressSkill
/// and OnUnpressSkill start, retry, charge or fire skills. Firing runs in the OnUsedSkill
/// coroutine, whose handle m_coroutineSkill blocks new presses, releases and movement until it
/// ends. _UpdateSkillItem keeps the three pooled skill buttons in step with the player's skill
/// slot, and Show tears the coroutines, retry invoke and items down on hide.
/// </summary>
public class SAUIPlayInput : GUIBase
{
	/// <summary>
	/// Unit vector from the player to the auto-target. It is zero when there is no target, and
	/// Update leaves it unchanged while a skill pad is held.
	/// </summary>
	public UnityEngine.Vector3 dirAutoTarget { get; set; }
	/// <summary>
	/// The skill pad currently held for aiming, or null when none is held.
	/// </summary>
	public SAUIPlayDPad uiPlayDPadSelect { get { return m_uiPlayDPadSelect; } }
	public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup,
	                          GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
	{
		// When the base class refuses the show change, no state here is touched.
		if (false == base.Show(IsShow, ePopup, eType))
			return false;
			
		if (IsShow)
		{
			_ShowButtonCancel(false);
			m_tmPressedButton = null;
			m_uiUseSkillItem = null;
			m_eUIInput = SACSVSkill.E_UI_INPUT.None;
			m_vMoveDir = UnityEngine.Vector3.zero;
			m_vAttackDir = UnityEngine.Vector3.zero;
			m_uiPlayDPadSelect = null;
			m_tmActionReserve = null;
			m_fGaugeTime = 0f;
			m_IsAutoTarget = false;
			
			// Zeroing the cached IDs makes the next _UpdateSkillItem see a change and fetch fresh
			// attack and weapon items, unless the slot's own ID is also 0.
			m_cvAttackID.value = 0;
			m_cvWeaponID.value = 0;
			
			// _UpdateSkillItem may call CancelSkill here; with m_tmPressedButton already null,
			// that call returns at once.
			_UpdateSkillItem();
			_ResetGaugeTime();
			_EnabledActionButton(null, true);
			
			dirAutoTarget = UnityEngine.Vector3.zero;
			// A search starts only if none is running; the coroutine clears its own handle once
			// isShow turns false.
			if (null == m_coroutineSearchTarget)
				m_coroutineSearchTarget = StartCoroutine(this.OnSearchTarget());
		}
		else
		{
			// Pooled skill items are hidden, and coroutines and the reserve invoke are stopped, so
			// nothing fires while hidden. The panel is already inactive here, so the items are looked
			// up with inactive ones included; else they stay in use and the next match's buttons keep them.
			for (int i = 0; i < tmSkillButton.Length; ++i)
			{
				SAUISkillItem uiSkillItem = tmSkillButton[i].GetComponentInChildren<SAUISkillItem>(true);
				if (null != uiSkillItem)
					uiSkillItem.Show(false
					                 ,GUIBase.E_POPUP_TYPE.Total
					                 ,GUIBase.E_SHOW_TYPE.Hide);
			}
			
			if (null != m_coroutineSkill)
			{
				StopCoroutine(m_coroutineSkill);
				m_coroutineSkill = null;
			}
			
			if (null != m_tmActionReserve)
			{
				CancelInvoke("_OnInvokeActionReserve");
				m_tmActionReserve = null;
			}
			
			// Clearing these references makes _UpdateSkillItem fetch new items on the next show,
			// which matters most for the character item because it is fetched only while null.
			m_uiSkillItemAttack = null;
			m_uiSkillItemWeapon = null;
			m_uiSkillItemChar = null;
			
			// Each tween is stopped and its widget forced active and fully opaque, so the buttons
			// start visible whatever state a fade left them in.
			tweenAttack.enabled = false;
			tweenAttack.gameObject.SetActive(true);
			tweenAttack.GetComponent<UIWidget>().alpha = 1f;
			
			tweenChar.enabled = false;
			tweenChar.gameObject.SetActive(true);
			tweenChar.GetComponent<UIWidget>().alpha = 1f;
			
			tweenWeapon.enabled = false;
			tweenWeapon.gameObject.SetActive(true);
			tweenWeapon.GetComponent<UIWidget>().alpha = 1f;
			
			tweenDir.enabled = false;
			tweenDir.gameObject.SetActive(true);
			tweenDir.GetComponent<UIWidget>().alpha = 1f;
			
			if (null != m_coroutineSearchTarget)
			{
				StopCoroutine(m_coroutineSearchTarget);
				m_coroutineSearchTarget = null;
			}
		}
		
		return true;
	}
	
	public override void Awake()
	{
		base.Awake();
		
		_FitPosition();
		// The layout is re-fitted whenever the fit manager reports a resize.
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += this._FitPosition;
		
		// Colliders are gathered in the same order as tmSkillButton; _EnabledActionButton later
		// matches them against a button by transform.
		for (int i = 0; i < tmSkillButton.Length; ++i)
		{
			m_listDPadAction.Add(tmSkillButton[i].GetComponent<UnityEngine.Collider>());
		}
	}
	
	void Update()
	{
		// The whole frame is skipped until both a local player and a camera exist.
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer || null == SACamera.Inst)
			return;
			
		_UpdateSkillItem();
		
		UnityEngine.Vector2 dir = uiPlayDPadDir.dir;
		// Pad x maps to the camera's x axis and pad y to its y axis, so pad (1,0) moves along
		// SACamera.xAxis. Normalizing leaves a zero vector at zero.
		m_vMoveDir = SACamera.Inst.xAxis * dir.x + SACamera.Inst.yAxis * dir.y;
		m_vMoveDir.Normalize();
		
		// 차징, 스킬 사용중, 감정표현 중에는 움직임  reset
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.buff.Has
		        (SACSVBuff.E_TYPE.InvDir))
		{
			// The InvDir buff mirrors movement on the ground plane and leaves y alone.
			m_vMoveDir.x = -m_vMoveDir.x;
			m_vMoveDir.z = -m_vMoveDir.z;
		}
		
		// The player moves only when no charging item blocks it, no skill coroutine runs and no
		// emotion plays; in every other case it is stopped with a zero vector.
		if ((null == m_uiUseSkillItem || m_uiUseSkillItem.csv.enableMovingReady.value)
		        && null == m_coroutineSkill
		        && !GSingletonMono<SAPlayManager>.Inst.myPlayer.playEmotion)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SetMoving(m_vMoveDir);
		}
		else
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SetMoving
			        (UnityEngine.Vector3.zero);
		}
		
		// 공격 대기척 상태에서 죽을 경우 reset
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.hp == 0)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.ResetUI(false, true);
		}
		
		// 차징 안하는 스킬의 경우 가이드라인 강제로 reset
		if (!m_IsUsePressDownSkill
		        && null != GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillID = 0;
		}
		
		// 스킬 버튼 누르고 있는 지속 상태
		if (null != m_uiUseSkillItem && null == m_coroutineSkill
		        && m_uiUseSkillItem.csv.pressSkillID.value != 0)
		{
			// Gauge time grows only while the skill reports ready, so an unready skill holds the
			// gauge still. For example, pressSkillTime 2 with 1 second held gives amount 0.5.
			if (m_fGaugeTime < m_uiUseSkillItem.csv.pressSkillTime.value)
			{
				// 스킬 사용 가능 상태체크 (명령어 사용중, MP 체크 등)
				if (true == GSingletonMono<SAPlayManager>.Inst.myPlayer
				        .IsSkillReady(m_uiUseSkillItem.csv.id.value, false))
				{
					m_fGaugeTime += GDateTime.smoothDeltaTime;
					GSingletonMono<SAPlayManager>.Inst.myPlayer.uiGauge.amount =
					    UnityEngine.Mathf.Clamp01
					        (m_fGaugeTime / m_uiUseSkillItem.csv.pressSkillTime.value);
					        
					// 차징 완료
					if (m_uiUseSkillItem.csv.pressSkillTime.value <= m_fGaugeTime)
					{
						// When the gauge fills, the guide switches to the charged skill's data,
						// looked up by pressSkillID. Setting m_IsAutoTarget re-seeds a resting pad
						// toward the target on the next frame.
						SACSVSkill.S_Data cvSkill = GSingleton<SACSVManager>.Inst
						                            .skill.GetData(m_uiUseSkillItem
						                                    .csv.pressSkillID.value);
						GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot
						.SetUIType(cvSkill, m_uiUseSkillItem.csvLevel
						           , GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar
						           .size.value, 0.5f);
						m_IsAutoTarget = true;
						
						_ShowButtonCancel(true);
					}
				}
			}
			
			// m_cvGaugeCheckHP is the HP captured by _ResetGaugeTime. Only a drop below it aborts
			// the charge, releasing the pad and re-enabling the buttons; a rise is ignored.
			if (m_cvGaugeCheckHP.value != GSingletonMono<SAPlayManager>.Inst
			        .myPlayer.hp)
				// 차징중 피격시
				if (m_cvGaugeCheckHP.value > GSingletonMono<SAPlayManager>.Inst
				        .myPlayer.hp)
				{
					_ResetGaugeTime();
					_ResetUI();
					_EnabledActionButton(m_tmPressedButton, true);
					
					if (null != m_uiPlayDPadSelect)
					{
						m_uiPlayDPadSelect.OnPress(false);
						m_uiPlayDPadSelect = null;
					}
					
					m_tmPressedButton = null;
					m_uiUseSkillItem = null;
				}
		}
		
		// 누를때는 자동 설정 조준, 개입하면 수동
		if (null == m_uiPlayDPadSelect)
		{
			// With no pad held, the aim follows the auto-target, so a quick tap fires at it.
			// Without a target, m_vAttackDir keeps its last value.
			dirAutoTarget = UnityEngine.Vector3.zero;
			if (null != m_objAutoTarget)
			{
				dirAutoTarget = (m_objAutoTarget.tmCache.position
				                 - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position).normalized;
				m_vAttackDir = dirAutoTarget;
			}
		}
		else
		{
			dir = m_uiPlayDPadSelect.dir;
			// On a held pad that has not moved, the pad is seeded once from the auto-target.
			// posRate is the world offset divided by the slot's max distance, so a target 3 units
			// along x with maxDistance 6 gives posRate.x 0.5. dir is the screen-space offset.
			// Clearing m_IsAutoTarget afterwards lets later frames follow the pad.
			if (0.0001f > dir.sqrMagnitude && m_IsAutoTarget)
			{
				if (null != m_objAutoTarget)
				{
					UnityEngine.Vector3 d = (m_objAutoTarget.tmCache.position
					                         - GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position);
					UnityEngine.Vector3 p = UnityEngine.Vector3.zero;
					p.x = d.x / GSingletonMono<SAPlayManager>.Inst.myPlayer
					    .skillSlot.maxDistance;
					p.z = d.z / GSingletonMono<SAPlayManager>.Inst.myPlayer
					    .skillSlot.maxDistance;
					m_uiPlayDPadSelect.posRate = p;
					m_uiPlayDPadSelect.dir =
					    UnityEngine.Camera.main.WorldToScreenPoint
					        (m_objAutoTarget.tmCache.position) -
					    UnityEngine.Camera.main.WorldToScreenPoint
					        (GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position);
					dir = m_uiPlayDPadSelect.dir;
				}
				
				m_IsAutoTarget = false;
			}
			
			m_vAttackDir = SACamera.Inst.xAxis * dir.x + SACamera.Inst.yAxis *
			               dir.y;
			// A pad at rest gives a zero vector, so the player's facing is used as the aim.
			if (0.0001f >= m_vAttackDir.sqrMagnitude)
			{
				m_vAttackDir = GSingletonMono<SAPlayManager>.Inst.myPlayer
				               .tmCache.forward;
			}
			else
			{
				m_vAttackDir.Normalize();
			}
			
			// While the pad is held, the slot receives the input mode, aim and pad position every
			// frame.
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.UpdateInput
			(m_eUIInput, m_vAttackDir, m_uiPlayDPadSelect.posRate);
			
			// pressSkillID is nonzero only after a press-down skill was sent from OnPressSkill.
			// While the skill disallows moving use, the sync object is turned to the aim.
			if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer
			        .objSync && 0 != GSingletonMono<SAPlayManager>.Inst.myPlayer
			        .skill.pressSkillID)
			{
				SACSVSkill.S_Data cvSkill = GSingleton<SACSVManager>.Inst.skill
				                            .GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer
				                                     .skill.pressSkillID);
				                                     
				if (!cvSkill.enableMovingUse.value)
				{
					// 다른 유저들은 계속 자신쪽을 보고 있어 돌리도록 함
					GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.rotation
					    = UnityEngine.Quaternion.LookRotation(m_vAttackDir
					            , UnityEngine.Vector3.up);
					GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.ResetPos();
				}
			}
		}
	}

	private void _FitPosition()
	{
		// The pivot offset and touch box are chosen per screen ratio; any unlisted ratio uses the
		// default layout.
		switch (SAUIFitManager.ratio)
		{
		// 16:10
		case SAUIFitManager.E_RATIO._16x10:
			tmPivot.localPosition = UnityEngine.Vector3.zero;
			boxColliderTouch.center = new UnityEngine.Vector3(0f, 38f, 0f);
			boxColliderTouch.size = new UnityEngine.Vector3(600f, 800f, 0f);
			break;

		//4:3
		case SAUIFitManager.E_RATIO._4x3:
			tmPivot.localPosition = UnityEngine.Vector3.zero;
			boxColliderTouch.center = new UnityEngine.Vector3(0f, 117f, 0f);
			boxColliderTouch.size = new UnityEngine.Vector3(600f, 950f, 0f);
			break;

		// iPhone X
		case SAUIFitManager.E_RATIO._IPhoneX:
			tmPivot.localPosition = new UnityEngine.Vector3(-20f, -10f, 0f);
			boxColliderTouch.center = UnityEngine.Vector3.zero;
			boxColliderTouch.size = new UnityEngine.Vector3(600f, 720f, 0f);
			break;

		default:
			tmPivot.localPosition = UnityEngine.Vector3.zero;
			boxColliderTouch.center = UnityEngine.Vector3.zero;
			boxColliderTouch.size = new UnityEngine.Vector3(600f, 720f, 0f);
			break;
		}
	}

	public void OnPressSkillReset(int skillID)
	{
		// The player's skill component calls this back, as registered in _UpdateSkillItem. It
		// releases the held button through the normal release path and then drops the pad.
		GSingletonMono<SAPlayManager>.Inst.myPlayer.OnPressSkillReset(skillID);
		if (null != m_tmPressedButton)
			OnUnpressSkill(m_tmPressedButton);
		m_uiPlayDPadSelect = null;
	}
	
	private System.Collections.IEnumerator OnSearchTarget()
	{
		// One WaitForSeconds instance is reused for every 0.05 second poll.
		UnityEngine.WaitForSeconds delay = new UnityEngine.WaitForSeconds(0.05f);
		while (isShow)
		{
			// While a skill pad is held, the previous target is kept so the aim does not jump
			// mid-press.
			if (null == m_uiPlayDPadSelect && null != GSingletonMono
			        <SAPlayManager>.Inst.myPlayer)
			{
				m_objAutoTarget = null;
				if (GSingletonMono<SAUserManager>.Inst.autoTarget)
				{
					// Blackout maps pass true for the final search flag; every other map type
					// passes false.
					bool includeWhitePlayer = SACSVMap.E_TYPE
					                          .Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value ? true
					                          : false;
					// The search covers the full 360 degrees, out to the skill slot's max
					// distance, for enemies relative to the player's team.
					GList<SAObject> targetList = GSingletonMono<SAPlayManager>.Inst
					                             .SearchIndexList(GSingletonMono<SAPlayManager>.Inst.myPlayer
					                                              , 360f, GSingletonMono<SAPlayManager>.Inst.myPlayer
					                                              .skillSlot.maxDistance, 0f
					                                              , GSingletonMono<SAPlayManager>.Inst.myPlayer.team
					                                              , SACSVSkill.E_TARGET.Enemy, true, includeWhitePlayer);
					if (null != targetList)
					{
						// The list is walked backwards so RemoveAt never shifts an entry still to
						// be checked. Fully transparent targets are dropped, as are hidden ones
						// unless their buff has isChangeChar set.
						for (int i = targetList.Count; 0 < i; )
						{
							SAObject objTarget = targetList[--i];
							if (UnityEngine.Mathf.Approximately(objTarget.alpha, 0f)
							        || !objTarget.setVisible && !objTarget.buff
							        .isChangeChar)
							{
								targetList.RemoveAt(i);
							}
						}
						
						// With the Enemy preference, the preferred type is Player, or Practice on
						// practice maps. When there are two or more entries and slot 0 is another
						// type, the first entry of the preferred type is copied into slot 0.
						if (GSingletonMono<SAUserManager>.Inst.autoTargetType
						        == SAUserManager.E_AUTO_TARGET.Enemy)
						{
							SAObject.E_OBJECT useObj_type = SAObject.E_OBJECT.Player;
							
							if (SACSVMap.E_TYPE.Practice == GSingletonMono
							        <SAPlayManager>.Inst.csvMap.type.value)
							{
								useObj_type = SAObject.E_OBJECT.Practice;
							}
							if ((2 <= targetList.Count) && (useObj_type !=
							                                targetList[0].type))
							{
								// 업장할 객체 찾아서 첫번째와 바꿔 준다.
								for (int i = 0, max = targetList.Count; i < max;
								        ++i)
								{
									if (useObj_type == targetList[i].type)
									{
										targetList[0] = targetList[i];
										break;
									}
								}
							}
						}
						
						// The first remaining entry becomes the target; an empty list leaves the
						// target null.
						if (0 < targetList.Count)
							m_objAutoTarget = targetList[0];
					}
				}
			}
			
			yield return delay;
		}
		
		// Clearing the handle lets Show start a fresh search next time.
		m_coroutineSearchTarget = null;
	}

	public void CancelSkill()
	{
		// The flag makes OnUnpressSkill take its abort branch instead of firing, and it is cleared
		// straight after. With no pressed button, the call returns without effect.
		m_IsCancelSkill = true;
		OnUnpressSkill(m_tmPressedButton);
		m_IsCancelSkill = false;
	}
	
	public void ResetWeaponSkillID()
	{
		// After clearing, _HasSkill accepts only the character skill until _UpdateSkillItem sees
		// an ID change and refills the list.
		m_listWeaponSkillID.Clear();
	}
	
	/// <summary>
	/// These values index tmSkillButton, and through it the matching pad and collider, for the
	/// three skill slots; Total is their count.
	/// </summary>
	public enum E_SKILL_BUTTON
	{
		Attack = 0,
		Weapon,
		Char,
		Total,
	}
	
	public UISprite uiSpriteDir;
	public UnityEngine.GameObject goCancel;
	public UnityEngine.Transform tmPivot;
	public UnityEngine.BoxCollider boxColliderTouch;
	
	public TweenAlpha tweenAttack;
	public TweenAlpha tweenChar;
	public TweenAlpha tweenWeapon;
	public TweenAlpha tweenDir;
	
	public SAUIPlayDPad uiPlayDPadDir;
	public SAUIPlayDPad uiPlayDPadAttack;
	public SAUIPlayDPad uiPlayDPadWeapon;
	public SAUIPlayDPad uiPlayDPadChar;
	/// <summary>
	/// Each button must carry a Collider and an SAUIPlayDPad, and it receives its pooled
	/// SAUISkillItem as a child.
	/// </summary>
	public UnityEngine.Transform[] tmSkillButton;
	
	System.Collections.Generic.List<UnityEngine.Collider> m_listDPadAction =
	    new
	System.Collections.Generic.List<UnityEngine.Collider>();

	/// <summary>
	/// The skill IDs _HasSkill treats as owned, besides the character skill: the attack ID, the
	/// attack's pressSkillID and the weapon skill ID.
	/// </summary>
	System.Collections.Generic.List<int> m_listWeaponSkillID = new System
	        .Collections.Generic.List<int>();
	UnityEngine.Vector3 m_vMoveDir = UnityEngine.Vector3.zero;
	UnityEngine.Vector3 m_vAttackDir = UnityEngine.Vector3.zero;
	SAObject m_objAutoTarget = null;
	/// <summary>
	/// The button currently held. OnUnpressSkill ignores releases from any other button.
	/// </summary>
	UnityEngine.Transform m_tmPressedButton = null;
	/// <summary>
	/// Set only for charging presses. Update advances the gauge for it, and OnUnpressSkill fires or
	/// aborts it.
	/// </summary>
	SAUISkillItem m_uiUseSkillItem = null;
	SACSVSkill.E_UI_INPUT m_eUIInput = SACSVSkill.E_UI_INPUT.None;
	SAUIPlayDPad m_uiPlayDPadSelect = null;
	/// <summary>
	/// Non-null while OnUsedSkill runs; it blocks presses, releases and movement.
	/// </summary>
	UnityEngine.Coroutine m_coroutineSkill;
	
	/// <summary>
	/// The button waiting to retry its press every 0.1 seconds through _OnInvokeActionReserve.
	/// </summary>
	UnityEngine.Transform m_tmActionReserve = null;
	
	public float maxDistanceDir = 60f;
	
	/// <summary>
	/// Seconds of charge built up for m_uiUseSkillItem.
	/// </summary>
	float m_fGaugeTime = 0f;
	GCryptValue<int> m_cvGaugeCheckHP = 0;
	/// <summary>
	/// The attack and weapon skill IDs last seen in the slot; a mismatch triggers a rebuild.
	/// </summary>
	GCryptValue<int> m_cvAttackID = 0;
	GCryptValue<int> m_cvWeaponID = 0;
	
	SAUISkillItem m_uiSkillItemAttack = null;
	SAUISkillItem m_uiSkillItemWeapon = null;
	SAUISkillItem m_uiSkillItemChar = null;
	
	UnityEngine.Coroutine m_coroutineSearchTarget;
	
	/// <summary>
	/// When set, the next frame with a resting held pad aims it at the auto-target.
	/// </summary>
	bool m_IsAutoTarget = false;
	/// <summary>
	/// Set when a press-down skill is sent. While it is clear and a sync object exists, Update
	/// zeroes the player's pressSkillID.
	/// </summary>
	bool m_IsUsePressDownSkill = false;
	
	bool m_IsCancelSkill = false;

	// 스킬 버튼을 누르고 있는 경우
	public void OnPressSkill(UnityEngine.Transform tm)
	{
		// Presses are ignored without a player, without an enabled network player, while a skill
		// is firing, when the button has no skill item, or while riding.
		if (null == tm || null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			return;
			
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer
		        || false == GSingletonPun<GPhotonManager>.Inst.objMyPlayer
		        .enabledSync)
			return;
			
		if (null != m_coroutineSkill)
			return;
			
		SAUISkillItem uiSkillItem = tm.GetComponentInChildren<SAUISkillItem>();
		if (null == uiSkillItem)
			return;
			
		// 탈 것 사용중 면 스킬 사용 방지
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.ride)
			return;
			
		m_uiPlayDPadSelect = tm.GetComponent<SAUIPlayDPad>();
		// The pad's cancel gesture is routed to CancelSkill.
		m_uiPlayDPadSelect.callbackCancel = this.CancelSkill;
		m_uiPlayDPadSelect.isShowDir =
		    (uiSkillItem.csv.uiInput.value == SACSVSkill.E_UI_INPUT.None) ? false
		    : true;
		m_uiUseSkillItem = null;
		
		// 스킬 가이드라인 cancel 설정
		if (0f < uiSkillItem.csv.pressApplyDelay.value
		        || 0 != uiSkillItem.csv.pressSkillID.value)
		{
			// The cancel button stays hidden for skills with a press delay or a charged follow-up,
			// and is shown for all others.
			_ShowButtonCancel(false);
		}
		else
		{
			_ShowButtonCancel(true);
		}
		
		if (SACSVSkill.E_UI_INPUT.UIPos == uiSkillItem.csv.uiInput.value)
		{
			// UIPos skills get an absolute pad whose radius scales with skill range. Distance 5
			// gives 5 / 10 * 120 = 60, while distance 10 gives 120, which is capped at 110.
			float maxDistanceDir = uiSkillItem.csv.distance.value / 10f * 120f;
			
			m_uiPlayDPadSelect.type = SAUIPlayDPad.E_TYPE.Absolute;
			m_uiPlayDPadSelect.maxDistanceDir = UnityEngine.Mathf.Min
			                                        (maxDistanceDir, 110f);
		}
		else
		{
			m_uiPlayDPadSelect.type = SAUIPlayDPad.E_TYPE.Rotate;
		}
		
		// A ready, owned press-down skill is sent on press, and its ID, level and time limit are
		// recorded. The limit is in milliseconds: limitTime 1.5 gives the timestamp plus 1500.
		if (SACSVSkill.E_PRESS_TYPE.PressDown == uiSkillItem.csv.pressType.value)
		{
			if (true == GSingletonMono<SAPlayManager>.Inst.myPlayer
			        .IsSkillReady(uiSkillItem.csv.id.value, true)
			        && _HasSkill(uiSkillItem.csv.id.value))
			{
				m_tmActionReserve = null;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.ResetUseMP();
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillReady
				    (uiSkillItem.csv.id.value, uiSkillItem.csvLevel.level.value,
				     m_vAttackDir);
				     
				m_IsUsePressDownSkill = true;
				
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillID
				    = uiSkillItem.csv.id.value;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.pressSkillLevel
				    = uiSkillItem.csvLevel.level.value;
				GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.skillLimitTimestamp
				    = GSingletonPun<GPhotonManager>.Inst.timeStamp + UnityEngine
				      .Mathf.CeilToInt
				          (uiSkillItem.csv.limitTime.value * 1000f);
			}
			else if (false == uiSkillItem.csv.isCharSkill.value)
			{
				// 대기척
				m_tmActionReserve = tm;
				
				// The retry repeats every 0.1 seconds. UseMP is called only when no retry is
				// running, so repeated taps do not call it again.
				if (!IsInvoking("_OnInvokeActionReserve"))
				{
					// 대기척상태에서 스킬 연타 방지
					GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.UseMP
					    (uiSkillItem.csv.mp.value);
					InvokeRepeating("_OnInvokeActionReserve", 0.1f, 0.1f);
				}
			}
		}
		else
		{
			// For every other press type, the skill guide is shown as soon as the button is
			// pressed.
			if (false == uiSkillItem.csv.isCharSkill.value)
				GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.UseMP
				    (uiSkillItem.csv.mp.value);
				    
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot
			.SetUIType(uiSkillItem.csv,
			           uiSkillItem.csvLevel, GSingletonMono<SAPlayManager>.Inst
			           .myPlayer.csvChar.size.value, 0.5f);
			// Press type None fires on press: ready is sent with the player's facing and
			// OnUsedSkill starts. If the skill is not ready, a non-character skill is queued for
			// retry.
			if (SACSVSkill.E_PRESS_TYPE.None == uiSkillItem.csv.pressType
			        .value)
			{
				if (true == GSingletonMono<SAPlayManager>.Inst.myPlayer
				        .IsSkillReady(uiSkillItem.csv.id.value, true))
				{
					m_tmActionReserve = null;
					GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.ResetUseMP();
					GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillReady
					    (uiSkillItem.csv.id.value, uiSkillItem.csvLevel.level.value,
					     GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.forward);
					m_coroutineSkill = StartCoroutine
					                       (OnUsedSkill(uiSkillItem.csv.id.value, uiSkillItem.csvLevel.level.value, uiSkillItem.costumeBuffID,
					                                    uiSkillItem.costumeTarget));
				}
				else
				{
					// 차지 상태에서 대기척
					if (false == uiSkillItem.csv.isCharSkill.value)
					{
						m_tmActionReserve = tm;
						if (!IsInvoking("_OnInvokeActionReserve"))
						{
							InvokeRepeating("_OnInvokeActionReserve", 0.1f, 0.1f);
						}
					}
				}
			}
			else
			{
				// Any other press type charges instead. The gauge restarts, the item is stored for
				// Update, and firing waits for OnUnpressSkill.
				_ResetGaugeTime();
				m_uiUseSkillItem = uiSkillItem;
				m_eUIInput = uiSkillItem.csv.uiInput.value;
				
				m_IsAutoTarget = true;
				m_tmActionReserve = null;
			}
		}
		
		// The pressed button stays enabled while every other action button is disabled.
		m_tmPressedButton = tm;
		_EnabledActionButton(tm, false);
	}

	// 스킬 버튼을 땠을 경우
	public void OnUnpressSkill(UnityEngine.Transform tm)
	{
		// These guards match OnPressSkill's, and the release must also come from the button
		// recorded as pressed.
		if (null == tm || null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			return;
			
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer
		        || false == GSingletonPun<GPhotonManager>.Inst.objMyPlayer
		        .enabledSync)
			return;
			
		if (null != m_coroutineSkill)
			return;
			
		if (m_tmPressedButton != tm)
			return;
			
		// The item is set only for charging presses. It fires only when the skill is ready and the
		// release is not a CancelSkill; otherwise the charge is aborted.
		if (null != m_uiUseSkillItem)
		{
			// NOTE: 사용 중간에 mp 부족 경우 취소
			if (!m_IsCancelSkill && GSingletonMono<SAPlayManager>.Inst.myPlayer
			        .IsSkillReady(m_uiUseSkillItem.csv.id.value, true))
			{
				int skillID = m_uiUseSkillItem.csv.id.value;
				int skillLevel = m_uiUseSkillItem.csvLevel.level.value;
				
				// All buttons stay disabled until OnUsedSkill re-enables them at its end.
				_EnabledActionButton(null, false);
				
				// For PressDownUp, a full gauge swaps in the charged skill ID and the item's
				// chargeLevel. With pressSkillTime 2, holding 2.3 seconds sends pressSkillID,
				// while holding 1.5 seconds sends the base skill.
				if (SACSVSkill.E_PRESS_TYPE.PressDownUp == m_uiUseSkillItem.csv
				        .pressType.value)
				{
					bool isCharSkill = false;
					if (null != m_uiUseSkillItem)
					{
						if (0 != m_uiUseSkillItem.csv.pressSkillID.value)
							if (m_uiUseSkillItem.csv.pressSkillTime.value <=
							        m_fGaugeTime)
							{
								skillID = m_uiUseSkillItem.csv.pressSkillID.value;
								skillLevel = m_uiUseSkillItem.chargeLevel;
								
								isCharSkill = true;
							}
					}
					GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillReady
					    (skillID, skillLevel, m_vAttackDir, isCharSkill);
				}
				
				m_coroutineSkill = StartCoroutine
				                       (OnUsedSkill(skillID, skillLevel, m_uiUseSkillItem.costumeBuffID,
				                                    m_uiUseSkillItem.costumeTarget));
			}
			else
			{
				// On abort, the guide is reset and every button except the released one is
				// re-enabled; the released one was never disabled.
				_ResetUI();
				_EnabledActionButton(tm, true);
			}
			
			// This cleanup runs after both firing and aborting.
			m_uiPlayDPadSelect = null;
			m_uiUseSkillItem = null;
			_ResetGaugeTime();
			
			_ShowButtonCancel(false);
		}
		else
		{
			// 혼자여서 스킬 사용 취소 후 다른 스킬 버튼에서 손을 땠음
			m_IsUsePressDownSkill = false;
			_EnabledActionButton(null, true);
		}
		
		// A release also drops any pending retry for this button.
		if (m_tmActionReserve == tm)
		{
			m_tmActionReserve = null;
		}
		
		// This undoes the UseMP call made on press.
		GSingletonMono<SAPlayManager>.Inst.myPlayer.uiName.ResetUseMP();
		m_tmPressedButton = null;
	}
	
	void _ResetGaugeTime()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			return;
			
		// The HP is captured here so Update can detect damage taken during the charge.
		m_fGaugeTime = 0f;
		GSingletonMono<SAPlayManager>.Inst.myPlayer.uiGauge.amount = 0f;
		m_cvGaugeCheckHP.value = GSingletonMono<SAPlayManager>.Inst.myPlayer.hp;
		
		// When an item is charging, its guide is reapplied at the start of the charge.
		if (null != m_uiUseSkillItem)
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot
			.SetUIType(m_uiUseSkillItem.csv, m_uiUseSkillItem.csvLevel
			           , GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar
			           .size.value, 0.5f);
		}
	}
	
	System.Collections.IEnumerator OnUsedSkill(int skillID, int skillLevel, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget)
	{
		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			// The skill data is read here for its cast time, and the selection UI is locked for
			// the whole use.
			SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.
			                               skill.GetData(skillID);
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.LockSelectUI();
			
			if (0f < stCSVSkill.castTime.value)
			{
				yield return new UnityEngine.WaitForSeconds
				                 (stCSVSkill.castTime.value);
			}
			
			// The guide is reset after the cast wait.
			_ResetUI();
			
			// 명령어 입력중 무장 해제된 경우
			if (_HasSkill(skillID)
			        && GSingletonMono<SAPlayManager>.Inst.myPlayer.skill.SendSkillUse(skillID, skillLevel
			        , GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.uiDir
			        , costumeBuffID, costumeTarget, GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.uiPos))
			{
				// Use is sent only while the skill is still owned. On success, the coroutine waits
				// frame by frame until isSendRPC clears or the connection drops.
				while (GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync
				        .isSendRPC)
				{
					if (GSingletonPun<GPhotonManager>.Inst.connected)
					{
						yield return null;
					}
					else
					{
						break;
					}
				}
			}
			else
			{
				// When the skill is no longer owned or sending fails, the animation is ended and
				// the RPC flag is cleared by hand.
				GSingletonMono<SAPlayManager>.Inst.myPlayer.animator
				.SetBool("SkillEnd", true);
				GSingletonMono<SAPlayManager>.Inst.myPlayer.objSync.isSendRPC
				    = false;
			}
		}
		
		// The handle is cleared last, which reopens presses, releases and movement.
		m_uiPlayDPadSelect = null;
		
		_EnabledActionButton(null, true);
		m_coroutineSkill = null;
	}
	
	bool _HasSkill(int skillID)
	{
		// A skill counts as owned if it is the slot's character skill or appears in the weapon
		// list.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.charSkillID ==
		        skillID)
			return true;
		else if (m_listWeaponSkillID.Contains(skillID))
			return true;
			
		return false;
	}
	
	void _OnInvokeActionReserve()
	{
		// The repeat is stopped once nothing is waiting for a retry.
		if (null == m_tmActionReserve)
		{
			CancelInvoke("_OnInvokeActionReserve");
			return;
		}
		
		UnityEngine.Transform tm = m_tmActionReserve;
		// The reserve is cleared before the retry, so OnPressSkill sets it again if the skill is
		// still not ready; otherwise the next tick cancels the repeat.
		m_tmActionReserve = null;
		
		OnPressSkill(tm);
	}
	
	void _ResetUI()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			return;
			
		// The guide duration is set to 0.5 and the input mode returns to None.
		GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.uiDuration = 0.5f;
		m_eUIInput = SACSVSkill.E_UI_INPUT.None;
	}
	
	void _UpdateSkillItem()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			return;
			
		bool update = false;
		
		// On an ID change, the old pooled item is hidden before a new one is fetched for the same
		// button.
		if (m_cvAttackID.value != GSingletonMono<SAPlayManager>.Inst.myPlayer
		        .skillSlot.attackID)
		{
			if (null != m_uiSkillItemAttack)
			{
				m_uiSkillItemAttack.Show(false
				                         ,GUIBase.E_POPUP_TYPE.Total
				                         ,GUIBase.E_SHOW_TYPE.Hide);
			}
			
			m_cvAttackID.value = GSingletonMono<SAPlayManager>.Inst.myPlayer
			                     .skillSlot.attackID;
			m_uiSkillItemAttack = _GetItem
			                          (GSingletonMono<SAPlayManager>.Inst.myPlayer
			                           .skillSlot.attackID
			                           , GSingletonMono<SAPlayManager>.Inst
			                           .myPlayer.skillSlot.attackLevel,
			                           GSingletonMono<SAPlayManager>.Inst.myPlayer
			                           .skillSlot.chargeLevel, (int)E_SKILL_BUTTON
			                           .Attack, 0, SACSVSkill.E_TARGET.None);
			
			update = true;
		}
		
		// Each button's tween object is shown only while that button has an item.
		if (null == m_uiSkillItemAttack)
			tweenAttack.gameObject.SetActive(false);
		else
			tweenAttack.gameObject.SetActive(true);
			
		if (m_cvWeaponID.value != GSingletonMono<SAPlayManager>.Inst.myPlayer
		        .skillSlot.weaponSkillID)
		{
			if (null != m_uiSkillItemWeapon)
			{
				m_uiSkillItemWeapon.Show(false
				                         ,GUIBase.E_POPUP_TYPE.Total
				                         ,GUIBase.E_SHOW_TYPE.Hide);
			}
			
			m_cvWeaponID.value = GSingletonMono<SAPlayManager>.Inst.myPlayer
			                     .skillSlot.weaponSkillID;
			m_uiSkillItemWeapon = _GetItem
			                          (GSingletonMono<SAPlayManager>.Inst.myPlayer
			                           .skillSlot.weaponSkillID,
			                           GSingletonMono<SAPlayManager>.Inst.myPlayer
			                           .skillSlot.weaponSkillLevel, 0
			                           , (int)E_SKILL_BUTTON.Weapon, 0, SACSVSkill
			                           .E_TARGET.None);
			
			update = true;
		}
		
		if (null == m_uiSkillItemWeapon)
			tweenWeapon.gameObject.SetActive(false);
		else
			tweenWeapon.gameObject.SetActive(true);
			
		// The character item is fetched only while null, so a changed character skill ID is picked
		// up only after Show(false) clears it.
		if (null == m_uiSkillItemChar)
		{
			m_uiSkillItemChar = _GetItem
			                        (GSingletonMono<SAPlayManager>.Inst.myPlayer
			                         .skillSlot.charSkillID
			                         , GSingletonMono<SAPlayManager>.Inst.myPlayer
			                         .skillSlot.charSkillLevel, 0
			                         , (int)E_SKILL_BUTTON.Char,
			                         GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.costumeBuffID,
			                         GSingletonMono<SAPlayManager>.Inst.myPlayer.skillSlot.costumeTarget);
		}
		
		// Delegates compare equal when they wrap the same method and target, so the callback is
		// written only when the skill component holds a different one.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.skill
		        .callbackPressSkillReset
		        != new System.Action<int>(OnPressSkillReset))
		{
			GSingletonMono<SAPlayManager>.Inst.myPlayer.skill
			.callbackPressSkillReset = OnPressSkillReset;
		}
		
		if (update)
		{
			// The weapon list is rebuilt from the new IDs, and CancelSkill aborts any charge that
			// belonged to the old skills.
			SACSVSkill.S_Data cvData = GSingleton<SACSVManager>.Inst.skill
			                           .GetData(m_cvAttackID.value);
			
			m_listWeaponSkillID.Clear();
			m_listWeaponSkillID.Add(m_cvAttackID.value);
			m_listWeaponSkillID.Add(cvData.pressSkillID.value);
			m_listWeaponSkillID.Add(m_cvWeaponID.value);
			
			CancelSkill();
		}
	}
	
	SAUISkillItem _GetItem(int id, int level, int chargeLevel, int sel, int costumeBuffID
	                       , SACSVSkill.E_TARGET costumeTarget)
	{
		// The pooled item is parented under the chosen button and reset to its local origin before
		// its fields are set.
		SAUISkillItem uiSkillItem = GSingletonMono<GUIManager>.Inst.GetPool
		                                <SAUISkillItem>
		                            (GUIBase.E_SHOW_TYPE.Default);
		                            
		uiSkillItem.tmCache.parent = tmSkillButton[sel];
		uiSkillItem.tmCache.localPosition = UnityEngine.Vector3.zero;
		uiSkillItem.tmCache.localRotation =
		    UnityEngine.Quaternion.identity;
		uiSkillItem.tmCache.localScale = UnityEngine.Vector3.one;
		uiSkillItem.id = id;
		uiSkillItem.level = level;
		uiSkillItem.chargeLevel = chargeLevel;
		uiSkillItem.costumeBuffID = costumeBuffID;
		uiSkillItem.costumeTarget = costumeTarget;
		uiSkillItem.isUI = false;
		uiSkillItem.Show(true
		                 ,GUIBase.E_POPUP_TYPE.Fixed
		                 ,GUIBase.E_SHOW_TYPE.Hide);
		                 
		SAUIPlayDPad uiPlayDPad = tmSkillButton[sel].GetComponent<SAUIPlayDPad>();
		
		// The button's pad takes input only for press types other than None.
		if (SACSVSkill.E_PRESS_TYPE.None == uiSkillItem.csv.pressType.value)
		{
			uiPlayDPad.isEnabled = false;
		}
		else
		{
			uiPlayDPad.isEnabled = true;
		}
		
		// A skill whose data ID is 0 hides its whole button.
		if (0 == uiSkillItem.csv.id.value)
		{
			tmSkillButton[sel].gameObject.SetActive(false);
		}
		else
		{
			tmSkillButton[sel].gameObject.SetActive(true);
		}
		
		return uiSkillItem;
	}
	
	public void _EnabledActionButton(UnityEngine.Transform tmSelect, bool enabled)
	{
		// Every collider except the one on tmSelect is switched; a null tmSelect switches all of
		// them.
		for (int i = 0, max = m_listDPadAction.Count; i < max; ++i)
		{
			if (m_listDPadAction[i].transform == tmSelect)
				continue;
				
			m_listDPadAction[i].enabled = enabled;
		}
	}
	
	void _ShowButtonCancel(bool show)
	{
		goCancel.SetActive(show);
	}
	
	
}
