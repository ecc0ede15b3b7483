/*
 * Runs one slot of the result screen's MVP podium. Assigning data shows the slot and fills the
 * nickname, kill, death and like labels from SAPlayManager's counters. It then picks a character
 * or costume prefab, returns any earlier model and podium to SAPlayManager's pool, and takes new
 * ones from it, with the podium and pose chosen by rank. Hiding the slot returns both objects to
 * the pool.
 */
using UnityEngine;

public class SAUIPlayResultMVPItem : GUIBase
{
	/// <summary>
	/// 킬수 정보가 표시될 숫자.
	/// </summary>
	public UILabel uiLabelKill;
	/// <summary>
	/// 사망수 정보가 표시될 숫자.
	/// </summary>
	public UILabel uiLabelDeath;
	/// <summary>
	/// 좋아요 정보가 표시될 숫자.
	/// </summary>
	public UILabel uiLabelLikeInput;
	/// <summary>
	/// 플레이어 닉네임 정보.
	/// </summary>
	public UILabel uiLabelNickname;
	/// <summary>
	/// 결과 화면에 표시될 플레이어 개체.
	/// </summary>
	private SAObjectPlayer m_objPlayer;
	/// <summary>
	/// 단상 프리팹.
	/// </summary>
	private GameObject m_goPodium;
	/// <summary>
	/// 단상 위치.
	/// </summary>
	public Transform tmPodium;
	/// <summary>
	/// 캐릭터 위치.
	/// </summary>
	public Transform tmChar;

	/// <summary>
	/// UI에 표시할 정보를 토대로 UI 개체를 표시.
	/// </summary>
	public SAUIPlayResultMVP.S_Data data
	{
		// Write-only: each assignment re-shows the slot and replaces whatever model and podium it
		// held before.
		set
		{
			// 아이템 화면에 보여주기.
			Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

			string strPrefabChar = string.Empty;
			System.Int32 selectID = 0;
			
			SAPlayManager.S_PlayerInfo playerInfo = GSingletonMono<SAPlayManager>.Inst.FindPlayerInfo(value.index);
			
			// 닉네임.
			uiLabelNickname.text = playerInfo.nickName;

			// 킬 수.
			uiLabelKill.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, value.index));
			// 사망자수
			uiLabelDeath.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDeathCount, value.index));
			// 좋아요 수.
			uiLabelLikeInput.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, value.index));

			// 캐릭터 프리팹 얻어옴.
			if(0 == playerInfo.costumeID)
			{
				// A costumeID of 0 means no costume, so the base character prefab is used.
				// Otherwise the costume's prefab is used. selectID is charID in both branches.
				SACSVCharacter.S_Data data = GSingleton<SACSVManager>.Inst.character.GetData(playerInfo.charID);
				strPrefabChar = data.prefab.value;
				selectID = playerInfo.charID;
			}
			else
			{
				SACSVCostume.S_Data data = GSingleton<SACSVManager>.Inst.costume.GetData(playerInfo.costumeID);
				strPrefabChar = data.prefab.value;
				selectID = playerInfo.charID;
			}

			// Object 개체 제거 후 생성.
			_ReleaseObj();
			// Releasing first hands the old model and podium back to the pool before the fields
			// are overwritten, which would otherwise lose the only reference to them.
			_LoadObj(strPrefabChar, selectID, value.rank);
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(!base.Show(IsShow, ePopup, eType))
			return false;

		if(IsShow)
		{
			// The slot takes the parent result screen's layer so it draws in the same layer as
			// that screen.
			GLayer.SetLayer(gameObject, GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultMVP>().gameObject.layer);
		}
		else
		{
			// Object 개체 제거 처리.
			_ReleaseObj();
		}

		return true;
	}

	private void _LoadObj(string prefabChar, System.Int32 selectID, System.Int32 rank)
	{
		// Every part of the setup below runs only if the pool returned a player object. If it
		// returns null, no podium is loaded either.
		if(null != (m_objPlayer = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPlayer>(prefabChar, true, tmChar)))
		{
			m_objPlayer.enabled = false;
			m_objPlayer.visible = true;
			m_objPlayer.visibleRenderer = true;
			m_objPlayer.tmCache.localPosition = new Vector3(0.0f, 0.673f, 0.0f);
			m_objPlayer.tmCache.localRotation = Quaternion.identity;
			m_objPlayer.tmCache.localScale = Vector3.one;
			m_objPlayer.LoadWeapon(-1);

			GLayer.SetLayer(m_objPlayer.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Result]);

			if(null != m_objPlayer.objWeaponBullet)
			{
				// The weapon's bullet object is moved to the result layer in its own call,
				// alongside the player object.
				GLayer.SetLayer(m_objPlayer.objWeaponBullet.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Result]);
			}

			// 코스튬 Decorator 설정.
			m_objPlayer.SetCostumeDecoUI(false);
			SACSVCostume.S_Data costumeData = m_objPlayer.csvCostume;
			// The costume decoration is shown only when the model has a nonzero costume id and a
			// decoration object. The costume level's addParts flag then decides whether it is
			// visible.
			if(0 != costumeData.id.value && null != m_objPlayer.goCostumeDeco)
			{
				GameObject goCostumeDeco = m_objPlayer.goCostumeDeco;
				SACSVCostumeLevel.S_Data costumeLevelData = m_objPlayer.csvCostumeLevel;

				goCostumeDeco.SetActive(costumeLevelData.addParts.value);
			}

			string strPrefabPodium = string.Empty;
			// Rank picks the podium and pose: 0 plays Win, while 1 and 2 play Select with
			// selectID. When every player ties, SAUIPlayResultMVP sets each of its own team's
			// ranks to 2, so those slots all get the good podium. Ranks above 2 match no case.
			switch(rank)
			{
				case 0:		// MVP
				{
					strPrefabPodium = "Map_Common/Object/Prefabs/object_podium_mvp";
					m_objPlayer.animator.SetTrigger("Win");
					break;
				}
				case 1:		// Great
				{
					strPrefabPodium = "Map_Common/Object/Prefabs/object_podium_great";
					m_objPlayer.animator.SetInteger("SelectID", selectID);
					m_objPlayer.animator.SetTrigger("Select");
					break;
				}
				case 2:		// Good
				{
					strPrefabPodium = "Map_Common/Object/Prefabs/object_podium_good";
					m_objPlayer.animator.SetInteger("SelectID", selectID);
					m_objPlayer.animator.SetTrigger("Select");
					break;
				}
			}

			// 단상 표시에 대한 위치 처리.
			if(null != (m_goPodium = GSingletonMono<SAPlayManager>.Inst.pool.Add(strPrefabPodium, true, tmPodium)))
			{
				m_goPodium.transform.localPosition = Vector3.zero;
				m_goPodium.transform.localRotation = Quaternion.identity;
				m_goPodium.transform.localScale = Vector3.one;
						
				GLayer.SetLayer(m_goPodium, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Result]);
			}
		}
	}

	private void _ReleaseObj()
	{
		// The model is destroyed and its GameObject is returned under SAPlayManager's tmCache.
		// Each field is then set to null, so a second call does nothing.
		if(null != m_objPlayer && null != m_objPlayer)
		{
			m_objPlayer.Destroy();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objPlayer.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objPlayer = null;
		}
				
		if(null != m_goPodium && null != m_goPodium)
		{
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goPodium, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_goPodium = null;
		}
	}
}
