using UnityEngine;

/// <summary>
/// 대기실 플레이어 한 줄: 닉네임과 준비 완료 표시. SAUIWaitRoomTeamItem adds the character and
/// weapon.
/// </summary>
public class SAUIWaitRoomPlayerItem : GUIBase
{
	public UILabel uiLabelNickName;
	public GameObject goReady;

	private int m_nOwnerID = 0;

	/// <summary>
	/// Photon actor id of the player this row shows (0: none).
	/// </summary>
	public int ownerID
	{
		get { return m_nOwnerID; }
		set { m_nOwnerID = value; }
	}

	public bool ready
	{
		set
		{
			if (null != goReady && goReady.activeSelf != value)
			{
				goReady.SetActive(value);
			}
		}
	}

	public void SetData(string nickName)
	{
		uiLabelNickName.text = null == nickName ? string.Empty : nickName;
	}
}
