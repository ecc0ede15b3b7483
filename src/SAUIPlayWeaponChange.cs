/*
 * Fills the weapon-change popup with weapons the user owns and sends the chosen one for the local
 * player. Show picks a different owned weapon for each icon slot using a seed built from the room
 * timestamp, the slot number and the watched player's index and weapon-change seed. The picks are
 * stored in m_listWeapon in slot order. OnClickSelect reads the slot number from the clicked
 * item's name and sends that weapon.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUIPlayWeaponChange : GUIBase
{
	public UIGrid		uiGrid;
	public UITexture[]	uiTexutreIcon;
	public UILabel[]	uiLabelWeaponLevel;
	public GameObject	goGuide;

	/// <summary>
	/// Holds the weapon ID for each filled slot in order, so index n matches icon n.
	/// </summary>
	GList<int>			m_listWeapon	= new GList<int>();

	public override void Awake ()
	{
		base.Awake ();

		// 화면 비율에 따른 위치 보정
		_FitPosition();

		// 리사이즈 콜백 등록
		SAUIFitManager uiFitManager = GSingletonMono<SAUIFitManager>.Inst;
		uiFitManager.callbackResize += _FitPosition;
	}

	public override bool Show (bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// The base result is ignored, and this method always returns true.
		base.Show(IsShow, ePopup, eType);

		if(IsShow)
		{
			List<int> listWeapon = new List<int>(GSingleton<SACSVManager>.Inst.weapon.hashList.Keys);

			int nListCount = listWeapon.Count;
			while(0 < nListCount)
			{
				--nListCount;

				int nID = listWeapon[nListCount];

				// Weapons below level 1 are dropped, so only owned weapons can be offered.
				if(1 > GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(nID))
					listWeapon.RemoveAt(nListCount);
			}

			m_listWeapon.Clear();

			// 플레이어별 랜덤 시드값에 따른 무기 아이템 셔플
			for(int i=0; i<uiTexutreIcon.Length; ++i)
			{
				if(0 < listWeapon.Count)
				{
					// 리프레시 시간 타임스탬프(소수라서 케시 적용 X)와 플레이어 인덱스 및 플레이어별 리프레쉬 시드값을 결합한 후 무기 슬롯수만큼 난수화
					int nSeed = GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + i;
					if(null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
						nSeed += (GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.index * 10000) + (GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.weaponChangeSeed * 10);

					// Reseeding Unity's shared generator makes the same inputs always give the
					// same pick.
					UnityEngine.Random.InitState(nSeed);

					int nRand = Random.Range(0, listWeapon.Count);

					SACSVWeapon.S_Data csvWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(listWeapon[nRand]);

					m_listWeapon.Add(listWeapon[nRand]);
					uiTexutreIcon[i].mainTexture = GResources.Load<Texture>(csvWeapon.icon);
					uiLabelWeaponLevel[i].text = string.Format("LV.{0}", GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(listWeapon[nRand], 1));
					// Removing the chosen ID stops it from appearing in two slots; once the list
					// runs out, the remaining slots are blanked.
					listWeapon.RemoveAt(nRand);
				}
				else
				{
					uiTexutreIcon[i].mainTexture = null;
					uiLabelWeaponLevel[i].text = string.Empty;
				}
			}

			// 획득 가능한 무기 아이템 설명
			if(null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
			{
				SACSVWeapon.S_Data csvWeapon = GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.csvWeapon;
				// The guide shows only when the watched player has no weapon and weaponChangeID is
				// 0.
				if(0 == csvWeapon.id && 0 == GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.weaponChangeID)
				{
					goGuide.SetActive(true);

					return true;
				}
			}

			goGuide.SetActive(false);
		}

		return true;
	}

	public void OnClickSelect (GameObject goItem)
	{
		// 포톤 서버 접속 여부
		if(!GSingletonPun<GPhotonManager>.Inst.inRoom)
			return;

		// 로컬 네트워크 플레이어 생성 여부
		if(null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
			return;

		// The slot number is the part of the item's name after the first '_', so a name ending in
		// "_2" selects m_listWeapon[2].
		string[]	arrKeyWord	= goItem.name.Split(new char[] {'_'});
		int			nIDX		= GValueParse.IntParse(arrKeyWord[1]);

		// 무기 변경 요청
		GSingletonMono<SAPlayManager>.Inst.myPlayer.SendWeaponChange(
			GSingletonMono<SAPlayManager>.Inst.myPlayer.index,
			m_listWeapon[nIDX],
			GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_listWeapon[nIDX], 1),
			GSingletonPun<GPhotonManager>.Inst.timeStamp + 1000);

		// The popup closes right after sending the request.
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}

	/// <summary>
	/// Only the heights of the grid and the guide change with the screen ratio; their x positions
	/// are kept.
	/// </summary>
	void _FitPosition ()
	{
		SAUIFitManager.E_RATIO eRatio = SAUIFitManager.ratio;
		switch(eRatio)
		{
		case SAUIFitManager.E_RATIO._IPhoneX:
			{
				// 화면 비율에 따른 위치 조정
				uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 100.0F, 0);
				goGuide.transform.localPosition = new Vector3(goGuide.transform.localPosition.x, 257.0F, 0);
			}
			break;

		default:
			{
				// 화면 비율에 따른 위치 조정
				uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 80, 0);
				goGuide.transform.localPosition = new Vector3(goGuide.transform.localPosition.x, 236.4F, 0);
			}
			break;
		}
	}
}
