using System.Collections.Generic;
using UnityEngine;

//=========================================================================================================
public class SAObjectSync : GPhotonObject
{
	/// <summary>
	/// Lobby selection for this view's owner, filled by OnRPCSettingRoomData and read when the
	/// player object is built.
	/// </summary>
	public GCryptValue<int> settingRoomCharID; // 캐릭터 셋팅데이터
	public GCryptValue<int> settingRoomCharLevel;
	public GCryptValue<int> settingRoomCostumeID;
	public GCryptValue<int> settingRoomCostumeLevel;
	public GCryptValue<int> settingRoomWeaponID;
	public GCryptValue<int> settingRoomWeaponLevel;
	public GCryptValue<bool> settingRoomReadyComplete;
	/// <summary>
	/// Set to true on every room-data RPC, so a reader can tell that fresh values arrived.
	/// </summary>
	public GCryptValue<bool> settingRoomDataUpdate;
	public GCryptValue<bool> dataLoadingComplete;
	public GCryptValue<bool> inGameReward;
	/// <summary>
	/// Vertical speed carried by ref between frames by GMath.GetJumpPos while the height settles,
	/// and zeroed once it has settled.
	/// </summary>
	private float m_fDropPower;
	/// <summary>
	/// Height that m_fHeight settles toward in Update's altitude step.
	/// </summary>
	private float m_fTargetHeight;
	/// <summary>
	/// Current settled height, which Update writes into position.y.
	/// </summary>
	private float m_fHeight;
	/// <summary>
	/// Slide directions already tried in one Moving call. It is static, so all instances share it,
	/// and Moving clears it before returning.
	/// </summary>
	static GList<Vector3> m_listDirSearch = new GList<Vector3>();

	//=========================================================================================================
	public SAObjectPlayer objSrc { get; set; }
	public bool isSendRPC { get; set; }
	/// <summary>
	/// True when this view's owner is on the local player's team, per SAPlayManager.IsSameTeam.
	/// </summary>
	public bool isSameTeam { get { return SAPlayManager.IsSameTeam(this.photonView.ownerId); } }

	//=========================================================================================================
	public override void Awake()
	{
		base.Awake();
		GLayer.SetLayer(this.gameObject, SAObject.layerMask[11]);
	}
	/// <summary>
	/// Clears the cached room settings so that a re-enabled object does not report stale selections
	/// or ready flags.
	/// </summary>
	private void OnDisable()
	{
		this.settingRoomCharID.value = 0;
		this.settingRoomCharLevel.value = 0;
		this.settingRoomCostumeID.value = 0;
		this.settingRoomCostumeLevel.value = 0;
		this.settingRoomWeaponID.value = 0;
		this.settingRoomWeaponLevel.value = 0;
		this.settingRoomReadyComplete.value = false;
		this.settingRoomDataUpdate.value = false;
		this.dataLoadingComplete.value = false;
		this.inGameReward.value = false;
	}
	
	//=========================================================================================================
	public override void Update()
	{
		Vector3 prevPos = this.position;
		// A player riding a rocket skips the base sync update and the altitude step.
		if(null != this.objSrc && this.objSrc.ride)
		{
			// 로켓에 탄 경우
			return;
		}
		base.Update();

		if(false == this.enabledSync)
		{
			return;
		}

		// 특정 오브젝트가 멈춰있을 때 고도 체크
		if(null != this.objSrc && 0 != this.objSrc.layerMaskWall && Mathf.Approximately(this.targetMaxHeight, 0f))
		{ 
			Vector3 vPos = this.position;
			if(false == Mathf.Approximately(this.m_fHeight, this.m_fTargetHeight))
			{
				// Frame time is scaled by GPhotonManager.TIME_SCALE so the fall speed follows the
				// sync time scale.
				float fDelta = GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;
				vPos.y = this.m_fHeight;
				// The step starts from the stored height, not the synced y, so the fall goes on
				// smoothly from last frame.
				vPos = GMath.GetJumpPos(vPos, Vector3.up, fDelta, 9.87f, ref this.m_fDropPower, 1f);
				// Reaching or passing the target height counts as a landing and clamps to the
				// target, so it never undershoots.
				if(this.m_fTargetHeight >= vPos.y)
				{
					// 착지한 경우
					this.m_fHeight = this.m_fTargetHeight;
				}
				else
				{
					this.m_fHeight = vPos.y;
				}
			}
			else
			{
				// At the target the carried speed is dropped, so the next fall starts from rest.
				this.m_fDropPower = 0f;
			}
			vPos.y = this.m_fHeight;
			// Writes the smoothed height back every frame while this branch is active, even when
			// it has not changed.
			this.position = vPos;
		}
	}

	//=========================================================================================================
	protected override bool _IsEnabledMoving()
	{
		if (null != this.objSrc && this.objSrc.enableMoving)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Stores the input direction for the base sync movement. It refuses when no player is
	/// attached, the player has 0 hp, or moving is disabled, and reports false.
	/// </summary>
	public bool SetMoving(Vector3 dir)
	{
		if(null == this.objSrc)
		{
			return false;
		}

		if(0 == this.objSrc.hp || false == this.enabledMoving)
		{
			return false;
		}
		this.inputMoveDir = dir;
		return true;
	}
	/// <summary>
	/// Without a player it stays in place. Otherwise it delegates to Moving with the player's wall
	/// mask, this object's layer and the player's collider cast.
	/// </summary>
	public override Vector3 UpdateMoving(Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision, out bool changeDir, bool autoDir)
	{
		if(null == this.objSrc)
		{
			changeDir = false;
			return now;
		}
		return SAObjectSync.Moving(now, target, rot, moveSpeed, deltaTime, checkCollision, out changeDir, this.objSrc.layerMaskCharWall, this.gameObject.layer, this.objSrc.colliderCast, autoDir);
	}
	
	//=========================================================================================================
	public static Vector3 Moving(Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision, out bool changeDir, int layerMaskCollision, int layer, GColliderCast colliderCast, bool autoDir)
	{
		Vector3 vPos = now;
		Vector3 vDist = GMath.GetDistanceXZ(target, vPos);
		float fMag = vDist.magnitude;
		changeDir = false;

		// When now and target share XZ coordinates the magnitude is 0, and now is returned
		// unchanged.
		if(0f < fMag)
		{
			float fMove = moveSpeed * deltaTime;

			// 목표 방향
			Vector3 vDirTarget = vDist.normalized;

			// 이동 방향
			Vector3 vDir = vDirTarget;

			// 최대 거리 보정
			fMove = Mathf.Min(fMove, fMag);

			// A zero collision mask turns collision off entirely, even when checkCollision is set.
			if(checkCollision && 0 != layerMaskCollision)
			{
				// 충돌 체크
				GColliderCast.S_Collider hitInfo;
				// Each pass casts from the current point along the current direction, only as far
				// as the remaining move.
				while(colliderCast.colliderCast.Cast(vPos, rot, vDir, out hitInfo, fMove, layerMaskCollision))
				{
					// Without autoDir any hit stops the move. With autoDir, a fifth hit after 4
					// slides stops it too.
					if(SAObjectSync.m_listDirSearch.Count >= 4 || false == autoDir)
					{
						// 슬라이딩 검색 횟수 초과 - 더 이상 이동하지 않고 종료
						fMove = 0f;
						break;
					}

					// A hit at distance zero means the player already overlaps a collider.
					// Overlapping something on its own layer still lets it move along the current
					// direction. Any other layer stops it.
					if(Mathf.Approximately(hitInfo.distance, 0f))
					{
						// 이미 충돌한 위치에 있는 경우
						if(hitInfo.collider.gameObject.layer != layer)
						{
							fMove = 0f;
						}
						// 충돌 예외 처리 후 검색 종료
						break;
					}

					// Stops 0.1 short of the hit, clamped at 0. A hit at 0.05 gives 0, so the
					// whole move goes into the slide.
					float fHit = Mathf.Max(0f, hitInfo.distance - 0.1f);
					// When the hit lies beyond the remaining move, the full move is taken without
					// sliding.
					if(fMove < fHit)
					{
						break;
					}

					// 충돌한 곳의 미끄러지는 방향 벡터 계산
					Vector3 vSliding = GMath.GetSlidingVector(vDir, hitInfo.normal, true);
					// Sliding into a direction already tried means the player is wedged in a
					// corner, so it stops instead of looping.
					if(SAObjectSync.m_listDirSearch.Contains(vSliding))
					{
						fMove = 0f;
						break;
					}

					// 남은 이동 거리 저장
					vPos = vPos + vDir * fHit;
					fMove = fMove - fHit;

					// 해당 위치에 충돌 했으므로 적용할 충돌위치를 슬라이딩 방향 벡터로 재지정
					vDir = vSliding;
					changeDir = true;

					// 슬라이딩 방향 목록 저장
					SAObjectSync.m_listDirSearch.Add(vDir);
				}
				// Clears the shared list on every path, so the next call, on any instance, starts
				// empty.
				SAObjectSync.m_listDirSearch.Clear();

				// 목표 방향 내적 계산
				float fDot = Vector3.Dot(vDirTarget, vDir);
				// A slide that turns 90 degrees or more away from the target drops the remaining
				// move, so walls never push the player backward.
				if(0f >= fDot)
				{
					// 남은 이동거리 취소
					fMove = 0f;
				}

				if(Mathf.Approximately(fMove, 0f))
				{
					vDir = vDirTarget;
				}
			}
			// 현재 위치에 이동할 거리 방향 벡터 적용
			vPos = vPos + vDir * fMove;
		}
		return vPos;
	}
	
	//=========================================================================================================
	public override bool WritePhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
	{
		// The three skill values and the AI block must be written in this order, because
		// ReadPhotonSerializeView reads them in the same order. A missing player sends zeros.
		if(base.WritePhotonSerializeView(stream, pmi))
		{
			stream.SendNext((null == this.objSrc) ? 0 : this.objSrc.skill.pressSkillID);
			stream.SendNext((null == this.objSrc) ? 0 : this.objSrc.skill.pressSkillLevel);
			stream.SendNext((null == this.objSrc) ? 0 : this.objSrc.skill.skillLimitTimestamp);
			int nCount = 0;
			if(GSingletonPun<GPhotonManager>.Inst.isMasterClient)
			{
				nCount = GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer.Count;
			}
			GSingletonMono<SAPlayManager>.Inst.aiPlayer.WritePhotonObject(stream);
			return true;
		}
		return false;
	}
	public override bool ReadPhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
	{
		// Nothing after the base data is read while no player is attached.
		if (base.ReadPhotonSerializeView(stream, pmi) && null != this.objSrc)
		{
			this.objSrc.skill.pressSkillID = (int)stream.ReceiveNext();
			this.objSrc.skill.pressSkillLevel = (int)stream.ReceiveNext();
			this.objSrc.skill.skillLimitTimestamp = (int)stream.ReceiveNext();
			if (0 != this.objSrc.skill.pressSkillID)
			{
				SACSVSkill.S_Data csvSkill = GSingleton<SACSVManager>.Inst.skill.GetData(this.objSrc.skill.pressSkillID);
				// For a beam skill aimed by UI rotation, the rotation snaps at once to the synced
				// m_qRotate instead of easing, so the beam points where the owner aims.
				if (false == string.IsNullOrEmpty(csvSkill.beamPrefab.value) && SACSVSkill.E_UI_INPUT.UIRot == csvSkill.uiInput.value)
				{
					this.rotation = this.m_qRotate;
				}
			}
			// The AI state is read with m_fSyncDiff, the sync delay.
			GSingletonMono<SAPlayManager>.Inst.aiPlayer.ReadPhotonObject(stream, this.m_fSyncDiff);
			return true;
		}
		return false;
	}

	//=========================================================================================================
	public bool SendSkillReady(int senderIndex, int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
	{
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == objSender)
		{
			return false;
		}
		objSender.isSendRPC = true;
		this.SendRPCData("OnRPCSkillReady", PhotonTargets.All, senderIndex, skillID, skillLevel, target, rot, enableMoving, seq);
		return true;
	}
	/// <summary>
	/// Each receiving client finds the sender by index and hands the skill-ready data to its skill
	/// component. Unknown senders are ignored.
	/// </summary>
	void OnRPCSkillReady(int senderIndex, int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
	{
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == objSender)
		{
			return;
		}
		objSender.skill.OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);
	}

	//=========================================================================================================
	public bool SendSkillUse(int senderIndex, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, int damage, int heal, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
	{
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == objSender)
		{
			return false;
		}
		objSender.isSendRPC = true;
		// The current network timestamp goes first, so every receiver applies the skill against
		// the same send time.
		this.SendRPCData("OnRPCSkillUse", PhotonTargets.All, GSingletonPun<GPhotonManager>.Inst.timeStamp, senderIndex, skillID, skillLevel, pos, rot, dir, target, damage, heal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
		return true;
	}
	/// <summary>
	/// The skill is applied to the player named by senderIndex, which need not be this view's
	/// owner.
	/// </summary>
	void OnRPCSkillUse(int timestamp, int senderIndex, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, int damage, int heal, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
	{
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == objSender)
		{
			return;
		}
		objSender.skill.OnSkillUse(timestamp, senderIndex, skillID, skillLevel, pos, rot, dir, target, damage, heal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
	}

	//=========================================================================================================
	public bool SendPressSkillApply(int senderIndex, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
	{
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == objSender)
		{
			return false;
		}
		// Unlike the other skill sends, this one does not set isSendRPC on the sender.
		this.SendRPCData("OnRPCPressSkillApply", PhotonTargets.All, GSingletonPun<GPhotonManager>.Inst.timeStamp, senderIndex, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt);
		return true;
	}
	void OnRPCPressSkillApply(int timestamp, int senderIndex, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
	{
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == objSender)
		{
			return;
		}
		objSender.skill.OnPressSkillApply(timestamp, senderIndex, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt);
	}

	//=========================================================================================================
	public bool SendPushSearch(SAObject.E_OBJECT type, int index, int id, int skillID, int buffID, int damage, Vector3 localPos)
	{
		if(null == this.objSrc)
		{
			return false;
		}

		if(this.connectting)
		{
			if(this.isMine)
			{
				this.SendRPCData("OnRPCPushSearch", PhotonTargets.All, type, index, id, skillID, buffID, damage, localPos);
			}
			return true;
		}
		return false;
	}
	void OnRPCPushSearch(SAObject.E_OBJECT type, int index, int id, int skillID, int buffID, int damage, Vector3 localPos)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.objSrc.skill.OnPushSearch(type, index, id, skillID, buffID, damage, localPos);
	}

	//=========================================================================================================
	public bool SendTargetPos(SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
	{
		if(false == this.connectting)
		{
			return false;
		}

		if(this.isMine)
		{
			this.SendRPCData("OnRPCTargetPos", PhotonTargets.All, type, index, targetPos, skillID, priority, charCollision, isPush);
		}
		return true;
	}
	void OnRPCTargetPos(SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.objSrc.skill.OnTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush);
	}


	//=========================================================================================================
	public bool SendDamage(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool Invincibility, int shieldResult, int bulletIndex)
	{
		if(this.connectting)
		{
			if(this.isMine)
			{
				// Sent via the server to everyone, the sender included, with the send timestamp
				// and the shield result, so each client applies the damage identically.
				this.SendRPCData("OnRPCDamage", PhotonTargets.AllViaServer, sendType, sendIndex, id, skillID, buffID, costumeBuffID, damage, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp, Invincibility, shieldResult, bulletIndex);
			}
			return true;
		}
		return false;
	}
	void OnRPCDamage(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int damage, int seq, int timestamp, bool Invincibility, int shieldResult, int bulletIndex)
	{
		if(null == this.objSrc)
		{
			return;
		}
		// The false argument marks this as a networked application, as opposed to a local one.
		this.objSrc.SetDamage(sendType, sendIndex, id, skillID, buffID, costumeBuffID, damage, seq, false, timestamp, Invincibility, shieldResult, bulletIndex);
	}

	//=========================================================================================================
	public bool SendHeal(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int heal, int seq, int bulletIndex)
	{
		if(null == this.objSrc)
		{
			return false;
		}
		if(this.connectting)
		{
			if (this.isMine)
			{
				this.SendRPCData("OnRPCHeal", PhotonTargets.AllViaServer, sendType, sendIndex, id, skillID, buffID, costumeBuffID, heal, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp, bulletIndex);
			}
			return true;
		}
		return false;
	}
	void OnRPCHeal(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int heal, int seq, int timestamp, int bulletIndex)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.objSrc.SetHeal(sendType, sendIndex, id, skillID, buffID, costumeBuffID, heal, seq, false, timestamp, bulletIndex);
	}

	//=========================================================================================================
	public bool SendBuff(int buffID, int itemID)
	{
		if(null == this.objSrc)
		{
			return false;
		}
		if(this.connectting)
		{
			if (this.isMine)
			{
				this.SendRPCData("OnRPCBuff", PhotonTargets.AllViaServer, buffID, itemID, GSingletonPun<GPhotonManager>.Inst.timeStamp);
			}
			return true;
		}
		this.OnRPCBuff(buffID, itemID, GSingletonPun<GPhotonManager>.Inst.timeStamp);
		return false;
	}
	void OnRPCBuff(int buffID, int itemID, int timestamp)
	{
		if(null == this.objSrc)
		{
			return;
		}
		// The buff is added with zeros for its two extra arguments and stamped with the sender's
		// time.
		this.objSrc.buff.Add(buffID, itemID, 0, 0, timestamp);
	}

	//=========================================================================================================
	public void SendEmoticon(int senderIndex, int id)
	{
		this.SendRPCData("OnRPCEmoticon", PhotonTargets.All, senderIndex, id);
	}
	/// <summary>
	/// An emoticon with empty text shows its icon and plays its animation trigger for everyone. A
	/// text emoticon shows only on clients where the sender is on their team.
	/// </summary>
	void OnRPCEmoticon(int senderIndex, int id)
	{
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == objSender)
		{
			return;
		}
		SACSVEmoticon.S_Data data = GSingleton<SACSVManager>.Inst.emoticon.GetData(id);
		if(string.IsNullOrEmpty(data.text.value))
		{
			objSender.uiEmoticon.Show(true, null, data.icon.value);
			objSender.SetEmotion(data.aniTrigger.value, false, false);
		}
		else
		{
			if(SAPlayManager.IsSameTeam(objSender.index))
			{
				objSender.uiEmoticon.Show(true, data.text.value, null);
			}
		}
	}

	//=========================================================================================================
	// 아이템 습득
	public void SendGetItem(int ownerId, int itemIndex, int createItemBoxTime, int itemID, int timestamp)
	{
		if(null == this.objSrc)
		{
			return;
		}
		// Sent via the server to everyone, the sender included, so all clients apply competing
		// pickups of one box in the same order.
		this.SendRPCData("OnRPCGetItem", PhotonTargets.AllViaServer, ownerId, itemIndex, createItemBoxTime, itemID, timestamp);
	}
	void OnRPCGetItem(int ownerId, int itemBoxIndex, int createItemBoxTime, int itemID, int timestamp)
	{
		if(null == GSingletonMono<SAPlayManager>.Inst.map)
		{
			return;
		}
		SAMapObjectItemBox itemBox = GSingletonMono<SAPlayManager>.Inst.map.FindItemBox(itemBoxIndex);
		if(null != itemBox)
		{
			// A box with itemID 0 was already emptied by an earlier pickup. A late duplicate only
			// clears myIndex and grants nothing.
			if(0 != itemBox.itemID)
			{
				GSingletonMono<SAPlayManager>.Inst.GetItem(ownerId, itemID, createItemBoxTime, timestamp);
				// With respawn on, the send-time box timestamp is stored. Otherwise int.MaxValue
				// is stored in its place.
				if(GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnItemBox)
				{
					itemBox.createItemBoxTimestamp = createItemBoxTime;
				}
				else
				{
					itemBox.createItemBoxTimestamp = int.MaxValue;
				}
				itemBox.itemID = 0;
				SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
				// The pickup message is not shown on Blackout maps.
				if(SACSVMap.E_TYPE.Blackout != csvMap.type.value)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().GetItem(ownerId, itemID);
				}
			}
			itemBox.myIndex = 0;
		}
	}

	//=========================================================================================================
	// HP(체력) 힐
	public void SendGetHealItem(int onwerID, int itemIndex, int itemID, int createItemTime)
	{
		if (null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCGetHealItem", PhotonTargets.AllViaServer, onwerID, itemIndex, itemID, createItemTime);
	}
	void OnRPCGetHealItem(int ownerId, int itemIndex, int itemID, int createItemTime)
	{
		if(null == GSingletonMono<SAPlayManager>.Inst.map)
		{
			return;
		}
		SAMapAntenna mapAntenna = GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna;
		// This applies only on SAMapAntenna maps, and an index outside the healBox array is
		// dropped rather than thrown.
		if(null == mapAntenna || null == mapAntenna.healBox || 0 > itemIndex || mapAntenna.healBox.Length <= itemIndex)
		{
			return;
		}
		SAMapObjectHealBox healBox = mapAntenna.healBox[itemIndex];
		if (null != healBox)
		{
			if (0 != healBox.itemID)
			{
				// Heal items are granted with zero box time and zero timestamp.
				GSingletonMono<SAPlayManager>.Inst.GetItem(ownerId, itemID, 0, 0);
				healBox.itemID = 0;
				if (GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnHealBox)
				{
					healBox.createItemTimestamp = createItemTime;
				}
				else
				{
					healBox.createItemTimestamp = int.MaxValue;
				}
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().GetItem(ownerId, itemID);
			}
			healBox.myIndex = 0;
		}
	}

	//=========================================================================================================
	public void SendGetWeaponItem(int ownerId, int index, int itemID, int posIndex, int timestamp)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCGetWeaponItem", PhotonTargets.AllViaServer, ownerId, index, itemID, posIndex, timestamp);
	}
	void OnRPCGetWeaponItem(int ownerId, int index, int itemID, int posIndex, int timestamp)
	{
		// Remove succeeds only for the first message with an index, so one weapon pickup is
		// granted at most once.
		if(GSingletonMono<SAPlayManager>.Inst.weaponItem.Remove(index))
		{
			GSingletonMono<SAPlayManager>.Inst.GetItem(ownerId, itemID, timestamp, timestamp);
		}
	}

	//=========================================================================================================
	public void SendWeaponChange(int senderIndex, int weaponID, int weaponLevel, int endTimestamp)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCWeaponChange", PhotonTargets.AllViaServer, senderIndex, weaponID, weaponLevel, endTimestamp);
	}
	void OnRPCWeaponChange(int senderIndex, int weaponID, int weaponLevel, int endTimestamp)
	{
		// Whatever arrives, the sender's weapon changes until endTimestamp and further changes are
		// disabled. The WeaponSelect log fires only on the local player's client.
		SAObjectPlayer objSender = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null != objSender)
		{
			objSender.enableWeaponChange = false;
			objSender.SetWeaponChange(weaponID, weaponLevel, endTimestamp);
			if(null != GSingletonMono<SAPlayManager>.Inst.myPlayer && objSender == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			{
				SAActon.Log(SAActon.E_TYPE.WeaponSelect, 0, weaponID);
			}
		}
	}

	//=========================================================================================================
	// state = attack
	public void SendDefenceAttack(int index, int damage, string jsonSearchIndex, int attackDelayTimestamp, int attackIndex)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCDefenceAttack", PhotonTargets.AllViaServer, index, damage, jsonSearchIndex, attackDelayTimestamp, GSingletonPun<GPhotonManager>.Inst.timeStamp, attackIndex);
	}
	/// <summary>
	/// A defence under repair (repairEndTimestamp non-zero) ignores attacks. Otherwise an attack
	/// applies only when none is pending (attackTimestamp 0) and attackIndex is higher than the
	/// last one, so duplicate or out-of-order attacks are dropped.
	/// </summary>
	void OnRPCDefenceAttack(int index, int damage, string jsonSearchIndex, int attackDelayTimestamp, int timestamp, int attackIndex)
	{
		if(null == GSingletonMono<SAPlayManager>.Inst.map)
		{
			return;
		}
		SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(index);
		if (null != defence)
		{
			if (0 != defence.repairEndTimestamp)
			{
				Debug.LogFormat("OnRPCDefenceAttack repairEndTimestamp={0}", defence.repairEndTimestamp);
				return;
			}
			if (0 == defence.attackTimestamp && defence.attackIndex < attackIndex)
			{
				defence.attackTimestamp = attackDelayTimestamp;
				defence.attackIndex = attackIndex;
				defence.state = SAMapObjectDefence.E_STATE.Attack;
				defence.objDefence.SetAttack(damage, jsonSearchIndex, timestamp);
				defence.objDefence.SetState(SAObjectDefence.E_STATE.Attack, true);
			}
		}
	}


	//=========================================================================================================
	public void SendBatteryInputDefence(int senderIndex, int index, float decTime)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCBatteryInputDefence", PhotonTargets.AllViaServer, senderIndex, index, decTime);
	}
	/// <summary>
	/// decTime is in seconds and the repair end is in milliseconds: 1.5 s takes 1500 off, clamped
	/// at 0. A defence that is not being repaired (end 0) is left alone, yet the sender's
	/// repairItemID is still cleared below.
	/// </summary>
	void OnRPCBatteryInputDefence(int senderIndex, int index, float decTime)
	{
		if(null == GSingletonMono<SAPlayManager>.Inst.map)
		{
			return;
		}
		SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(index);
		if(null != defence)
		{
			if (0 == defence.repairEndTimestamp)
			{
				return;
			}
			defence.repairEndTimestamp -= (int)(decTime * 1000f);
			if (0 > defence.repairEndTimestamp)
			{
				defence.repairEndTimestamp = 0;
			}
			SAUIObjectRepairTime.Create(defence.tmCache, decTime, SAConfig.UI_REPAIR_TIME_POS);
		}

		SAObjectPlayer playerSrc = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null != playerSrc)
		{
			// The battery is used up whether or not the defence accepted it.
			playerSrc.repairItemID = 0;
		}


		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
		{
			SAActon.Log(SAActon.E_TYPE.RepairDefence, 0, 1);
		}
	}

	//=========================================================================================================
	public void SendBatteryInputAntenna(int senderIndex, int index, float decTime)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCBatteryInputAntenna", PhotonTargets.AllViaServer, senderIndex, index, decTime);
	}
	/// <summary>
	/// Same as the defence version, but it also sets enableAntennaRepairTime once an antenna is
	/// being repaired. Here the map is not checked for null.
	/// </summary>
	void OnRPCBatteryInputAntenna(int senderIndex, int index, float decTime)
	{
		SAMapObjectAntenna antenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna(index);
		if(null != antenna)
		{
			if (0 == antenna.repairEndTimestamp)
			{
				return;
			}
			GSingletonMono<SAPlayFuncManager>.Inst.enableAntennaRepairTime = true;
			antenna.repairEndTimestamp -= (int)(decTime * 1000f);
			if (0 > antenna.repairEndTimestamp)
			{
				antenna.repairEndTimestamp = 0;
			}
			SAUIObjectRepairTime.Create(antenna.tmCache, decTime, SAConfig.UI_REPAIR_TIME_POS);
		}

		SAObjectPlayer playerSrc = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null != playerSrc)
		{
			playerSrc.repairItemID = 0;
		}


		if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
		{
			SAActon.Log(SAActon.E_TYPE.RepairAtenna, 0, 1);
		}
	}

	//=========================================================================================================
	public void SendLikeInput(int senderIndex, int antennaIndex)
	{
		SAObjectPlayer playerSrc = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		if(null == playerSrc)
		{
			return;
		}
		// Sends the sender's current likePoint as the amount being put in.
		this.SendRPCData("OnRPCLikeInput", PhotonTargets.AllViaServer, senderIndex, antennaIndex, playerSrc.likePoint, GSingletonPun<GPhotonManager>.Inst.timeStamp);
	}
	void OnRPCLikeInput(int senderIndex, int antennaIndex, int likePoint, int timestamp)
	{
		// The time-limit check applies only when limitTime is positive. Example: limitTime 180 and
		// startDelay 3 give an end of 183000 ms, so a like input stamped at 183000 or later is
		// ignored.
		float fStartDelay = 0f;
		if(fStartDelay < GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value)
		{
			float fLimitTime = GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value + GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value;
			int endTimestamp = (int)(fLimitTime * 1000f);
			if(endTimestamp <= timestamp)
			{
				// 경기 시간 종료 후에는 좋아요 포인트를 받지 않는다.
				return;
			}
		}

		SAObjectPlayer playerSrc = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
		// Dead or unknown senders add nothing to the score.
		if(null != playerSrc && 0 < playerSrc.hp)
		{
			if(null != GSingletonMono<SAPlayManager>.Inst.map)
			{
				SAMapObjectAntenna antenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna(antennaIndex);
				if(null != antenna && null != antenna.objAntenna)
				{
					// The floating label shows the sender's local likePoint before the deduction.
					SAUIObjectLike.Create(antenna.objAntenna.tmCache, playerSrc.team, playerSrc.likePoint, Vector3.zero);
				}
			}
			
			// Subtracts the amount sent, not zero, so points gained after sending are kept.
			playerSrc.likePoint -= likePoint;

			// The character voice plays only when this view's player is the local player.
			if(objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			{
				SACSVCharacterVoice csvVoice = GSingleton<SACSVManager>.Inst.characterVoice;
				SACSVCharacterVoice.S_Data data = csvVoice.GetData(this.objSrc.csvChar.id.value);
				if(0 != data.id.value)
				{
					GSingletonMono<GSoundManager>.Inst.Add(data.likeUp.value, false, this.objSrc.tmCache, false, 0f, false, 1f, 100f, 1f);
				}
			}
			
			// "코어충전 완료!" 보이스 사운드
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_COMPLETE), false, playerSrc.tmCache, false, 0f, true, 2f, 10f, 1f);

			// 팀 획득 점수 업데이트
			PunTeams.Team teamOwner = GSingletonMono<SAPlayManager>.Inst.GetTeam(senderIndex);
			// The points sent are added to the sender's team score and to their input count.
			GSingletonMono<SAPlayManager>.Inst.UpdateScore(teamOwner, likePoint);

			GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, senderIndex, likePoint);

			if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
			{
				SAActon.Log(SAActon.E_TYPE.InputLikePoint, 0, likePoint);

				GSingletonMono<SAQuestManager>.Inst.UpdateAmount(SACSVQuest.E_TARGET_TYPE.LikeInput, 0, likePoint);
			}
		}
	}

	//=========================================================================================================
	public void SendGetLike(int senderIndex, int likeIndex, int point)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCGetLike", PhotonTargets.AllViaServer, senderIndex, likeIndex, point);
	}
	void OnRPCGetLike(int senderIndex, int likeIndex, int likePoint)
	{
		// Remove succeeds only once per likeIndex, so a like collected twice counts only the first
		// time.
		if (GSingletonMono<SAPlayManager>.Inst.like.Remove(likeIndex))
		{
			SAObjectPlayer playerSrc = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
			if (null != playerSrc && 0 < playerSrc.hp)
			{
				playerSrc.likePoint += likePoint;
				SAUIObjectLike.Create(playerSrc.tmCache, playerSrc.team, likePoint, SAConfig.UI_LIKE_GET_POS);
				GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_GET), false, playerSrc.tmCache, false, 0f, true, 2f, 10f, 1f);

				if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && 0 < GSingletonMono<SAPlayManager>.Inst.myPlayer.hp && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
				{
					SAActon.Log(SAActon.E_TYPE.GetLikePoint, 0, likePoint);
				}
			}
		}
	}

	//=========================================================================================================
	public void SendRocketRideTime(PunTeams.Team team, int senderIndex, int rocketIndex)
	{
		if(null == this.objSrc)
		{
			return;
		}
		this.SendRPCData("OnRPCRocketRideTime", PhotonTargets.AllViaServer, team, senderIndex, rocketIndex, GSingletonPun<GPhotonManager>.Inst.timeStamp);
	}
	/// <summary>
	/// A rocket can be taken only while its playerIndex is 0, so of two riders racing for it, the
	/// first message wins. Example: timestamp 50000, a 10 s respawn and the 2000 ms ride give
	/// respawnTimestamp 62000.
	/// </summary>
	void OnRPCRocketRideTime(PunTeams.Team team, int senderIndex, int rocketIndex, int timestamp)
	{
		if(null == GSingletonMono<SAPlayManager>.Inst.map)
		{
			return;
		}

		SAMapObjectRocket mapObj = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindRocket(team, rocketIndex);
		if(null != mapObj && 0 == mapObj.playerIndex)
		{
			GPhotonManager ins = GSingletonPun<GPhotonManager>.Inst;
			int respawnTime = (int)(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value * 1000f);
			int rideTime = 2000;
			int endTimestamp = timestamp + rideTime + respawnTime;
			// Seeds Unity's global random from room and send times, so clients holding the same
			// roomUpdateTimestamp pick the same target index. This also resets the global random
			// sequence for other users.
			UnityEngine.Random.InitState(ins.roomUpdateTimestamp + endTimestamp);
			mapObj.targetIndex = UnityEngine.Random.Range(0, mapObj.tmTargetPos.Length);
			mapObj.playerIndex = senderIndex;
			mapObj.respawnTimestamp = endTimestamp;
			mapObj.SetRide(senderIndex, mapObj.respawnTimestamp, mapObj.targetIndex);

			if(null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
			{
				// On the rider's own client a pending skill input is cancelled.
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().CancelSkill();
				SAActon.Log(SAActon.E_TYPE.UseRocket, rocketIndex, 1);
			}

			GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashUseRocketCount, senderIndex, 1);
		}
	}

	//=========================================================================================================
	// 스킬 오브젝트가 타겟에게 입힌 데미지
	public void SendDamageObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool Invincibility, int shieldResult, int bulletIndex)
	{
		this.SendRPCData("OnRPCDamageObject", PhotonTargets.AllViaServer, sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, damage, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp, Invincibility, shieldResult,  bulletIndex);
	}
	/// <summary>
	/// Finds the receiver by type and index, so the damage can land on any indexed object, not only
	/// this view's player. An unknown target is ignored.
	/// </summary>
	void OnRPCDamageObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, int timestamp, bool Invincibility, int shieldResult, int bulletIndex)
	{
		SAObject.S_Index indexInfo;
		indexInfo.type = recvType;
		indexInfo.index = recvIndex;

		SAObject objTarget = SAObject.GetIndexTarget(indexInfo);
		if(null != objTarget)
		{
			objTarget.SetDamage(sendType, sendID, charID, skillID, buffID, costumeBuffID, damage, seq, false, timestamp, Invincibility, shieldResult, bulletIndex);
		}
	}

	//=========================================================================================================
	// 스킬 오브젝트가 타겟에게 힐 적용
	public void SendHealObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, int bulletIndex)
	{
		this.SendRPCData("OnRPCHealObject", PhotonTargets.AllViaServer, sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, heal, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp, bulletIndex);
	}
	/// <summary>
	/// Heal counterpart of OnRPCDamageObject, with the same type-and-index lookup.
	/// </summary>
	void OnRPCHealObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, int timestamp, int bulletIndex)
	{
		SAObject.S_Index indexInfo;
		indexInfo.type = recvType;
		indexInfo.index = recvIndex;

		SAObject objTarget = SAObject.GetIndexTarget(indexInfo);
		if(null != objTarget)
		{
			objTarget.SetHeal(sendType, sendID, charID, skillID, buffID, costumeBuffID, heal, seq, false, timestamp, bulletIndex);
		}
	}

	//=========================================================================================================
	public void SendCloseRoomPlayer(int playerID, int deathTimestamp)
	{
		this.SendRPCData("OnRPCCloseRoomPlayer", PhotonTargets.AllViaServer, playerID, deathTimestamp);
	}
	/// <summary>
	/// Sets the player's hp to 0 and records a death entry with their build and kill count at the
	/// given death time.
	/// </summary>
	void OnRPCCloseRoomPlayer(int playerID, int deathTimestamp)
	{
		SAObjectPlayer objTarget = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerID);
		if(null != objTarget)
		{
			objTarget.hp = 0;
			GSingletonMono<SAPlayManager>.Inst.AddDeathTimestamp(playerID, objTarget.nickName, objTarget.csvChar.id.value, objTarget.csvCharLevel.level.value, objTarget.csvWeapon.id.value, objTarget.csvWeaponLevel.level.value, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, objTarget.index), deathTimestamp);
		}
	}

	//=========================================================================================================
	public void SendSettingRoomData(int charID, int charLevel, int costumeID, int costumeLevel, int weaponID, int weaponLevel, bool readyComplete)
	{
		// Only the ready-complete state is buffered, so players joining later get the final
		// selection and not every change before it.
		this.photonView.RPC("OnRPCSettingRoomData", readyComplete ? PhotonTargets.AllBuffered : PhotonTargets.All, charID, charLevel, costumeID, costumeLevel, weaponID, weaponLevel, readyComplete);
	}
	[PunRPC]
	void OnRPCSettingRoomData(int charID, int charLevel, int costumeID, int costumeLevel, int weaponID, int weaponLevel, bool readyComplete)
	{
		this.settingRoomCharID.value = charID;
		this.settingRoomCharLevel.value = charLevel;
		this.settingRoomCostumeID.value = costumeID;
		this.settingRoomCostumeLevel.value = costumeLevel;
		this.settingRoomWeaponID.value = weaponID;
		this.settingRoomWeaponLevel.value = weaponLevel;
		this.settingRoomReadyComplete.value = readyComplete;
		this.settingRoomDataUpdate.value = true;

		// The player object is added only when the play manager already holds players.
		if(0 < GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count)
		{
			GSingletonMono<SAPlayManager>.Inst.AddObjectPlayer(this.photonView.ownerId, this.settingRoomCharID.value, this.settingRoomCharLevel.value, this.settingRoomWeaponID.value, this.settingRoomWeaponLevel.value,this.settingRoomCostumeID.value, this.settingRoomCostumeLevel.value, this);
		}
	}

	//=========================================================================================================
	public void SendInGameReward(bool isReward)
	{
		// Buffered, so late joiners also see the reward flag.
		this.photonView.RPC("OnRPCInGameReward", PhotonTargets.AllBuffered, isReward);
	}
	[PunRPC]
	void OnRPCInGameReward(bool isReward)
	{
		this.inGameReward.value = isReward;
	}

	//=========================================================================================================
	public void SendDataLoadingComplete()
	{
		this.photonView.RPC("OnRPCDataLoadingComplete", PhotonTargets.AllBuffered);
	}
	[PunRPC]
	void OnRPCDataLoadingComplete()
	{
		this.dataLoadingComplete.value = true;
	}

	//=========================================================================================================
	public void SendAIPlayer()
	{
		// Buffered via the server, so late joiners run it too. Because each loop counts the AI
		// already present, running it again adds none once slots are full.
		this.photonView.RPC("OnRPCAIPlayer", PhotonTargets.AllBufferedViaServer);
	}
	[PunRPC]
	void OnRPCAIPlayer()
	{
		// In team mode each team is filled to half of maxUser. Example: maxUser 6 gives 3 per
		// side, so 1 blue human and 0 blue AI adds 2 blue AI. Otherwise room users plus AI are
		// filled up to maxUser, with no team.
		if(SACSVMap.E_MODE.Team == GSingletonMono<SAPlayManager>.Inst.csvMap.mode.value)
		{
			int nBlue = GSingletonMono<SAPlayManager>.Inst.GetTeamList(PunTeams.Team.blue).Count;
			int nRed = GSingletonMono<SAPlayManager>.Inst.GetTeamList(PunTeams.Team.red).Count;
			int nHalf = GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value / 2;
			for(int nBlueTotal = nBlue + GSingletonMono<SAPlayManager>.Inst.aiPlayer.blueCount; nBlueTotal < nHalf; ++nBlueTotal)
			{
				GSingletonMono<SAPlayManager>.Inst.aiPlayer.Add(PunTeams.Team.blue);
			}

			for(int nRedTotal = nRed + GSingletonMono<SAPlayManager>.Inst.aiPlayer.redCount; nRedTotal < nHalf; ++nRedTotal)
			{
				GSingletonMono<SAPlayManager>.Inst.aiPlayer.Add(PunTeams.Team.red);
			}
		}
		else
		{
			int nPhotonUserCount = GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length;
			for(int nUserCount = nPhotonUserCount + GSingletonMono<SAPlayManager>.Inst.aiPlayer.hashPlayer.Count; nUserCount < GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value; ++nUserCount)
			{
				GSingletonMono<SAPlayManager>.Inst.aiPlayer.Add(PunTeams.Team.none);
			}
		}
	}
}
