using UnityEngine;
using System.Collections.Generic;

public class SAUIPlayResultMVP : GUIBase
{
	/// <summary>
	/// 결과창 화면에 터치하는 경우 애니메이션 수행을 도와주는 텍스트.
	/// </summary>
	public GameObject goTextTap;
	/// <summary>
	/// 승, 무, 패에 대한 UI 스프라이트 처리.
	/// </summary>
	public Transform tmObjAnchor;
	/// <summary>
	/// MVP에 대한 UI 스프라이트 처리.
	/// </summary>
	public Transform tmMvpAnchor;
	/// <summary>
	/// 승리시 이펙트 연출.
	/// </summary>
	public Transform tmWinEffect;
	/// <summary>
	/// 텍스트 의 effect를 연출.
	/// </summary>
	public Transform tmText;
	/// <summary>
	/// MVP 랭킹.
	/// </summary>
	public Transform[] tmAnchorRanks;

	/// <summary>
	/// 승리하는 경우, 캐시된 이펙트 프리팹.
	/// </summary>
	private GameObject m_goWinEffect;
	/// <summary>
	/// 승, 무, 패 UI 텍스트.
	/// </summary>
	private GameObject m_goText;
	/// <summary>
	/// UI로 생성된 MVP 아이템들.
	/// </summary>
	private List<SAUIPlayResultMVPItem> m_listItem = new List<SAUIPlayResultMVPItem>();
    /// <summary>
    /// 각 게임 결과는 State(상태)값을 가지며 Switching 하는 형태.
    /// </summary>
    private SAPlayManager.E_RESULT m_eResult = SAPlayManager.E_RESULT.Total;

    public SAPlayManager.E_RESULT result
	{
		get
		{
			return m_eResult;
		}
		set
		{
			m_eResult = value;

			// 승, 무, 패에 대한 UI 스프라이트 처리 노드의 가시화를 수행.
			tmObjAnchor.gameObject.SetActive(true);
			tmMvpAnchor.gameObject.SetActive(false);

			// 결과 값에 따라서 부가적인 이펙트 개체 처리 수행.
			string strResultEffect = string.Empty;
			switch(value)
			{
				case SAPlayManager.E_RESULT.Win:
				{
					// The effect is created once per showing. Hiding releases it and sets the
					// field back to null, so the next win creates it again.
					if(null == m_goWinEffect)
					{
						// 이펙트 개체 처리 수행.
						if(null != (m_goWinEffect = GSingletonMono<SAPlayManager>.Inst.pool.Add("Effect/Prefabs/UI_Text/effect_mvp_win", true, tmWinEffect)))
						{
							Transform tm = m_goWinEffect.transform;
							tm.localPosition = Vector3.zero;
							tm.localRotation = Quaternion.identity;
							tm.localScale = Vector3.one;
							
							GLayer.SetLayer(m_goWinEffect, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Result]);
						}
					}

					strResultEffect = "Effect/Prefabs/UI_Text/effect_ui_win";

					// Scale starts at zero so the tween grows the anchor to full size over 0.15
					// seconds.
					tmObjAnchor.localScale = Vector3.zero;
					LeanTween.scale(tmObjAnchor.gameObject, Vector3.one, 0.15f);
					break;
				}
				case SAPlayManager.E_RESULT.Lose:
				{
					strResultEffect = "Effect/Prefabs/UI_Text/effect_ui_lose";

					tmObjAnchor.localScale = Vector3.zero;
					LeanTween.scale(tmObjAnchor.gameObject, Vector3.one, 0.15f);
					break;
				}
				case SAPlayManager.E_RESULT.Draw:
				{
					strResultEffect = "Effect/Prefabs/UI_Text/effect_ui_draw";

					tmObjAnchor.localScale = Vector3.zero;
					LeanTween.scale(tmObjAnchor.gameObject, Vector3.one, 0.15f);
					break;
				}
				case SAPlayManager.E_RESULT.Total:
				{
					// 승, 무, 패 표시를 숨겨 MVP로 넘어갈 수 있도록 처리.
					tmObjAnchor.gameObject.SetActive(false);
					break;
				}
			}

			// Total plays no text and no sound, because it is the state used when moving to the
			// MVP view and when resetting.
			if(SAPlayManager.E_RESULT.Total != value)
			{
				// Only the first result text since the last hide is created. A later result value
				// keeps that text instead of loading its own prefab.
				if(null == m_goText)
				{
					// 애니메이션을 위한 텍스트 효과 처리.
					if(null != (m_goText = GSingletonMono<SAPlayManager>.Inst.pool.Add(strResultEffect, true, tmText)))
					{
						Transform tm = m_goText.transform;
						tm.localPosition = Vector3.zero;
						tm.localRotation = Quaternion.identity;
						tm.localScale = Vector3.one;

						GLayer.SetLayer(m_goText, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Result]);
					}
				}

				// 사운드 처리하기.
				GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.TEAM_RESULT), false, null, true, 0.0f, false, 1.0f, 100.0f, 1.0f);
			}
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if(!base.Show(IsShow, ePopup, eType))
			return false;

		// The fade follows the screen's show state, so it must be called even when hiding.
		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIPlayResultMVP>(this, IsShow, ePopup, true);

		// One item is taken per rank anchor, so the number of podiums is set by tmAnchorRanks.
		if(IsShow)
		{
			goTextTap.SetActive(true);

			// 랭킹 위치마다 MVP 아이템 생성.
			for(int i = 0, icnt = tmAnchorRanks.Length;i < icnt;++i)
			{
				SAUIPlayResultMVPItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayResultMVPItem>(E_SHOW_TYPE.Default);
				item.tmCache.parent = tmAnchorRanks[i];
				item.tmCache.localPosition = Vector3.zero;
				item.tmCache.localRotation = Quaternion.identity;
				item.tmCache.localScale = Vector3.one;
				item.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

				m_listItem.Add(item);
			}
		}
		else
		{
			// Pooled effects are sent back to the play manager's tmCache before the references are
			// cleared.
			if(null != m_goWinEffect)
			{
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goWinEffect, GSingletonMono<SAPlayManager>.Inst.tmCache);
				m_goWinEffect = null;
			}

			if(null != m_goText)
			{
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goText, GSingletonMono<SAPlayManager>.Inst.tmCache);
				m_goText = null;
			}

			// UIPanel에 의해서 GUIManager를 통해서 관리되는 GUIBase 또한 제거.
			for(int i = 0, icnt = m_listItem.Count;i < icnt;++i)
			{
				// Hiding each item releases its character and podium before the list is cleared.
				m_listItem[i].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
			}
			m_listItem.Clear();

			// 초기 Win, Lose, Draw, Total로 처리 수행하기.
			result = SAPlayManager.E_RESULT.Total;
		}

		return true;
	}

	public void Show(bool IsShow, SAPlayManager.E_RESULT result = SAPlayManager.E_RESULT.Total)
	{
		// The base Show runs before the result is set, so the anchors and effects exist when the
		// result is shown.
		Show(IsShow, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

		// 표시 상태일 때 승리, 무승부, 패배 정보를 설정함으로써 Animator가 Win, Draw, Lose 트리거 처리할 수 있도록 수행.
		if(IsShow)
			this.result = result;
	}

	/// <summary>
	/// 주어진 파라미터 기반으로 등수를 설정함으로써 Sort 수행.
	/// </summary>
	/// <param name="listData"></param>
	private void _RankAndSort(List<S_Data> listData, out bool IsAllSame)
	{
		// 등수 처리 수행.
		for(int i = 0, icnt = listData.Count;i < icnt;++i)
		{
			// Each player's rank counts the players strictly ahead of them, so tied players share
			// a rank. Example: points 19, 19 and 10 give ranks 0, 0 and 2.
			for(int j = 0, jcnt = listData.Count;j < jcnt;++j)
			{
				// Ties are broken in order: mvpPoint higher first, then more likes, then fewer
				// deaths, then IsWin. Equal on all four means no rank increase.
				if(listData[i].mvpPoint < listData[j].mvpPoint)
				{
					listData[i].rank = listData[i].rank + 1;
				}
				else if(listData[i].mvpPoint == listData[j].mvpPoint)
				{
					if(listData[i].likeInput < listData[j].likeInput)
					{
						listData[i].rank = listData[i].rank + 1;
					}
					else if(listData[i].likeInput == listData[j].likeInput)
					{
						if(listData[i].death > listData[j].death)
						{
							listData[i].rank = listData[i].rank + 1;
						}
						else if(listData[i].death == listData[j].death && listData[i].IsWin < listData[j].IsWin)
						{
							listData[i].rank = listData[i].rank + 1;
						}
					}
				}
			}
		}

		// 해당 룸에 입장한 사용자가 모두 같은 경우.
		{
			// This stays true for zero or one player, because the loop below has nothing to
			// compare.
			IsAllSame = true;

			for(int i = 1, icnt = listData.Count;i < icnt;++i)
			{
				if(listData[0].rank != listData[i].rank)
				{
					IsAllSame = false;
					break;
				}
			}
		}

		// Sorting by rank puts rank 0 first, so index order matches podium order for the items
		// filled below.
		listData.Sort(_Comparison);
	}

	private int _Comparison(S_Data lhs, S_Data rhs)
	{
		return lhs.rank.CompareTo(rhs.rank);
	}

	/// <summary>
	/// 화면 터치를 통해서 MVP가 개방될 수 있도록 도와줌.
	/// </summary>
	public void OnClickBg()
	{
		// The first tap leaves the win, draw or lose state and shows the rankings. A tap while
		// already in Total closes the screen.
		if(result != SAPlayManager.E_RESULT.Total)
		{
			// 승, 무, 패에 대한 UI 스프라이트 처리 노드의 비가시화를 수행.
			result = SAPlayManager.E_RESULT.Total;

			// MVP UI 스프라이트가 보여지도록 함.
			tmMvpAnchor.gameObject.SetActive(true);

			List<S_Data> listData = new List<S_Data>();

			// 초기 MVP UI에 대한 표시를 위한 점수를 산출하여  리스트로 묶도록 처리함.
			{
				Dictionary<System.Int32, SAPlayManager.S_PlayerInfo>.Enumerator iter_playerInfo = GSingletonMono<SAPlayManager>.Inst.hashPlayerInfo.GetEnumerator();
				while(iter_playerInfo.MoveNext())
				{
					// Null entries are skipped, so listData can hold fewer entries than
					// hashPlayerInfo.
					if(null == iter_playerInfo.Current.Value)
						continue;

					S_Data data = new S_Data();
					data.index = iter_playerInfo.Current.Value.index;
					data.rank = 0;
					data.kill = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, data.index);
					data.death = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDeathCount, data.index);
					data.likeInput = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, data.index);
					// The value comes from the local match result, so every entry gets the same
					// IsWin.
					data.IsWin = GSingletonMono<SAPlayManager>.Inst.GetWinResuit() == SAPlayManager.E_RESULT.Win ? 1 : 0;
					// Only this flag decides who is shown when every rank is equal.
					data.IsMyTeam = GSingletonMono<SAPlayManager>.Inst.myPlayer.team == iter_playerInfo.Current.Value.team ? true : false;
					// A kill is worth five likes. Example: 3 kills and 4 likes give 19 points.
					data.mvpPoint = data.likeInput + data.kill * 5;

					listData.Add(data);
				}
			}

			bool IsAllSame = false;
			_RankAndSort(listData, out IsAllSame);

			// 팀전, 개인 등등으로 인하여 처리 방식이 다를 수 있다. 현재는 팀전에서 MVP 뽑아내기.
			if(IsAllSame)
			{
				// When every player ties, only my team is shown. Each shown player is forced to
				// rank 2, so all podiums use the Good prefab. Players past the item count are
				// dropped.
				int count = 0;
				for(int i = 0, icnt = listData.Count;i < icnt;++i)
				{
					if(listData[i].IsMyTeam && count < m_listItem.Count)
					{
						listData[i].rank = 2;
						m_listItem[count].data = listData[i];
						++count;
					}
				}
			}
			else
			{
				// The loop is bounded by both counts, so extra players get no item and extra items
				// keep no data.
				for(int i = 0, icnt = m_listItem.Count;i < icnt && i < listData.Count;++i)
				{
					m_listItem[i].data = listData[i];
				}
			}

			// 사운드 처리하기.
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.TEAM_MVP), false, null, true, 0.0f, false, 1.0f, 100.0f, 1.0f);
		}
		else
		{
			// UIPanel에 의해서 GUIManager를 통해서 관리되는 GUIBase 또한 제거.
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}

	/// <summary>
	/// UI에 표시될 정보에 대한 데이터 처리.
	/// </summary>
	public class S_Data
	{
		/// <summary>
		/// Each value is kept in a GCryptValue, and every property below reads and writes through
		/// it.
		/// </summary>
		private GCryptValue<System.Int32> m_cvIndex;	// 플레이어 인덱스.
		private GCryptValue<System.Int32> m_cvMvpPoint;	// MVP 퍼센트.
		private GCryptValue<System.Int32> m_cvRank;		// 등수.
		private GCryptValue<System.Int32> m_cvKill;		// 죽인 수.
		private GCryptValue<System.Int32> m_cvDeath;	// 죽은 수.
		private GCryptValue<System.Int32> m_cvLikeInput;// 좋아요 입력 수.
		private GCryptValue<System.Int32> m_cvWin;		// 승리 정보.
		private GCryptValue<System.Boolean> m_cvIsMyTeam;	// 팀전에서 내 팀이여부.

		public System.Int32 index
		{
			get
			{
				return m_cvIndex.value;
			}

			set
			{
				m_cvIndex.value = value;
			}
		}

		public System.Int32 mvpPoint
		{
			get
			{
				return m_cvMvpPoint.value;
			}

			set
			{
				m_cvMvpPoint.value = value;
			}
		}

		public System.Int32 rank
		{
			get
			{
				return m_cvRank.value;
			}

			set
			{
				m_cvRank.value = value;
			}
		}

		public System.Int32 kill
		{
			get
			{
				return m_cvKill.value;
			}

			set
			{
				m_cvKill.value = value;
			}
		}

		public System.Int32 death
		{
			get
			{
				return m_cvDeath.value;
			}

			set
			{
				m_cvDeath.value = value;
			}
		}

		public System.Int32 likeInput
		{
			get
			{
				return m_cvLikeInput.value;
			}

			set
			{
				m_cvLikeInput.value = value;
			}
		}

		public System.Int32 IsWin
		{
			get
			{
				return m_cvWin.value;
			}

			set
			{
				m_cvWin.value = value;
			}
		}

		public System.Boolean IsMyTeam
		{
			get
			{
				return m_cvIsMyTeam.value;
			}

			set
			{
				m_cvIsMyTeam.value = value;
			}
		}

		public S_Data()
		{
		}
	}
}
