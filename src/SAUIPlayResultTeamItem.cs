/*
 * Fills one row of the team result list for one player: nickname, kill, death and like counts read
 * from SAPlayManager by the player's index, and a face icon, with the select marker shown only for
 * the local player.
 */
using UnityEngine;

public class SAUIPlayResultTeamItem : GUIBase
{
	public UILabel uiLabelName;			// 이름
	public UILabel uiLabelKill;			// 킬수
	public UILabel uiLabelDeath;		// 데스수
	public UILabel uiLabelLike;			// 응원수
	public UITexture uiTextureChar;		// 캐릭터 얼굴
	public GameObject goSelect;			// 내 정보 선택 표시

	public void SetData(SAPlayManager.S_PlayerInfo stPlayerInfo, bool myPlayer)
	{
		// A null player clears every label and the texture and hides the marker.
		if (null == stPlayerInfo)
		{
			uiLabelName.text = string.Empty;
			uiLabelKill.text = string.Empty;
			uiLabelDeath.text = string.Empty;
			uiLabelLike.text = string.Empty;
			uiTextureChar.mainTexture = null;
			goSelect.SetActive(false);
		}
		else
		{
			uiLabelName.text = stPlayerInfo.nickName;
			uiLabelKill.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, stPlayerInfo.index));
			uiLabelDeath.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDeathCount, stPlayerInfo.index));
			uiLabelLike.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, stPlayerInfo.index));

			string iconName = string.Empty;
			// 코스튬
			if (stPlayerInfo.costumeID != 0)
			{
				SACSVCostume.S_Data csvCostume = GSingleton<SACSVManager>.Inst.costume.GetData(stPlayerInfo.costumeID);
				iconName = csvCostume.icon.value;
			}
			// 캐릭터
			else
			{
				SACSVCharacter.S_Data csvChar = GSingleton<SACSVManager>.Inst.character.GetData(stPlayerInfo.charID);
				iconName = csvChar.icon.value;
			}

			// An empty icon name leaves the face blank rather than loading anything.
			if (!string.IsNullOrEmpty(iconName))
			{
				uiTextureChar.mainTexture = GResources.Load<Texture>(iconName);
			}
			else
			{
				uiTextureChar.mainTexture = null;
			}

			if (myPlayer)
			{
				goSelect.SetActive(true);
			}
			else
			{
				goSelect.SetActive(false);
			}
		}
	}

}
